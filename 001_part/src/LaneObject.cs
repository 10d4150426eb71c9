/*
 * Describes a lane built on a Bezier curve, with a travel direction and sample points. Bake and
 * Init find the curve if needed and forward to it, and ToggleGizmos forwards the gizmo flag to it.
 */
using UnityEngine;

public class LaneObject : MonoBehaviour
{
    public enum LaneDirection
    {
        Forward = 0,
        Backward = 1,
        Both = 2
    }

    public bool ShowGizmos = false;
    public LaneDirection Direction = LaneDirection.Forward; //路線去回
    public float ArrowInterval = 20.0f;
    public BezierCurveObject BezierCurveObj = null;
    public SamplePointObject[] LaneSamplePoints;

    public void Bake()
    {
        // Falls back to the first BezierCurveObject found on this object or its children.
        if (BezierCurveObj == null)
            BezierCurveObj = transform.GetComponentInChildren<BezierCurveObject>();

        BezierCurveObj.Bake();
    }

    public void Init()
    {
        if (BezierCurveObj == null)
            BezierCurveObj = transform.GetComponentInChildren<BezierCurveObject>();

        BezierCurveObj.Init();
    }

    /// <summary>
    /// Scans in array order for the first sample point whose Distance is greater than dist; e.g.
    /// distances 0, 10, 20 and dist 10 give 1. Returns -1 when the array is null or nothing exceeds
    /// dist.
    /// </summary>
    public int GetNextSamplePointIndex(float dist)
    {
        int sampleIndex = -1;
        if (LaneSamplePoints != null)
        {
            for (int i = 0; i < LaneSamplePoints.Length; i++)
            {
                if (LaneSamplePoints[i].Distance > dist)
                {
                    sampleIndex = i;
                    break;
                }
            }
        }

        return sampleIndex;
    }

    public void ToggleGizmos(bool show)
    {
        ShowGizmos = show;
        BezierCurveObj.ToggleGizmos(show);
    }

	void Start ()
	{
	
	}

	void OnDrawGizmos()
	{
        if (!ShowGizmos)
            return;

        if (Direction == LaneDirection.Both)
        {
        }
	}
}
