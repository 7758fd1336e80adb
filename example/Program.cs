// The host: Unity itself loads these scripts and is not rebuilt. This program does its part and no
// more: it registers the scenes (Scenes.cs), loads mainMenu, then runs frames and feeds input from
// the commands it reads, one a line.
using System;
using System.Globalization;
using System.IO;
using UnityEngine;

/// <summary>
/// Reads the options, starts the host, then passes each command line to Host.Run until input ends
/// or the engine asks to quit.
/// </summary>
public static class Program
{
    public static int Main(string[] args)
    {
        int width = 640, height = 960;
        // The test i + 1 < args.Length keeps args[i + 1] in range, so a flag in the last place has
        // no value and is skipped.
        for (int i = 0; i + 1 < args.Length; i++)
        {
            if (args[i] == "--seed")
            {
                // The seed is applied before Host.Start, so it is already set when the first scene
                // loads.
                EngineHost.Seed(int.Parse(args[i + 1], CultureInfo.InvariantCulture));
            }
            else if (args[i] == "--screen")
            {
                // The value must have the form WxH: 720x1280 gives width 720 and height 1280.
                string[] size = args[i + 1].Split('x');
                width = int.Parse(size[0], CultureInfo.InvariantCulture);
                height = int.Parse(size[1], CultureInfo.InvariantCulture);
            }
        }
        Host.Start(width, height);
        string line;
        // A quit raised during a command ends the loop before the next line is read.
        while (!EngineHost.QuitRequested && (line = Console.ReadLine()) != null)
        {
            // Everything from '#' on is dropped, so "wait 1 # settle" runs "wait 1"; a line left
            // blank is skipped with no echo.
            int comment = line.IndexOf('#');
            line = (comment >= 0 ? line.Substring(0, comment) : line).Trim();
            if (line.Length > 0)
            {
                // The echo before any output lets a transcript pair each reply with its command.
                Console.WriteLine("> " + line);
                Host.Run(line, Console.Out);
                Console.Out.Flush();
            }
        }
        return 0;
    }
}

/// <summary>The typed commands (README lists them).</summary>
public static class Host
{
    const int FramesPerSecond = 60;

    /// <summary>
    /// Sets the screen size and a fixed frame time, registers the scene builders, then loads
    /// mainMenu and runs one frame on it.
    /// </summary>
    public static void Start(int width, int height)
    {
        EngineHost.SetScreen(width, height);
        EngineHost.DeltaTime = 1.0f / FramesPerSecond;
        Scenes.Register();
        EngineHost.LoadScene("mainMenu");
        EngineHost.Frame();
    }

    public static void Run(string line, TextWriter output)
    {
        // Run only gets non-empty trimmed lines, so words[0] exists; rest keeps any spaces inside
        // it, which lets scene and click take names with spaces.
        string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        string rest = line.Substring(words[0].Length).Trim();
        switch (words[0])
        {
            case "scene":
                EngineHost.LoadScene(rest);
                EngineHost.Frame();
                break;
            case "wait":
                // "wait 0.5" gives Math.Round(0.5 * 60) = 30 frames; the loop stops early if a
                // frame asks to quit.
                int frames = (int)Math.Round(double.Parse(rest, CultureInfo.InvariantCulture) * FramesPerSecond);
                for (int i = 0; i < frames && !EngineHost.QuitRequested; i++)
                {
                    EngineHost.Frame();
                }
                break;
            case "click":
                // GameObject.Find sees only active objects, so a button on an inactive panel
                // reports "no active object".
                GameObject button = GameObject.Find(rest);
                if (null == button)
                {
                    output.WriteLine("no active object " + rest);
                    return;
                }
                // SendMessage calls OnClick on every component of the object that has one; the
                // single frame after it lets the result take effect.
                button.SendMessage("OnClick");
                EngineHost.Frame();
                break;
            case "tap":
                // Screen coordinates in pixels, parsed with the invariant culture so that 12.5
                // reads the same on every system.
                Tap(Number(words[1]), Number(words[2]));
                break;
            case "cell":
                Vector3 cell = CellPoint(words[1], words[2]);
                Tap(cell.x, cell.y);
                break;
            case "swap":
                // Two separate taps of three frames each, one after the other.
                Vector3 first = CellPoint(words[1], words[2]);
                Vector3 second = CellPoint(words[3], words[4]);
                Tap(first.x, first.y);
                Tap(second.x, second.y);
                break;
            case "drag":
                Vector3 from = CellPoint(words[1], words[2]);
                Vector3 to = CellPoint(words[3], words[4]);
                // Press at from, move to to while held, release at to: three frames in all, where
                // swap uses six.
                Mouse(from, true, true, false);
                Mouse(to, false, true, false);
                Mouse(to, false, false, true);
                break;
            case "key":
                // Enum.Parse needs an exact KeyCode name such as Escape and throws on an unknown
                // one.
                EngineHost.PressKey((KeyCode)Enum.Parse(typeof(KeyCode), rest));
                EngineHost.Frame();
                break;
            case "type":
                // Only the first UIInput found gets the text, and no frame is run here.
                UIInput[] inputs = UnityEngine.Object.FindObjectsOfType<UIInput>();
                if (inputs.Length > 0)
                {
                    inputs[0].text = rest;
                }
                break;
            case "board":
                Board(output);
                break;
            case "show":
                Show(output);
                break;
            default:
                output.WriteLine("unknown command " + words[0]);
                break;
        }
    }

    static float Number(string word)
    {
        return float.Parse(word, CultureInfo.InvariantCulture);
    }

    static void Mouse(Vector3 at, bool down, bool held, bool up)
    {
        EngineHost.SetMouse(at.x, at.y, down, held, up);
        EngineHost.Frame();
    }

    /// <summary>Fire1 down one frame, held the next, up the third.</summary>
    static void Tap(float x, float y)
    {
        Vector3 at = new Vector3(x, y, 0);
        Mouse(at, true, true, false);
        Mouse(at, false, true, false);
        Mouse(at, false, false, true);
    }

    /// <summary>The screen point of the piece (or, without one, the frame) in cell x, y.</summary>
    static Vector3 CellPoint(string x, string y)
    {
        GridCell cell = BunTableController.Instance.GetCellByXy(int.Parse(x, CultureInfo.InvariantCulture), int.Parse(y, CultureInfo.InvariantCulture));
        // Uses the piece when the cell has one, else its frame, and projects its world position
        // through the game camera into the screen pixels that Tap takes.
        Transform piece = null != cell.Bun ? cell.Bun.transform : cell.Frame.transform;
        return GameLevelController.Instance.GameCamera.WorldToScreenPoint(piece.position);
    }

    static void Board(TextWriter output)
    {
        if (null == BunTableController.Instance)
        {
            output.WriteLine("no board");
            return;
        }
        // Rows print from the highest y down, so row y = 0 is the last line.
        for (int y = BunTableController.normalGridRowCount - 1; y >= 0; y--)
        {
            string row = string.Empty;
            for (int x = 0; x < BunTableController.Instance.normalGridColumnCount; x++)
            {
                GridCell cell = BunTableController.Instance.GetCellByXy(x, y);
                // Colour 0 prints A and colour 2 prints C; a piece cycling as a bomb or carrying
                // an effect prints in lower case, so a Cross piece of colour 1 shows 'b'.
                char letter = cell.BunType == BunColour.BunTypeUnknown ? '.' : (char)('A' + (int)cell.BunType);
                bool special = null != cell.Bun && (cell.Bun.IsRandType || cell.Bun.Effect != BunEffect.Normal);
                row += special ? char.ToLowerInvariant(letter) : letter;
            }
            output.WriteLine(row);
        }
    }

    static void Show(TextWriter output)
    {
        output.WriteLine("scene " + Application.loadedLevelName + " status " + LoadingController.gameStatus);
        foreach (UILabel label in UnityEngine.Object.FindObjectsOfType<UILabel>())
        {
            // Newlines are escaped so that each label stays on one output line.
            output.WriteLine(label.name + "=" + label.text.Replace("\n", "\\n"));
        }
        foreach (UISlider slider in UnityEngine.Object.FindObjectsOfType<UISlider>())
        {
            // F2 with the invariant culture prints 0.5 as 0.50.
            output.WriteLine(slider.name + "=" + slider.sliderValue.ToString("F2", CultureInfo.InvariantCulture));
        }
        foreach (Camera cam in UnityEngine.Object.FindObjectsOfType<Camera>())
        {
            // The format 0.## drops trailing zeros, so 60 prints as 60 and 33.333 as 33.33.
            output.WriteLine(string.Format(CultureInfo.InvariantCulture, "camera {0} fov={1:0.##} z={2:0.##}",
                cam.name, cam.fieldOfView, cam.transform.position.z));
        }
    }
}
