using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>The main menu's panels and the calls to the phone's activity.</summary>
public class MenuTest : EngineTest
{
    /// <summary>
    /// Reads the tint of a button's UISprite; the button must exist, or GetComponent is called on
    /// null.
    /// </summary>
    static Color Tint(string button)
    {
        return GameObject.Find(button).GetComponent<UISprite>().color;
    }

    [Fact]
    public void LeaderboardListsEachModesRecordsWithItsTabTinted()
    {
        StartHost();
        // While the leaderboard is open, the main button group is gone from the scene.
        Run("click Button-Leaderboard", "wait 0.1");
        Assert.Null(GameObject.Find("Group-MainButtons"));
        string[] lines = Run("show").Replace("\r", "").Split('\n');
        Assert.Contains("Label-SubTitle=Classic", lines);
        // The Classic tab lists 20 records, all under the same name.
        Assert.Equal(20, lines.Count(l => l.StartsWith("Label-Item-Name=ElleLia")));
        // The four lines from the first "Label-Item-No" line are one record: number, name, score
        // and date. The date is matched by prefix only, since the label may hold more after the
        // short date.
        string[] first = lines.SkipWhile(l => !l.StartsWith("Label-Item-No")).Take(4).ToArray();
        Assert.Equal(new[] { "Label-Item-No=1.", "Label-Item-Name=ElleLia", "Label-Item-ScoreLevel=20" }, first.Take(3));
        Assert.StartsWith("Label-Item-Date=" + DateTime.Now.ToShortDateString(), first[3]);
        Assert.Equal(new Color(1, 1, 0.5f, 1).ToString(), Tint("Button-Leaderboard-Classic").ToString());
        Assert.Equal(new Color(1, 0, 0, 1).ToString(), Tint("Button-Leaderboard-Nightmare").ToString());

        Run("click Button-Leaderboard-Nightmare");
        lines = Run("show").Replace("\r", "").Split('\n');
        Assert.Contains("Label-SubTitle=Nightmare", lines);
        Assert.Equal(20, lines.Count(l => l.StartsWith("Label-Item-No=")));
        // Nightmare's records hold 10 and none hold Classic's 20, so the list really changed with
        // the tab.
        Assert.Contains("Label-Item-ScoreLevel=10", lines);
        Assert.DoesNotContain("Label-Item-ScoreLevel=20", lines);
        Assert.Equal(new Color(1, 1, 0.5f, 1).ToString(), Tint("Button-Leaderboard-Nightmare").ToString());
        Assert.Equal(new Color(1, 0, 0, 1).ToString(), Tint("Button-Leaderboard-Classic").ToString());

        // The wait lets the panel finish closing before both button groups are checked.
        Run("click Button-Leaderboard-CloseX", "wait 0.6");
        Assert.Null(GameObject.Find("Panel-Leaderboard"));
        Assert.NotNull(GameObject.Find("Group-MainButtons"));
        Assert.NotNull(GameObject.Find("Group-MiniButtons"));
    }

    [Fact]
    public void ExitPanelClosesOnNoOrXAndQuitsOnYes()
    {
        StartHost();
        // Both No and X must close the exit panel and restore the buttons without asking to quit;
        // only Yes sets QuitRequested.
        foreach (string close in new[] { "Button-Exit-No", "Button-Exit-CloseX" })
        {
            Run("click Button-Exit");
            Assert.NotNull(GameObject.Find("Panel-YesOrNoExit"));
            Assert.Null(GameObject.Find("Group-MainButtons"));
            Assert.Null(GameObject.Find("Group-MiniButtons"));
            Run("click " + close);
            Assert.Null(GameObject.Find("Panel-YesOrNoExit"));
            Assert.NotNull(GameObject.Find("Group-MainButtons"));
        }
        Assert.False(EngineHost.QuitRequested);
        Run("click Button-Exit", "click Button-Exit-Yes");
        Assert.True(EngineHost.QuitRequested);
    }

    [Fact]
    public void ContinuePanelKeepsOrDeletesTheModesFileOrCloses()
    {
        StartHost();
        // With mode 1 the continue panel works on the time-attack record file, which is created
        // here so its fate can be checked.
        LoadingController.paramInt = 1;
        string file = Path.Combine(dataPath, Const.FILE_RECORD_TIMEATTACK);
        File.WriteAllText(file, "saved");
        // Messages go straight to MainMenu, bypassing the buttons; X only closes the panel.
        GameObject.Find("MainMenu").SendMessage("ContinuePanelMsgGotoCloseX");
        Assert.NotNull(GameObject.Find("Group-MainButtons"));
        Assert.Null(GameObject.Find("Panel-YesOrNoContinue"));

        // Yes loads the game scene and keeps the saved file.
        GameObject.Find("MainMenu").SendMessage("ContinuePanelMsgGotoYes");
        Run("wait 0.1");
        Assert.Equal("EasyClixClassic", Scene);
        Assert.True(File.Exists(file));

        Run("scene mainMenu");
        // No deletes the file first and still loads the game scene.
        GameObject.Find("MainMenu").SendMessage("ContinuePanelMsgGotoNO");
        Assert.False(File.Exists(file));
        Run("wait 0.1");
        Assert.Equal("EasyClixClassic", Scene);
    }

    [Fact]
    public void FeedbackMoreGamesHelpBannerAndInterstitialReachTheirStandIns()
    {
        StringWriter log = new StringWriter();
        TextWriter error = Console.Error;
        Console.SetError(log);
        try
        {
            StartHost();
            Run("click Button-Mail", "click Button-More", "click Button-Help");
            // Starting a game and opening and closing the in-game menu is what should log gameStop
            // and gameResume.
            Run("click ButtonPlay", "wait 2", "click Button_ShowMenu", "wait 0.6", "click Button-Continue-CloseX", "wait 0.6");
            // With 0.05 s left, the following wait runs the clock out, so the game ends with
            // status fail.
            UserDataController.Instance.TimeRemainLength = 0.05f;
            Run("wait 1");
        }
        finally
        {
            Console.SetError(error);
        }
        string text = log.ToString();
        Assert.Contains("AndroidJavaObject.Call(showBanner)", text);
        Assert.Contains("AndroidJavaObject.Call(GetFeedBack)", text);
        Assert.Contains("AndroidJavaObject.Call(gameStop)", text);
        Assert.Contains("AndroidJavaObject.Call(gameResume)", text);
        Assert.Equal(PlayStatus.fail, LoadingController.gameStatus);
        // The log must show no exception and no SendMessage that found no receiver.
        Assert.DoesNotContain("Exception", text);
        Assert.DoesNotContain("has no receiver", text);
    }
}
