/*
 * Slows game time while the car drifts and reports the speed gained or lost. Enter records the
 * entry speed and requests bullet time at scale 0.7. Exit turns drift off and passes exit speed
 * minus entry speed to DriftResultHander, if one is set.
 */
using UnityEngine;

public class CarDriftState : CarState 
{
	public const string ID = "CarDriftState";
		
	public float Length0LaneBulletDuration = 0.2f;
	
	public float Length3LaneBulletDuration = 0.2f;
	
	public float BulletTimeFadeDuration = 1f;
	
	private float _timeScale = 0f;

    private float _enterSpeed = 0f;

    public CarDriftState(GameCar car) : base(car)
	{
	}
	
	public override void Enter()
	{
		base.Enter();
		
		_timeScale = 0.7f;

        _car.StateMgr.ToggerBulletTime(BulletTimeFadeDuration, _timeScale, 1f);

        _enterSpeed = _car.Info.Status.Speed;
    }
	
	public override void Exit()
	{
		_car.ToggleDrift(false, false);

        // Entering at 120 and leaving at 100 reports -20.
        if (_car.StateMgr.DriftResultHander != null) _car.StateMgr.DriftResultHander(_car.Info.Status.Speed - _enterSpeed);

        base.Exit();
    }
	
	public override void Update()
	{
		base.Update();
        Move();
	}
}
