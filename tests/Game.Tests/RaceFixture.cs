using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using Xunit;

/// <summary>
/// A small race world for gameplay tests, built as the game's scripts build one: a started GameApp
/// whose script layer makes the per-frame manager calls, a track of three straight 150 m blocks of
/// four lanes 3 m apart loaded through AreaManager, car prefab bundles (player "Car/Car_A", traffic
/// "Car/NPCCar/Car_B") with the effects and sounds a racer loads, and cars placed on the track.
/// </summary>
static class RaceFixture
{
    public const float BlockLength = 150;
    static readonly float[] LaneX = { -4.5f, -1.5f, 1.5f, 4.5f };

    /// <summary>The player car once Player() has started it; the script ticks it each frame.</summary>
    public static GameCar PlayerCar;

    /// <summary>New world: fresh game singletons, the bundles, GameApp started, the track loaded.</summary>
    public static void Track()
    {
        World.New();
        foreach (Type t in new[] { typeof(GameCarManager), typeof(NPCCarManager), typeof(AreaManager), typeof(RuleManager), typeof(PlayManager) })
            t.GetField("_instance", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
        PlayerCar = null;
        World.Manifest();
        List<string> scene = new List<string> { "scene Area01_Road", ". 0,0,0 SceneSetting" };
        for (int b = 0; b < 3; b++)
        {
            string block = "Block_" + b;
            scene.Add(block + " 0,0,0 BlockObject");
            scene.Add(block + "/EndPoint 0,0," + BlockLength);
            scene.AddRange(World.Raceway(block + "/Raceway", BlockLength, LaneX, "{SamplePointInterval=10}", "{Segment=4}"));
        }
        World.Bundle("level/area/area01_road", scene.ToArray());
        World.Bundle("car/car_a", Car("Car_A", ""));
        World.Bundle("car/npccar/car_b", Car("Car_B", "BodyMesh/ChassisMesh/Car_B/"));
        World.Bundle("car/anim/car_animctrller", "asset Car_AnimCtrller RuntimeAnimatorController");
        foreach (string fx in new[] { "FX_PassPoint_Null", "FX_PassPoint_Check", "FX_PassPoint_Terminal", "FX_SpeedupSmall", "FX_Speed_Color", "FX_VentNOS", "FX_Skidmark" })
            World.Bundle("effect/" + fx.ToLower(), "asset " + fx + " GameObject", ". 0,0,0 ParticleSystem");
        foreach (string clip in new[] { "EngineL3", "Turbo_Start", "Turbo_Lasting" })
            World.Bundle("sound/" + clip.ToLower(), "asset " + clip + " AudioClip");

        RaceScript script = new RaceScript();
        World.StartApp(script);
        Assert.True(Engine.RunUntil(() => script.Started, 30), "Root never called back");
        Transform area = Utility.Instance.CreateGameObject(GameApp.Instance.transform, "DP_Area").transform;
        Transform root = Utility.Instance.CreateGameObject(area, "Root").transform;
        Utility.Instance.CreateGameObject(root, "DP_NPC");
        bool loaded = false;
        AreaManager.Instance.Init(root, new List<string> { "Area01_Road/Block_0", "Area01_Road/Block_1", "Area01_Road/Block_2" },
            new List<PassPointInfo>(), () => loaded = true);
        Assert.True(Engine.RunUntil(() => loaded, 200), "the track never loaded");
        // The shipped scenes carry their baked sample points; a text bundle cannot, so the editor's bake runs here
        // on the blocks now chained under the area root.
        foreach (RacewayObject r in root.GetComponentsInChildren<RacewayObject>())
            r.Bake();
    }

    /// <summary>A car body: collider and animator on the root, the body, wheel and D_* markers under path.</summary>
    static string[] Car(string name, string path)
    {
        List<string> lines = new List<string> { "asset " + name + " GameObject", ". 0,0,0 BoxCollider{size=2,1.5,4.4} Animator" };
        foreach (string node in new[] { "Body 0,0.5,0 MeshRenderer MeshFilter", "Wheel 0,0,0 MeshRenderer", "D_Wheel_FL -0.8,0.35,1.4",
            "D_Wheel_FR 0.8,0.35,1.4", "D_Wheel_RL -0.8,0.35,-1.3", "D_Wheel_RR 0.8,0.35,-1.3", "D_Light_FL -0.6,0.6,2.1",
            "D_Light_FR 0.6,0.6,2.1", "D_Light_RL -0.6,0.6,-2.3", "D_Light_RR 0.6,0.6,-2.3", "D_Front 0,0.5,2.2", "D_Rear 0,0.5,-2.4",
            "D_Tail_Gas_01 0.4,0.3,-2.4", "D_GasLight_01 0,0.3,-2.4" })
            lines.Add(path + node);
        return lines.ToArray();
    }

    /// <summary>A car setting as the game's tables give it: km/h, m/s², seconds for a lane change.</summary>
    public static GameCarSetting Setting(string dataName, string layer)
    {
        GameCarSetting s = new GameCarSetting { DataName = dataName, LayerName = layer, Life = 3, SpeedMax = 150,
            Acceleration = 30, Handling = 0.5f, NOSLevel = 4, NOSDuration = 3 };
        s.ETAudio.GearSpeeds.AddRange(new float[] { 40, 80, 120, 160 });
        return s;
    }

    /// <summary>GameCarManager.CreateCar, then CreateFXs; frames run until both call back.</summary>
    public static GameCar Create(string guid, GameCarSetting setting, GameCar.ControllerType type)
    {
        bool npc = type < GameCar.ControllerType.User, created = false, fxs = false;
        Transform parent = GameObject.Find(guid == GameCarManager.PlayerCarGUID ? "GameApp/DP_Area" : "GameApp/DP_Area/Root/DP_NPC").transform;
        GameCarManager.Instance.CreateCar(guid, setting, type, npc, parent, new Vector3(1000, -1000, 1000), Vector3.forward, ar => created = true);
        Assert.True(Engine.RunUntil(() => created, 100), guid + " was never created");
        GameCar car = GameCarManager.Instance.GetCar(guid);
        car.CreateFXs(() => fxs = true);
        // A car's tasks run in its OnObjectUpdate, which the script calls for the player only once it drives.
        for (int i = 0; i < 100 && !fxs; i++) { if (guid == GameCarManager.PlayerCarGUID) car.OnObjectUpdate(); Engine.Frame(); }
        Assert.True(fxs, guid + "'s effects never came");
        return car;
    }

    /// <summary>The player's car on block 0 at the lane and mileage given, started as the race start does.</summary>
    public static GameCar Player(int lane = 1, float mileage = 20, float speedMax = 150)
    {
        GameCarSetting setting = Setting("Car/Car_A", "Car");
        setting.SpeedMax = speedMax;
        setting.FX.TyreSkidmarksDataName = "FX_Skidmark";
        GameCar car = Create(GameCarManager.PlayerCarGUID, setting, GameCar.ControllerType.User);
        car.IsPlayer = true;
        car.IsControlled = true;
        Place(car, AreaManager.Instance.GetBlock(0).RacewayObj, mileage, lane, false);
        car.CurNOS.StartWork();
        car.Start();
        PlayerCar = car;
        return car;
    }

    /// <summary>A car distance metres from the player (negative: behind) in a lane, taken in and started as
    /// NPCCarManager.AddNPCCar does for traffic (at its top speed, back to its pool when it is over).</summary>
    public static GameCar Car(GameCar.ControllerType type, int lane, float distance, bool reverse = false, float speed = 50)
    {
        bool npc = type < GameCar.ControllerType.User;
        GameCarSetting setting = Setting(npc ? "Car/NPCCar/Car_B" : "Car/Car_A", npc ? "NpcCar" : "Car");
        setting.SpeedMax = speed;
        if (npc) setting.Handling = 1;
        GameCar car = Create(Guid.NewGuid().ToString(), setting, type);
        RacewayObject raceway;
        float mileage;
        PlayerCar.RequestRaceway(distance, out raceway, out mileage);
        Place(car, raceway, mileage, lane, reverse);
        car.Info.Status.Speed = speed;
        if (npc)
        {
            car.StateMgr.OverHander += NPCCarManager.Instance.OnCarOver;
            car.ToggleCollision(true);
            NPCCarManager.Instance.AddNPC(car, reverse);
        }
        car.Start();
        return car;
    }

    static void Place(GameCar car, RacewayObject raceway, float mileage, int lane, bool reverse)
    {
        car.Info.Status.CurRacewayObj = raceway;
        car.Info.Status.CurRacewayMileage = mileage;
        car.Info.Status.LaneIndex = lane;
        car.Info.Status.Reverse = reverse;
        SamplePoint point = raceway.GetPoint(lane, mileage);
        car.CarObj.CarRootObj.position = point.Position;
        car.CarObj.CarRootObj.rotation = point.Rotation;
    }
}

/// <summary>The script layer's per-frame calls: the track, the player, the other cars, traffic, rules.</summary>
class RaceScript : ReadyScript
{
    public override void Update()
    {
        base.Update();
        AreaManager.Instance.Update();
        if (RaceFixture.PlayerCar != null) RaceFixture.PlayerCar.OnObjectUpdate();
        GameCarManager.Instance.Update();
        NPCCarManager.Instance.Update();
        RuleManager.Instance.Update();
    }
}
