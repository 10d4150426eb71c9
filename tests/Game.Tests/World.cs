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

    /// <summary>
    /// Bundle lines of a straight raceway at path root (its parent is the block): a MileageRuler
    /// on x = 0 and a "Lane n" at each given x, each curve running from z = 0 to z = length; the
    /// optional brace values go to the RacewayObject and to each BezierCurveObject.
    /// </summary>
    public static List<string> Raceway(string root, float length, float[] laneX, string racewayValues = "", string curveValues = "")
    {
        List<string> lines = new List<string> { root + " 0,0,0 RacewayObject" + racewayValues };
        for (int i = -1; i < laneX.Length; i++)
        {
            string c = "\"" + root + "/" + (i < 0 ? "MileageRuler" : "Lane " + i);
            lines.Add(c + "\" " + (i < 0 ? 0 : laneX[i]) + ",0,0 LaneObject");
            lines.Add(c + "/Curve\" 0,0,0 BezierCurveObject" + curveValues);
            lines.Add(c + "/Curve/Anchor 0/Control 1\" 0,0," + length / 3);
            lines.Add(c + "/Curve/Anchor 1\" 0,0," + length);
            lines.Add(c + "/Curve/Anchor 1/Control 0\" 0,0," + -length / 3);
        }
        return lines;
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
