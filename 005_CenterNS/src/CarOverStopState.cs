/*
 * Brings the car to a halt over StopTime seconds, then signals game over. Enter fixes a
 * deceleration of entry speed over StopTime and starts the speed cap at the current speed. Each
 * Update lowers InfiniteLimitSpeed by that rate, never below 0. Once StopTime has run out, it
 * calls OnGameOver, guarded by _stop so it fires once.
 */
using UnityEngine;

public class CarOverStopState : CarState 
{
	public const string ID = "CarOverStopState";
	
	public float StopTime = 3f;
	
	private float _brakeAccel = 0f;
	
	private bool _stop = false;
	
	private float _stopDeltaTime = 0f;
	
	public CarOverStopState(GameCar car) : base(car)
	{
	}
	
	public override void Enter()
	{
		base.Enter();
		// Entering at 90 with StopTime 3 takes 30 off per second.
		_brakeAccel = _car.Info.Status.Speed / StopTime;
		_stopDeltaTime = StopTime;
		_car.Info.Status.InfiniteLimitSpeed = _car.Info.Status.Speed;
	}
	
	public override void Exit()
	{
		base.Exit();
		_stop = false;
		_car.Info.Status.InfiniteLimit = false;
		_car.Info.Status.InfiniteLimitSpeed = 0f;
	}
	
	public override void Update()
	{
		base.Update();
		
		if (_stopDeltaTime > 0f) _stopDeltaTime -= Time.deltaTime;
		
		if (_stopDeltaTime <= 0f && !_stop)
		{
			_car.Info.Status.InfiniteLimit = false;
			_car.Info.Status.InfiniteLimitSpeed = 0f;
			_stop = true;
			_car.EventListener.OnGameOver();
		}
		
		_car.Info.Status.InfiniteLimit = true;
		_car.Info.Status.InfiniteLimitSpeed = _car.Info.Status.InfiniteLimitSpeed - _brakeAccel * Time.deltaTime;
		if (_car.Info.Status.InfiniteLimitSpeed < 0f) _car.Info.Status.InfiniteLimitSpeed = 0f;
		
		Move();
	}
}
