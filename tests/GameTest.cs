/*
 * Gives each test its own temporary save folder through GAME_DATA_PATH, resets StandIn and sets
 * the English locale before the test body runs. Dispose deletes the folder. Static helpers read
 * scene text, object presence, StandIn's log and its errors.
 */
using System;
using System.IO;
using System.Linq;
using TMPro;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Each test gets its own save folder and a fresh stand-in.</summary>
public abstract class GameTest : IDisposable
{
    protected readonly string DataPath = Path.Combine(Path.GetTempPath(), "arena-test-" + Guid.NewGuid().ToString("N"));

    protected GameTest()
    {
        // Environment variables are process-wide, which is why test parallelization is turned off
        // for the assembly.
        Environment.SetEnvironmentVariable("GAME_DATA_PATH", DataPath);
        StandIn.Reset();
        ZentaBex.TranslationService.SetLocale("en");
    }

    public void Dispose()
    {
        if (Directory.Exists(DataPath)) Directory.Delete(DataPath, true);
    }

    protected static string Text(string path) { return Host.Find(path).GetComponent<TextMeshProUGUI>().text; }

    protected static bool Active(string path) { return Host.Find(path) != null; }

    protected static bool Logged(string text) { return StandIn.Log.Any(l => l.Contains(text)); }

    protected static void NoErrors() { Assert.Empty(StandIn.Errors); }
}
