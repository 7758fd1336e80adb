using System;
using System.IO;
using UnityEngine;
using Xunit;

// The engine stand-in keeps static state, so the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Each test gets a fresh engine, a fixed seed and its own empty persistent data folder.</summary>
public abstract class EngineTest : IDisposable
{
    protected readonly string dataPath = Path.Combine(Path.GetTempPath(), "match3-tests", Guid.NewGuid().ToString("N"));

    protected EngineTest()
    {
        Environment.SetEnvironmentVariable("PERSISTENT_DATA_PATH", dataPath);
        EngineHost.Reset();
        EngineHost.Seed(7);
        LoadingController.gameStatus = PlayStatus.loading;
        LoadingController.paramInt = 0;
        LoadingController.level = 0;
        LoadingController.score = 10;
    }

    public void Dispose()
    {
        EngineHost.Reset();
        if (Directory.Exists(dataPath))
        {
            Directory.Delete(dataPath, true);
        }
    }

    /// <summary>Starts the host at the main menu.</summary>
    protected void StartHost(int width = 640, int height = 960)
    {
        Host.Start(width, height);
    }

    /// <summary>Runs host commands as typed; returns what they print.</summary>
    protected string Run(params string[] commands)
    {
        StringWriter output = new StringWriter();
        foreach (string command in commands)
        {
            Host.Run(command, output);
        }
        return output.ToString();
    }

    protected static string Scene
    {
        get { return Application.loadedLevelName; }
    }

    /// <summary>The rows the host's board command printed, top row first.</summary>
    protected static string[] Rows(string printed)
    {
        return printed.Replace("\r", "").Split('\n', StringSplitOptions.RemoveEmptyEntries);
    }

    protected static bool HasLineOfThree(string[] rows)
    {
        for (int y = 0; y < rows.Length; y++)
        {
            for (int x = 0; x < rows[y].Length; x++)
            {
                char c = rows[y][x];
                if ((x >= 2 && rows[y][x - 1] == c && rows[y][x - 2] == c) || (y >= 2 && rows[y - 1][x] == c && rows[y - 2][x] == c))
                {
                    return true;
                }
            }
        }
        return false;
    }
}
