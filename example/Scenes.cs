// The host's scenes: Unity's scene files are not rebuilt, so each builder makes in code just the
// objects, names, components and links that the scripts look up. Art and sound are blank.
using System;
using UnityEngine;

/// <summary>
/// Each builder runs when EngineHost loads its scene name, and its controllers' fields are filled
/// here in code.
/// </summary>
public static class Scenes
{
    /// <summary>
    /// Unity's built-in UI layer is 5, so UI cameras get the mask 1 &lt;&lt; 5 = 32 and draw only
    /// that layer.
    /// </summary>
    const int UILayer = 5;

    /// <summary>Registers the scenes and the Resources placeholders.</summary>
    public static void Register()
    {
        // Each name maps to a builder that runs on load; LevelMain and LevelSubitem reuse
        // MainMenu, so loading either gives the menu's objects.
        EngineHost.RegisterScene("mainMenu", MainMenu);
        // The level-select scenes these names stand for are not part of this code.
        EngineHost.RegisterScene("LevelMain", MainMenu);
        EngineHost.RegisterScene("LevelSubitem", MainMenu);
        // Loading and Education hold only their controller, on a single root object.
        EngineHost.RegisterScene("Loading", () => Make("Loading", null, typeof(LoadingController)));
        EngineHost.RegisterScene("Education", () => Make("Education", null, typeof(EducationScript)));
        EngineHost.RegisterScene("EasyClixClassic", Game);

        // Bare placeholder prefabs, registered under these names so that a Resources lookup by
        // name finds an object.
        foreach (string name in new[] { "Explosion 12", "Explosion 16", "flare 26", "wave billboard 12",
                                        "wave billboard 121", "BubbleExplosion", "rune 12", "rune 14", "ring 28" })
        {
            EngineHost.RegisterResource(name, EngineHost.CreatePrefab(name));
        }
        // Flame and Ice each carry an OuterCore child that holds a ParticleEmitter.
        foreach (string name in new[] { "Flame", "Ice" })
        {
            GameObject effect = EngineHost.CreatePrefab(name);
            Make("OuterCore", effect, typeof(ParticleEmitter));
            EngineHost.RegisterResource(name, effect);
        }
        // The BubbleSprite resource carries both a tk2dSprite and a SpriteBun.
        EngineHost.RegisterResource("BubbleSprite", Prefab("BubbleSprite", typeof(tk2dSprite), typeof(SpriteBun)));
    }

    /// <summary>An object under parent (null: the scene root) with the given components.</summary>
    public static GameObject Make(string name, GameObject parent, params Type[] components)
    {
        // A new object starts at the scene root and is parented only when a parent is given; with
        // no types it is a bare container.
        GameObject go = new GameObject(name);
        if (null != parent)
        {
            // Setting transform.parent keeps the object's world position.
            go.transform.parent = parent.transform;
        }
        foreach (Type t in components)
        {
            go.AddComponent(t);
        }
        return go;
    }

    static GameObject Prefab(string name, params Type[] components)
    {
        // Works like Make but starts from EngineHost.CreatePrefab and takes no parent.
        GameObject go = EngineHost.CreatePrefab(name);
        foreach (Type t in components)
        {
            go.AddComponent(t);
        }
        return go;
    }

    static GameObject Inactive(GameObject go)
    {
        // Once inactive, the object can't be found by GameObject.Find or by the host's click
        // command until something activates it.
        go.SetActive(false);
        return go;
    }

    static Camera MakeCamera(string name, int cullingMask)
    {
        Camera cam = Make(name, null, typeof(Camera)).GetComponent<Camera>();
        // Set 1000 units back on z; the show command prints this z.
        cam.transform.position = new Vector3(0, 0, -1000);
        cam.cullingMask = cullingMask;
        return cam;
    }

    static GameObject Button(string name, GameObject parent, GameObject target, string functionName)
    {
        // The UIButtonMessage calls functionName on target when clicked; target may be null here
        // and set later.
        GameObject go = Make(name, parent, typeof(UIButtonMessage));
        UIButtonMessage message = go.GetComponent<UIButtonMessage>();
        message.target = target;
        message.functionName = functionName;
        return go;
    }

    /// <summary>A button that shows (forward) or hides a panel, then sends callWhenFinished to receiver.</summary>
    static GameObject PanelButton(string name, GameObject parent, GameObject panel, bool forward, GameObject receiver, string callWhenFinished)
    {
        // Forward true plays the panel in and false plays it out; callWhenFinished names the
        // message sent to receiver afterwards.
        GameObject go = Make(name, parent, typeof(UIButtonPlayAnimation));
        UIButtonPlayAnimation play = go.GetComponent<UIButtonPlayAnimation>();
        play.target = panel;
        play.forward = forward;
        play.eventReceiver = receiver;
        play.callWhenFinished = callWhenFinished;
        return go;
    }

    static void AddMessage(GameObject button, GameObject target, string functionName)
    {
        // Adds a second behaviour to an object that exists, so one click both plays a panel and
        // sends a message.
        UIButtonMessage message = button.AddComponent<UIButtonMessage>();
        message.target = target;
        message.functionName = functionName;
    }

    public static void MainMenu()
    {
        // Two cameras, both drawing only the UI layer.
        MakeCamera("Camera-NGUI3D", 1 << UILayer);
        MakeCamera("Camera-Menu", 1 << UILayer);
        GameObject menu = Make("MainMenu", null, typeof(MainMenuController));
        MainMenuController controller = menu.GetComponent<MainMenuController>();

        controller.mainTitleGroup = Make("Group-MainTitle", null, typeof(Animation));
        Make("Sprite (TitleEn)", controller.mainTitleGroup, typeof(UISprite));
        controller.mainButtonGroup = Make("Group-MainButtons", null);
        // There are six buttons but three messages: only ButtonPlay, ButtonRecommend and
        // ButtonFeedback send MsgGotoPlayClassic, MsgGotoPlayTimeAttack and MsgGotoPlayNightmare,
        // and the Dim buttons get no message.
        string[] buttons = { "ButtonPlay", "ButtonRecommend", "ButtonFeedback", "ButtonPlayDim", "ButtonRecommendDim", "ButtonFeedbackDim" };
        string[] messages = { "MsgGotoPlayClassic", "MsgGotoPlayTimeAttack", "MsgGotoPlayNightmare" };
        for (int i = 0; i < buttons.Length; i++)
        {
            GameObject button = Make(buttons[i], controller.mainButtonGroup, typeof(Animation));
            // Each button gets one sprite child, with the same name on every button.
            Make("Sprite (PlayButtonByShapeA)", button, typeof(UISprite));
            if (i < messages.Length)
            {
                AddMessage(button, menu, messages[i]);
            }
        }

        // The leaderboard starts inactive; its button plays it in and also sends
        // MsgGotoLeaderboard to the menu.
        GameObject leaderboard = Inactive(Make("Panel-Leaderboard", null, typeof(PanelLeaderboardController)));
        controller.miniButtonGropu = Make("Group-MiniButtons", null);
        AddMessage(PanelButton("Button-Leaderboard", controller.miniButtonGropu, leaderboard, true, null, null), menu, "MsgGotoLeaderboard");
        Button("Button-Exit", controller.miniButtonGropu, menu, "ShowExitGamePanel");
        Button("Button-More", controller.miniButtonGropu, menu, "MsgGotoMoreGame");
        Button("Button-Help", controller.miniButtonGropu, menu, "MsgGotoHelp");
        Button("Button-Mail", controller.miniButtonGropu, menu, "MsgGotoFeedback");

        // The continue and exit panels are built active, and each has yes, no and close buttons
        // that send to the menu object.
        controller.yesOrNoContinuePanel = Make("Panel-YesOrNoContinue", null);
        Button("Button-Continue-Yes", controller.yesOrNoContinuePanel, menu, "ContinuePanelMsgGotoYes");
        Button("Button-Continue-No", controller.yesOrNoContinuePanel, menu, "ContinuePanelMsgGotoNO");
        Button("Button-Continue-CloseX", controller.yesOrNoContinuePanel, menu, "ContinuePanelMsgGotoCloseX");
        controller.yesOrNoExitPanel = Make("Panel-YesOrNoExit", null);
        Button("Button-Exit-Yes", controller.yesOrNoExitPanel, menu, "ExitGamePanelMsgGotoYes");
        Button("Button-Exit-No", controller.yesOrNoExitPanel, menu, "ExitGamePanelMsgGotoNo");
        Button("Button-Exit-CloseX", controller.yesOrNoExitPanel, menu, "ExitGamePanelMsgCloseX");

        // A change of the checkbox calls OnMuteActivate on the menu object.
        UICheckbox mute = Make("Checkbox-Mute", null, typeof(UICheckbox)).GetComponent<UICheckbox>();
        mute.eventReceiver = menu;
        mute.functionName = "OnMuteActivate";
        Make("Label-Clock", null, typeof(UILabel), typeof(NowTimeUILabel));
        Make("Label-FPS", null, typeof(UILabel), typeof(FpsNGUI));

        PanelLeaderboardController board = leaderboard.GetComponent<PanelLeaderboardController>();
        Make("Label-SubTitle", leaderboard, typeof(UILabel));
        string[] tabs = { "Classic", "TimeAttack", "Nightmare" };
        foreach (string tab in tabs)
        {
            // Each tab sends to the panel itself: Button-Leaderboard-TimeAttack calls
            // ButtonClickByTimeAttack.
            GameObject button = Button("Button-Leaderboard-" + tab, leaderboard, leaderboard, "ButtonClickBy" + tab);
            button.AddComponent<UIButton>();
            button.AddComponent<UISprite>();
        }
        board.recordListRoot = Make("Grid-Records", leaderboard);
        // A template for one record row, carrying the four labels made below.
        board.prefabByItem = Prefab("RecordItem", typeof(RecordItemController));
        foreach (string label in new[] { "Label-Item-No", "Label-Item-Name", "Label-Item-ScoreLevel", "Label-Item-Date" })
        {
            Make(label, board.prefabByItem, typeof(UILabel));
        }
        // Plays the leaderboard out, then sends LeaderboardPanelMsgCloseX to the menu.
        PanelButton("Button-Leaderboard-CloseX", leaderboard, leaderboard, false, menu, "LeaderboardPanelMsgCloseX");
    }

    public static void Game()
    {
        Make("PreLoad", null, typeof(PreLoadSetting));
        // The mask -1 sets every bit, so the 2D game camera draws all layers while the two UI
        // cameras draw only layer 5.
        Camera game = MakeCamera("Camera-Game-2D", -1);
        Camera ui = MakeCamera("Camera-UIRoot3D", 1 << UILayer);
        MakeCamera("Camera-UIRoot3D-Front", 1 << UILayer);
        foreach (string label in new[] { "Label-MaxComboNumber", "Label-ComboNumber", "Label-ScoreNumber",
                                         "Label-LevelNumber", "Label-MaxNumber", "Label-TipCount" })
        {
            Make(label, null, typeof(UILabel));
        }
        // The remaining-time slider, with a Foreground sprite as its child.
        GameObject bar = Make("TimeRemainBar", null, typeof(UISlider));
        Make("Foreground", bar, typeof(UISlicedSprite));
        Make("Panel-Target", null, typeof(Animation));

        // The buttons' targets are made further down; they are linked once everything is made.
        GameObject getTip = Button("Button_GetTip", null, null, "OnButtonClick_GetOneTip");
        GameObject suspend = Make("Group-GameButtonSuspend", null);
        // Button_ShowMenu gets two behaviours for one click: one plays the popup menu, the other
        // calls OnButtonClick_ShowMenu.
        GameObject showMenu = PanelButton("Button_ShowMenu", suspend, null, true, null, null);
        AddMessage(showMenu, null, "OnButtonClick_ShowMenu");
        Make("UserData", null, typeof(UserDataController));

        BunTableController table = Make("BunTable", null, typeof(BunTableController), typeof(AudioSource)).GetComponent<BunTableController>();
        // The piece template: sprite, SpriteBun script, sound source, and an
        // AnimatedSpriteExpression child.
        table.bunPrefab = Prefab("SpriteBun", typeof(SpriteBun), typeof(tk2dSprite), typeof(AudioSource));
        Make("AnimatedSpriteExpression", table.bunPrefab, typeof(tk2dAnimatedSprite));
        // The cell frame template, with a SpriteBunBoard sprite child.
        table.bunFramePrefab = Prefab("SpriteBunFrame", typeof(SpriteBunFrame), typeof(tk2dSprite));
        Make("SpriteBunBoard", table.bunFramePrefab, typeof(tk2dSprite));
        // The rebuild and combo labels start inactive.
        table.labelRebuild = Inactive(Make("Label-Rebuild", null, typeof(UILabel)));
        table.labelComboNiceGood = Inactive(Make("Label-Combo", null, typeof(UILabel)));
        table.effectTypeA = Prefab("EffectTypeA");
        table.effectType = Prefab("EffectType");

        // The Anchor sits under UIRoot and is tied to the UI camera through uiCamera.
        GameObject anchor = Make("Anchor", Make("UIRoot", null), typeof(UIAnchor));
        anchor.GetComponent<UIAnchor>().uiCamera = ui;
        BunLabelBarController bunBar = Make("Group-BunBar", anchor, typeof(BunLabelBarController)).GetComponent<BunLabelBarController>();
        bunBar.labelFontWithScore = Prefab("LabelScore", typeof(UILabel));
        bunBar.guidTipPrefab = Prefab("GuideTip", typeof(UISprite));
        bunBar.fingerPrefab = Prefab("Finger");
        // The combo tip label starts inactive.
        bunBar.comboTip = Inactive(Make("Label-ComboTip", null, typeof(UILabel)));

        GameObject level = Make("GameLevel", null, typeof(GameLevelController), typeof(AudioSource));
        GameLevelController controller = level.GetComponent<GameLevelController>();
        controller.gameCamera2D = game;
        controller.panelButtonSuspend = suspend;
        controller.panelStageClear = Make("Panel-StageClear", null, typeof(DialogStageClearController), typeof(AudioSource));
        controller.panelGameOver = Make("Panel-GameOver", null, typeof(DialogGameOverController));
        // These play the stage-clear and game-over panels in, then call OnStageClearShowed or
        // OnGameOverShowed on GameLevel.
        PanelButton("Button-StageClear_Show", null, controller.panelStageClear, true, level, "OnStageClearShowed");
        PanelButton("Button-GameOver_Show", null, controller.panelGameOver, true, level, "OnGameOverShowed");

        GameObject clear = controller.panelStageClear;
        // gameObjectClassName is set to UILabel, the component that sits on the same object.
        Make("LabelScoreInfo", clear, typeof(UILabel), typeof(EffectByBinkMyColor)).GetComponent<EffectByBinkMyColor>().gameObjectClassName = "UILabel";
        Make("LabelLevelInfo", clear, typeof(UILabel));
        Make("LabelTimeInfo", clear, typeof(UILabel));
        // Makes the sprites Grade1, Grade2 and Grade3.
        for (int i = 1; i <= 3; i++)
        {
            Make("Grade" + i, clear, typeof(UISprite));
        }
        GameObject clearButtons = Make("Group-StageClear-Buttons", clear);
        // Next plays the clear panel out, then calls OnStageClearHided; Quit calls
        // SaveAndQuitGameStageClear.
        PanelButton("Button-StageClear-Next", clearButtons, clear, false, level, "OnStageClearHided");
        Button("Button-StageClear-Quit", clearButtons, level, "SaveAndQuitGameStageClear");

        GameObject over = Make("Group-NormalGameOver", controller.panelGameOver);
        foreach (string label in new[] { "Label-HighScoreInfo", "Label-HighLevelInfo", "Label-TotalTimeInfo" })
        {
            Make(label, over, typeof(UILabel));
        }
        // Input-Name is the only UIInput this scene builds, so the host's type command fills it.
        Make("Input-Name", over, typeof(UIInput));
        // Submit sends OnSubmitScoreAndQuitGame to the game-over panel itself.
        Button("Button-GameOver-Submit", over, controller.panelGameOver, "OnSubmitScoreAndQuitGame");

        GameObject menu = Make("Panel-PopupMenu", null);
        controller.panelGameMenu = menu;
        // This close button plays the popup out, then calls OnPopupMenuHided on GameLevel.
        PanelButton("Button-Continue-CloseX", menu, menu, false, level, "OnPopupMenuHided");
        Button("Button-Menu-SaveQuit", menu, level, "SaveAndQuitGameWithPlaying");
        Button("Button-Menu-Quit", menu, level, "SaveAndQuitGame");
        Button("Button-Menu-Restart", menu, level, "QuitGame");
        // Rebuild calls ButtonReloadTable, while Restart calls QuitGame.
        Button("Button-Menu-Rebuild", menu, level, "ButtonReloadTable");

        // The tip button now messages GameLevel; the show-menu button plays Panel-PopupMenu and
        // also messages GameLevel.
        getTip.GetComponent<UIButtonMessage>().target = level;
        showMenu.GetComponent<UIButtonPlayAnimation>().target = menu;
        showMenu.GetComponent<UIButtonMessage>().target = level;
    }
}
