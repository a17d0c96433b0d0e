/*
 * Reports achievements to the social service as fully complete, for score thresholds the player
 * has passed and for episodes they have opened. Report runs the score pass and then the unlock
 * pass. Each pass skips an achievement already flagged in PlayerPrefs unless isForce is set, and
 * sets the flag only when the report callback signals success.
 */
using UnityEngine;
using PriveLio;
using Data;

public class AchievementReporter {

    /// <summary>
    /// These thresholds must stay ascending, because the score loop stops at the first one the best
    /// score does not exceed.
    /// </summary>
    private static readonly int[]     highScores = { 3000, 6000, 10000, 20000, 30000 };
   private static readonly string[] unlocks   = { "3poppingstar", "bonusmatch", "penguinrescue", "shootingstar", "bigbang", "ufo", "icecream", "jollyfish",
                                                    "stardust1", "bubble", "stardust2", "movebomb",
                                                    "cage","shiningcube", "colorstardust", "fullmoon", "aurorabomb", "frozenstar", "varietypopstar" };


    public static void Report(bool isForce) {
        ReportProgressHighScore(isForce);
        ReportProgressUnlockEpisode(isForce);
    }

    // 스코어 달성
    static public void ReportProgressHighScore(bool isForce) {
        // Only the record of the first episode package is used as the high score.
        int highscore = DataContainer<Root>.Data.episodePackage[0].record.bestScore;

        for (int i = 0, size = highScores.Length; i < size; i++) {
            
            // The comparison is strict: a best score of exactly 6000 earns the 3000 achievement
            // but not 6000, and the loop breaks there.
            if ( highScores[i] < highscore ) {
                string key = "HIGHSCORE" + highScores[i];

                if ( isForce || PlayerPrefs.GetInt(key, 0) == 0 ) {
                    string fbKey = "com.privelio.popstarice.achievement.highscore" + highScores[i];

                    SocialInfoReporter.ReportProgress(100f, fbKey, (success) => {
                        if (success) {
                            // The flag is written only on success, so a failed report is sent
                            // again on the next call.
                            PlayerPrefs.SetInt(key, 1);
                            PlayerPrefs.Save();
                        }
                    });
                }

            } else {
                break;
            }
        }
    }

    // 신규 스테이지 오픈
    static public void ReportProgressUnlockEpisode(bool isForce) {
        // 19개
        for ( int i=0, icount=unlocks.Length; i<icount; ++i ) {

            EpisodePackage episodePackage = EpisodeHelper.GetEpisodePackage(unlocks[i]);
            // A null package is skipped.
            if ( null != episodePackage && episodePackage.record.isOpen ) {

                string key = "UNLOCK" + unlocks[i];

                if ( isForce || PlayerPrefs.GetInt(key, 0) == 0 ) {
                    string fbKey = "com.privelio.popstarice.achievement.unlock" + unlocks[i];

                    SocialInfoReporter.ReportProgress(100f, fbKey, (success) => {
                        if (success) {
                            PlayerPrefs.SetInt(key, 1);
                            PlayerPrefs.Save();
                        }
                    });
                }
            }
        }
    }

    static public void SyncAchievement(bool isForce)
    {
        Report(isForce);
    }
}
