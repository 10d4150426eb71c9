using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Xunit;

// The engine stand-in is one static world: tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// A fresh engine world on a data folder of the test's own, as the start lays it out.
/// </summary>
static class World
{
    public static readonly List<string> Logs = new List<string>();

    static World()
    {
        Application.logMessageReceived += (message, stack, type) => Logs.Add(message);
    }

    /// <summary>Resets the engine and points persistentDataPath at a new empty folder.</summary>
    public static void New(RuntimePlatform platform = RuntimePlatform.WindowsPlayer)
    {
        Engine.Reset();
        Logs.Clear();
        Application.platform = platform;
        Application.persistentDataPath = Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(DataDir);
    }

    public static string DataDir
    {
        get { return Application.persistentDataPath + "/data_" + Utility.Instance.GetPlatformFolder(Application.platform) + "/"; }
    }

    /// <summary>Writes a bundle file (the stand-in's text format) under asset/.</summary>
    public static void Bundle(string bundleName, params string[] lines)
    {
        string path = DataDir + "asset/" + bundleName;
        Directory.CreateDirectory(Path.GetDirectoryName(path));
        File.WriteAllText(path, string.Join("\n", lines));
    }

    /// <summary>Writes the manifest bundle: each line "bundle: dependencies".</summary>
    public static void Manifest(params string[] lines)
    {
        List<string> all = new List<string> { "asset AssetBundleManifest AssetBundleManifest" };
        all.AddRange(lines);
        Bundle("asset", all.ToArray());
    }

    /// <summary>Starts GameApp as the start does and runs frames until Root has called back.</summary>
    public static GameApp StartApp(Script script = null)
    {
        GameObject app = new GameObject("GameApp");
        app.AddComponent<GameApp>();
        ReadyScript ready = script == null ? new ReadyScript() : null;
        GameApp.Instance.SetScript(script ?? ready);
        if (ready != null)
            Assert.True(Engine.RunUntil(() => ready.Started, 30), "Root never called back");
        return GameApp.Instance;
    }

    public static void Frames(int count)
    {
        for (int i = 0; i < count; i++) Engine.Frame();
    }
}

/// <summary>A script layer that only notes when Root starts it.</summary>
class ReadyScript : Script
{
    public bool Started;
    public override void Init(Action onCompleted)
    {
        Started = true;
        base.Init(onCompleted);
    }
}
