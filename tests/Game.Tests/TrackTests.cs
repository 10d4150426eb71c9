/*
 * Tests track geometry and block streaming. The first two tests load a "Level/Block" bundle built
 * from World.Raceway text, bake a RacewayObject and query its mileage ruler, lanes, mark points
 * and Bezier curves. The others write scene bundles with Scene and start AreaManager through
 * InitAreas with "scene/block" rows and three pass-point gaps. They then drive it with
 * OnOutOfRaceway calls and frames, checking which blocks are in use, where the gates stand and
 * which scenes stay loaded. AreaTicker calls AreaManager.Update each frame, and BlockChangedHander
 * bakes each raceway as its block enters.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

public class TrackTests
{
    static void Near(Vector3 expected, Vector3 actual, float tolerance = 0.01f)
    {
        // Compares by distance, with a default of 0.01, and the message shows both vectors.
        Assert.True(Vector3.Distance(expected, actual) <= tolerance, "expected " + expected + ", got " + actual);
    }

    [Fact]
    public void ARacewayBakesItsLanesToTheRulerGridAndTheEditorToolsEditIt()
    {
        World.New(RuntimePlatform.WindowsEditor);
        World.Manifest("level/block:");
        List<string> lines = new List<string> { "asset Block GameObject" };
        // A 100 m raceway whose two lanes sit at x 0 and x 4.
        lines.AddRange(World.Raceway("Raceway", 100, new float[] { 0, 4 }));
        World.Bundle("level/block", lines.ToArray());
        World.StartApp();
        GameObject prefab = null;
        Root.Instance.AssetMgr.LoadBundleAsync("Level/Block", lor => prefab = lor.Obj as GameObject, null);
        Assert.True(Engine.RunUntil(() => prefab != null, 30));
        RacewayObject raceway = Object.Instantiate(prefab).transform.Find("Raceway").GetComponent<RacewayObject>();

        // Bake comes before Init, and the queries below need both.
        raceway.Bake();
        raceway.Init();

        Assert.Equal(100f, raceway.TotalMileage, 3);
        // 21 samples over 100 m means one every 5 m with both ends included: 100 / 5 + 1 = 21, for
        // the ruler and for each lane.
        Assert.Equal(21, raceway.MileageRuler.LaneSamplePoints.Length);
        Assert.All(raceway.Lanes, l => Assert.Equal(21, l.LaneSamplePoints.Length));
        // Lane -1 is the ruler itself, so its point at 50 m is exact.
        Near(new Vector3(0, 0, 50), raceway.GetPoint(-1, 50).Position);
        // A lane point is the first lane sample within 0.5 m of the ruler's cross plane.
        Near(new Vector3(0, 0, 50), raceway.GetPoint(0, 50).Position, 0.5f);
        Near(new Vector3(4, 0, 52), raceway.GetPoint(1, 52).Position, 0.5f);
        Near(Vector3.forward, raceway.GetPoint(1, 52).Direction);
        // Mileage past the 100 m end, or a lane index past the two lanes, gives null.
        Assert.Null(raceway.GetPoint(1, 101));
        Assert.Null(raceway.GetPoint(2, 50));

        // Mark points are expected in mileage order, a repeated name is kept, and 120 m, beyond
        // the raceway, is not added.
        raceway.AddMarkPoint(80, "Finish");
        raceway.AddMarkPoint(30, "Start");
        raceway.AddMarkPoint(40, "Start");
        raceway.AddMarkPoint(120, "Beyond");
        Assert.Equal(new[] { "Start", "Start", "Finish" }, raceway.MarkPoints.ConvertAll(m => m.Name));
        // The partial name "Fin" is expected to find the Finish mark.
        Near(new Vector3(0, 0, 80), raceway.GetMarkPoint("Fin").transform.position);
        // Every mark named "Start" goes, leaving only Finish.
        raceway.RemoveMarkPoint("Start");
        Assert.Null(raceway.GetMarkPoint("Start"));
        Assert.Equal(new[] { "Finish" }, raceway.MarkPoints.ConvertAll(m => m.Name));

        BezierCurveObject curve = raceway.Lanes[1].BezierCurveObj;
        // 20 m added at the end and 10 m at the start: 100 + 20 + 10 = 130. The curve then runs
        // from z -10 to z 120.
        curve.AddACPoint(20);
        curve.AddRearACPoint(10);
        raceway.Bake();
        Assert.Equal(130f, raceway.Lanes[1].BezierCurveObj.Distance, 3);
        Near(new Vector3(4, 0, -10), curve.GetBezierPoint(0).Position);
        Near(new Vector3(4, 0, 120), curve.GetBezierPoint(130).Position);
        // Deleting both added pieces brings the curve back to 100 m.
        curve.DeleteACPoint();
        curve.DeleteRearACPoint();
        raceway.Bake();
        Assert.Equal(100f, curve.Distance, 3);
        Near(new Vector3(4, 0, 50), raceway.GetPoint(1, 50).Position, 0.5f);

        // One call turns on the gizmos of the lane curves, the ruler and the mark points.
        raceway.ToggleGizmos(true);
        Assert.True(curve.ShowGizmos && raceway.MileageRuler.ShowGizmos && raceway.GetMarkPoint("Finish").ShowGizmos);

        // Deleting the last piece of a baked curve leaves no lone anchor, so a new curve can be started.
        curve.DeleteACPoint();
        // Adding 30 m after the delete gives a 30 m curve. Removing it from the rear and adding a
        // 10 m rear piece gives a 10 m curve that starts at z -10.
        curve.AddACPoint(30);
        curve.Bake();
        Assert.Equal(30f, curve.Distance, 3);
        curve.DeleteRearACPoint();
        curve.AddRearACPoint(10);
        curve.Bake();
        Near(new Vector3(4, 0, -10), curve.GetBezierPoint(0).Position);
        Assert.Equal(10f, curve.Distance, 3);
    }

    [Fact]
    public void AShortRacewayALaneEndingEarlyAndOneSampleCellsBake()
    {
        World.New(RuntimePlatform.WindowsEditor);
        World.Manifest("level/block:");
        List<string> lines = new List<string> { "asset Block GameObject" };
        // A 3 m raceway with two lanes.
        lines.AddRange(World.Raceway("Short", 3, new float[] { 0, 4 }));
        // "Ending" is a 100 m one-lane raceway plus only the Lane 1 lines of a 90 m two-lane one,
        // so lane 1 stops at z 90 under a 100 m ruler.
        lines.AddRange(World.Raceway("Ending", 100, new float[] { 0 }));
        lines.AddRange(World.Raceway("Ending", 90, new float[] { 0, 4 }).FindAll(l => l.Contains("Lane 1")));
        World.Bundle("level/block", lines.ToArray());
        World.StartApp();
        GameObject prefab = null;
        Root.Instance.AssetMgr.LoadBundleAsync("Level/Block", lor => prefab = lor.Obj as GameObject, null);
        Assert.True(Engine.RunUntil(() => prefab != null, 30));
        Transform block = Object.Instantiate(prefab).transform;

        // A raceway shorter than one sample interval still gets a start and an end point.
        RacewayObject shortRaceway = block.Find("Short").GetComponent<RacewayObject>();
        shortRaceway.Bake();
        shortRaceway.Init();
        // 3 m is shorter than the 5 m interval, so only the start and end samples are made.
        Assert.Equal(2, shortRaceway.MileageRuler.LaneSamplePoints.Length);
        Near(new Vector3(4, 0, 1.5f), shortRaceway.GetPoint(1, 1.5f).Position, 0.5f);

        // Lane 1 ends 10 m before the ruler: its last ruler points find no lane sample.
        RacewayObject ending = block.Find("Ending").GetComponent<RacewayObject>();
        ending.Bake();
        ending.Init();
        // Ruler sample 19 is at 95 m, beyond lane 1's end, so it stays null. Sample 20, at 100 m,
        // is expected at the lane's last point at z 90.
        Assert.Null(ending.Lanes[1].LaneSamplePoints[19]);
        Near(new Vector3(4, 0, 90), ending.Lanes[1].LaneSamplePoints[20].PointObj.position);
        Near(new Vector3(4, 0, 50), ending.GetPoint(1, 50).Position, 0.5f);

        // One segment per cell: every cell but the last keeps a single sample.
        BezierCurveObject curve = ending.Lanes[0].BezierCurveObj;
        // With one segment per cell, the point at 0 and the point 110 m along the now 120 m curve
        // are checked.
        curve.Segment = 1;
        curve.AddACPoint(20);
        curve.Bake();
        Near(Vector3.zero, curve.GetBezierPoint(0).Position);
        Near(Vector3.forward, curve.GetBezierPoint(0).Direction);
        Near(new Vector3(0, 0, 110), curve.GetBezierPoint(110).Position);
    }

    /// <summary>Writes scene bundle "level/area/<scene>": blocks 100 m long with four lanes.</summary>
    static void Scene(string scene, string extra, params string[] blocks)
    {
        // Each block gets an EndPoint 100 m ahead, a CCTV camera with a LookatTarget, a SceneHide
        // node and a 100 m raceway with lanes at x -6, -2, 2 and 6. The gate assertions expect
        // gates at x -4 and 4.
        List<string> lines = new List<string> { "scene " + scene, ". 0,0,0 SceneSetting", extra };
        foreach (string b in blocks)
        {
            lines.Add(b + "/EndPoint 0,0,100");
            lines.Add(b + "/Cameras/CctvCamera01 0,5,0 LookatTarget");
            lines.Add(b + "/SceneHide 0,0,0");
            lines.AddRange(World.Raceway(b + "/Raceway", 100, new float[] { -6, -2, 2, 6 }));
        }
        // Bundle names are lower case, while the scene keeps its given case.
        World.Bundle("level/area/" + scene.ToLower(), lines.ToArray());
    }

    /// <summary>Starts the game and AreaManager.Init as the game's scripts do; true once it calls back.</summary>
    static bool InitAreas(params string[] rows)
    {
        // Gaps of 50, 120 and 100 m.
        return InitAreas(new float[] { 50, 120, 100 }, rows);
    }

    /// <summary>As above, with the pass-point gaps of a Null, a CheckPoint and a TerminalPoint entry.</summary>
    static bool InitAreas(float[] gaps, params string[] rows)
    {
        Scene("A01_Road", "# A", "Block_01", "Block_02", "Block_03");
        foreach (string fx in new[] { "Null", "Check", "Terminal" })
            World.Bundle("effect/fx_passpoint_" + fx.ToLower(), "asset FX_PassPoint_" + fx + " GameObject", ". 0,0,0 ParticleSystem");
        World.StartApp();
        new GameObject("Scripts").AddComponent<AreaTicker>();
        // The editor bakes each raceway into its scene; the text format keeps no references, so a
        // block is baked here as it enters.
        AreaManager.Instance.BlockChangedHander = bo => { if (!bo.RacewayObj.HasBaked) bo.RacewayObj.Bake(); };
        List<PassPointInfo> passes = new List<PassPointInfo> {
            new PassPointInfo { Mileage = gaps[0] },
            new PassPointInfo { Type = PassPointInfo.PointType.CheckPoint, Mileage = gaps[1] },
            new PassPointInfo { Type = PassPointInfo.PointType.TerminalPoint, Mileage = gaps[2] } };
        bool done = false;
        // A new list holds the rows, and the callback only sets done; the result is false if it
        // has not come within 60 frames.
        AreaManager.Instance.Init(new GameObject("AreaRoot").transform, new List<string>(rows), passes, () => done = true);
        return Engine.RunUntil(() => done, 60);
    }

    class AreaTicker : MonoBehaviour
    {
        void Update() { AreaManager.Instance.Update(); }
    }

    static List<string> Gates(BlockObject bo)
    {
        List<string> gates = new List<string>();
        // The block must have a "PassPoint" child, or foreach over a null Transform throws; the
        // test checks Find for null before it relies on this.
        foreach (Transform g in bo.transform.Find("PassPoint"))
            gates.Add(g.name + " " + System.Math.Round(g.position.x) + "," + System.Math.Round(g.position.z));
        return gates;
    }

    [Fact]
    public void AreaManagerStreamsBlocksPlacesGatesAndRestoresSceneSettings()
    {
        World.New();
        World.Manifest();
        // B01_Road has a TreeSpot that names a tree prefab, which is given its own bundle next.
        Scene("B01_Road", "TreeSpot 0,0,10 VisibleObject{DataName=Level/Prefab/Tree}", "Block_01", "Block_02", "Block_03");
        World.Bundle("level/prefab/tree", "asset Tree GameObject", ". 0,0,0 MeshRenderer");
        // Fog is set before Init so the assertion below can see the scene's settings replace it.
        RenderSettings.fogDensity = 0.5f;
        AreaManager areas = AreaManager.Instance;
        Assert.True(InitAreas("A01_Road/Block_01", "A01_Road/Block_02", "A01_Road/Block_03", "B01_Road/Block_01",
            "B01_Road/Block_02", "B01_Road/Block_03", "B01_Road/Block_01", "B01_Road/Block_02", "B01_Road/Block_03"));

        // Three of the nine rows are in use at once, 100 m apart, with each raceway linked to the
        // next. The first block's SceneHide is off, and B01_Road is already loaded.
        Assert.Equal(new[] { "Block_01", "Block_02", "Block_03" }, areas.UsingBlocks.ConvertAll(b => b.name));
        Near(new Vector3(0, 0, 200), areas.UsingBlocks[2].transform.position);
        Assert.Same(areas.UsingBlocks[1].RacewayObj, areas.UsingBlocks[0].RacewayObj.NextRacewayObject);
        Assert.False(areas.UsingBlocks[0].SceneHideObj.activeSelf);
        Assert.Equal(0f, RenderSettings.fogDensity);
        Assert.NotNull(GameObject.Find("B01_Road"));

        // With gaps 50, 120 and 100, gates stand at 50, 170 and 270 m. TotalMileage is three
        // blocks of 100 m.
        areas.StartPass(areas.UsingBlocks[0].RacewayObj, 0);
        Assert.Equal(new[] { "FX_PassPoint_Check -4,50", "FX_PassPoint_Check 4,50" }, Gates(areas.UsingBlocks[0]));
        Assert.Equal(new[] { "FX_PassPoint_Terminal -4,170", "FX_PassPoint_Terminal 4,170" }, Gates(areas.UsingBlocks[1]));
        Assert.Equal(new[] { "FX_PassPoint_Null -4,270", "FX_PassPoint_Null 4,270" }, Gates(areas.UsingBlocks[2]));
        Assert.Equal(300f, areas.TotalMileage, 3);

        // A player sample 30 m into block 0 is expected to move block 1 from z 100 to z 70.
        areas.OnPlayerSamplePointUpdate(areas.UsingBlocks[0].RacewayObj.GetPoint(-1, 30));
        Near(new Vector3(0, 0, 70), areas.UsingBlocks[1].transform.position);

        Transform holder = areas.UsingBlocks[0].transform.Find("PassPoint");
        List<Transform> gates = new List<Transform> { holder.GetChild(0), holder.GetChild(1) };
        List<string> outOf = new List<string>();
        areas.OutOfRacewayHander = (guid, r) => outOf.Add(guid);
        // An NPC car is reported to the handler too. With the player's four exits that makes 5
        // calls.
        areas.OnOutOfRaceway("NpcCar", areas.UsingBlocks[0].RacewayObj);
        for (int i = 0; i < 4; i++)
            areas.OnOutOfRaceway(AreaManager.PlayerCarGUID, areas.UsingBlocks[i == 0 ? 0 : 1].RacewayObj);
        Assert.Equal(5, outOf.Count);
        // Block 0's gates went back to the Check pool and B01's first block drew them again.
        Assert.True(gates.TrueForAll(g => g != null && g.parent.parent == areas.UsingBlocks[0].transform));
        // Two frames later A01_Road is unloaded and all three blocks in use come from B01_Road.
        World.Frames(2);
        Assert.Null(GameObject.Find("A01_Road"));
        Assert.Equal(new[] { "B01_Road", "B01_Road", "B01_Road" }, areas.UsingBlocks.ConvertAll(b => b.ParentSceneSetting.name));
        Assert.Equal(new[] { "FX_PassPoint_Check -4,340", "FX_PassPoint_Check 4,340" }, Gates(areas.UsingBlocks[0]));

        BlockObject block = areas.UsingBlocks[0];
        // Camera 1 is turned on and aimed at block 1; switching off with index 0 is expected to
        // deactivate CctvCamera01 as well.
        block.ToggleCCTVCamera(1, true, areas.UsingBlocks[1].transform);
        World.Frames(1);
        Transform cctv = block.transform.Find("Cameras/CctvCamera01");
        Near((areas.UsingBlocks[1].transform.position - cctv.position).normalized, cctv.forward);
        block.ToggleCCTVCamera(0, false, null);
        Assert.False(cctv.gameObject.activeSelf);

        SceneSetting sceneB = block.ParentSceneSetting;
        Transform spot = sceneB.transform.Find("TreeSpot");
        List<GameObject> created = new List<GameObject>();
        // The tree is created under its spot. Its lightmap index and the red fog are recorded by
        // Refresh before the fog is changed back.
        sceneB.CreateAllVisibleObjs(created.Add);
        Assert.True(Engine.RunUntil(() => created.Count == 1, 30));
        Assert.Equal("Tree", spot.GetChild(0).name);
        created[0].GetComponent<MeshRenderer>().lightmapIndex = 2;
        RenderSettings.fogColor = Color.red;
        sceneB.Refresh();
        RenderSettings.fogColor = Color.black;
        // After DestoryAllVisibleObjs empties the spot, a new tree gets the recorded lightmap
        // index 2 again.
        sceneB.DestoryAllVisibleObjs();
        Assert.Equal(0, spot.childCount);
        sceneB.CreateAllVisibleObjs(created.Add);
        Assert.True(Engine.RunUntil(() => created.Count == 2, 30));
        Assert.Equal(2, spot.GetChild(0).GetComponent<MeshRenderer>().lightmapIndex);
        string updated = null;
        areas.SceneSettingUpdateHander = (name, setting) => updated = name;
        // UpdateSceneSetting restores the recorded red fog and reports the scene's name to
        // SceneSettingUpdateHander.
        areas.UpdateSceneSetting(null, block);
        Assert.Equal(Color.red, RenderSettings.fogColor);
        Assert.Equal("B01_Road", updated);

        // The rows wrap: the track loops back to A01_Road, unloaded above, which loads again.
        for (int i = 0; i < 4; i++)
        {
            // Four exits, each followed by 3 frames so the scene loads and unloads can run.
            areas.OnOutOfRaceway(AreaManager.PlayerCarGUID, areas.UsingBlocks[1].RacewayObj);
            World.Frames(3);
        }
        Assert.Equal("A01_Road", areas.UsingBlocks[2].ParentSceneSetting.name);
    }

    [Fact]
    public void ARowWithNoSuchBlockIsSkippedAndOneWithNoSuchSceneStopsTheLoad()
    {
        World.New();
        World.Manifest();
        // Block_09 does not exist, so its row is skipped with the warning below.
        Assert.True(InitAreas("A01_Road/Block_01", "A01_Road/Block_09", "A01_Road/Block_02"));
        Assert.Equal(new[] { "Block_01", "Block_02" }, AreaManager.Instance.UsingBlocks.ConvertAll(b => b.name));
        Assert.Contains("Warning: [AreaManager.AddBlock]There is no block : A01_Road/Block_09", World.Logs);

        bool done = false;
        // A scene with no bundle: the callback never comes, and the log names the failed bundle
        // path.
        AreaManager.Instance.Init(new GameObject("AreaRoot2").transform, new List<string> { "Z01_Gone/Block_01" }, null, () => done = true);
        World.Frames(60);
        Assert.False(done);
        Assert.Contains(World.Logs, l => l.Contains("/asset/level/area/z01_gone] failed"));
    }

    [Fact]
    public void AGateDueInsideOrAtTheEndOfAFilledBlockOpensTheNextAndASecondInitKeepsTheRows()
    {
        World.New();
        World.Manifest();
        AreaManager areas = AreaManager.Instance;
        Assert.True(InitAreas(new float[] { 50, 30, 200 }, "A01_Road/Block_01", "A01_Road/Block_02", "A01_Road/Block_03"));
        // The 30 m gap ends in block 0, which already holds a gate: its gate opens the next block.
        areas.StartPass(areas.UsingBlocks[0].RacewayObj, 0);
        // The 50 m gap puts the Check gate in block 0 and the 30 m gap puts the Terminal gate at
        // the start of block 1.
        Assert.Equal(new[] { "FX_PassPoint_Check -4,50", "FX_PassPoint_Check 4,50" }, Gates(areas.UsingBlocks[0]));
        Assert.Equal(new[] { "FX_PassPoint_Terminal -4,100", "FX_PassPoint_Terminal 4,100" }, Gates(areas.UsingBlocks[1]));
        // The 200 m gap ends where block 2 ends: the gate opens the block added after it.
        Assert.Null(areas.UsingBlocks[2].transform.Find("PassPoint"));
        // After two exits the expected Null gate, at 300 m, is on UsingBlocks[2].
        areas.OnOutOfRaceway(AreaManager.PlayerCarGUID, areas.UsingBlocks[0].RacewayObj);
        areas.OnOutOfRaceway(AreaManager.PlayerCarGUID, areas.UsingBlocks[1].RacewayObj);
        Assert.Equal(new[] { "FX_PassPoint_Null -4,300", "FX_PassPoint_Null 4,300" }, Gates(areas.UsingBlocks[2]));

        // The track is started twice with the same rows.
        List<string> rows = new List<string> { "A01_Road/Block_02", "A01_Road/Block_03", "A01_Road/Block_01" };
        // Init runs twice with the same list; it must not change the list, and the blocks must
        // follow its order.
        for (int i = 0; i < 2; i++)
        {
            bool done = false;
            areas.Init(new GameObject("AreaRoot").transform, rows, null, () => done = true);
            Assert.True(Engine.RunUntil(() => done, 60));
        }
        Assert.Equal(3, rows.Count);
        Assert.Equal(new[] { "Block_02", "Block_03", "Block_01" }, areas.UsingBlocks.ConvertAll(b => b.name));
    }

    [Fact]
    public void TheScenesOfTheBlocksInUseStayLoadedWhenEmptyRowsPickTheBlocks()
    {
        World.New();
        World.Manifest();
        Scene("C01_Side", "# S", "Block_01", "Block_02");
        Scene("C01_Road", "# R", "Block_01");
        AreaManager areas = AreaManager.Instance;
        // An empty row takes the area's one block not in use, so the three blocks come round in turn.
        Assert.True(InitAreas("C01_Side/Block_01", "C01_Side/Block_02", "C01_Road/Block_01", "", "", "", "", "", "", "", "", "",
            "C01_Road/Block_01"));
        // Five exits, 3 frames apart; after each one, every block in use must still have its
        // scene.
        for (int i = 0; i < 5; i++)
        {
            areas.OnOutOfRaceway(AreaManager.PlayerCarGUID, areas.UsingBlocks[i == 0 ? 0 : 1].RacewayObj);
            World.Frames(3);
            Assert.True(areas.UsingBlocks.TrueForAll(b => b.ParentSceneSetting != null), "a scene in use was unloaded after exit " + (i + 1));
        }
    }
}
