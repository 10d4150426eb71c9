/*
 * Plays a car crash. Enter marks the controller as hit, disables the collider, and picks one style
 * from the StateMgr flags in the order RollUp, RollFront, RollBack, RollFreedomLeft,
 * RollFreedomRight. Animated styles call Animator methods. Physical styles disable the root
 * Animator, add a Rigidbody of mass 1, push it with random force and torque, and stop the car.
 * After 0.6 seconds of game time, Update returns to CarRunState and calls OverHander a frame
 * later; Exit hands the root back to the Animator.
 */
using UnityEngine;
using System;

public class CarOverRollState : CarState 
{
	public const string ID = "CarOverRollState";
	
	public CarOverRollState(GameCar car) : base(car)
	{
	}
	
	public override void Enter()
	{
		base.Enter();
		
		_car.GetCurController()._isHitMe = true;
		_car.ThisCollider.enabled = false;
		
		// Only the first flag set is used and cleared; any others stay set for a later entry.
		if (_car.StateMgr.RollUp)
		{
			_car.Animator.RollUp(true);
			_car.StateMgr.RollUp = false;
		}
		else if (_car.StateMgr.RollFront)
		{
			_car.StateMgr.RollFront = false;

			_car.CarObj.CarRootObj.GetComponent<Animator>().enabled = false;
			_car.CarObj.CarRootObj.gameObject.AddComponent<Rigidbody>();
			_car.CarObj.CarRootObj.GetComponent<Rigidbody>().mass = 1f;
			// The integer Random.Range excludes its maximum, so the upward push is 200 to 299.
			_car.CarObj.CarRootObj.GetComponent<Rigidbody>().AddForce(Vector3.up * UnityEngine.Random.Range(200, 300));
			_car.CarObj.CarRootObj.GetComponent<Rigidbody>().AddTorque(Vector3.one * UnityEngine.Random.Range(-50, -150));
			
			_car.Stop();
		}
		else if (_car.StateMgr.RollBack)
		{
			// The integer range gives 1 or 2.
			_car.Animator.RollBack(UnityEngine.Random.Range(1, 3));
			_car.StateMgr.RollBack = false;
		}
		else if (_car.StateMgr.RollFreedomLeft)
        {
			_car.StateMgr.RollFreedomLeft = false;

			Vector3 force;
			// When Reverse is set, forward and side are flipped so the car is thrown along its
			// direction of travel. Here the side is left (-right) normally and right when
			// reversed.
			if (!_car.Info.Status.Reverse)
			{
				// The base vector is about 5.2 long before it is scaled by 200 to 299.
				force = _car.CarObj.CarRootObj.forward * 5f + _car.CarObj.CarRootObj.up + -_car.CarObj.CarRootObj.right;
			}
			else
			{
				force = -_car.CarObj.CarRootObj.forward * 5f + _car.CarObj.CarRootObj.up + _car.CarObj.CarRootObj.right;
			}
			
			_car.CarObj.CarRootObj.GetComponent<Animator>().enabled = false;
			_car.CarObj.CarRootObj.gameObject.AddComponent<Rigidbody>();
			_car.CarObj.CarRootObj.GetComponent<Rigidbody>().mass = 1f;
			_car.CarObj.CarRootObj.GetComponent<Rigidbody>().AddForce(force * UnityEngine.Random.Range(200, 300));
			_car.CarObj.CarRootObj.GetComponent<Rigidbody>().AddTorque(Vector3.one * UnityEngine.Random.Range(50, 150));

			_car.Stop();
		}
		else if (_car.StateMgr.RollFreedomRight)
        {
			_car.StateMgr.RollFreedomRight = false;
			
			Vector3 force;
			if (!_car.Info.Status.Reverse)
			{
				// This mirrors the left-side throw: +right normally, -right when reversed.
				force = _car.CarObj.CarRootObj.forward * 5f + _car.CarObj.CarRootObj.up + _car.CarObj.CarRootObj.right;
			}
			else
			{
				force = -_car.CarObj.CarRootObj.forward * 5f + _car.CarObj.CarRootObj.up + -_car.CarObj.CarRootObj.right;
			}
			
			_car.CarObj.CarRootObj.GetComponent<Animator>().enabled = false;
			_car.CarObj.CarRootObj.gameObject.AddComponent<Rigidbody>();
			_car.CarObj.CarRootObj.GetComponent<Rigidbody>().mass = 1f;
			_car.CarObj.CarRootObj.GetComponent<Rigidbody>().AddForce(force * UnityEngine.Random.Range(200, 300));
			_car.CarObj.CarRootObj.GetComponent<Rigidbody>().AddTorque(Vector3.one * UnityEngine.Random.Range(-50, -150));

			_car.Stop();
		}
	}
	
	public override void Exit()
	{
		base.Exit();
		UnityEngine.Object.Destroy(_car.CarObj.CarRootObj.GetComponent<Rigidbody>());
		// The Animator is re-enabled so the physical styles go back to animated control.
		_car.CarObj.CarRootObj.GetComponent<Animator>().enabled = true;
	}
	
	public override void Update()
	{
		base.Update();
		
		// _startTime is Time.time from base.Enter, so this wait uses scaled game time.
		if (Time.time - _startTime > 0.6f)
		{
			_car.StateMgr.ChangeState(CarRunState.ID);
			
			// OverHander runs on a later frame, after CarRunState has been entered.
			Utility.Instance.WaitForFrames(1, (ar) =>
			{
				GameCar o = (GameCar) ar.Param;
				if (o.StateMgr.OverHander != null)
				{
					o.StateMgr.OverHander(o);
				}
			}, _car);
		}
		Move();
	}
}
