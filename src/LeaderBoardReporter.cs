/*
 * Sends the player's records to platform leaderboards through
 * PriveLio.SocialInfoReporter.ReportScore. Report sends seven fixed records to
 * SocialPlatformBase.leaderboards slots 0 to 6, then sends each later episode's best stage to a
 * board whose id is a fixed prefix plus the matching bestStageIds entry. The single-record methods
 * report only a value strictly above the current best, except ReportBlockCount, which always
 * reports.
 */
using UnityEngine;
using PriveLio.Context;

public class LeaderBoardReporter
{
	/// <summary>
	/// Indexed by episode number: entry i names the best-stage board for episode i.
	/// </summary>
	private static string[] bestStageIds = {
		"beststage",
		"beststage3poppingstar",
		"beststagebonusmatch",
		"beststagepenguinrescue",
		"beststageshootingstar",
		"beststagebigbang",
		"beststageufo",
		"beststageicecream",
		"beststagejollyfish",
		"beststagestardust1",
		"beststagebubble",
		"beststagestardust2",
		"beststagemovebomb",
		"beststagecage",
		"beststageshiningcube",
		"beststagecolorstardust",
		"beststagefullmoon",
		"beststageaurorabomb",
		"beststagefrozenstar",
		"beststagevarietypopstar"
	};
	
#region heart
	public static void Report()
	{
	   	Data.SaveData sv = DataContainer<Data.Root>.Data.gameData.record;
	   	// The slot order must match SocialPlatformBase.leaderboards, since score[i] goes to
	   	// leaderboards[i], the same indexes the single-record methods use.
	   	int[] score = new int[7];
	   	score[0] = DataContainer<Data.Root>.Data.episodePackage[0].record.bestScore;
	   	score[1] = DataContainer<Data.Root>.Data.episodePackage[0].record.bestStage;
	   	score[2] = sv.bestBlockCount;
	   	score[3] = sv.bestAdventureStage;
	    score[4] = sv.totalAdventureStarCount;
	   	score[5] = sv.bestPuzzleStage;
	   	score[6] = sv.totalPuzzleScore;
	   	for(int i=0; i<score.Length; i++)
	   	{
	   		string id = SocialPlatformBase.leaderboards[i].id;
	    	PriveLio.SocialInfoReporter.ReportScore(	score[i], id, null);
		}
		
	    // Starts at 1 because episode 0's best stage has already gone out as score[1]. This
	    // requires episodePackage to have at least as many entries as bestStageIds.
	    for(int i=1; i<bestStageIds.Length; i++)
	    {
		    string id = "com.privelio.popstarice.leaderboard."+ bestStageIds[i];
	        int bestStage = DataContainer<Data.Root>.Data.episodePackage[i].record.bestStage;
	        PriveLio.SocialInfoReporter.ReportScore(bestStage, id, null);
	    }

	}

	public static void ReportScore(int _score, int _currentBestScore)
	{
		if(_score > _currentBestScore)
		{
			string id = SocialPlatformBase.leaderboards[0].id;
		    PriveLio.SocialInfoReporter.ReportScore(_score, id, null);
		}
	}

    public static void ReportStage(int _stage, int _currentBestStage, int episodeNum)
	{
        // Episodes past the end of the id table are skipped without reporting.
        if (episodeNum >= bestStageIds.Length) 
            return;

		if(_stage > _currentBestStage)
		{
		    string id = "com.privelio.popstarice.leaderboard." + bestStageIds[episodeNum];
		    PriveLio.SocialInfoReporter.ReportScore(_stage, id, null);
		}
	}
	
	public static void ReportBlockCount(int _blockCount)
	{
	   	// Makes no comparison with a stored best, unlike the other reporters.
	   	string id = SocialPlatformBase.leaderboards[2].id;
	    PriveLio.SocialInfoReporter.ReportScore(_blockCount, id, null);
	}

    public static void ReportAdventureStage(int _stage, int _currentBestStage)
    {
        if (_stage > _currentBestStage)
        {
            string id = SocialPlatformBase.leaderboards[3].id;
            PriveLio.SocialInfoReporter.ReportScore(_stage, id, null);
        }
    }

	public static void ReportAdventureStarCount(int _starCount, int _currentStarCount)
	{
		if(_starCount > _currentStarCount)
		{
			string id = SocialPlatformBase.leaderboards[4].id;
			PriveLio.SocialInfoReporter.ReportScore( _starCount, id, null);
		}
	}
	
	public static void ReportPuzzleStage(int _stage, int _currentBestStage)
	{
		if(_stage > _currentBestStage)
		{
		    string id = SocialPlatformBase.leaderboards[5].id;
		    PriveLio.SocialInfoReporter.ReportScore(_stage, id, null);
		}
	}

	public static void ReportPuzzleScore(int _score, int _currentBestScore)
	{
		if(_score > _currentBestScore)
		{
			string id = SocialPlatformBase.leaderboards[6].id;
		    PriveLio.SocialInfoReporter.ReportScore(_score, id, null);
		}
	}
	
    public static void SyncLeaderBoard()
    {
        Report();
    }
#endregion heart
}
