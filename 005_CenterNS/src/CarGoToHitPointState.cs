/*
 * Drives the car in a straight line from its position to its lane's hit point on the current
 * raceway, crashes it there, then respawns it. Enter records start and target positions and
 * facings. Update advances a distance from Speed each frame, blends position and direction by the
 * fraction covered, and spins the wheels to match. Near arrival it plays the crash, calls
 * ArriveHitPointHander and waits DelayDuration seconds. It then respawns at the _DriftEnd mark and
 * returns to CarRunState.
 */
using UnityEngine;

public class CarGoToHitPointState : CarState 
{
	public const string ID = "CarGoToHitPointState";

    public float DelayDuration = 0.5f;

    private Vector3 _fromPos = Vector3.zero;

    private Vector3 _fromDir = Vector3.forward;

    private Vector3 _toPos = Vector3.zero;

    private Vector3 _toDir = Vector3.forward;

    private float _totalDistance = 0f;

    private float _distance = 0f;

    private bool _startDelay = false;

    private float _delayTime = 0f;

    public CarGoToHitPointState(GameCar car) : base(car)
	{

	}
	
	public override void Enter()
	{
		base.Enter();

        _fromPos = _car.CarObj.CarRootObj.position;
        _fromDir = _car.CarObj.CarRootObj.forward;

        // HitPoints is indexed by lane, so it needs an entry for every lane the car can be in.
        Transform hitPoint = _car.Info.Status.CurRacewayObj.HitPoints[_car.Info.Status.LaneIndex];
        _toPos = hitPoint.position;
        _toDir = hitPoint.forward;

        _totalDistance = (_fromPos - _toPos).magnitude;

        _distance = 0f;
        _startDelay = false;
        _delayTime = 0f;
	}
	
	public override void Update()
	{
        base.Update();

        if (!_startDelay)
        {
            _distance += _car.Info.Status.Speed / 3.6f * Time.deltaTime;
            // Vector3.Lerp clamps its factor to 0..1, so overshooting past the target just holds
            // the car there.
            float lerp = _distance / _totalDistance;
            Vector3 pos = Vector3.Lerp(_fromPos, _toPos, lerp);
            Vector3 dir = Vector3.Lerp(_fromDir, _toDir, lerp);
            _car.CarObj.CarRootObj.position = pos;
            _car.CarObj.CarRootObj.rotation = Quaternion.LookRotation(dir);

            // Degrees equal step distance over wheel circumference times 360; a 0.5 step on a 0.6
            // diameter wheel turns about 95.5 degrees.
            float angle = _car.Info.Status.Speed / 3.6f * Time.deltaTime / (Mathf.PI * _car.Info.Setting.Attr.WheelDiameter) * 360f;
            for (int i = 0; i < _car.CarObj.WheelObjs.Count; ++i)
                _car.CarObj.WheelObjs[i].transform.Rotate(Vector3.right, angle, Space.Self);

            // Triggers at 99%, then switches to the delay branch so the crash fires once.
            if (lerp >= 0.99f)
            {
                _car.Animator.DipCrash();
                if (_car.StateMgr.ArriveHitPointHander != null) _car.StateMgr.ArriveHitPointHander();
                _delayTime = DelayDuration;
                _startDelay = true;
            }
        }
        else
        {
            _delayTime -= Time.deltaTime;
            if (_delayTime <= 0f)
            {
                _car.EventListener.OnReSpawn();
                _car.Info.Status.InfiniteLimit = false;
                MarkPointObject dep = _car.Info.Status.CurRacewayObj.GetMarkPoint("_DriftEnd");
                // Respawn mileage comes from the _DriftEnd mark, or 0 with a warning when the
                // raceway has none.
                if (dep != null) _car.Info.Status.CurRacewayMileage = dep.Mileage;
                else
                {
                    Debug.LogWarning("There is no _DriftEnd in " + _car.Info.Status.CurRacewayObj.transform.parent.name);
                    _car.Info.Status.CurRacewayMileage = 0f;
                }
                // If the car has meanwhile entered CarOverStopState or CarOverRollState, it is
                // left there.
                if (_car.StateMgr.CurStateId != CarOverStopState.ID && _car.StateMgr.CurStateId != CarOverRollState.ID) _car.StateMgr.ChangeState(CarRunState.ID);
                _delayTime = 0f;
                _startDelay = false;
            }
        }
	}
}
