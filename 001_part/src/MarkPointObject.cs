/*
 * Marks a spot at a given mileage on a RacewayObject. SetRaceway binds the raceway, then Place
 * samples the raceway's mileage-ruler curve and moves the object there, facing along it. Points
 * sort by mileage through CompareTo, and DrawPoint draws gizmos that link the ruler point to each
 * lane's point at that mileage.
 */
using UnityEngine;
using System;

public class MarkPointObject : MonoBehaviour, IComparable<MarkPointObject>
{
    public bool ShowGizmos = false;
    public bool Tagged = false;
    public Color GizmosColor = Color.yellow;
    public float Mileage;
    public RacewayObject RacewayObj = null;

    private SamplePoint _mileageRulerPoint = null;
    private SamplePoint[] _LaneSamplePoints = null;
    private Transform _transform;
    /// <summary>
    /// Reads the cached transform, so Start or Place must have run first.
    /// </summary>
    public string Name
    {
        get { return _transform.name; }
    }

    /// <summary>
    /// Must be called before Place. It sizes the lane cache to the raceway's lane count.
    /// </summary>
    public void SetRaceway(RacewayObject obj)
    {
        RacewayObj = obj;
        _LaneSamplePoints = new SamplePoint[RacewayObj.Lanes.Count];
    }

    public void Place(float mileage)
    {
        if (RacewayObj == null)
        {
            Debug.LogError("SetRaceway is not call!");
            return;
        }

        // Place may run before Unity calls Start, so the transform is cached here as well.
        if (_transform == null)
            _transform = transform;
        Mileage = mileage;
        UpdateLanePoint();
        _transform.position = _mileageRulerPoint.Position;
        _transform.rotation = _mileageRulerPoint.Rotation;
    }

    /// <summary>
    /// Orders points by ascending Mileage; equal mileages compare as 0.
    /// </summary>
    public int CompareTo(MarkPointObject other)
    {
        if (Mileage > other.Mileage)
            return 1;
        else if (Mileage < other.Mileage)
            return -1;
        else
            return 0;
    }

    void Start()
    {
        _transform = transform;
    }

    private void OnDrawGizmos()
    {
    }

    private void OnDrawGizmosSelected()
    {
    }

    private void DrawPoint(bool selected)
    {
        // Draws nothing until the raceway is baked. The lane points are recomputed when the cache
        // is empty.
        if (RacewayObj == null || !RacewayObj.HasBaked)
            return;
        if (_transform == null)
            _transform = transform;
        Gizmos.color = GizmosColor;
        Gizmos.DrawCube(_transform.position, new Vector3(1.5f, 1.5f, 1.5f));
        if (_mileageRulerPoint == null || _LaneSamplePoints == null || _LaneSamplePoints[0] == null)
        {
            UpdateLanePoint();
        }
        if (_mileageRulerPoint != null && _LaneSamplePoints != null)
        {
            for (int i = 0; i < _LaneSamplePoints.Length; i++)
            {
                Gizmos.DrawWireCube(_LaneSamplePoints[i].Position, new Vector3(1.5f, 1.5f, 1.5f));
                Gizmos.DrawLine(_mileageRulerPoint.Position, _LaneSamplePoints[i].Position);
            }
        }
        if (selected)
        {
            Gizmos.color = Color.green;
            Gizmos.DrawWireCube(_transform.position, new Vector3(1.5f, 1.5f, 1.5f));
        }
    }

    /// <summary>
    /// Samples the ruler's Bezier curve for the marker's own pose, and each lane, at the same
    /// mileage.
    /// </summary>
    private void UpdateLanePoint()
    {
        _mileageRulerPoint = RacewayObj.MileageRuler.BezierCurveObj.GetBezierPoint(Mileage);
        if (_LaneSamplePoints == null)
            _LaneSamplePoints = new SamplePoint[RacewayObj.Lanes.Count];
        for (int i = 0; i < RacewayObj.Lanes.Count; i++)
            _LaneSamplePoints[i] = RacewayObj.GetPoint(i, Mileage);
    }
}
