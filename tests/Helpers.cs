using System;
using System.Globalization;
using System.IO;
using System.Linq;
using UnityEngine;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

static class Helpers {
    /// <summary>A fresh engine and an empty data folder.</summary>
    public static string NewEngine() {
        Engine.Reset();
        var dir = Path.Combine(Path.GetTempPath(), "reader-tests-" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(dir);
        Application.persistentDataPath = dir;
        return dir;
    }

    public static GameObject Inactive(string name, params Type[] types) {
        var go = new GameObject(name);
        go.SetActive(false);
        foreach (var t in types) go.AddComponent(t);
        return go;
    }

    /// <summary>Starts the player on a phone set to a language; returns the splash's printout.</summary>
    public static string Launch(string culture, string data = null) {
        CultureInfo.CurrentUICulture = new CultureInfo(culture);
        return Program.Boot(data ?? NewEngine());
    }

    public static GameData Game => UnityEngine.Object.FindObjectOfType<GameData>();

    public static int PageNum => Game.Settings.BookState.items.Single().currentPageNum;

    /// <summary>The printed text lines of the pages on screen.</summary>
    public static string[] PageLines(string screen) {
        return screen.Split('\n').Where(l => l.StartsWith("  ") && !l.StartsWith("  [") && !l.StartsWith("  text")).Select(l => l.Substring(l.IndexOf(' ', 2) + 1).TrimEnd('\r')).ToArray();
    }
}
