/*
 * Checks start-up of the game app in a test world. With a manifest, the ready script starts some
 * frames after StartApp rather than at once, and the asset manager then answers dependency
 * queries. Without one, the loader's download error is logged, the script never starts and
 * dependencies are null.
 */
using UnityEngine;
using Xunit;

public class AppStartTests
{
    [Fact]
    public void GameAppLoadsTheManifestAndRootCallsBack()
    {
        World.New();
        World.Manifest("car/npccar/car_a: effect/common", "effect/common:");
        ReadyScript script = new ReadyScript();
        World.StartApp(script);

        Assert.False(script.Started);
        Assert.True(Engine.RunUntil(() => script.Started, 30));
        Assert.Equal(new[] { "effect/common" }, Root.Instance.AssetMgr.GetAssetDependencies("car/npccar/car_a"));
    }

    [Fact]
    public void AMissingManifestLogsTheLoadersErrorAndNeverCallsBack()
    {
        World.New();
        ReadyScript script = new ReadyScript();
        World.StartApp(script);
        World.Frames(30);

        Assert.False(script.Started);
        Assert.Contains(World.Logs, l => l.StartsWith("Error: Download : [file://") && l.Contains("/asset/asset] failed"));
        Assert.Null(Root.Instance.AssetMgr.GetAssetDependencies("car/npccar/car_a"));
    }
}
