/*
 * Checks the files saved under dataPath. These are the local leaderboard, with its sorting, size
 * limit, ranking, deletion and password-protected file; the 360-entry level table; and the
 * continue file that backs up and restores a game in progress. Each test writes its data and reads
 * it back through fresh objects, so the checks cover what actually came back from the file.
 */
using System.IO;
using UnityEngine;
using Xunit;

/// <summary>The leaderboards, the level data and the continue files.</summary>
public class SavesTest : EngineTest
{
    [Fact]
    public void LeaderboardSortsTrimsRanksAndDeletes()
    {
        // A board kept to 3 records drops the lowest score when a fourth arrives: adding 5, 1, 9
        // and 7 leaves 9, 7, 5.
        SyvolinLocalLeaderboard board = new SyvolinLocalLeaderboard("board.leader", 3);
        board.AddNewRecord(5, "a");
        board.AddNewRecord(1, "b");
        board.AddNewRecord(9, "c");
        board.AddNewRecord(7, "d");

        Assert.Equal(new ulong[] { 9, 7, 5 }, board.MyList.ConvertAll(r => r.GetScore));
        // A score of 8 would rank at index 1, between 9 and 7, while a score equal to the lowest
        // on a full board gets -1.
        Assert.Equal(1, board.GetRankWithScore(8));
        Assert.Equal(-1, board.GetRankWithScore(5));

        // Deleting index 0 removes the 9, and deleting index 10, past the end, changes nothing.
        board.DelRecordByIndex(0);
        board.DelRecordByIndex(10);
        Assert.Equal(new ulong[] { 7, 5 }, board.MyList.ConvertAll(r => r.GetScore));
        Assert.Equal(7UL, board.GetScoreByIndex(0));
    }

    [Fact]
    public void LeaderboardLoadsOnlyUnderItsPassword()
    {
        SyvolinLocalLeaderboard board = new SyvolinLocalLeaderboard("board.leader", 20);
        // No file exists yet, so loading reports false.
        Assert.False(board.InitDataWithFileName());
        board.AddNewRecord(42, "Zed");
        Assert.True(board.SaveDataToFile(string.Empty));
        // The stored name must not appear in the file's text.
        Assert.DoesNotContain("Zed", File.ReadAllText(Path.Combine(dataPath, "board.leader")));

        SyvolinLocalLeaderboard loaded = new SyvolinLocalLeaderboard("board.leader", 20);
        Assert.True(loaded.InitDataWithFileName());
        Assert.Equal("Zed", loaded.MyList[0].GetName);
        Assert.Equal(42UL, loaded.MyList[0].GetScore);

        string text = EasySave.loadString("board.leader");
        // The same content saved again under another EasySave password loads as an empty board.
        EasySave.encryptionPassword = "another password";
        EasySave.saveString(text, "board.leader");
        Assert.Empty(new SyvolinLocalLeaderboard("board.leader", 20).MyList);
    }

    [Fact]
    public void LevelsDataHolds360EntriesAndSavesThem()
    {
        LevelsData levels = new LevelsData(Const.FILE_LEVEL_DATA);
        levels.InitLevelData();
        Assert.Equal(360, levels.MyList.Count);

        // A model 3 entry is not kept; model 1, level 5 is read back as entry 125, and index 360
        // lies past the end.
        levels.SetNewItem(1, 5, 900, 3);
        levels.SetNewItem(3, 5, 100, 1);
        Assert.True(levels.SaveDataToFile(string.Empty));

        LevelsData loaded = new LevelsData(Const.FILE_LEVEL_DATA);
        LevelsData.dataItem item = loaded.GetDataItem(125);
        Assert.Equal(new object[] { 1, 5, 900UL, 3 }, new object[] { item.model, item.level, item.score, item.star });
        Assert.DoesNotContain(loaded.MyList, i => i.model == 3);
        Assert.Null(loaded.GetDataItem(360));

        // Saving under another file name writes all 360 entries there too.
        Assert.True(loaded.SaveDataToFile("levels.copy"));
        Assert.Equal(360, new LevelsData("levels.copy").MyList.Count);
    }

    [Fact]
    public void GameStatusIsBackedUpSavedRestoredAndRemoved()
    {
        UserDataController user = new GameObject("UserData").AddComponent<UserDataController>();
        user.CurrentGameLevel = 4;
        user.CurrentGameScore = 1234;
        LoadingController.paramInt = 1;
        GameStatusSaverLoader saver = new GameStatusSaverLoader(Const.FILE_RECORD_TIMEATTACK);
        // BackupUserData copies level 4, score 1234 and mode 1 from the live state, and passing
        // true marks the stage as succeeded.
        saver.myData.BackupUserData();
        Assert.True(saver.SaveGameStatusToFile(true));

        user.CurrentGameLevel = 0;
        user.CurrentGameScore = 0;
        GameStatusSaverLoader loader = new GameStatusSaverLoader(Const.FILE_RECORD_TIMEATTACK);
        Assert.True(loader.LoadGameStatusFromFile());
        Assert.Equal(1, loader.myData.nowModel);
        Assert.True(loader.myData.isStageSuccessed);
        // RestoreUserData puts the level and score back on the user controller and into
        // LoadingController's static fields.
        loader.myData.RestoreUserData();
        Assert.Equal(4, user.CurrentGameLevel);
        Assert.Equal(1234UL, user.CurrentGameScore);
        Assert.Equal(4, LoadingController.currentLevel);
        Assert.Equal(1234UL, LoadingController.totalScore);

        // Removing the continue file deletes it, after which a fresh loader finds nothing.
        loader.RemoveContinueFile();
        Assert.False(File.Exists(Path.Combine(dataPath, Const.FILE_RECORD_TIMEATTACK)));
        Assert.False(new GameStatusSaverLoader(Const.FILE_RECORD_TIMEATTACK).LoadGameStatusFromFile());
    }
}
