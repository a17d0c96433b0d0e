/*
 * Checks game data two ways. A Root written by DataBuilder and read back keeps its nested values.
 * The shipped data also loads once into DataContainer, and a level record saved from it is read
 * back after the prefs and the container are dropped, as on a restart.
 */
using System;
using System.IO;
using UnityEngine;
using Xunit;

public class DataTests
{
    [Fact]
    public void RootWrittenByDataBuilderReadsBackEqual()
    {
        // One value of each nested kind, with modeData left unset so the read-back can show that
        // an absent member stays null.
        var root = new Data.Root
        {
            gameData = new Data.GameData { generatorParam = new[] { 6, 2, 50, 5 }, newbiePack = new[] { 0, 12 }, key = "g" },
            episodePackage = new[]
            {
                new Data.EpisodePackage
                {
                    num = 1, name = "icecream", isClearBlockerGame = true, isHidden = true, key = "e1",
                    blockerMapData = new[] { new Data.BlockerMapData { difficulty = 8, mapDatas = new[] { new Data.MapData { blockerCount = 8, mapData = new byte[] { 0, 31, 7 } } } } },
                },
            },
            levelData = new[]
            {
                new Data.LevelData
                {
                    stage = 3, key = "l3",
                    goal = new[] { new Data.RNGoal { type = (int)Data.GOAL_TYPE.CRUSH_LAYER, detailType = 1, targetValue = 18, isOnce = true } },
                    starTakeCondition = new Data.StarTakeCondition { oneStar = 1, twoStar = 2, threeStar = 3 },
                    blockerSpawnDataArray = new[] { new Data.BlockerSpawnData { blockNum = 33, spawnLimit = -1, isSpawnColumn = new[] { false, true } } },
                },
            },
        };

        var stream = new MemoryStream();
        new DataBuilder().Serialize(stream, root);
        // Serialize leaves the stream at its end, so rewinding lets Deserialize read from the
        // first byte.
        stream.Position = 0;
        var back = (Data.Root)new DataBuilder().Deserialize(stream, null, typeof(Data.Root));

        Assert.Equal(new[] { 6, 2, 50, 5 }, back.gameData.generatorParam);
        Assert.Equal(new[] { 0, 12 }, back.gameData.newbiePack);
        Assert.Equal("g", back.gameData.key);
        Assert.Null(back.modeData);
        var episode = Assert.Single(back.episodePackage);
        Assert.Equal((1, "icecream", true, true, "e1"), (episode.num, episode.name, episode.isClearBlockerGame, episode.isHidden, episode.key));
        Assert.Equal(8, episode.blockerMapData[0].difficulty);
        Assert.Equal(new byte[] { 0, 31, 7 }, episode.blockerMapData[0].mapDatas[0].mapData);
        var level = Assert.Single(back.levelData);
        Assert.Equal((3, "l3"), (level.stage, level.key));
        // The goal is built from the int field type and read back through Type as a GOAL_TYPE, so
        // both views of the same value must agree.
        Assert.Equal(Data.GOAL_TYPE.CRUSH_LAYER, level.goal[0].Type);
        Assert.Equal((1, 18, true), (level.goal[0].detailType, level.goal[0].targetValue, level.goal[0].isOnce));
        Assert.Equal((1, 2, 3), (level.starTakeCondition.oneStar, level.starTakeCondition.twoStar, level.starTakeCondition.threeStar));
        var spawn = Assert.Single(level.blockerSpawnDataArray);
        // BlockNum is read where blockNum was set, and the spawn limit of -1 must come back as a
        // negative number.
        Assert.Equal((33, -1), (spawn.BlockNum, spawn.spawnLimit));
        Assert.Equal(new[] { false, true }, spawn.isSpawnColumn);
    }

    [Fact]
    public void ShippedDataLoadsAndSavedRecordSurvivesRestart()
    {
        // An empty temporary folder, then Unload and Reset, keep prefs or a cached Root left by an
        // earlier test from reaching this one.
        Environment.SetEnvironmentVariable("GAME_DATA_DIR", Directory.CreateTempSubdirectory().FullName);
        PlayerPrefs.Unload();
        DataContainer<Data.Root>.Reset();
        DataContainer<Data.Root>.SetPostfix("B");

        var data = DataContainer<Data.Root>.Data;
        // Data is cached, so a second read gives the same Root.
        Assert.Same(data, DataContainer<Data.Root>.Data);
        // These values come from the shipped data, with each record in its untouched state.
        Assert.Equal(9, data.gameData.newbiePack.Length);
        Assert.Equal(-2, data.gameData.record.bestLevel_Classic);
        Assert.True(data.levelData[0].record.locked);
        Assert.False(data.episodePackage[0].record.isOpen);

        data.levelData[0].record.locked = false;
        data.levelData[0].record.starCount = 2;
        data.levelData[0].SaveContext();
        // Unload drops every prefs value held in memory, so the record read below can only come
        // from what SaveContext wrote to the file.
        PlayerPrefs.Unload();
        DataContainer<Data.Root>.Reset();

        var again = DataContainer<Data.Root>.Data;
        Assert.NotSame(data, again);
        Assert.False(again.levelData[0].record.locked);
        Assert.Equal(2, again.levelData[0].record.starCount);
        // Level 1 was neither changed nor saved, so it stays locked.
        Assert.True(again.levelData[1].record.locked);
    }
}
