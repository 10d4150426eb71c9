/*
 * Drives AssetManager through the test world: each test resets the world, writes a manifest and
 * bundle files, starts the app, queues loads and pumps frames with Engine.RunUntil until the
 * callbacks fire. The loads run as one queue, a job at a time, so callbacks come in call order,
 * and a failing job does not stall the jobs behind it. Whether a bundle is still loaded is read
 * from whether Application.LoadLevelAdditiveAsync returns an operation for a scene that bundle
 * holds.
 */
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Xunit;

public class AssetLoadingTests
{
    [Fact]
    public void LoadBundleAsyncHandsBackThePrefabAfterItsDependencyAndUnloadsBoth()
    {
        World.New();
        World.Manifest("car/npccar/car_a: effect/common");
        World.Bundle("effect/common", "scene CommonFx");
        World.Bundle("car/npccar/car_a", "asset Car_A GameObject");
        World.StartApp();

        LoadObjectResult got = null;
        bool dependencyLoaded = false;
        // The path is given in mixed case while the bundle was written lower-case; the load still
        // finds it.
        Root.Instance.AssetMgr.LoadBundleAsync("Car/NPCCar/Car_A", r =>
        {
            got = r;
            // Asked inside the callback, a non-null operation shows the dependency's scene is
            // still loadable at that moment; the same call after the callback must give null, once
            // both bundles are unloaded.
            dependencyLoaded = Application.LoadLevelAdditiveAsync("CommonFx") != null;
        }, "state");
        Assert.True(Engine.RunUntil(() => got != null, 30));

        // Code 0 is success, and the third argument given to the load comes back as AsyncState.
        Assert.Equal(new object[] { 0, "state", "Car_A" }, new object[] { got.ResponseCode, got.AsyncState, got.Obj.name });
        Assert.True(dependencyLoaded);
        Assert.Null(Application.LoadLevelAdditiveAsync("CommonFx"));
    }

    [Fact]
    public void LoadSceneAsyncAddsTheScenesRootAndUnloadsItsBundle()
    {
        World.New();
        World.Manifest();
        World.Bundle("scene/area01", "scene Area01");
        World.StartApp();

        LoadSceneResult got = null;
        Root.Instance.AssetMgr.LoadSceneAsync("Scene/Area01", true, r => got = r, 7);
        Assert.True(Engine.RunUntil(() => got != null, 30));

        Assert.Equal(new object[] { "Area01", 7 }, new object[] { got.SceneName, got.AsyncState });
        Assert.NotNull(GameObject.Find("Area01"));
        Assert.Null(Application.LoadLevelAdditiveAsync("Area01"));
    }

    [Fact]
    public void ASceneWhoseBundleFailsCallsBackWithCode1AndUnloadsItsDependency()
    {
        World.New();
        World.Manifest("scene/area02: effect/common");
        World.Bundle("effect/common", "scene CommonFx");
        // Area02 has no bundle file but does have a dependency, and Area03's file is not a bundle;
        // both must call back with 1, and the dependency must not stay loaded.
        World.Bundle("scene/area03", "not a bundle");
        World.Bundle("scene/area01", "scene Area01");
        World.StartApp();

        List<int> codes = new List<int>();
        foreach (string area in new[] { "Area02", "Area03", "Area01" })
            Root.Instance.AssetMgr.LoadSceneAsync("Scene/" + area, true, r => codes.Add(r.ResponseCode), null);
        Assert.True(Engine.RunUntil(() => codes.Count == 3, 60));

        Assert.Equal(new[] { 1, 1, 0 }, codes);
        Assert.NotNull(GameObject.Find("Area01"));
        Assert.Null(Application.LoadLevelAdditiveAsync("CommonFx"));
    }

    [Fact]
    public void WwwResourcesAndBundleJobsRunOneAtATimeInCallOrder()
    {
        World.New();
        World.Manifest();
        World.Bundle("fx/spark", "asset Spark GameObject");
        // Pointing dataPath at the writable folder puts the Resources/UI/Logo file written next
        // where the resources load is expected to read it.
        Application.dataPath = Application.persistentDataPath;
        Directory.CreateDirectory(Application.dataPath + "/Resources/UI");
        File.WriteAllText(Application.dataPath + "/Resources/UI/Logo", "asset Logo GameObject");
        File.WriteAllText(World.DataDir + "note.txt", "hello");
        World.StartApp();

        AssetManager mgr = Root.Instance.AssetMgr;
        List<string> order = new List<string>();
        string text = null;
        Object logo = null;
        mgr.LoadBundleAsync("Fx/Spark", r => order.Add(r.Id), null);
        mgr.LoadWWWAsync("note", Utility.Instance.AppDataUrl + "note.txt", r => { order.Add(r.Id); text = r.Www.text; }, null);
        AsyncRequest last = mgr.LoadResourcesAsync("UI/Logo", r => { order.Add(r.Id); logo = r.Obj; }, null);
        // Two frames are too few for even the first job to finish, so none may have called back
        // yet.
        World.Frames(2);
        Assert.Empty(order);
        Assert.True(Engine.RunUntil(() => last.IsDone, 30));

        Assert.Equal(new[] { "Fx/Spark", "note", "UI/Logo" }, order);
        Assert.Equal("hello", text);
        Assert.Equal("Logo", logo.name);
    }

    [Fact]
    public void ATaskListIsDoneOnceEveryQueuedTaskHasRun()
    {
        World.New();
        TaskManager tasks = new TaskManager();
        List<int> ran = new List<int>();
        // n copies i on each pass; a lambda capturing the loop variable itself would see 2 in both
        // tasks once the loop ends.
        for (int i = 0; i < 2; i++) { int n = i; tasks.AddTask(new CallbackTask { CallbackHander = () => ran.Add(n) }); }
        tasks.Start();
        for (int i = 0; i < 10 && !tasks.Request.IsDone; i++) tasks.Update();

        Assert.True(tasks.Request.IsDone);
        Assert.Equal(new object[] { 1f, 0, 1 }, new object[] { tasks.Request.Progress, ran[0], ran[1] });
    }

    [Fact]
    public void StopAllTaskDropsTheQueueAndLaterJobsStillRun()
    {
        World.New();
        World.Manifest();
        World.Bundle("fx/spark", "asset Spark GameObject");
        World.StartApp();

        AssetManager mgr = Root.Instance.AssetMgr;
        List<string> done = new List<string>();
        mgr.LoadBundleAsync("Fx/Spark", r => done.Add("dropped"), null);
        mgr.LoadBundleAsync("Fx/Spark", r => done.Add("dropped"), null);
        // Both queued loads are dropped before either runs, so twenty frames later neither has
        // called back.
        mgr.StopAllTask();
        World.Frames(20);
        Assert.Empty(done);

        mgr.LoadBundleAsync("Fx/Spark", r => done.Add(r.Obj.name), null);
        Assert.True(Engine.RunUntil(() => done.Count > 0, 30));
        Assert.Equal(new[] { "Spark" }, done);
    }

    [Fact]
    public void AMissingBundleCallsBackWithCode1AndTheQueueGoesOn()
    {
        World.New();
        // fx/missing has no bundle file, so its download failure is logged, yet Fx/Spark still
        // loads; Fx/Nothing, with neither an entry nor a file, fails with code 1 and no object.
        World.Manifest("fx/spark: fx/missing");
        World.Bundle("fx/spark", "asset Spark GameObject");
        World.StartApp();

        List<LoadObjectResult> got = new List<LoadObjectResult>();
        Root.Instance.AssetMgr.LoadBundleAsync("Fx/Nothing", r => got.Add(r), null);
        Root.Instance.AssetMgr.LoadBundleAsync("Fx/Spark", r => got.Add(r), null);
        Assert.True(Engine.RunUntil(() => got.Count == 2, 60));

        Assert.Equal(new object[] { 1, null }, new object[] { got[0].ResponseCode, got[0].Obj });
        Assert.Equal("Spark", got[1].Obj.name);
        Assert.Contains(World.Logs, l => l.StartsWith("Error: Download : [file://") && l.Contains("/asset/fx/nothing] failed"));
        Assert.Contains(World.Logs, l => l.Contains("/asset/fx/missing] failed"));
        Assert.DoesNotContain(World.Logs, l => l.StartsWith("Exception"));
    }
}
