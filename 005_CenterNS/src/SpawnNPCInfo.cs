/*
 * Stores where and how one NPC car is to be spawned, and shows that point in the scene as a green
 * gizmo marker. The constructor keeps the spawn values and creates the marker at the lane point
 * for the starting mileage. Each Update turns Speed from km/h into a distance for the frame and
 * advances the mileage forward, or backward when Reverse is set. When the mileage passes either
 * end of the current raceway object, it hops to the next or previous one. The marker is then moved
 * to the new lane point. Near the end of a raceway object, the rotation is held steady.
 */
using UnityEngine;

/// <summary>
/// 一辆NPC车的信息
/// </summary>
public class SpawnNPCInfo
{
    /// <summary>
    /// Marker object created by the constructor; Update moves it along the lane.
    /// </summary>
    GameObject _spGo = null;
    /// <summary>
    /// split point template setting
    /// </summary>
    public CarSetting TemplateSetting = null;

    /// <summary>
    /// 控制方式
    /// </summary>
    public GameCar.ControllerType CtrllerType = GameCar.ControllerType.MAX;

    /// <summary>
    /// 车道索引
    /// </summary>
    public int LaneIndex = 0;

    /// <summary>
    /// init curRacewayObj
    /// </summary>
    public RacewayObject RacewayObj = null;

    /// <summary>
    /// init mileage 
    /// </summary>
    public float RacewayMileage = 0;

    /// <summary>
    /// 是否反向监行驶
    /// </summary>
    public bool Reverse = false;

    /// <summary>
    /// init speed(km/h)
    /// </summary>
    public float Speed = 0;


    /// <summary>
    /// sample point mileage ruler index
    /// </summary>
    int RacewayMileageIndex = 0;

    /// <summary>
    /// end point rotation
    /// </summary>
    Quaternion _endRotation = Quaternion.identity;

    /// <summary>
    /// construct
    /// </summary>
    /// <param name="setting">车辆设置模版</param>
    /// <param name="ctrllerType">控制方式</param>
    /// <param name="laneIndex">车道索引</param>
    /// <param name="racewayObj">init curRacewayObj</param>
    /// <param name="racewayMileage">init mileage</param>
    /// <param name="reverse">是否反向监行驶</param>
    /// <param name="speed">init speed(km/h)</param>
    public SpawnNPCInfo(CarSetting setting, GameCar.ControllerType ctrllerType, int laneIndex, RacewayObject racewayObj, float racewayMileage, bool reverse, float speed)
    {
        // Stores a new CarSetting built from setting rather than the caller's instance.
        this.TemplateSetting = new CarSetting(setting);
        this.CtrllerType = ctrllerType;
        this.LaneIndex = laneIndex;
        this.RacewayObj = racewayObj;
        this.RacewayMileage = racewayMileage;
        this.Reverse = reverse;
        this.Speed = speed;

        // The name uses the names of the raceway object's parent and grandparent transforms. Both
        // must exist, or this line throws.
        _spGo = Utility.Instance.CreateGameObject(null, "SP_NPC[" + this.RacewayObj.transform.parent.parent.name + "-" + this.RacewayObj.transform.parent.name + "] " + this.RacewayMileage);
        var point = this.RacewayObj.GetPoint(this.LaneIndex, this.RacewayMileage);
        _spGo.transform.position = point.Position;

        var pointObject = _spGo.AddComponent<PointObject>();
        pointObject.ShowGizmos = true;
        pointObject.GizmosSize = 4;
        pointObject.GizmosColor = Color.green;
    }

    public void Update()
    {
        // Converts km/h to m/s, then scales by frame time. For example, 72 km/h gives 20 m/s; at a
        // 0.02 s frame, that is 0.4 mileage.
        float deltaMileage = Speed / 3.6f * Time.deltaTime;
        var curvePoint = CalCurvePoint(deltaMileage);
        // A null point means the chain of raceway objects ran out, so the marker stays where it
        // last was.
        if (curvePoint != null) _spGo.transform.position = curvePoint.Position;
    }

    SamplePoint CalCurvePoint(float distance)
    {
        if (RacewayObj == null) return null;

        if (!Reverse) RacewayMileage += distance;
        else RacewayMileage -= distance;

        // Leftover distance is dropped on a hop. With a total of 100 and a mileage of 100.3, the
        // marker restarts at 0 on the next object, not at 0.3.
        if (this.RacewayMileage >= RacewayObj.TotalMileage)
        {
            RacewayObj = RacewayObj.NextRacewayObject;
            RacewayMileage = 0;
        }
        else if (this.RacewayMileage < 0)
        {
            // Going backward past 0 restarts at the far end of the previous object. If there is
            // none, RacewayObj becomes null, and every later call returns null at the first check.
            RacewayObj = RacewayObj.LastRacewayObject;
            RacewayMileage = RacewayObj != null ? RacewayObj.TotalMileage : 0;
        }

        if (RacewayObj == null) return null;

        // Index of the sample point at or before the mileage: one less than the next point's
        // index, clamped to 0.
        RacewayMileageIndex = RacewayObj.MileageRuler.GetNextSamplePointIndex(this.RacewayMileage) - 1;
        if (RacewayMileageIndex < 0) RacewayMileageIndex = 0;

        SamplePoint point = RacewayObj.GetPoint(this.LaneIndex, this.RacewayMileage);
        // On the second-to-last segment, the rotation is saved; on the last segment it is reused.
        // For example, with 10 sample points, index 7 stores the rotation and index 8 takes it.
        if (RacewayMileageIndex + 1 == RacewayObj.MileageRuler.LaneSamplePoints.Length - 2)
        {
            _endRotation = point.Rotation;
        }
        else if (RacewayMileageIndex + 1 == RacewayObj.MileageRuler.LaneSamplePoints.Length - 1)
        {
            point.Rotation = _endRotation;
        }
        return point;
    }
}
