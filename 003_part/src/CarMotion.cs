/*
 * Moves a car along a chain of raceway segments each frame. It works out speed from throttle,
 * brake and speed limits, turns that speed into distance, and advances the mileage on the current
 * segment, switching to the next or previous segment when it runs past an end. It then samples
 * that lane's point and places the car transform there, with an optional sideways offset, and
 * spins the wheel meshes. Speed, mileage, segment and lane all live in the car's shared CarStatus,
 * which CarSense also reads. MoveAlongRaceway and ChangeLane are the two per-frame entry points,
 * and they differ only in the lateral offset.
 */
using UnityEngine;

public class CarMotion
{
    private Car _car = null;
    private float _downRayLength = 15.0f;
    private Quaternion _endRotation = Quaternion.identity;
    private Quaternion _endLocalRotation = Quaternion.identity;
    /// <summary>
    /// Scales only the distance moved along the raceway; the wheel spin in UpdateWheelMesh uses the
    /// unscaled distance.
    /// </summary>
    private float _speedRadio = 0.7f; // 速度修正系数
    /// <summary>
    /// Set whenever a timed or infinite limit is active; the free-driving branch of CalSpeed checks
    /// it to restore SpeedBeforeLimit.
    /// </summary>
    private bool _limitting = false;
    private Vector3 _castPosOffset = new Vector3(0.0f, 1.0f, 0.0f);

    public CarMotion(Car car)
    {
        _car = car;
    }

    /// <summary>
    /// Returns without moving when there is no current segment or when CalCurvePoint ran off the
    /// end of the chain; any exception is logged as a warning and swallowed, so that frame is
    /// skipped instead of thrown.
    /// </summary>
    public void MoveAlongRaceway()
    {
        try
        {
            if (_car.Info.Status.CurRacewayObj == null)
                return;

            // Speed is updated first and then turned into distance: km/h divided by 3.6 gives m/s,
            // e.g. 100 km/h at 0.02 s per frame gives 27.78 × 0.02 × 0.7 ≈ 0.39 along the lane.
            CalSpeed();
            // 里程
            float distance = _car.Info.Status.Speed / 3.6f * Time.deltaTime * _speedRadio;
            SamplePoint lanePoint = CalCurvePoint(distance);
            if (lanePoint == null)
                return;
            UpdatePosition(lanePoint);
            UpdateWheelMesh();
        }
        catch (System.Exception e)
        {
            Debug.LogWarning("CarMotion.UpdatePosition e : " + e.ToString());
        }
    }

    /// <summary>
    /// Same per-frame step as MoveAlongRaceway, but the car is shifted sideways from the current
    /// lane's point by deltaOffsetDist along that point's right axis; LaneIndex itself is not
    /// changed here.
    /// </summary>
    public void ChangeLane(float deltaOffsetDist)
    {
        try
        {
            if (_car.Info.Status.CurRacewayObj == null)
                return;

            CalSpeed();

            // 里程
            float distance = _car.Info.Status.Speed / 3.6f * Time.deltaTime * _speedRadio;

            SamplePoint lanePoint = CalCurvePoint(distance);
            if (lanePoint == null)
                return;

            UpdatePosition(lanePoint, deltaOffsetDist);
            UpdateWheelMesh();
        }
        catch (System.Exception e)
        {
            Debug.LogWarning("CarMotion.ChangeLane e : " + e.ToString());
        }
    }

    /// <summary>
    /// Three exclusive modes in priority order: a running timed limit holds Speed at CurLimitSpeed
    /// and counts down, an infinite limit holds it at InfiniteLimitSpeed, and otherwise speed is
    /// integrated from the inputs and clamped.
    /// </summary>
    private void CalSpeed()
    {
        if (_car.Info.Status.CurLimitTime > 0.0f)
        {
            _car.Info.Status.CurLimitTime -= Time.deltaTime;
            // On the frame the timer expires, OnAfterLimitSpeed fires and Speed is left as it was;
            // the restore to SpeedBeforeLimit happens in the free branch on the next frame.
            if (_car.Info.Status.CurLimitTime <= 0.0f)
            {
                _car.Info.Status.CurLimitTime = 0.0f;
                _car.EventListener.OnAfterLimitSpeed();
            }
            else
            {
                _car.Info.Status.Speed = _car.Info.Status.CurLimitSpeed;
            }
            _limitting = true;
        }
        else if(_car.Info.Status.InfiniteLimit)
        {
            _car.Info.Status.Speed = _car.Info.Status.InfiniteLimitSpeed;
            _limitting = true;
        }
        else
        {
            if (_limitting)
            {
                // A zero SpeedBeforeLimit means nothing was recorded, so the limited speed is
                // kept; the record is cleared after one restore.
                if (_car.Info.Status.SpeedBeforeLimit != 0.0f)
                {
                    _car.Info.Status.Speed = _car.Info.Status.SpeedBeforeLimit;
                    _car.Info.Status.SpeedBeforeLimit = 0.0f;
                }
            }

            float acc = 0.0f;
            // 有了刹车加速度之后，刹车不再归0
            if (_car.Info.RigInput.Brake > 0) 
            {
                // While braking, the acceleration buff is ignored. With the defaults, Motor 1 and
                // Brake 1 give 15 − 100 = −85, whereas Motor 1, Brake 0 and a buff of 5 give 20.
                acc = _car.Info.RigInput.Motor * _car.Info.Setting.Attr.Acceleration - _car.Info.RigInput.Brake * _car.Info.Setting.Attr.BrakeAccel;
            }
            else
            {
                acc = _car.Info.RigInput.Motor * (_car.Info.Setting.Attr.Acceleration + _car.Info.Status.AttrBuff.AccelerationAddtion) - _car.Info.RigInput.Brake * _car.Info.Setting.Attr.BrakeAccel;
            }
            _car.Info.Status.Acceleration = acc;
            // Explicit per-frame integration: with acc 20 and deltaTime 0.02, Speed 50 becomes
            // 50.4. The result is then clamped below by SpeedMin and above by SpeedMax plus the
            // buff.
            _car.Info.Status.Speed = _car.Info.Status.Speed + _car.Info.Status.Acceleration * Time.deltaTime;

            // 限制最大/小速度
            if (_car.Info.Status.Speed < _car.Info.Setting.Attr.SpeedMin)
                _car.Info.Status.Speed = _car.Info.Setting.Attr.SpeedMin;
            float maxSpeed = _car.Info.Setting.Attr.SpeedMax + _car.Info.Status.AttrBuff.SpeedMaxAddtion;
            if (_car.Info.Status.Speed > maxSpeed)
                _car.Info.Status.Speed = maxSpeed;
        }
    }

    /// <summary>
    /// Mileage always grows by the distance, while the per-segment mileage grows going forward and
    /// shrinks in reverse. At most one segment boundary is crossed per call, and AreaManager is
    /// told the car left the segment unless collisions are ignored.
    /// </summary>
    private SamplePoint CalCurvePoint(float distance)
    {
        _car.Info.Status.Mileage += distance;
        if (!_car.Info.Status.Reverse)
            _car.Info.Status.CurRacewayMileage += distance;
        else
            _car.Info.Status.CurRacewayMileage -= distance;

        // 根据行驶的里程数，决定自己是否发生切换赛道的时候
        if (_car.Info.Status.CurRacewayMileage >= _car.Info.Status.CurRacewayObj.TotalMileage)
        {
            if (!_car.Info.Status.AttrBuff.IgnoreCol)
            {
                AreaManager.Instance.OnOutOfRaceway(_car.GUID, _car.Info.Status.CurRacewayObj);
            }
            // Carries the overshoot into the next segment: with TotalMileage 100, 99.8 + 0.4 =
            // 100.2 becomes 0.2 on the next one. A null next segment makes this call return null.
            _car.Info.Status.CurRacewayMileage -= _car.Info.Status.CurRacewayObj.TotalMileage;
            _car.Info.Status.CurRacewayObj = _car.Info.Status.CurRacewayObj.NextRacewayObject;
        }
        else if (_car.Info.Status.CurRacewayMileage <= 0)
        {
            if (!_car.Info.Status.AttrBuff.IgnoreCol)
            {
                AreaManager.Instance.OnOutOfRaceway(_car.GUID, _car.Info.Status.CurRacewayObj);
            }
            // Going backward, the offset is counted from the previous segment's end, so its length
            // is added before the switch (when there is one).
            if (_car.Info.Status.CurRacewayObj.LastRacewayObject != null)
                _car.Info.Status.CurRacewayMileage += _car.Info.Status.CurRacewayObj.LastRacewayObject.TotalMileage;
            _car.Info.Status.CurRacewayObj = _car.Info.Status.CurRacewayObj.LastRacewayObject;
        }

        // Null here means the chain ended in the direction of travel; both callers then leave the
        // car where it was.
        if (_car.Info.Status.CurRacewayObj == null)
        {
            return null;
        }
        else
        {
            // Stores the index of the sample point at or just behind the car, never below 0;
            // CarSense.TryChangeLane reads the point after it.
            _car.Info.Status.CurRacewayMileageIndex = _car.Info.Status.CurRacewayObj.MileageRuler.GetNextSamplePointIndex(_car.Info.Status.CurRacewayMileage) - 1;
            if (_car.Info.Status.CurRacewayMileageIndex < 0)
                _car.Info.Status.CurRacewayMileageIndex = 0;
            SamplePoint lanePoint = _car.Info.Status.CurRacewayObj.GetPoint(_car.Info.Status.LaneIndex, _car.Info.Status.CurRacewayMileage);
            return lanePoint;
        }
    }

    /// <summary>
    /// Casts down from curvePt, up to 15 units, against the Terrain layer only. It returns
    /// Vector3.zero when nothing is hit, so a zero result looks the same as a hit at the origin.
    /// </summary>
    private Vector3 OnTheWay(Vector3 curvePt)
    {
        int layerMask = 1 << LayerMask.NameToLayer("Terrain");
        RaycastHit hit;
        Vector3 endPoint = Vector3.zero;
        if (Physics.Raycast(curvePt, -Vector3.up, out hit, _downRayLength, layerMask))
            endPoint = hit.point;

        return endPoint;
    }

    private void UpdatePosition(SamplePoint lanePoint, float deltaOffsetDist = 0.0f, bool physic = false)
    {
        Vector3 endPoint = Vector3.zero;
        Quaternion rotation = Quaternion.identity;
        // For the player, the position is only the sideways offset rotated into the lane frame,
        // without the sample point's own position, and the sample point is passed to AreaManager.
        // Other cars are placed at the sample point plus the offset.
        if (_car.IsPlayer)
        {
            endPoint = lanePoint.Rotation * Vector3.right * deltaOffsetDist;
            rotation = lanePoint.Rotation;

            AreaManager.Instance.OnPlayerSamplePointUpdate(lanePoint);
        }
        else
        {
            endPoint = lanePoint.Position + lanePoint.Rotation * Vector3.right * deltaOffsetDist;
            rotation = lanePoint.Rotation;
        }

        // physic defaults to false and neither caller passes it, so the transform is set directly.
        if (physic)
        {
            _car.RigidbodyCom.MovePosition(endPoint);
            _car.RigidbodyCom.MoveRotation(rotation);
        }
        else
        {
            _car.CarObj.CarRootObj.position = endPoint;
            _car.CarObj.CarRootObj.rotation = rotation;
        }
        // Reversing cars take the lane's rotation and are then turned 180° about world up.
        if (_car.Info.Status.Reverse)
            _car.CarObj.CarRootObj.Rotate(0f, 180f, 0f, Space.World);
    }

    private void UpdateWheelMesh()
    {
        if (_car.CarObj.WheelObjs == null)
            return;
        // Rolling angle is distance over circumference times 360: 0.556 m at wheel diameter 0.7
        // (circumference ≈ 2.2) is about 0.25 turns, or about 91°. Each wheel rotates about world
        // right, and null entries are skipped.
        float distance = _car.Info.Status.Speed / 3.6f * Time.deltaTime;
        float angle = distance / (Mathf.PI * _car.Info.Setting.Attr.WheelDiameter) * 360.0f;
        for (int i = 0; i < _car.CarObj.WheelObjs.Count; i++)
        {
            if (_car.CarObj.WheelObjs[i] != null)
                _car.CarObj.WheelObjs[i].transform.Rotate(Vector3.right, angle, Space.World);
        }
    }
}
