/*
 * Tests coin placement and pickup on RaceFixture's three-block track: PickUpManager's pooled coin
 * cars, CoinManager's pooled coin objects, and CareerManager missions judged alongside
 * PlayManager. Track rebuilds the race world, adds the coin and coin-star bundles and returns the
 * started player car, which drives lane 1. Each test resets a manager, inits it with a callback
 * for the full pool, hooks its Update into the frame through ScriptCalls.Tick, sets lane odds with
 * UpdateSetting and then calls Start.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

public class PickUpTests
{
    /// <summary>The coin prefab (a car root whose first child is "Coin", its data prebuilt) and the player's coin-star effect pool
    /// (one effect, so a coin after the first needs it back in the pool).</summary>
    static GameCar Track()
    {
        RaceFixture.Track();
        // The FX_Coin root carries the collider and Animator, the mesh sits on the Coin child, and
        // a BodyMesh/ChassisMesh/FX_Coin node is added as well.
        World.Bundle("effect/fx_coin", "asset FX_Coin GameObject", ". 0,0,0 BoxCollider{size=1,2,1} Animator", "Coin 0,0.5,0 MeshRenderer",
            "BodyMesh/ChassisMesh/FX_Coin 0,0,0");
        World.Bundle("effect/fx_coinstar", "asset FX_CoinStar GameObject", ". 0,0,0 FxObj ParticleSystem");
        GameCar player = RaceFixture.Player();
        player.Info.Setting.FX.CoinStar = "FX_CoinStar";
        PoolManager.CreatePool("Effect/FX_CoinStar", 1, () => { });
        return player;
    }

    [Fact]
    public void CoinsSpawnAheadUnderDP_PickUpAreCulledBehindAndPickedUpThroughCarRule()
    {
        GameCar player = Track();
        int picked = 0;
        // Counts each pickup that the player's state manager reports.
        player.StateMgr.PickUpCoinHander += () => picked++;
        bool ready = false;
        PickUpManager.Instance.Reset();
        PickUpManager.Instance.Init(() => ready = true);
        GameApp.Instance.gameObject.AddComponent<ScriptCalls>().Tick = () => PickUpManager.Instance.Update();
        Assert.True(Engine.RunUntil(() => ready, 300), "the coin pool never filled");
        // The pool holds 10 coins, the first parented under GameApp/DP_PickUp.
        Assert.Equal(10, PickUpManager.Instance.CacheCoins.Count);
        Assert.Equal(GameObject.Find("GameApp/DP_PickUp").transform, PickUpManager.Instance.CacheCoins[0].CarObj.CarRootObj.parent);

        // Every coin goes to lane 0 while the player drives lane 1, so coins are passed, not
        // picked.
        PickUpManager.Instance.UpdateSetting(new PickUpSpawnSetting { PassMileage = 500, Lane0Prob = 1, Lane1Prob = 0, Lane2Prob = 0 });
        PickUpManager.Instance.Start();
        World.Frames(5);
        Assert.NotEmpty(PickUpManager.Instance._createdPickUps);
        GameCar first = PickUpManager.Instance._createdPickUps[0];
        Assert.Equal(0, first.Info.Status.LaneIndex);
        // The coin appears 50 to 200 m ahead of the player.
        Assert.InRange(player.RequestDistance(first), 50, 200);
        Assert.True(Engine.RunUntil(() => PickUpManager.Instance.CacheCoins.Contains(first), 600), "a coin passed was never culled");
        Assert.Equal(0, picked);

        // Lane 1 is the player's lane, so a coin is reached and picked.
        PickUpManager.Instance.UpdateSetting(new PickUpSpawnSetting { PassMileage = 500, Lane0Prob = 0, Lane1Prob = 1, Lane2Prob = 0 });
        Assert.True(Engine.RunUntil(() => picked > 0, 900), "no coin was picked up");
        Assert.Equal(picked, player.CStatus.Pickups);
        // Each coin is either cached or placed, so the 10 are neither lost nor doubled.
        Assert.Equal(10, PickUpManager.Instance.CacheCoins.Count + PickUpManager.Instance._createdPickUps.Count);
        Assert.Empty(World.Logs.FindAll(l => l.Contains("Exception")));

        // After Reset and Init nothing is put down before the next Start.
        ready = false;
        PickUpManager.Instance.Reset();
        PickUpManager.Instance.Init(() => ready = true);
        Assert.True(Engine.RunUntil(() => ready, 300), "the coin pool never filled");
        World.Frames(300);
        Assert.Empty(PickUpManager.Instance._createdPickUps);
    }

    [Fact]
    public void CoinManagerSpawnsItsPooledCoinsAheadOnTheirLanes()
    {
        GameCar player = Track();
        bool ready = false;
        CoinManager.Instance.Reset();
        CoinManager.Instance.Init(() => ready = true);
        GameApp.Instance.gameObject.AddComponent<ScriptCalls>().Tick = () => CoinManager.Instance.Update();
        Assert.True(Engine.RunUntil(() => ready, 30), "the coin pool never filled");
        // PassMileage 300, with all odds on lane 2.
        CoinManager.Instance.UpdateSetting(new PickUpSpawnSetting { PassMileage = 300, Lane0Prob = 0, Lane1Prob = 0, Lane2Prob = 1 });
        CoinManager.Instance.Start();
        World.Frames(10);

        Assert.True(CoinManager.Instance._createdCoins.Count > 1, "the spawn queue stopped at its first coin");
        foreach (GameObject coin in CoinManager.Instance._createdCoins)
        {
            // Each coin lies 20 to 200 m along z and at x = 3 to two decimal places.
            Assert.InRange(coin.transform.position.z, 20, 200);
            Assert.Equal(3f, coin.transform.position.x, 2);
        }

        // Near the end of a raceway, points past the end of the next one are skipped; coins go on
        // to the third raceway once the player moves up.
        RacewayObject third = player.Info.Status.CurRacewayObj.NextRacewayObject.NextRacewayObject;
        // 300 frames move the player far enough for coins to be parented to the third raceway.
        World.Frames(300);
        Assert.Contains(CoinManager.Instance._createdCoins, c => c.transform.parent == third.transform);
        Assert.Empty(World.Logs.FindAll(l => l.Contains("Exception")));
    }

    [Fact]
    public void ACareerMissionIsMetByItsCountOrAtTheFinishLineAndQueuesOneWin()
    {
        GameCar player = Track();
        List<PlayManager.PlayTaskType> results = new List<PlayManager.PlayTaskType>();
        List<int> progress = new List<int>();
        // A countdown race without a terminal gate and with one pass point; the handlers below
        // record results and ignore the settlement dialog.
        PlayManager.Instance.Init(PlayManager.PlayMode.Countdown_NoCheck_NoTerminal, 60, new List<PassPointInfo> { new PassPointInfo { CountDownRadio = 1 } }, player, null);
        PlayManager.Instance.PlayResultHander = t => results.Add(t);
        PlayManager.Instance.ShowSettlementDlgHander = t => { };
        // Collect 2 coins for a bonus of 30.
        CareerManager.MissionInfo mission = new CareerManager.MissionInfo { Type = PlayManager.SettlementType.CollectCoins, Goal = 2, Bonus = 30 };
        CareerManager.Instance.Init(1, mission, player);
        CareerManager.Instance.MissionProgressChangedHander = n => progress.Add(n);
        bool completed = false, bonus = false;
        CareerManager.Instance.MissionResultHander = (m, b) => { completed = m; bonus = b; };
        PlayManager.Instance.Start();
        CareerManager.Instance.Start();
        bool ready = false;
        PickUpManager.Instance.Reset();
        PickUpManager.Instance.Init(() => ready = true);
        // Each frame updates both coin spawning and the race rules.
        GameApp.Instance.gameObject.AddComponent<ScriptCalls>().Tick = () => { PickUpManager.Instance.Update(); PlayManager.Instance.Update(); };
        Assert.True(Engine.RunUntil(() => ready, 300), "the coin pool never filled");
        // Lane 1 is the player's lane, so coins come straight at it.
        PickUpManager.Instance.UpdateSetting(new PickUpSpawnSetting { PassMileage = 250, Lane0Prob = 0, Lane1Prob = 1, Lane2Prob = 0 });
        PickUpManager.Instance.Start();

        // One coin is short of the goal of 2, so the mission is not met yet.
        Assert.True(Engine.RunUntil(() => player.CStatus.Pickups == 1, 600), "no coin was picked up");
        Assert.False(completed);
        Assert.True(Engine.RunUntil(() => player.CStatus.Pickups == 3, 900), "the coins after the goal were not picked up");
        // Progress is reported for each coin, the third past the goal too, yet the result comes
        // once and queues a single Win.
        Assert.Equal(new[] { 1, 2, 3 }, progress);
        Assert.True(completed);
        Assert.True(bonus);
        Assert.Equal(new[] { PlayManager.PlayTaskType.Win }, results);

        // At the finish line a mileage mission is met and queues the Win; a coin mission short of
        // its goal is not met, earns no bonus and queues nothing. The race clock stops there: no
        // time-out follows.
        CareerManager.Instance.UnInit();
        // With Bonus 0 the bonus flag is still expected to follow completed.
        mission.Bonus = 0;
        foreach (PlayManager.SettlementType type in new[] { PlayManager.SettlementType.TotalMileage, PlayManager.SettlementType.CollectCoins })
        {
            // Race builds a new terminal-mode race and returns its player, so the result handler
            // is set again afterwards.
            player = RaceTests.Race(PlayManager.PlayMode.Countdown_NoCheck_Terminal, 15, RaceTests.Points());
            results.Clear();
            PlayManager.Instance.PlayResultHander = t => results.Add(t);
            mission.Type = type;
            CareerManager.Instance.Init(2, mission, player);
            CareerManager.Instance.Start();
            bool reported = false;
            // Replaced after Start so that reported marks when a result arrives.
            CareerManager.Instance.MissionResultHander = (m, b) => { completed = m; bonus = b; reported = true; };
            RaceTests.Course(player);
            Assert.True(Engine.RunUntil(() => reported, 900), "the terminal gate was never passed");
            World.Frames(900);
            // Only the mileage mission counts as met.
            Assert.Equal(type == PlayManager.SettlementType.TotalMileage, completed);
            Assert.Equal(completed, bonus);
            Assert.Equal(completed ? new[] { PlayManager.PlayTaskType.Win } : new PlayManager.PlayTaskType[0], results);
            Assert.False(PlayManager.Instance.HasFailed);
            // UnInit comes before the next type's Init.
            CareerManager.Instance.UnInit();
        }
    }
}
