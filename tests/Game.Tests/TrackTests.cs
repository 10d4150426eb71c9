using System.Collections.Generic;
using UnityEngine;
using Xunit;

public class TrackTests
{
    static void Near(Vector3 expected, Vector3 actual, float tolerance = 0.01f)
    {
        Assert.True(Vector3.Distance(expected, actual) <= tolerance, "expected " + expected + ", got " + actual);
    }

    [Fact]
    public void ARacewayBakesItsLanesToTheRulerGridAndTheEditorToolsEditIt()
    {
        World.New(RuntimePlatform.WindowsEditor);
        World.Manifest("level/block:");
        List<string> lines = new List<string> { "asset Block GameObject" };
        lines.AddRange(World.Raceway("Raceway", 100, 0, 4));
        World.Bundle("level/block", lines.ToArray());
        World.StartApp();
        GameObject prefab = null;
        Root.Instance.AssetMgr.LoadBundleAsync("Level/Block", lor => prefab = lor.Obj as GameObject, null);
        Assert.True(Engine.RunUntil(() => prefab != null, 30));
        RacewayObject raceway = Object.Instantiate(prefab).transform.Find("Raceway").GetComponent<RacewayObject>();

        raceway.Bake();
        raceway.Init();

        Assert.Equal(100f, raceway.TotalMileage, 3);
        Assert.Equal(21, raceway.MileageRuler.LaneSamplePoints.Length);
        Assert.All(raceway.Lanes, l => Assert.Equal(21, l.LaneSamplePoints.Length));
        Near(new Vector3(0, 0, 50), raceway.GetPoint(-1, 50).Position);
        // A lane point is the first lane sample within 0.5 m of the ruler's cross plane.
        Near(new Vector3(0, 0, 50), raceway.GetPoint(0, 50).Position, 0.5f);
        Near(new Vector3(4, 0, 52), raceway.GetPoint(1, 52).Position, 0.5f);
        Near(Vector3.forward, raceway.GetPoint(1, 52).Direction);
        Assert.Null(raceway.GetPoint(1, 101));
        Assert.Null(raceway.GetPoint(2, 50));

        raceway.AddMarkPoint(80, "Finish");
        raceway.AddMarkPoint(30, "Start");
        raceway.AddMarkPoint(120, "Beyond");
        Assert.Equal(new[] { "Start", "Finish" }, raceway.MarkPoints.ConvertAll(m => m.Name));
        Near(new Vector3(0, 0, 80), raceway.GetMarkPoint("Fin").transform.position);
        raceway.RemoveMarkPoint("Start");
        Assert.Null(raceway.GetMarkPoint("Start"));

        BezierCurveObject curve = raceway.Lanes[1].BezierCurveObj;
        curve.AddACPoint(20);
        curve.AddRearACPoint(10);
        raceway.Bake();
        Assert.Equal(130f, raceway.Lanes[1].BezierCurveObj.Distance, 3);
        Near(new Vector3(4, 0, -10), curve.GetBezierPoint(0).Position);
        Near(new Vector3(4, 0, 120), curve.GetBezierPoint(130).Position);
        curve.DeleteACPoint();
        curve.DeleteRearACPoint();
        raceway.Bake();
        Assert.Equal(100f, curve.Distance, 3);
        Near(new Vector3(4, 0, 50), raceway.GetPoint(1, 50).Position, 0.5f);

        raceway.ToggleGizmos(true);
        Assert.True(curve.ShowGizmos && raceway.MileageRuler.ShowGizmos && raceway.GetMarkPoint("Finish").ShowGizmos);
    }
}
