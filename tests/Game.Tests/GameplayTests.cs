/*
 * Play tests for the player car, traffic and collisions, run on a fixture track by stepping frames
 * and pressing simulated keys. Key, Hit, Started and Rules are shared helpers: Hit sets up a
 * player and a traffic car, then runs until RuleManager holds exactly one collision rule. Rules
 * counts those rules by reading a private list through reflection. The tests check state ids,
 * lanes, engine pitch, drift, scene-setting markers, traffic pooling and recycling, and what each
 * kind of hit does to lives, lanes and the car that was hit.
 */
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using Xunit;

public class GameplayTests
{
    /// <summary>
    /// Holds the key for exactly one frame, releases it, then runs the extra frames. With 0, the
    /// release happens but no further frame runs before the caller's next step.
    /// </summary>
    static void Key(KeyCode key, int frames)
    {
        Input.PressKey(key);
        World.Frames(1);
        Input.ReleaseKey(key);
        World.Frames(frames);
    }

    [Fact]
    public void ThePlayerDrivesAlongTheRacewayChangesLaneOnKeysAndFiresNOS()
    {
        RaceFixture.Track();
        GameCar player = RaceFixture.Player();
        // The engine's pitch follows the speed through each gear band, the one from 40 to 80 as well.
        World.Frames(1);
        Assert.InRange(player.Info.Status.Speed, 40, 80);
        // In the 40 to 80 band the pitch runs from 0.5 up: speed 60 gives 0.5 + 20/40 = 1.0. The
        // last argument compares to 3 decimal places.
        Assert.Equal(0.5f + (player.Info.Status.Speed - 40) / 40, player.GCAudio._engineSource.pitch, 3);
        GameCar ai = RaceFixture.Car(GameCar.ControllerType.AI3, 3, -20, false, 150);
        // Set before the 20 frames so that the later W press can start NOS.
        player.CurNOS.FillNOSTime = 1;
        World.Frames(20);

        Assert.Equal("CarRunState", player.StateMgr.CurStateId);
        Assert.InRange(player.Info.Status.Mileage, 20, 60);
        // Mileage grows while the car root stays at the origin.
        Assert.Equal(Vector3.zero, player.CarObj.CarRootObj.position);
        float speed = player.Info.Status.Speed;
        Assert.InRange(speed, 80, 120);
        // In the 80 to 120 band the pitch is centred on 100: speed 100 gives 1.0, and 120 gives
        // 1.5.
        Assert.Equal(1f + (speed - 100) / 40, player.GCAudio._engineSource.pitch, 3);

        // D takes the player from lane 1 to lane 2 through CarChangeLaneState, and A later brings
        // it back to lane 1.
        Key(KeyCode.D, 1);
        Assert.Equal("CarChangeLaneState", player.StateMgr.CurStateId);
        World.Frames(20);
        Assert.Equal(2, player.Info.Status.LaneIndex);
        Assert.Equal("CarRunState", player.StateMgr.CurStateId);
        Key(KeyCode.A, 20);
        Assert.Equal(1, player.Info.Status.LaneIndex);

        Key(KeyCode.W, 1);
        Assert.True(player.CurNOS.IsPlaying);
        Assert.True(player.GCAudio._turboLasting.isPlaying);
        // The AI3 car that started in lane 3, 20 behind, has moved into the player's lane 1, and
        // its handling reads 0.5.
        Assert.Equal(1, ai.Info.Status.LaneIndex);
        Assert.Equal(0.5f, ai.Info.Setting.Attr.Handling);

        // Out of lives, the race puts the player into rebirth: slow motion for 3 s of real time.
        player.CStatus.Life = 0;
        player.StateMgr.ChangeState("CarRebirthState");
        // Slow motion starts as soon as the state changes. After the return to CarRunState, the
        // time scale is back to 1 and the lives are back to 3.
        Assert.Equal(0.15f, Time.timeScale);
        Assert.True(Engine.RunUntil(() => player.StateMgr.CurStateId == "CarRunState", 100));
        Assert.Equal(1f, Time.timeScale);
        Assert.Equal(3, player.CStatus.Life);

        // Sent to its lane's hit point, the car goes there, respawns and runs on.
        RacewayObject raceway = player.Info.Status.CurRacewayObj;
        Transform hitPoints = Utility.Instance.CreateGameObject(raceway.transform, "HitPoints").transform;
        // Four hit points are all placed 5 forward, and the raceway's Init is called only after
        // they exist.
        for (int i = 0; i < 4; i++) Utility.Instance.CreateGameObject(hitPoints, "HitPoint" + i).transform.position = Vector3.forward * 5;
        raceway.Init();
        player.StateMgr.ChangeState(CarGoToHitPointState.ID);
        Assert.Equal(CarGoToHitPointState.ID, player.StateMgr.CurStateId);
        Assert.True(Engine.RunUntil(() => player.StateMgr.CurStateId == "CarRunState", 40));
        // A race that ends at the respawn keeps the car in its game-over stop.
        player.EventListener.ReSpawnHander = () => player.StateMgr.ChangeState(CarOverStopState.ID);
        player.StateMgr.ChangeState(CarGoToHitPointState.ID);
        Assert.True(Engine.RunUntil(() => player.StateMgr.CurStateId != CarGoToHitPointState.ID, 40));
        World.Frames(1);
        Assert.Equal(CarOverStopState.ID, player.StateMgr.CurStateId);
        Assert.Empty(World.Logs.FindAll(l => l.Contains("Exception")));
    }

    [Fact]
    public void APressOfAInThePerfectZoneDriftsLeftWithSkidMarksUntilTheDriftEndMarker()
    {
        RaceFixture.Track();
        GameCar player = RaceFixture.Player();
        // Drift markers as a track places them: colliders on the MarkPoint layer beside each other on the raceway.
        Transform marks = Utility.Instance.CreateGameObject(AreaManager.Instance.GetBlock(0).RacewayObj.transform, "Drift").transform;
        string[] names = { "L_DriftBegin", "L_DriftPrefectBegin", "L_DriftPrefectEnd", "L_DriftEnd" };
        for (int i = 0; i < names.Length; i++)
        {
            GameObject mark = Utility.Instance.CreateGameObject(marks, names[i]);
            // The markers sit at local z 60, 75, 90 and 105, so the perfect zone runs between 75
            // and 90.
            mark.transform.localPosition = new Vector3(0, 0, 60 + 15 * i);
            mark.AddComponent<BoxCollider>().size = new Vector3(20, 4, 1);
            mark.layer = LayerMask.NameToLayer("MarkPoint");
        }
        Assert.True(Engine.RunUntil(() => player.StateMgr.CurDriveState == CarStateManager.DriveState.DriftPrefect, 200));
        Assert.Equal("CarDriftState", player.StateMgr.CurStateId);

        // A is held through the whole drift and released only after the car is back in
        // CarRunState.
        Input.PressKey(KeyCode.A);
        World.Frames(2);
        Assert.Equal(Car.TurnResult.Perfect, player.StateMgr.DriftResult);
        Assert.True(player.Animator.AnimatorCom.GetBool("DriftLeft"));
        Assert.True(player.Effect_TyreSkidmark.IsOn);
        Assert.True(player.Info.Status.InfiniteLimit);

        Assert.True(Engine.RunUntil(() => player.StateMgr.CurStateId == "CarRunState", 200));
        Input.ReleaseKey(KeyCode.A);
        // After the car is back in CarRunState, the left-drift animator flag and the skid marks
        // are off, even before A was released.
        Assert.False(player.Animator.AnimatorCom.GetBool("DriftLeft"));
        Assert.False(player.Effect_TyreSkidmark.IsOn);
        Assert.Equal(CarStateManager.DriveState.Normal, player.StateMgr.CurDriveState);
        Assert.Empty(World.Logs.FindAll(l => l.Contains("Exception")));
    }

    [Fact]
    public void TheSceneSettingMarkerOnTheFirstBlockLoadsTheNextBlocksSetting()
    {
        RaceFixture.Track();
        GameCar player = RaceFixture.Player();
        string loaded = null;
        // The handler only records the setting's name, and the test waits until it is called.
        AreaManager.Instance.SceneSettingUpdateHander = (name, setting) => loaded = name;
        GameObject mark = Utility.Instance.CreateGameObject(AreaManager.Instance.GetBlock(0).RacewayObj.transform, "ChangeSceneSetting");
        mark.transform.localPosition = new Vector3(0, 0, 60);
        mark.AddComponent<BoxCollider>().size = new Vector3(20, 4, 1);
        mark.layer = LayerMask.NameToLayer("MarkPoint");
        Assert.True(Engine.RunUntil(() => loaded != null, 100));
        // The marker sits on block 0, yet the name passed to the handler is Area01_Road, per the
        // test name the next block's setting.
        Assert.Equal("Area01_Road", loaded);
        Assert.Empty(World.Logs.FindAll(l => l.Contains("Exception")));
    }

    [Fact]
    public void TrafficFillsItsPoolsSpawnsBothWaysAndRecyclesCarsThatFallBehind()
    {
        RaceFixture.Track();
        NPCCarManager npcs = NPCCarManager.Instance;
        // Six pool cars, with no AI, extended or double traffic, and traffic in both directions.
        npcs.PoolCars = 6;
        npcs.NpcAIPercentage = 0;
        npcs.PoolExtCars = 0;
        npcs.NpcExtPercentages.AddRange(new[] { 0.5f, 0.5f });
        npcs.NpcDoublePercentage = 0;
        npcs.NpcExtProb = 0;
        npcs.SpawnSetting.OneWay = false;
        List<string> none = new List<string>(), names = new List<string> { "Car_B" };
        bool ready = false;
        npcs.Init(RaceFixture.Setting(null, "NpcCar"), names, names, none, none, none, () => ready = true);
        Assert.True(Engine.RunUntil(() => ready, 300));
        // Init fills the pool before its callback: all 6 cars hang under NpcRoot.
        Assert.Equal(6, npcs.NpcRoot.childCount);

        RuleManager.Instance.Init();
        GameCar player = RaceFixture.Player(2, 20, 50);
        npcs.Start();
        World.Frames(3);
        List<GameCar> ahead = Started(player);
        List<GameCar> reverse = ahead.FindAll(c => c.Info.Status.Reverse);
        // Distances are rounded to tens: 148.7 / 10 = 14.87, which rounds to 15 and gives 150.
        // Same-way cars are expected near 100 and 150.
        Assert.Equal(new float[] { 100, 150 }, ahead.FindAll(c => !c.Info.Status.Reverse).ConvertAll(c => (float)System.Math.Round(player.RequestDistance(c) / 10) * 10));
        // Oncoming cars use lanes 0 and 1, and same-way cars use lanes 2 and 3.
        Assert.All(ahead, c => Assert.Equal(c.Info.Status.Reverse, c.Info.Status.LaneIndex < 2));
        Assert.Equal(new float[] { 100, 200 }, reverse.ConvertAll(c => (float)System.Math.Round(player.RequestDistance(c) / 10) * 10));

        GameCar first = reverse[0];
        npcs.Pause();
        // While paused, the nearest oncoming car falls more than DestroyDistance + 5 behind the
        // player but stays started.
        Assert.True(Engine.RunUntil(() => player.RequestDistance(first) < -npcs.DestroyDistance - 5, 300));
        Assert.True(first.IsStart);
        npcs.Continue();
        World.Frames(3);
        Assert.False(first.IsStart);
        // Once traffic continues, that car is recycled: it is no longer started and is parked far
        // off along x.
        Assert.True(first.CarObj.CarRootObj.position.x > 10000);

        GameCar over = Started(player).FindLast(c => c.Info.Status.Reverse);
        // A car reported as over is taken off the road lists at once.
        npcs.OnCarOver(over);
        Assert.False(over.IsStart);
        // Off the road lists, the car over no longer holds back the next oncoming car.
        Assert.True(Engine.RunUntil(() => Started(player).Exists(c => c.Info.Status.Reverse && player.RequestDistance(c) > 150 && player.RequestDistance(c) < 300), 90));

        // Going one-way recycles the oncoming cars more than 50 ahead at once.
        NPCCarSpawnSetting oneWay = new NPCCarSpawnSetting();
        // Clone copies the current settings, so only OneWay changes.
        oneWay.Clone(npcs.SpawnSetting);
        oneWay.OneWay = true;
        npcs.UpdateSetting(oneWay);
        World.Frames(1);
        // One frame after the update, no oncoming car stays more than 50 ahead.
        Assert.Empty(Started(player).FindAll(c => c.Info.Status.Reverse && player.RequestDistance(c) > 50));
        Assert.Empty(World.Logs.FindAll(l => l.Contains("Exception")));
    }

    static List<GameCar> Started(GameCar player)
    {
        // Resolves each listed id to its car and keeps only started cars other than the player.
        List<GameCar> cars = GameCarManager.Instance.GetCarList().ConvertAll(GameCarManager.Instance.GetCar).FindAll(c => c.IsStart && c != player);
        // Sorted by signed distance from the player, so cars behind (negative) come first and the
        // farthest ahead come last.
        cars.Sort((a, b) => player.RequestDistance(a).CompareTo(player.RequestDistance(b)));
        return cars;
    }

    static int Rules()
    {
        // Reads the private collision-rule list. If the field is renamed, f is null and GetValue
        // throws a NullReferenceException.
        FieldInfo f = typeof(RuleManager).GetField("_colRules", BindingFlags.NonPublic | BindingFlags.Instance);
        return ((List<CollisionRule>)f.GetValue(RuleManager.Instance)).Count;
    }

    /// <summary>The player in lane 1 and a traffic car as given; frames run until the rule for their hit is in.</summary>
    static GameCar Hit(out GameCar npc, int lane, float distance, bool reverse = false, bool invincible = false, KeyCode key = KeyCode.None, bool nos = false)
    {
        RaceFixture.Track();
        RuleManager.Instance.Init();
        GameCar player = RaceFixture.Player();
        player.ToggleBuffInvincible(invincible);
        // A 0.1 s fill lets NOS be ready within the five frames run below.
        if (nos) player.CurNOS.FillNOSTime = 0.1f;
        // Created with the reverse flag passed in; true makes it an oncoming car.
        npc = RaceFixture.Car(GameCar.ControllerType.NPC1, lane, distance, reverse);
        if (nos)
        {
            World.Frames(5);
            Key(KeyCode.W, 0);
            Assert.True(player.CurNOS.IsPlaying);
        }
        if (key != KeyCode.None) Key(key, 0);
        // Waits until exactly one collision rule exists, meaning the hit has been registered.
        Assert.True(Engine.RunUntil(() => Rules() == 1, 60), "no hit");
        return player;
    }

    [Fact]
    public void ARearEndSlowsThePlayerPushesTheCarAsideAndRestoresItsHandlingBeforeTheRuleGoes()
    {
        GameCar npc;
        // A car in the player's lane, 12 ahead.
        GameCar player = Hit(out npc, 1, 12);

        // The hit costs one of three lives and starts a speed-limit timer.
        Assert.Equal(2, player.CStatus.Life);
        Assert.True(player.Info.Status.CurLimitTime > 0);
        Assert.Equal("CarChangeLaneState", npc.StateMgr.CurStateId);
        // The pushed car changes lane with its handling lowered by 0.5.
        Assert.Equal(-0.5f, npc.Info.Status.AttrBuff.HandlingAddtion);
        Assert.True(Engine.RunUntil(() => Rules() == 0, 60));
        Assert.Equal(0f, npc.Info.Status.AttrBuff.HandlingAddtion);
        // The handling bonus is back at 0 once the rule is gone, and the car has left lane 1.
        Assert.NotEqual(1, npc.Info.Status.LaneIndex);

        // Under NOS the car pushed aside keeps its lowered handling for the punish time as well.
        player = Hit(out npc, 1, 30, nos: true);
        World.Frames(5);
        // Five frames after a hit under NOS, the pushed car's handling is still lowered by 0.5.
        Assert.Equal(-0.5f, npc.Info.Status.AttrBuff.HandlingAddtion);
        Assert.True(Engine.RunUntil(() => Rules() == 0, 60));
        Assert.Equal(0f, npc.Info.Status.AttrBuff.HandlingAddtion);
        Assert.Empty(World.Logs.FindAll(l => l.Contains("Exception")));
    }

    [Fact]
    public void ASideHitSendsThePlayerBackToItsLane()
    {
        GameCar npc;
        // A car in lane 2, level with the player, with D steering the player into it.
        GameCar player = Hit(out npc, 2, 2, key: KeyCode.D);

        Assert.Equal(1, player.Info.Status.LaneIndex);
        Assert.True(player.IsPassivity);
        Assert.Equal(2, player.CStatus.Life);
        Assert.Equal(2, npc.CStatus.Life);
        // Both cars lose a life, and the crash is counted against the player.
        Assert.Equal(1, player.CStatus.CrashCars);
        Assert.True(Engine.RunUntil(() => Rules() == 0, 60));
        Assert.Equal("CarRunState", player.StateMgr.CurStateId);
        // The same car can be hit again (the player's own body does not fill the sensor's history).
        Key(KeyCode.D, 0);
        Assert.True(Engine.RunUntil(() => Rules() == 1, 60), "no second hit");
        Assert.Equal(2, player.CStatus.CrashCars);
        Assert.Empty(World.Logs.FindAll(l => l.Contains("Exception")));
    }

    [Fact]
    public void AHeadOnHitOverturnsTheOncomingCarWhichGoesBackToItsPool()
    {
        GameCar npc;
        // An oncoming car in lane 1, 40 ahead.
        GameCar player = Hit(out npc, 1, 40, true);

        Assert.Equal(2, player.CStatus.Life);
        Assert.Equal("CarOverRollState", npc.StateMgr.CurStateId);
        // Overturning adds a Rigidbody to the car root and stops the car.
        Assert.NotNull(npc.CarObj.CarRootObj.GetComponent<Rigidbody>());
        Assert.False(npc.IsStart);
        Assert.True(Engine.RunUntil(() => npc.CarObj.CarRootObj.position.x > 10000, 60));
        Assert.Equal("CarRunState", npc.StateMgr.CurStateId);
        // Once back in the pool, parked far along x, the car is in CarRunState with its Rigidbody
        // gone.
        Assert.Null(npc.CarObj.CarRootObj.GetComponent<Rigidbody>());
        Assert.Empty(World.Logs.FindAll(l => l.Contains("Exception")));
    }

    [Fact]
    public void AnInvincibleOrBoostingPlayerOverturnsTrafficAndKeepsItsLives()
    {
        GameCar npc;
        GameCar player = Hit(out npc, 1, 12, invincible: true);
        Assert.Equal("CarOverRollState", npc.StateMgr.CurStateId);
        Assert.True(npc.Animator.AnimatorCom.GetBool("RollUp"));
        Assert.Equal(3, player.CStatus.Life);
        // With invincibility on, the hit overturns the traffic car, costs no life and starts no
        // speed limit.
        Assert.Equal(0f, player.Info.Status.CurLimitTime);

        player = Hit(out npc, 2, 3, key: KeyCode.D, nos: true);
        Assert.Equal("CarOverRollState", npc.StateMgr.CurStateId);
        Assert.NotNull(npc.CarObj.CarRootObj.GetComponent<Rigidbody>());
        Assert.Equal(3, player.CStatus.Life);
        Assert.Equal(1, player.CStatus.CrashCars);
        // With NOS on, the side hit does not send the player back: it stays in lane 2, and the
        // crash is still counted.
        Assert.Equal(2, player.Info.Status.LaneIndex);
        Assert.Empty(World.Logs.FindAll(l => l.Contains("Exception")));
    }
}
