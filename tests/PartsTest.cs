/*
 * Tests single game components on their own. Most tests build small scenes with Scenes.Make, step
 * the engine a frame at a time with EngineHost.Frame, and then check the colours, sprite names,
 * text and counters the components leave behind. A few tests instead start the full host, drive it
 * with Run commands and read its "show" dump of name=text pairs. Colours are compared through
 * ToString, so the checks match at the precision that text prints rather than bit for bit. Tests
 * that change the UI culture or the screen size put it back, or leave it at a set value, before
 * they finish.
 */
using System.Globalization;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>Counts the OnMouseDown messages it gets.</summary>
public class MouseDownCounter : MonoBehaviour
{
    /// <summary>
    /// Goes up once per OnMouseDown, so the touch test can count how many clicks a touch produced.
    /// </summary>
    public int count;

    void OnMouseDown()
    {
        count++;
    }
}

/// <summary>The parts other scripts and scenes use.</summary>
public class PartsTest : EngineTest
{
    /// <summary>
    /// Steps the engine n frames in a row, for checks timed in frames rather than by a script
    /// "wait" in seconds.
    /// </summary>
    static void Frames(int n)
    {
        for (int i = 0; i < n; i++)
        {
            EngineHost.Frame();
        }
    }

    /// <summary>
    /// Makes a named object under parent with the given components, so a test can build the child
    /// hierarchy it later reads back by name.
    /// </summary>
    static GameObject Child(GameObject parent, string name, params System.Type[] components)
    {
        return Scenes.Make(name, parent, components);
    }

    [Fact]
    public void MenuLabelsShowFrameRateAndClock()
    {
        // The host must be started before Run is used.
        StartHost();
        // The 0.6 s wait lets the labels update at least once before "show" lists them.
        string shown = Run("wait 0.6", "show");
        Assert.Contains("Label-FPS=60.00", shown);
        // The clock is checked by shape only: hours 00 to 12, minutes and seconds 00 to 59,
        // because its value depends on when the test runs.
        Assert.Matches("Label-Clock=(0[0-9]|1[0-2]):[0-5][0-9]:[0-5][0-9]", shown);
    }

    [Fact]
    public void ShowFpsWritesTheRateIntoItsText()
    {
        GameObject go = Scenes.Make("FPS", null, typeof(GUIText), typeof(ShowFPS));
        // After 31 frames the component has measured a rate, and at the host's frame step it
        // reports exactly 60.00.
        Frames(31);
        Assert.Equal("FPS 60.00", go.GetComponent<GUIText>().text);
    }

    [Fact]
    public void LightCyclesThroughTheHuesAndHoldsWhenStopped()
    {
        GameObject go = Scenes.Make("Light", null, typeof(Light), typeof(LightAnimationEffectController));
        Light light = go.GetComponent<Light>();
        // Each colour is read at a set frame count: magenta after 3 frames, blue after 6 and red
        // after 18.
        Frames(3);
        Assert.Equal(new Color(1, 0, 1).ToString(), light.color.ToString());
        Frames(3);
        Assert.Equal(new Color(0, 0, 1).ToString(), light.color.ToString());
        Frames(12);
        Assert.Equal(new Color(1, 0, 0).ToString(), light.color.ToString());
        // After StopBlink the light must stay red over two more frames, which shows the cycle has
        // halted rather than moved on.
        go.GetComponent<LightAnimationEffectController>().StopBlink();
        Frames(2);
        Assert.Equal(new Color(1, 0, 0).ToString(), light.color.ToString());
    }

    [Fact]
    public void BlinkEffectsCycleAColourAndRestoreIt()
    {
        GameObject go = Scenes.Make("Label", null, typeof(UILabel), typeof(EffectByBinkMyColor));
        UILabel label = go.GetComponent<UILabel>();
        label.color = new Color(0.2f, 0.3f, 0.4f, 1);
        EffectByBinkMyColor blinker = go.GetComponent<EffectByBinkMyColor>();
        // While gameObjectClassName keeps its default, starting the blink does nothing on a
        // UILabel and IsBlinked stays false.
        blinker.StartBlinkMe();
        Assert.False(blinker.IsBlinked);

        blinker.gameObjectClassName = "UILabel";
        blinker.StartBlinkMe();
        Frames(1);
        // Starting the blink adds a SyvolinEffectByBlinkColor to the object, which the static
        // check finds; the label is (1, 0, 0.25) after one frame and (0.75, 0, 1) after six.
        Assert.True(SyvolinEffectByBlinkColor.SyvolinEffectIsColorBlinkedWithObject(go));
        Assert.Equal(new Color(1, 0, 0.25f, 1).ToString(), label.color.ToString());
        Frames(5);
        Assert.Equal(new Color(0.75f, 0, 1, 1).ToString(), label.color.ToString());

        // Stopping must restore the colour set before the blink, (0.2, 0.3, 0.4), and remove the
        // added effect component.
        blinker.StopBlinkMe();
        Assert.Equal(new Color(0.2f, 0.3f, 0.4f, 1).ToString(), label.color.ToString());
        Assert.Null(go.GetComponent<SyvolinEffectByBlinkColor>());
    }

    [Fact]
    public void NewTouchSendsOnMouseDownToTheTouchedCollider()
    {
        // The camera sits 10 units back, so the box at the origin, scaled to 100 by 100 below, is
        // in front of it.
        Scenes.Make("Camera", null, typeof(Camera)).transform.position = new Vector3(0, 0, -10);
        GameObject target = Scenes.Make("Target", null, typeof(BoxCollider), typeof(MouseDownCounter), typeof(ObjectOnMouseDownByTouchs));
        target.transform.localScale = new Vector3(100, 100, 1);
        MouseDownCounter counter = target.GetComponent<MouseDownCounter>();

        // A Began touch over the box must send exactly one OnMouseDown to the object.
        EngineHost.SetTouches(new Touch { position = new Vector2(320, 480), phase = TouchPhase.Began });
        Frames(1);
        Assert.Equal(1, counter.count);
        // A Stationary touch sends nothing, and a new Began touch at (500, 900) also leaves the
        // count at one.
        EngineHost.SetTouches(new Touch { position = new Vector2(320, 480), phase = TouchPhase.Stationary });
        Frames(1);
        EngineHost.SetTouches(new Touch { position = new Vector2(500, 900), phase = TouchPhase.Began });
        Frames(1);
        Assert.Equal(1, counter.count);
    }

    [Fact]
    public void PreLoadHidesTheGamePanels()
    {
        StartHost();
        // GameObject.Find sees only active objects, so these null checks pass when the three
        // panels are hidden, while GameLevel must still be found.
        Run("scene EasyClixClassic");
        Assert.Null(GameObject.Find("Panel-StageClear"));
        Assert.Null(GameObject.Find("Panel-PopupMenu"));
        Assert.Null(GameObject.Find("Panel-GameOver"));
        Assert.NotNull(GameObject.Find("GameLevel"));
    }

    [Fact]
    public void IconBarCountsBlinksAtOneAndRestoresAtZero()
    {
        // The bar holds one icon, BunIcon_0, with the four named children whose label, colours and
        // sprites the test reads back.
        GameObject bar = Scenes.Make("Group-BunBar", null, typeof(BunLabelBarController));
        GameObject icon = Child(bar, "BunIcon_0", typeof(BunIconController));
        Child(icon, "LabelNumber", typeof(UILabel));
        UISlicedSprite panel = Child(icon, "SlicedSpritePanel", typeof(UISlicedSprite)).GetComponent<UISlicedSprite>();
        UISprite face = Child(icon, "SpriteFace", typeof(UISprite)).GetComponent<UISprite>();
        UISprite expression = Child(icon, "SpriteExp", typeof(UISprite)).GetComponent<UISprite>();
        BunLabelBarController controller = bar.GetComponent<BunLabelBarController>();
        // One frame lets the components start before the first call.
        Frames(1);

        // SetLableNumber(1, 0) writes 1 into icon 0, and a count of one starts the panel blinking,
        // seen five frames later as a colour other than white.
        controller.SetLableNumber(1, 0);
        Assert.Equal("1", icon.transform.Find("LabelNumber").GetComponent<UILabel>().text);
        Assert.Equal(1, controller.GetIconNumberByIndex(0));
        Frames(5);
        Assert.True(icon.GetComponent<BunIconController>().IsBlink);
        Assert.NotEqual(Color.white.ToString(), panel.color.ToString());

        // A count of zero stops the blink and restores white at once, and the panel is still white
        // five frames later.
        controller.SetLableNumber(0, 0);
        Assert.Equal(0, controller.GetIconNumberByIndex(0));
        Assert.Equal(Color.white.ToString(), panel.color.ToString());
        Frames(5);
        Assert.Equal(Color.white.ToString(), panel.color.ToString());

        BunIconController bunIcon = icon.GetComponent<BunIconController>();
        // With the default imageType, type 2 gives face bun-C and expression expression-L-0; with
        // imageType 1, type 3 gives shape3 tinted (0.863, 0, 0).
        bunIcon.SetBunType(2);
        Assert.Equal(new[] { "bun-C", "expression-L-0" }, new[] { face.spriteName, expression.spriteName });
        bunIcon.imageType = 1;
        bunIcon.SetBunType(3);
        Assert.Equal("shape3", face.spriteName);
        Assert.Equal(new Color(0.863f, 0, 0).ToString(), face.color.ToString());
    }

    [Fact]
    public void MainMenuButtonsFollowTheSystemLanguage()
    {
        // The UI culture affects the whole process, so it is saved here and put back in finally
        // even when an assert fails.
        CultureInfo ui = CultureInfo.CurrentUICulture;
        try
        {
            StartHost();
            MainMenuController menu = GameObject.Find("MainMenu").GetComponent<MainMenuController>();
            menu.SetMainMenuButton();
            Assert.Equal("index_title_en", GameObject.Find("Sprite (TitleEn)").GetComponent<UISprite>().spriteName);
            // Under zh-CN the same call switches the title sprite, and every PlayButtonByShapeA
            // sprite, to names ending in _cn.
            CultureInfo.CurrentUICulture = new CultureInfo("zh-CN");
            menu.SetMainMenuButton();
            Assert.Equal("index_title_cn", GameObject.Find("Sprite (TitleEn)").GetComponent<UISprite>().spriteName);
            Assert.All(Object.FindObjectsOfType<UISprite>().Where(s => s.name == "Sprite (PlayButtonByShapeA)"),
                       s => Assert.EndsWith("_cn", s.spriteName));
        }
        finally
        {
            CultureInfo.CurrentUICulture = ui;
        }
    }

    [Fact]
    public void FrameBlinksAndOnlyAForcedStopEndsAPersistentBlink()
    {
        GameObject frame = Scenes.Make("Frame", null, typeof(SpriteBunFrame), typeof(tk2dSprite));
        tk2dSprite board = Child(frame, "SpriteBunBoard", typeof(tk2dSprite)).GetComponent<tk2dSprite>();
        SpriteBunFrame blink = frame.GetComponent<SpriteBunFrame>();
        Frames(1);
        // StartBlinkFrame(false) starts a blink that a plain StopBlinkFrame() leaves running; only
        // StopBlinkFrame(true) ends it and whitens both the frame and its SpriteBunBoard child.
        blink.StartBlinkFrame(false);
        Frames(5);
        Assert.True(blink.IsBlink);
        Assert.NotEqual(Color.white.ToString(), frame.GetComponent<tk2dSprite>().color.ToString());

        blink.StopBlinkFrame();
        Assert.True(blink.IsBlink);
        blink.StopBlinkFrame(true);
        Assert.False(blink.IsBlink);
        Assert.Equal(Color.white.ToString(), frame.GetComponent<tk2dSprite>().color.ToString());
        Assert.Equal(Color.white.ToString(), board.color.ToString());
    }

    [Fact]
    public void HelperSortsScreensIntoRatioBandsAndSetsLayersDown()
    {
        // Each entry is a width, a height and the band expected for that screen; 100 by 100
        // matches no band and gives AR_Unknown.
        var bands = new[]
        {
            (1080, 1920, ScreenAspectRatio.AR_16_9_854x480_960x540_1280x720_1920x1080_1024x576),
            (600, 1024, ScreenAspectRatio.AR_16_9_1024x600),
            (1200, 1920, ScreenAspectRatio.AR_16_10_1920x1200),
            (640, 960, ScreenAspectRatio.AR_3_2_480x320_960x640),
            (768, 1024, ScreenAspectRatio.AR_4_3_640x480_1024x768),
            (1024, 1280, ScreenAspectRatio.AR_5_4_1280x1024),
            (480, 800, ScreenAspectRatio.AR_5_3_800x480),
            (100, 100, ScreenAspectRatio.AR_Unknown),
        };
        foreach (var (w, h, ratio) in bands)
        {
            EngineHost.SetScreen(w, h);
            Assert.Equal(ratio, SyvolinHelper.GetScreenAspectRatio());
        }
        // The screen is left at 640 by 960 after the loop, not at the last square size.
        EngineHost.SetScreen(640, 960);

        GameObject root = Scenes.Make("Root", null);
        GameObject leaf = Child(Child(root, "Branch"), "Leaf");
        // Setting the layer on the root must reach the grandchild two levels down.
        SyvolinHelper.SetGameObjectLayerRecursively(root, 5);
        Assert.Equal(5, leaf.layer);
    }

    [Fact]
    public void MatchInfoListsTypeCentreAndPieces()
    {
        SpriteBun bun = Scenes.Make("Bun", null, typeof(SpriteBun)).GetComponent<SpriteBun>();
        bun.Cell = new GridCell(1, 2);
        bun.bunType = 3;
        MatchItemData item = new MatchItemData { itemType = MatchType.Match3, bunCenter = bun };
        item.hashBun["1,2"] = bun;
        // Info prints the type, the hashBun count and the centre cell, then \n\r, then each piece
        // as [x,y,type:n].
        Assert.Equal("Type=Match3 hashBun count=1;center=[1,2]\n\rbuns:[1,2,type:3]", item.Info());
    }
}
