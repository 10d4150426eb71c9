/*
 * Exercises Car from build to teardown in the test world. Bundles are written as text lines giving
 * a node path, a local position and the components to add, with "." for the prefab's root; quotes
 * wrap names that hold spaces. The player test builds a car from a body whose D_* marker nodes
 * place wheels, lights and effects. It then checks the effect toggles, collision, start, a timed
 * body swap, stop, reset and destroy. The NPC test lays a three-block track and drives a car along
 * its baked raceways frame by frame. It checks lane-change sensing, ray hits on cars and mark
 * points, and the out-of-raceway event.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

public class CarTests
{
    /// <summary>A car body: collider, body mesh, wheel mesh, a brow and the D_* marker nodes CarObject reads.</summary>
    static string[] Body(string name, params string[] extra)
    {
        // The collider's 4.4 m length is what BodyLength reads back later. The Wheel mesh is
        // expected to show up under each of the four wheel nodes while the body's own copy is
        // hidden.
        List<string> l = new List<string> { "asset " + name + " GameObject", ". 0,0,0 BoxCollider{size=2,1.5,4.4}", "Body 0,0.5,0 MeshRenderer MeshFilter",
            "Wheel 0,0,0 MeshRenderer", "D_Wheel_FL -0.8,0.35,1.4", "D_Wheel_FR 0.8,0.35,1.4", "D_Wheel_RL -0.8,0.35,-1.3",
            "D_Wheel_RR 0.8,0.35,-1.3", "D_Light_FL -0.6,0.6,2.1", "D_Light_FR 0.6,0.6,2.1", "D_Light_RL -0.6,0.6,-2.3",
            "D_Light_RR 0.6,0.6,-2.3", "D_Front 0,0.5,2.2", "D_Rear 0,0.5,-2.4", "D_Brow_L -0.7,0.8,1", "Brow_L -0.7,0.8,1 MeshRenderer" };
        l.AddRange(extra);
        return l.ToArray();
    }

    /// <summary>
    /// For example, FX_Brake becomes bundle effect/fx_brake: a root with one ParticleSystem, the
    /// one On checks.
    /// </summary>
    static void Fx(string name) { World.Bundle("effect/" + name.ToLower(), "asset " + name + " GameObject", ". 0,0,0 ParticleSystem"); }

    static CarSetting Setting(string dataName)
    {
        // No FX_FrontLight bundle is written; Car_A's body carries that effect under D_Light_FL,
        // and the toggle is expected to play it there.
        CarSetting s = new CarSetting { CarDataName = dataName, LayerName = "Car" };
        s.FX.FrontLightDataName = "FX_FrontLight"; s.FX.BrakeLightDataName = "FX_Brake"; s.FX.TurnLightDataName = "FX_Turn";
        s.FX.TyreSkidmarksDataName = "FX_Skid"; s.FX.InvincibleDataName = "FX_Invincible"; s.FX.CarChangeDataName = "FX_Change";
        s.SFX.SkidDataName = "Sound/Skid"; s.SFX.HitFront = "Sound/HitFront";
        return s;
    }

    /// <summary>
    /// Only the effect's first object is checked: it must be active and its root ParticleSystem
    /// must be playing.
    /// </summary>
    static bool On(Effect fx) { return fx.FxObjects[0].activeSelf && fx.FxObjects[0].GetComponent<ParticleSystem>().isPlaying; }

    [Fact]
    public void CreateBuildsThePlayerCarThenItsEffectsToggleAndItsBodySwaps()
    {
        World.New();
        World.Manifest();
        World.Bundle("car/player/car_a", Body("Car_A", "D_Light_FL/FX_FrontLight 0,0,0 ParticleSystem", "D_Seat_FL -0.4,0.6,0.2"));
        World.Bundle("car/player/car_b", Body("Car_B"));
        World.Bundle("car/anim/car_animctrller", "asset Car_AnimCtrller RuntimeAnimatorController");
        foreach (string fx in new[] { "FX_Brake", "FX_Turn", "FX_Skid", "FX_Invincible", "FX_Change" }) Fx(fx);
        World.Bundle("sound/skid", "asset Skid AudioClip");
        World.Bundle("sound/hitfront", "asset HitFront AudioClip");
        World.StartApp();

        Car car = new Car { IsPlayer = true };
        AsyncResult created = null;
        car.Create("PlayerCar", Setting("Car/Player/Car_A"), false, null, new Vector3(0, 0, 5), Vector3.forward, ar => created = ar, "state");
        Assert.True(Engine.RunUntil(() => created != null, 60));

        Assert.Equal(0, created.ResultCode);
        Assert.Equal("state", created.Param);
        Transform root = car.CarObj.CarRootObj;
        Assert.Equal("PlayerCar", root.name);
        Assert.True(root.gameObject.activeSelf);
        Assert.Equal(new Vector3(0, 0, 5), root.position);
        Assert.Same(car.CarObj.DataObj, root.Find("BodyMesh/ChassisMesh/Car_A"));
        // The 1.4 m matches the z of the body's D_Wheel_FL marker; the NPC bundle below places
        // Car_N at the same offset.
        Assert.Equal(-1.4f, car.CarObj.DataObj.localPosition.z, 3);
        Assert.Equal(new[] { "FrontLeft", "FrontRight", "RearLeft", "RearRight" }, car.CarObj.WheelObjs.ConvertAll(w => w.name));
        Assert.All(car.CarObj.WheelObjs, w => Assert.True(w.Find("Wheel").gameObject.activeSelf));
        Assert.False(car.CarObj.DataObj.Find("Wheel").gameObject.activeSelf);
        Assert.Equal(car.CarObj.DataObj.Find("D_Light_RL").position, car.CarObj.Dp_Light_RL.position);
        Assert.Same(root.Find("BodyMesh/ChassisMesh/EffectRoot/D_Front"), car.CarObj.Dp_Front);
        Assert.Equal(4.4f, car.Info.Status.BodyLength, 3);
        Assert.Equal("Car_AnimCtrller", car.CarObj.GetComponent<Animator>().runtimeAnimatorController.name);
        Assert.NotNull(car.Animator);
        Assert.Same(car.CarObj.DataObj.GetComponent<BoxCollider>(), car.ThisCollider);
        // Layer 10 is Car, the setting's LayerName, applied to the body's child nodes.
        Assert.Equal(10, car.CarObj.DataObj.Find("Body").gameObject.layer);

        // The game's scripts tick a car each frame; CarObject's Update forwards to it.
        car.CarObj.UpdateEventHander = car.OnObjectUpdate;
        bool fxsDone = false;
        car.CreateFXs(() => fxsDone = true);
        Assert.True(Engine.RunUntil(() => fxsDone, 200));
        // The one turn-light name yields a left and a right effect; the front light and the
        // skidmarks are not kept in this dictionary.
        Assert.Equal(new[] { "Effect/FX_Brake", "Effect/FX_TurnLeft", "Effect/FX_TurnRight", "Effect/FX_Invincible", "Effect/FX_Change" },
            new List<string>(car.Effects.Keys));
        Assert.Same(car.CarObj.Dp_Light_RR, car.Effects["Effect/FX_TurnRight"].FxObjects[0].transform.parent);
        // One source for each sound named in the setting: Skid and HitFront.
        Assert.Equal(2, car.AudioSourceList.Count);
        // One skidmark per wheel.
        Assert.Equal(4, car.Effect_TyreSkidmark.Marks.Count);

        car.ToggleFrontLight(true);
        car.ToggleBrakeLight(true);
        car.ToggleLeftTurnLight(true);
        car.ToggleBuffInvincible(true);
        car.ToggleTyreSkidmark(true);
        Assert.True(car.CarObj.DataObj.Find("D_Light_FL/FX_FrontLight").GetComponent<ParticleSystem>().isPlaying);
        Assert.True(On(car.Effects["Effect/FX_Brake"]) && On(car.Effects["Effect/FX_TurnLeft"]) && On(car.Effects["Effect/FX_Invincible"]));
        Assert.False(On(car.Effects["Effect/FX_TurnRight"]));
        Assert.True(car.Effect_TyreSkidmark.Marks[0].activeSelf);
        car.ToggleLeftTurnLight(false);
        car.ToggleCollision(false);
        Assert.False(On(car.Effects["Effect/FX_TurnLeft"]));
        Assert.False(car.ThisCollider.enabled);
        // Turning collision off both disables the collider and sets the IgnoreCol buff.
        Assert.True(car.Info.Status.AttrBuff.IgnoreCol);

        car.Start();
        Assert.Equal(1, car.Info.RigInput.Motor);
        Assert.Equal(car.Info.Status.LaneIndex, car.Info.Status.HorizontalPosition);
        // Car_B has no seat marker; the brows move to the new body's.
        Transform brow = root.Find("BodyMesh/ChassisMesh/EffectRoot/D_Brow_L/Root/Pivot/Brow_L");
        Assert.NotNull(brow);
        car.StartChangeBody("Car/Player/Car_B");
        Assert.True(On(car.Effects["Effect/FX_Change"]));
        bool changed = false;
        car.EventListener.ChangeBodyCompletedHander = () => changed = true;
        World.Frames(21);   // 0.7 s: the old body and the wheels are hidden
        Assert.False(root.Find("BodyMesh/WheelMeshs").gameObject.activeSelf);
        Assert.True(Engine.RunUntil(() => changed, 30));
        Assert.Equal("Car_B", car.CarObj.DataObj.name);
        Assert.True(root.Find("BodyMesh/ChassisMesh").gameObject.activeSelf && root.Find("BodyMesh/WheelMeshs").gameObject.activeSelf);
        // One more frame lets the destroyed Car_A go and the old brow with it, so the earlier brow
        // reference now compares equal to null while a new brow sits at the same path.
        World.Frames(1);
        Assert.Null(root.Find("BodyMesh/ChassisMesh/Car_A"));
        Assert.All(car.CarObj.WheelObjs, w => Assert.Equal(1, w.childCount));
        Assert.True(brow == null);
        Assert.Null(car.CarObj.DataObj.Find("Brow_L"));
        Assert.NotNull(root.Find("BodyMesh/ChassisMesh/EffectRoot/D_Brow_L/Root/Pivot/Brow_L"));
        // Counting from the change, 21 + 1 + 130 = 152 frames, however many RunUntil took, is past
        // 5 s at 30 frames a second.
        World.Frames(130);  // 5 s: the change effect stops
        Assert.False(On(car.Effects["Effect/FX_Change"]));

        car.Stop();
        Assert.Equal(1, car.Info.RigInput.Brake);
        Assert.False(car.IsStart);
        car.Reset();
        Assert.Equal(0, car.Info.RigInput.Brake);
        // The destroy takes effect after a frame, and CarObj then compares equal to null.
        car.Destory();
        World.Frames(1);
        Assert.True(car.CarObj == null);
    }

    [Fact]
    public void AMissingPrefabEndsInTheCreateCallbacksFailureCode()
    {
        World.New();
        World.Manifest();
        World.StartApp();

        AsyncResult created = null;
        Car car = new Car();
        car.Create("NoCar", Setting("Car/Player/Car_X"), false, null, Vector3.zero, Vector3.forward, ar => created = ar, 7);
        Assert.True(Engine.RunUntil(() => created != null, 60));

        // -1 is the failure code, and no CarObject is left behind.
        Assert.Equal(-1, created.ResultCode);
        Assert.Equal(7, created.Param);
        Assert.Null(car.CarObj);
    }

    /// <summary>Scene Area01_A: three straight 30 m blocks; lanes 0-2 are 3 m apart, lane 3 lies 10.5 m off lane 2.</summary>
    static string[] Track()
    {
        List<string> l = new List<string> { "scene Area01_A", ". 0,0,0 SceneSetting" };
        // The mileage ruler is at x 0, lanes 0 to 2 are at -4.5, -1.5 and 1.5, and lane 3 is at
        // 12; each curve runs straight from z 0 to 30 with its controls on the line.
        string[] xs = { "0", "-4.5", "-1.5", "1.5", "12" };
        foreach (string b in new[] { "Block_1", "Block_2", "Block_3" })
        {
            l.AddRange(new[] { b + " 0,0,0 BlockObject", b + "/EndPoint 0,0,30", b + "/Cameras/CctvCamera01 0,5,0 LookatTarget", b + "/Raceway 0,0,0 RacewayObject" });
            for (int i = 0; i < 5; i++)
            {
                string c = "\"" + b + "/Raceway/" + (i == 0 ? "MileageRuler" : "Lane " + (i - 1));
                l.AddRange(new[] { c + "\" " + xs[i] + ",0,0 LaneObject", c + "/Curve\" 0,0,0 BezierCurveObject",
                    c + "/Curve/Anchor 0/Control 1\" 0,0,10", c + "/Curve/Anchor 1\" 0,0,30", c + "/Curve/Anchor 1/Control 0\" 0,0,-10" });
            }
        }
        return l.ToArray();
    }

    static GameObject Box(int layer, Vector3 position, Vector3 size)
    {
        GameObject go = new GameObject("Box" + layer);
        go.layer = layer;
        go.transform.position = position;
        go.AddComponent<BoxCollider>().size = size;
        return go;
    }

    [Fact]
    public void ANpcCarDrivesAlongTheRacewaysChangesLaneAndSensesWhatIsAhead()
    {
        World.New();
        World.Manifest();
        World.Bundle("level/area/area01_a", Track());
        string n = "BodyMesh/ChassisMesh/Car_N";
        World.Bundle("car/npccar/car_n", "asset Car_N GameObject", ". 0,0,0 BoxCollider{size=2,1.5,4}", n + " 0,0,-1.4", n + "/Body 0,0.5,0 MeshRenderer MeshFilter",
            n + "/Wheel", n + "/D_Wheel_FL 0,0.35,1.4", n + "/D_Light_FL 0,0.6,2.1", n + "/D_Light_RL 0,0.6,-2.3");
        World.StartApp();

        // The game's scripts start the track and tick AreaManager each frame.
        GameObject areaRoot = new GameObject("AreaRoot");
        areaRoot.AddComponent<ObjectEventListener>().UpdateEventHander = AreaManager.Instance.Update;
        bool ready = false;
        AreaManager.Instance.Init(areaRoot.transform, new List<string> { "Area01_A/Block_1", "Area01_A/Block_2", "Area01_A/Block_3" },
            new List<PassPointInfo>(), () => ready = true);
        Assert.True(Engine.RunUntil(() => ready, 100));
        // The editor bakes lane samples into the scene before it is saved.
        foreach (BlockObject bo in AreaManager.Instance.UsingBlocks) bo.RacewayObj.Bake();
        RacewayObject first = AreaManager.Instance.UsingBlocks[0].RacewayObj;
        Assert.Equal(30f, first.TotalMileage, 2);

        // Placed as NPCCarManager.AddNPCCar places traffic, then driven as GameCar's update does.
        CarSetting setting = new CarSetting { CarDataName = "Car/NPCCar/Car_N", LayerName = "NpcCar", HasAnim = false };
        // 108 km/h is 30 m/s, or 1 m a frame at 30 frames a second; the 0.7 ratio makes it 0.7 m.
        setting.Attr.SpeedMax = 108;   // 30 m/s: 0.7 m a frame with the 0.7 speed ratio
        setting.Attr.SpeedMin = 36;
        Car car = new Car();
        AsyncResult created = null;
        car.Create("Npc1", setting, true, areaRoot.transform, Vector3.zero, Vector3.forward, ar => created = ar, null);
        Assert.True(Engine.RunUntil(() => created != null, 60));
        car.Info.Status.LaneIndex = 1;
        car.Info.Status.CurRacewayObj = first;
        // The car starts in lane 1, 2 m into the first block; with Speed at the maximum, each move
        // should advance it 0.7 m.
        car.Info.Status.CurRacewayMileage = 2;
        car.Info.Status.Speed = 108;
        car.Start();

        // With the way clear, from lane 1 a change right gives lane 2 and a change left gives lane
        // 0.
        Assert.Equal(2, car.Sense.TryChangeLane(1));
        Assert.Equal(0, car.Sense.TryChangeLane(-1));
        // At x -3 the wall stands between lane 0 at -4.5 and lane 1 at -1.5 along the block's full
        // 30 m, so the change left is refused with -1.
        GameObject wall = Box(LayerMask.NameToLayer("Terrain"), new Vector3(-3, 0.6f, 15), new Vector3(0.4f, 1.2f, 30));   // a 1.2 m barrier
        Assert.Equal(-1, car.Sense.TryChangeLane(-1));
        car.Info.Status.LaneIndex = 2;
        // Lane 3 lies 10.5 m right of lane 2 with nothing in between, and the change is still
        // expected to be refused.
        Assert.Equal(-1, car.Sense.TryChangeLane(1));
        car.Info.Status.LaneIndex = 1;
        GameObject.Destroy(wall);

        // Both boxes sit in lane 1 ahead of the car: a car on the NpcCar layer at z 12 and a
        // MarkPoint at z 20, met in that order.
        GameObject other = Box(14, new Vector3(-1.5f, 0.75f, 12), new Vector3(2, 1.5f, 4));
        GameObject mark = Box(9, new Vector3(-1.5f, 0.75f, 20), new Vector3(3, 1.5f, 0.5f));
        List<string> hits = new List<string>();
        car.EventListener.RaycastHitHander = hit => hits.Add(hit.transform.name);
        car.EventListener.RaycastHitCarHander = list => hits.Add(list.Count + " car " + list[0].transform.name);
        string outOf = null;
        AreaManager.Instance.OutOfRacewayHander = (guid, raceway) => outOf = guid + (raceway == first);
        car.CarObj.UpdateEventHander = () => { car.Motion.MoveAlongRaceway(); car.OnObjectUpdate(); };
        // 45 frames at 0.7 m is 31.5 m, carrying the car from mileage 2 past the block's end at
        // 30.
        World.Frames(45);
        car.CarObj.UpdateEventHander = null;

        Assert.Equal(new[] { "1 car Box14", "Box9" }, hits);
        Assert.Equal("Npc1True", outOf);
        Assert.Same(AreaManager.Instance.UsingBlocks[1].RacewayObj, car.Info.Status.CurRacewayObj);
        Assert.Equal(45 * 0.7f, car.Info.Status.Mileage, 2);
        // 2 + 31.5 - 30 = 3.5 m into the second raceway.
        Assert.Equal(2 + 45 * 0.7f - 30, car.Info.Status.CurRacewayMileage, 2);
        Vector3 lanePoint = car.Info.Status.CurRacewayObj.GetPoint(1, car.Info.Status.CurRacewayMileage).Position;
        Assert.Equal(-1.5f, lanePoint.x, 2);
        Assert.InRange(lanePoint.z, 33f, 34f);   // lane 1, 3.5 m into the second block (baked samples lag up to 0.5 m)
        Assert.True(Vector3.Distance(lanePoint, car.CarObj.CarRootObj.position) < 0.01f);

        // The lane offset moves the car 1.5 m to the right of its lane point.
        car.Motion.ChangeLane(1.5f);
        lanePoint = car.Info.Status.CurRacewayObj.GetPoint(1, car.Info.Status.CurRacewayMileage).Position;
        Assert.True(Vector3.Distance(lanePoint + Vector3.right * 1.5f, car.CarObj.CarRootObj.position) < 0.01f);

        Transform cctv = AreaManager.Instance.UsingBlocks[1].transform.Find("Cameras/CctvCamera01");
        car.ToggleCCTVCamera(true);
        World.Frames(1);
        // After a frame, the CCTV camera of the block the car is in points straight at the car.
        Assert.True(Vector3.Angle(cctv.forward, car.CarObj.CarRootObj.position - cctv.position) < 0.1f);
        car.ToggleCCTVCamera(false);
        Assert.False(cctv.gameObject.activeSelf);

        // Braking holds the car at its minimum speed; driven backward past the first block's start,
        // it leaves the raceways.
        car.Stop();
        for (int i = 0; i < 45; i++) car.Motion.MoveAlongRaceway();
        // Braking with Stop lowers the speed over the 45 moves to SpeedMin, 36 km/h, and no
        // further.
        Assert.Equal(36f, car.Info.Status.Speed);
        car.Info.Status.Reverse = true;
        car.Info.Status.CurRacewayObj = first;
        car.Info.Status.CurRacewayMileage = 0.5f;
        // At 36 km/h the car moves a third of 0.7 m, about 0.23 m a frame, so three frames cover
        // 0.7 m, past the 0.5 m left before the first block's start.
        for (int i = 0; i < 3; i++) car.Motion.MoveAlongRaceway();
        Assert.Null(car.Info.Status.CurRacewayObj);
    }
}
