/*
 * Drives the game through a test host to check startup: seeding of three local leaderboards and
 * the menu cameras, mute persistence across restarts, play buttons routed through loading, the
 * tutorial handing off to classic play, and the opening state of a classic game. Each test starts
 * the host with StartHost, sends text commands through Run, and then inspects the scene name,
 * static LoadingController fields, files under dataPath and objects found by name.
 * EngineHost.Reset followed by StartHost acts as a restart, and the first test shows a saved
 * leaderboard survives it.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>From the main menu to a started game, through the host.</summary>
public class StartTest : EngineTest
{
    static ulong[] Scores(string file)
    {
        // Loads the named leaderboard with capacity 20 and returns its scores in list order.
        return new SyvolinLocalLeaderboard(file, 20).MyList.Select(r => r.GetScore).ToArray();
    }

    [Fact]
    public void MainMenuSeedsTheBoardsOnceAndFitsTheCameras()
    {
        StartHost(1080, 1920);

        // The classic board is seeded with twenty entries scoring 20 down to 1.
        Assert.Equal(Enumerable.Range(1, 20).Reverse().Select(i => (ulong)i), Scores(Const.FILE_LEADERBOARD_CLASSIC));
        // Only the first and last scores of the time-attack and nightmare boards are pinned.
        Assert.Equal(new ulong[] { 4, 0 }, new[] { Scores(Const.FILE_LEADERBOARD_TIMEATTACK).First(), Scores(Const.FILE_LEADERBOARD_TIMEATTACK).Last() });
        Assert.Equal(new ulong[] { 10, 0 }, new[] { Scores(Const.FILE_LEADERBOARD_NIGHTMARE).First(), Scores(Const.FILE_LEADERBOARD_NIGHTMARE).Last() });
        Assert.DoesNotContain("ElleLia", File.ReadAllText(Path.Combine(dataPath, Const.FILE_LEADERBOARD_CLASSIC)));
        string shown = Run("show");
        Assert.Contains("camera Camera-NGUI3D fov=68.8 z=-1000", shown);
        Assert.Contains("camera Camera-Menu fov=60 z=-1084", shown);
        Assert.Null(GameObject.Find("Panel-YesOrNoContinue"));
        Assert.Null(GameObject.Find("Panel-YesOrNoExit"));

        SyvolinLocalLeaderboard classic = new SyvolinLocalLeaderboard(Const.FILE_LEADERBOARD_CLASSIC, 20);
        classic.AddNewRecord(500, "Ann");
        classic.SaveDataToFile(string.Empty);
        // Restarting must not reseed: the saved 500 has to remain first rather than being replaced
        // by the seed list.
        EngineHost.Reset();
        StartHost();
        Assert.Equal(500UL, Scores(Const.FILE_LEADERBOARD_CLASSIC)[0]);
    }

    [Fact]
    public void MuteIsSavedAndRestoredAfterARestart()
    {
        StartHost();
        Assert.False(AudioListener.pause);
        Run("click Checkbox-Mute");
        Assert.True(AudioListener.pause);
        Assert.Equal(0f, AudioListener.volume);

        EngineHost.Reset();
        // Audio is forced back to unmuted so that a paused listener after the restart can only
        // come from the saved setting.
        AudioListener.pause = false;
        AudioListener.volume = 1f;
        StartHost();
        Assert.True(AudioListener.pause);
        Assert.True(GameObject.Find("Checkbox-Mute").GetComponent<UICheckbox>().isChecked);
        Run("click Checkbox-Mute");
        Assert.False(AudioListener.pause);
        Assert.Equal(1f, AudioListener.volume);
    }

    [Fact]
    public void EachPlayButtonStartsItsModeThroughLoading()
    {
        // Each tuple holds button, seconds until the scene changes, expected paramInt, expected
        // score and board size.
        var modes = new[] { ("ButtonPlay", 0.4, 0, 10, 5), ("ButtonRecommend", 0.5, 1, 10, 6), ("ButtonFeedback", 0.6, 2, 20, 7) };
        foreach (var (button, delay, mode, score, size) in modes)
        {
            EngineHost.Reset();
            StartHost();
            // Level is set to 3 first so the later check shows that starting a mode resets it to
            // 0.
            LoadingController.level = 3;
            // Waiting 0.05 short of the delay must still leave the menu showing; for ButtonPlay
            // that is 0.35 seconds, and the next 0.1 wait brings it to 0.45, past the 0.4 switch.
            Run("click " + button, "wait " + (delay - 0.05));
            Assert.Equal("mainMenu", Scene);
            Run("wait 0.1");
            Assert.Equal("EasyClixClassic", Scene);
            Assert.Equal(mode, LoadingController.paramInt);
            Assert.Equal(score, LoadingController.score);
            Assert.Equal(0, LoadingController.level);

            Run("wait 1");
            string[] rows = Rows(Run("board"));
            Assert.Equal(size, rows.Length);
            // Every row must be exactly size capital letters, for example five for ButtonPlay.
            Assert.All(rows, r => Assert.Matches("^[A-Z]{" + size + "}$", r));
            Assert.False(HasLineOfThree(rows));
            // The guide tip must exist for mode 0 and be absent for the other modes.
            Assert.Equal(mode == 0, null != GameObject.Find("GuideTip(Clone)"));
        }
    }

    [Fact]
    public void LoadingLoadsTheTargetScene()
    {
        StartHost();
        LoadingController.targetSceneName = "Education";
        Run("scene Loading");
        Assert.Equal("Education", Scene);
    }

    [Fact]
    public void TutorialClickMarksItSeenAndStartsClassic()
    {
        StartHost();
        LoadingController.paramInt = 2;
        Run("scene Education", "wait 0.5");
        Assert.Equal("Education", Scene);

        Run("tap 100 100", "wait 0.1");
        Assert.Equal("EasyClixClassic", Scene);
        // The tap switches to classic play and clears the paramInt of 2 set before entering the
        // tutorial.
        Assert.Equal(0, LoadingController.paramInt);
        Assert.Contains("educated=yes", File.ReadAllText(Path.Combine(dataPath, "PlayerPrefs.txt")));
    }

    [Fact]
    public void GameStartsRowByRowWithTargetHintsTimeMusicAndGuide()
    {
        StartHost(1080, 1920);
        Run("scene EasyClixClassic", "wait 0.15");
        // At 0.15 seconds the cell at y 4 already holds a bun while y 0 is still empty, so the
        // board fills from that row first.
        Assert.NotNull(BunTableController.Instance.GetCellByXy(0, 4).Bun);
        Assert.Null(BunTableController.Instance.GetCellByXy(0, 0).Bun);

        Run("wait 1");
        string[] rows = Rows(Run("board"));
        Assert.Equal(5, rows.Length);
        Assert.False(HasLineOfThree(rows));
        string shown = Run("show");
        Assert.Contains("status playing", shown);
        Assert.Contains("Label-MaxNumber=2694", shown);
        Assert.Contains("Label-TipCount=...\n", shown.Replace("\r", ""));
        Assert.Contains("TimeRemainBar=1.00", shown);
        Assert.Contains("camera Camera-Game-2D fov=68.8", shown);
        // After the waits the remaining time must lie between 178 and 179.5, which shows the timer
        // is counting down.
        Assert.InRange(UserDataController.Instance.TimeRemainLength, 178f, 179.5f);
        Assert.True(GameLevelController.Instance.audio.isPlaying);
        Assert.NotNull(GameObject.Find("Button_ShowMenu"));

        Assert.NotNull(GameObject.Find("GuideTip(Clone)"));
        Assert.NotNull(GameObject.Find("Finger(Clone)"));
    }
}
