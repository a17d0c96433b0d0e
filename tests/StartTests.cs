/*
 * Tests a launch through TestHost on a fresh or reused save folder, then read what the game loaded
 * or migrated from DataContainer<Data.Root>.Data. A reused folder acts as a second launch of the
 * same install, so saved records carry over between starts.
 */
using Xunit;

public class StartTests
{
    [Fact]
    public void StartMigratesCountsTheSessionAndOpensTheIntroMenu()
    {
        TestHost.Start();
        var data = DataContainer<Data.Root>.Data;

        Assert.Equal("IntroScene", Scene.CurrentSceneName);
        Assert.Equal(1, data.gameData.record.sessionCnt);
        // No RN level is cleared in the shipped data, so the run of cleared levels is empty.
        Assert.Equal(-1, data.gameData.record.bestLevel_Classic);
        Assert.Equal(2, UnityEngine.PlayerPrefs.GetInt("is_user_before_ver_1.6.7"));
        Assert.Equal(100, BMPool.Count("Block"));

        // The save folder is kept, so the saved session count of 1 is read back and raised to 2.
        TestHost.Start(sameSaveFolder: true);
        Assert.Equal(2, DataContainer<Data.Root>.Data.gameData.record.sessionCnt);
    }

    [Fact]
    public void LegacyScoreMovesToTheFirstEpisode()
    {
        // NewSaveFolder only resets state without starting the game, so records written here are
        // already on disk at the first launch.
        TestHost.NewSaveFolder();
        var legacy = DataContainer<Data.Root>.Data.gameData;
        legacy.record.score = 1234;
        legacy.record.bestStage = 7;
        legacy.SaveContext();

        TestHost.Start(sameSaveFolder: true);
        var data = DataContainer<Data.Root>.Data;

        Assert.Equal(1234, data.episodePackage[0].record.score);
        Assert.Equal(7, data.episodePackage[0].record.bestStage);
        Assert.Equal(0, data.gameData.record.score);
    }

    [Fact]
    public void APlayerWhoClearedEveryRNLevelStartsWithTheLastAsBestLevel()
    {
        TestHost.NewSaveFolder();
        foreach (var level in DataContainer<Data.Root>.Data.levelData)
        {
            level.record.isClear = true;
            level.SaveContext();
        }

        TestHost.Start(sameSaveFolder: true);
        var data = DataContainer<Data.Root>.Data;

        // With N levels all cleared, the best level is the last index, N - 1.
        Assert.Equal(data.levelData.Length - 1, data.gameData.record.bestLevel_Classic);
        Assert.Equal(1, data.gameData.record.sessionCnt);
    }
}
