/*
 * Gives a car a sense of its surroundings. Once per frame it sweeps a thin capsule over the car's
 * footprint and filters out the car's own collider and the area floor. It then drops objects
 * already reported during an unbroken run of contact. Each remaining non-car hit goes to
 * OnRaycastHit one by one, and the car hits go together to OnRaycastHitCar on the car's
 * CarEventListener. It also answers lane-change requests by searching the raceway's sample points
 * for a lane at a suitable distance with no terrain in between, reading lane, mileage index and
 * raceway from the CarStatus that CarMotion updates.
 */
using UnityEngine;
using System.Collections.Generic;


public class CarSense
{
    public Material mat;
    private Car _car = null;
    /// <summary>
    /// Capsule origin from the previous sweep; for non-player cars it is in local space, like
    /// endPos. Vector3.zero means there is no sample yet.
    /// </summary>
    private Vector3 _lastPosition = Vector3.zero;
    private Vector3 _last_Left_Position = Vector3.zero;
	private Vector3 _last_Right_Position = Vector3.zero;
    /// <summary>
    /// Bounds on the squared distance between lane points, so lanes 2 to 6 units apart qualify.
    /// </summary>
    private float _spaceMin = 4.0f;
    private float _spaceMax = 36.0f;
	/// <summary>
	/// Transform hash codes of objects already reported. They stay until a frame has no hits left
	/// after filtering, so a continuous contact is reported once.
	/// </summary>
	private List<int> _lastHithashCodes = new List<int>();
    /// <summary>
    /// Reused buffer handed to OnRaycastHitCar; it is cleared and refilled on the next sweep, so a
    /// listener that keeps the reference sees its contents change.
    /// </summary>
    private List<RaycastHit> _hitList = new List<RaycastHit>();

	public float range = 10f;

	GameObject shape = null;

	public CarSense(Car car)
    {
        _car = car;
    }

    public void Update()
    {
        CollisionDetection();
    }

	/// <summary>
	/// 尝试换道，返回目标车道索引
	/// </summary>
	public int TryChangeLane(int direction)
    {
        // Works only with a current raceway, a lane index from 0 to 3 and a sample point after
        // CurRacewayMileageIndex in the current lane. Otherwise the result is -1, as it is for any
        // direction other than -1 or 1.
        if (!(_car.Info.Status.CurRacewayObj == null || _car.Info.Status.LaneIndex < 0 || _car.Info.Status.LaneIndex > 3 ||
            (_car.Info.Status.CurRacewayMileageIndex + 1 >= _car.Info.Status.CurRacewayObj.Lanes[_car.Info.Status.LaneIndex].LaneSamplePoints.Length)))
        {
            // There is no lane beyond the edge: lane 0 cannot go left and the last lane cannot go
            // right.
            if ((direction == -1 && _car.Info.Status.LaneIndex == 0) ||
                (direction == 1 && _car.Info.Status.LaneIndex == _car.Info.Status.CurRacewayObj.Lanes.Count - 1))
            {
                return -1;
            }

            Vector3 lanePointPos = Vector3.zero;
            Vector3 targetLanePointPos = Vector3.zero;
            float space = 0.0f;
            int targetLane = _car.Info.Status.LaneIndex;
            if (direction == -1)
            {
                // Scans outward from the adjacent lane and takes the first lane whose next sample
                // point lies at a squared distance between 4 and 36 from the current lane's. For
                // example, a neighbour 1.5 away gives 2.25 and is skipped, while the lane 3 away
                // gives 9 and is chosen.
                for (int i = _car.Info.Status.LaneIndex - 1; i >= 0; i--)
                {
                    if (_car == null || _car.Info.Status.CurRacewayObj == null || _car.Info.Status.LaneIndex >= _car.Info.Status.CurRacewayObj.Lanes.Count ||
                        _car.Info.Status.CurRacewayMileageIndex + 1 >= _car.Info.Status.CurRacewayObj.Lanes[_car.Info.Status.LaneIndex].LaneSamplePoints.Length)
                        continue;

                    lanePointPos = _car.Info.Status.CurRacewayObj.Lanes[_car.Info.Status.LaneIndex].LaneSamplePoints[_car.Info.Status.CurRacewayMileageIndex + 1].PointObj.position;
                    targetLanePointPos = _car.Info.Status.CurRacewayObj.Lanes[i].LaneSamplePoints[_car.Info.Status.CurRacewayMileageIndex + 1].PointObj.position;
                    space = (lanePointPos - targetLanePointPos).sqrMagnitude;
                    if (space >= _spaceMin && space <= _spaceMax)
                    {
                        targetLane = i;
                        break;
                    }
                }
            }
            else if (direction == 1)
            {
                for (int i = _car.Info.Status.LaneIndex + 1; i < _car.Info.Status.CurRacewayObj.Lanes.Count; i++)
                {
                    lanePointPos = _car.Info.Status.CurRacewayObj.Lanes[_car.Info.Status.LaneIndex].LaneSamplePoints[_car.Info.Status.CurRacewayMileageIndex + 1].PointObj.position;
                    targetLanePointPos = _car.Info.Status.CurRacewayObj.Lanes[i].LaneSamplePoints[_car.Info.Status.CurRacewayMileageIndex + 1].PointObj.position;
                    space = (lanePointPos - targetLanePointPos).sqrMagnitude;
                    if (space >= _spaceMin && space <= _spaceMax)
                    {
                        targetLane = i;
                        break;
                    }
                }
            }

            // A Terrain hit on the straight line between the two lane points, raised by one unit,
            // keeps the car in its lane. The ray length is the real distance, the square root of
            // space.
            if (targetLane != _car.Info.Status.LaneIndex)
            {
                RaycastHit hit;
                int layerMask = 1 << LayerMask.NameToLayer("Terrain");
                if (Physics.Raycast(lanePointPos + Vector3.up, targetLanePointPos - lanePointPos, out hit, Mathf.Sqrt(space), layerMask))
                    targetLane = _car.Info.Status.LaneIndex;
            }

            if (targetLane != _car.Info.Status.LaneIndex)
                return targetLane;
        }

        return -1;
    }

    /// <summary>
    /// Skipped while collisions are ignored or when the car has no collider. The sweep starts 0.8
    /// along the car's up axis; non-player cars use their local position and get AreaRoot's local
    /// position added before casting.
    /// </summary>
    private void CollisionDetection()
    {
        if (_car.Info.Status.AttrBuff.IgnoreCol)
            return;

        if (_car.ThisCollider == null)
            return;

        Vector3 endPos = Vector3.zero;
        if (_car.IsPlayer)
            endPos = _car.CarObj.CarRootObj.position + _car.CarObj.CarRootObj.up * 0.8f;
        else
            endPos = _car.CarObj.CarRootObj.localPosition + _car.CarObj.CarRootObj.up * 0.8f;

        // The first sample, or a jump of more than 50 units (squared 2500), only records the
        // position, so no capsule is swept across the jump.
        if (_lastPosition == Vector3.zero ||
            (_lastPosition - endPos).sqrMagnitude > 50 * 50)
            _lastPosition = endPos;
        else
        {
            Vector3 startPos = Vector3.zero;
            Vector3 endPoint = Vector3.zero;
            if (_car.IsPlayer)
            {
                startPos = _lastPosition;
                endPoint = endPos;
            }
            else
            {
                startPos = AreaManager.Instance.AreaRoot.localPosition + _lastPosition;
                endPoint = AreaManager.Instance.AreaRoot.localPosition + endPos;
            }

            // Shifts the footprint backwards by the front-left wheel's z distance from its parent.
            // For example, a collider 2 wide and 4 long with that wheel at z 1.3 puts the rear
            // edge at −3.3 and the front edge at 0.7 along forward.
            float offset_Down = -Mathf.Abs(_car.CarObj.BodyMeshRenderObj.transform.parent.Find("D_Wheel_FL").localPosition.z);
            // l and r are the rear corners at the start position, l_end and r_end are the front
            // corners at the end position, and l_Col and r_Col are the rear corners at the end
            // position.
            Vector3 l = startPos + _car.CarObj.CarRootObj.right * -_car.ThisCollider.size.x * 0.5f + _car.CarObj.CarRootObj.forward * (-_car.ThisCollider.size.z * 0.5f + offset_Down);
            Vector3 r = startPos + _car.CarObj.CarRootObj.right * _car.ThisCollider.size.x * 0.5f + _car.CarObj.CarRootObj.forward * (-_car.ThisCollider.size.z * 0.5f + offset_Down);
            Vector3 l_end = endPoint + _car.CarObj.CarRootObj.right * -_car.ThisCollider.size.x * 0.5f + _car.CarObj.CarRootObj.forward * (_car.ThisCollider.size.z * 0.5f + offset_Down);
            Vector3 r_end = endPoint + _car.CarObj.CarRootObj.right * _car.ThisCollider.size.x * 0.5f + _car.CarObj.CarRootObj.forward * (_car.ThisCollider.size.z * 0.5f + offset_Down);
            Vector3 l_Col = endPoint + _car.CarObj.CarRootObj.right * -_car.ThisCollider.size.x * 0.5f + _car.CarObj.CarRootObj.forward * (-_car.ThisCollider.size.z * 0.5f + offset_Down);
            Vector3 r_Col = endPoint + _car.CarObj.CarRootObj.right * _car.ThisCollider.size.x * 0.5f + _car.CarObj.CarRootObj.forward * (-_car.ThisCollider.size.z * 0.5f + offset_Down);
            List<RaycastHit> hitList = new List<RaycastHit>();
            string[] carLayers = { "MarkPoint", "Car", "NpcCar" };
            RaycastHit[] hitsArr = null;

            // The player's capsule spans the rear edge and sweeps forward over the car's length at
            // its current position only. Other cars sweep from the rear edge at the last position
            // to the front edge at the current one, covering body and travelled distance. The
            // radius is 0.1, and only the MarkPoint, Car and NpcCar layers are hit.
            if (_car.IsPlayer)
            {
                float distance = (l_end - l_Col).magnitude;
                Vector3 dir = (l_end - l_Col).normalized;
                hitsArr = Physics.CapsuleCastAll(l_Col, r_Col, 0.1f, dir, distance, LayerMask.GetMask(carLayers));
            }
            else
            {
                float distance = (l - l_end).magnitude;
                Vector3 dir = (l_end - l).normalized;
                hitsArr = Physics.CapsuleCastAll(l, r, 0.1f, dir, distance, LayerMask.GetMask(carLayers));
            }

            // Keeps one hit per collider, the first one returned.
            for (int i = 0; i < hitsArr.Length; i++)
            {
                bool isDump = false;
                for (int j = 0; j < hitList.Count; j++)
                {
                    if (hitsArr[i].collider == hitList[j].collider)
                    {
                        isDump = true;
                        break;
                    }
                }
                if(!isDump)
                    hitList.Add(hitsArr[i]);
            }

            HitSomething(hitList);

            // Stored after the hits are handled so the next sweep starts from here.
            _lastPosition = endPos;
        }
    }

    /// <summary>
    /// Draws a cylinder primitive sized and turned like the capsule cast. It is created once,
    /// parented to the car root and reused; HideCapsuleCast deactivates it.
    /// </summary>
    private void RenderCapsuleCast(Vector3 p1, Vector3 p2, float radius, Vector3 dir, float distance)     
    {
        if (!shape)
        {
            shape = GameObject.CreatePrimitive(PrimitiveType.Cylinder);
        }

        shape.transform.parent = _car.CarObj.CarRootObj;

        //define capsule scale vector
        Vector3 scale;
        //capsule width is twice the radius
        float width = 2 * radius;
        //set capsule width
        scale.x = width;
        //height is the distance between points + width
        scale.y = Vector3.Distance(p2, p1) + width;
        //length is the distance travelled + width
        scale.z = distance + width;
        //apply scale to game object
        shape.transform.localScale = scale;
        //set position to midway between all points and movement distance
        shape.transform.position = (p1 + p2 + (dir.normalized * distance)) / 2;
        shape.transform.rotation = Quaternion.LookRotation(dir, (p2 - p1));
        shape.SetActive(true);
    }

    private void HideCapsuleCast()
    {
        if (shape != null)
            shape.SetActive(false);
    }

    private void HitSomething(List<RaycastHit> hitList)
    {
        if (hitList == null)
            return;

        _hitList.Clear();
        // By operator precedence, a hit is skipped when it is on the Car or NpcCar layer and named
        // after this car's GUID, when it is this car's own collider, or when it is named
        // GR_Area_Col.
        for (int i = 0; i < hitList.Count; i++)
        {
            int hash = hitList[i].transform.GetHashCode();
            // 过滤当前自身以及区域地板
            if ((hitList[i].transform.gameObject.layer == LayerMask.NameToLayer("Car") || hitList[i].transform.gameObject.layer == LayerMask.NameToLayer("NpcCar")) &&
                hitList[i].transform.name == _car.GUID ||
                hitList[i].collider == _car.ThisCollider ||
                hitList[i].transform.name == "GR_Area_Col")
                continue;

            _hitList.Add(hitList[i]);
        }

        // An empty frame resets the reported set, so the same object can be reported again on its
        // next contact.
        if (_hitList.Count == 0)
        {
            _lastHithashCodes.Clear();
        }
        else
        {
            // Walks backwards so removals do not shift entries not yet checked; objects already in
            // _lastHithashCodes are dropped.
            for (int i = _hitList.Count - 1; i >= 0; i--)
            {
                int hash = _hitList[i].transform.GetHashCode();
                if (_lastHithashCodes.Contains(hash))
                    _hitList.Remove(_hitList[i]);
            }

            if (_hitList.Count > 0)
            {
                // New objects are remembered before dispatch so they are not reported again while
                // the contact lasts.
                for (int i = 0; i < _hitList.Count; i++)
                    _lastHithashCodes.Add(_hitList[i].transform.GetHashCode());

                // Non-car hits go one at a time to OnRaycastHit and are taken out of the list.
                // What remains are car hits, sent together in one OnRaycastHitCar call only when
                // at least one is left.
                for (int i = _hitList.Count - 1; i >= 0; i--)
                {
                    RaycastHit hit = _hitList[i];
                    if (hit.transform.gameObject.layer == LayerMask.NameToLayer("Car") || hit.transform.gameObject.layer == LayerMask.NameToLayer("NpcCar"))
                        continue;
                    _car.EventListener.OnRaycastHit(hit);
                    _hitList.Remove(hit);
                }

                if(_hitList.Count > 0)
                    _car.EventListener.OnRaycastHitCar(_hitList);
            }
        }
    }
}
