/*
 * Base for car states, holding the owning GameCar and the timing that StateMgr drives through
 * Enter, Update and Exit. Enter stamps the start time. Update refreshes elapsed time and counts
 * down the punish time, plus the combo cooldown except while drifting. Move, called by subclasses,
 * either advances the lane change in CurChangeLaneStatus or moves the car along the raceway.
 */
using UnityEngine;

public class CarState
{
    protected GameCar _car = null;

    protected bool _executing = false;

    protected float _startTime = 0f;

    /// <summary>
    /// Game time since Enter, refreshed only in Update.
    /// </summary>
    protected float _deltaTime = 0f;
	
	/// <summary>
	/// Used as a fixed 0.5 lerp factor each frame, not as a time.
	/// </summary>
	private float Delay = 0.5f;
	
	private float _desiredAnimTurnOffset = 0f;
	
	public CarState(GameCar car)
	{
		_car = car;
	}
	
	public virtual void Enter()
	{
		_executing = true;
		_startTime = Time.time;
		_deltaTime = 0f;
	}
	
	public virtual void Exit()
	{
		_executing = false;
	}

    public virtual void TimeUpdate()
    {

    }
	
	public virtual void Update()
	{
        _deltaTime = Time.time - _startTime;

        // The combo cooldown is frozen while drifting.
        if (_car.StateMgr.CurStateId != CarDriftState.ID)
        {
            if (_car.Info.Status.CurComboCDTime > 0f)
            {
                // Clamped at 0: a cooldown of 0.01 with a 0.016 frame becomes 0 and resets the
                // combo.
                float comboCD = _car.Info.Status.CurComboCDTime - Time.deltaTime;
                if (comboCD <= 0f) comboCD = 0f;

                if (_car.Info.Status.CurComboCDTime != comboCD)
                {
                    _car.Info.Status.CurComboCDTime = comboCD;

                    if (_car.Info.Status.CurComboCDTime <= 0f)
                    {
                        _car.Info.Status.CurCombo = 0;
                        _car.Info.Status.CurComboCDTime = 0f;
                        // The level resets to 1, while listeners are told 0 and 0.
                        _car.CurrentNOSLevel = 1;
                        _car.EventListener.OnComboChanged(0, 0);
                    }
                    _car.EventListener.OnComboCDChanged(_car.Info.Status.CurCombo, _car.Info.Status.CurComboCDTime);
                }
            }
        }

        // _car.StateMgr.PunishTime 处理惩罚时间 单位秒 为0正常
        if (_car.StateMgr.PunishTime > 0f)
        {
            _car.StateMgr.PunishTime -= Time.deltaTime;
            if (_car.StateMgr.PunishTime < 0f) _car.StateMgr.PunishTime = 0f;
        }

    }
	
	public virtual void LateUpdate()
	{

	}
	
	public virtual void FixedUpdate()
	{
	}
	
	protected void Move()
	{
        // Nothing moves until IsStart is set.
        if (!_car.IsStart) return;

		if (_car.StateMgr.CurChangeLaneStatus.Start)
		{
			// DeltaTime counts down. Above Stage2_Duration it is in stage 1: with both stages 0.3
			// and DeltaTime 0.45, progress is 1 - 0.15 / 0.3 = 0.5.
			if (_car.StateMgr.CurChangeLaneStatus.DeltaTime >= 0f)
			{
				_car.StateMgr.CurChangeLaneStatus.DeltaTime -= Time.deltaTime;
				if (_car.StateMgr.CurChangeLaneStatus.DeltaTime > _car.StateMgr.CurChangeLaneStatus.Stage2_Duration)
					_car.StateMgr.CurChangeLaneStatus.AnimTurnOffset = Mathf.Lerp (_car.StateMgr.CurChangeLaneStatus.Stage1_AnimValueFrom, _car.StateMgr.CurChangeLaneStatus.Stage1_AnimValueTo,
                        1f - (_car.StateMgr.CurChangeLaneStatus.DeltaTime - _car.StateMgr.CurChangeLaneStatus.Stage2_Duration) / _car.StateMgr.CurChangeLaneStatus.Stage1_Duration);
				else
				{
					_car.StateMgr.CurChangeLaneStatus.AnimTurnOffset = Mathf.Lerp (_car.StateMgr.CurChangeLaneStatus.Stage2_AnimValueFrom, _car.StateMgr.CurChangeLaneStatus.Stage2_AnimValueTo,
						1f - _car.StateMgr.CurChangeLaneStatus.DeltaTime / _car.StateMgr.CurChangeLaneStatus.Stage2_Duration);
				}

                // The target is doubled, and the animator moves halfway toward it each frame;
                // passive changes leave the turn animation alone.
                _desiredAnimTurnOffset = _car.StateMgr.CurChangeLaneStatus.AnimTurnOffset * 2f;
                
				float currAnimTurnOffset = _car.Animator.GetParamValue("TurnOffset");
				float animTurnOffset = Mathf.Lerp(currAnimTurnOffset, _desiredAnimTurnOffset, Delay);
                if (!_car.StateMgr.CurChangeLaneStatus.Passivity) _car.Animator.Turn(animTurnOffset);
				
				// Goes from 0 to 1 as DeltaTime falls from ChangedDuration to 0. The offset
				// shrinks to 0, and HorizontalPosition moves between lanes, reaching 1.5 halfway
				// from lane 1 to 2.
				float lerp = Mathf.InverseLerp(_car.StateMgr.CurChangeLaneStatus.ChangedDuration, 0f, _car.StateMgr.CurChangeLaneStatus.DeltaTime);
				_car.StateMgr.CurChangeLaneStatus.DeltaOffsetDist = Mathf.Lerp(_car.StateMgr.CurChangeLaneStatus.OffsetDist, 0f, lerp);
				
                _car.Motion.ChangeLane(_car.StateMgr.CurChangeLaneStatus.DeltaOffsetDist);
				
				_car.Info.Status.HorizontalPosition = Mathf.Lerp(_car.StateMgr.LastLaneIndex, _car.Info.Status.LaneIndex, 
				                                                 Mathf.InverseLerp(_car.StateMgr.CurChangeLaneStatus.ChangedDuration, 0f, _car.StateMgr.CurChangeLaneStatus.DeltaTime));
			}
			else
			{
                // Once the countdown passes 0, all stage data is cleared so the next change starts
                // fresh.
                _car.StateMgr.CurChangeLaneStatus.Start = false;
                _car.StateMgr.CurChangeLaneStatus.DeltaTime = 0f;
				_car.Animator.Turn(0f);
				
				_car.StateMgr.CurChangeLaneStatus.Stage1_Duration = 0f;
				_car.StateMgr.CurChangeLaneStatus.Stage1_AnimValueFrom = 0f;
				_car.StateMgr.CurChangeLaneStatus.Stage1_AnimValueTo = 0f;
				
				_car.StateMgr.CurChangeLaneStatus.Stage2_Duration = 0f;
				_car.StateMgr.CurChangeLaneStatus.Stage2_AnimValueFrom = 0f;
				_car.StateMgr.CurChangeLaneStatus.Stage2_AnimValueTo = 0f;
				
				_car.StateMgr.CurChangeLaneStatus.Continuous = false;

                // Only the lane-change state switches to run here; the car still moves along the
                // raceway this frame.
                if (_car.StateMgr.CurStateId == CarChangeLaneState.ID) _car.StateMgr.ChangeState(CarRunState.ID);
                _car.Motion.MoveAlongRaceway();
			}
		}
		else
		{
			_car.Motion.MoveAlongRaceway();
		}
	}

    /// <summary>
    /// Switches the car to the roll state with collision off, gives it byCar's speed limit for 1
    /// second, and flips its speed sign if the two differ in Reverse.
    /// </summary>
    private void KillCar(GameCar car, GameCar byCar, int deathType = -1)
    {
        car.ToggleCollision(false);
        car.Info.Status.CurLimitSpeed = byCar.Info.Status.CurLimitSpeed;
        car.Info.Status.CurLimitTime = 1f;
        if (!(car.Info.Status.Reverse == byCar.Info.Status.Reverse)) car.Info.Status.Speed *= -1f;

        car.StateMgr.ChangeState(CarOverRollState.ID);
    }
}
