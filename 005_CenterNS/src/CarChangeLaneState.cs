/*
 * Moves a car into a neighbouring lane using a timed animation in two stages, and may credit an
 * overtake. Enter asks Sense for a target lane and goes back to CarRunState when it gets -1.
 * Otherwise it may schedule a delayed combo reward and splits the lane-change time into two
 * stages, depending on whether an earlier change is still unfinished. It also measures the
 * sideways gap to the target lane. All of this goes into StateMgr.CurChangeLaneStatus, which
 * CarState.Move reads each frame to blend the turn animation and shift the car; Exit switches
 * indicators and skidmarks off.
 */
using UnityEngine;
using System;

public class CarChangeLaneState : CarState 
{
	/// <summary>
	/// Key passed to StateMgr.ChangeState and compared with CurStateId by the other states.
	/// </summary>
	public const string ID = "CarChangeLaneState";
	
	/// <summary>
	/// Set from Direction in Enter, and read in Exit so the same indicator side is switched off.
	/// </summary>
	private bool _turnLeft = true;
    /// <summary>
    /// Captured at the end of Enter; Exit clears IsPassivity only if it still holds this value.
    /// </summary>
    private bool EnterPassivity = false;        //记录进入换道状态时的被动状态


	public CarChangeLaneState(GameCar car) : base(car)
	{
	}
	
	public override void Enter()
	{
		base.Enter();
		// Returns the target lane index, or -1 when no change can be made.
		int laneIndex = _car.Sense.TryChangeLane(_car.StateMgr.Direction);
		if (laneIndex == -1)
		{
			// On -1 the method returns straight away, so nothing in CurChangeLaneStatus is
			// prepared.
			_car.StateMgr.ChangeState(CarRunState.ID);
			return;
		}
        
        // An overtake counts only when the car sits within 0.4 of its lane centre, e.g.
        // HorizontalPosition 1.7 against lane 2 gives 0.3 and passes. Move interpolates
        // HorizontalPosition between lane indices.
        if (Mathf.Abs(_car.Info.Status.HorizontalPosition - _car.Info.Status.LaneIndex) < 0.4f)
        {
            // Uses LaneIndex before it is changed below, so this is the car ahead in the lane
            // being left.
            GameCar frontCar = _car.RequestFrontCar(_car.Info.Status.LaneIndex, 0f);
            // The car ahead must not be crashing, stopping or heading to a hit point, and its root
            // must be on layer 10 or 14.
            if (frontCar != null && frontCar.StateMgr.CurStateId != CarOverRollState.ID && frontCar.StateMgr.CurStateId != CarOverStopState.ID 
                && frontCar.StateMgr.CurStateId != CarGoToHitPointState.ID && (frontCar.CarObj.CarRootObj.gameObject.layer == 10 || frontCar.CarObj.CarRootObj.gameObject.layer == 14))
            {
                bool needCombo = true;
                // OverTakeMemory holds GUIDs already credited, so passing the same car again gives
                // no combo.
                if (_car.StateMgr.OverTakeMemory.Contains(frontCar.GUID))
                {
                    needCombo = false;
                }

                
                if (needCombo)
                {
                    // Sum of both body lengths, but never under 15; lengths 4 and 5 give 15.
                    float collisionDistance = Mathf.Max(frontCar.Info.Status.BodyLength + _car.Info.Status.BodyLength, 15f);
                    // Example: a speed difference of 36 gives 10, times Handling 0.5 gives 5, plus
                    // 15 gives 20, and times 0.6 gives 12.
                    float dangerDistance = (Mathf.Abs(_car.Info.Status.Speed - frontCar.Info.Status.Speed) / 3.6f * _car.Info.Setting.Attr.Handling + collisionDistance) * 0.6f;
                    float dist = _car.RequestDistance(frontCar.GUID);

                    if (dist <= dangerDistance + GameCarManager.OverTakeDistMin)
                    {
                        // 超车待定
                        Utility.Instance.WaitForTime(_car.Info.Setting.Attr.Handling, (ar) =>
                        {
                            // Runs after Handling seconds. _car arrives as the callback parameter,
                            // and frontCar is captured by the closure.
                            GameCar o = (GameCar) ar.Param;
                            if (o != null)
                            {
                                o.Info.Status.CurCombo += 1;
                                // The NOS level follows the combo count, clamped to
                                // 1..GCSetting.NOSLevel; combo 5 with NOSLevel 4 gives 4.
                                o.CurrentNOSLevel = o.Info.Status.CurCombo;
                                if (o.CurrentNOSLevel > o.GCSetting.NOSLevel) o.CurrentNOSLevel = o.GCSetting.NOSLevel;
                                else if (o.CurrentNOSLevel < 1) o.CurrentNOSLevel = 1;
                                // Higher levels get a longer window before the combo resets; any
                                // other level gets 2.
                                switch (o.CurrentNOSLevel)
                                {
                                    case 1:
                                        o.ComboCDDuration = 2f;
                                        break;
                                    case 2:
                                        o.ComboCDDuration = 2.5f;
                                        break;
                                    case 3:
                                        o.ComboCDDuration = 3f;
                                        break;
                                    case 4:
                                        o.ComboCDDuration = 3.5f;
                                        break;
                                    default:
                                        o.ComboCDDuration = 2f;
                                        break;
                                }
                                // CarState.Update counts this down, and the combo resets at 0.
                                o.Info.Status.CurComboCDTime = o.ComboCDDuration;
                                o.CStatus.Overtakes++;
                                if (o.CStatus.MaxCombo < o.Info.Status.CurCombo) o.CStatus.MaxCombo = o.Info.Status.CurCombo;
                                o.EventListener.OnComboChanged(o.CurrentNOSLevel, o.Info.Status.CurCombo);


                                // The oldest GUID is dropped only when Count exceeds the maximum,
                                // so the queue settles at OverTakeMemoryMax + 1 entries.
                                if (o.StateMgr.OverTakeMemory.Count > o.StateMgr.OverTakeMemoryMax) o.StateMgr.OverTakeMemory.Dequeue();
                                o.StateMgr.OverTakeMemory.Enqueue(frontCar.GUID);
                            }
                        }, _car);
                    }
                }

            }
        }

        // -1 means left; every other Direction is treated as right.
        _turnLeft = _car.StateMgr.Direction == -1;

		_car.EventListener.OnChangeLaneEnter(_turnLeft);

        // Indicators light only for non-passive changes, but Exit switches off the matching side
        // either way.
        if (!_car.StateMgr.CurChangeLaneStatus.Passivity)
        {
            if (_turnLeft) _car.ToggleLeftTurnLight(true);
            else _car.ToggleRightTurnLight(true);
        }

        // Stage 1 starts from wherever the last change left the turn value, and stage 2 always
        // ends at 0.
        _car.StateMgr.CurChangeLaneStatus.Stage1_AnimValueFrom = _car.StateMgr.LastChangeLaneAnimTurnValue;
        _car.StateMgr.CurChangeLaneStatus.Stage2_AnimValueTo = 0f;

        // While braking above 0.1, BrakeHandling sets the base duration.
        float level = _car.Info.RigInput.Brake > 0.1f ? _car.Info.Setting.Attr.BrakeHandling : _car.Info.Setting.Attr.Handling;

        // No earlier change is pending, so the time is split evenly. With level 0.6 and no buff:
        // total 0.6, stage 1 0.3 going to Direction/2, stage 2 0.3.
        if (_car.StateMgr.LastChangeLaneRemainDur <= 0.01f) {
			
			_car.StateMgr.CurChangeLaneStatus.ChangedDuration = level + _car.Info.Status.AttrBuff.HandlingAddtion;
			
			_car.StateMgr.CurChangeLaneStatus.Stage1_Duration = _car.StateMgr.CurChangeLaneStatus.ChangedDuration * 0.5f;
			_car.StateMgr.CurChangeLaneStatus.Stage1_AnimValueTo = Mathf.Lerp(_car.StateMgr.Direction, 0f, _car.StateMgr.CurChangeLaneStatus.Stage1_Duration / (level + _car.Info.Status.AttrBuff.HandlingAddtion));
			
			_car.StateMgr.CurChangeLaneStatus.Stage2_Duration = level + _car.Info.Status.AttrBuff.HandlingAddtion - _car.StateMgr.CurChangeLaneStatus.Stage1_Duration;
		}
		else
		{
            bool backSameLane = laneIndex == _car.StateMgr.LastLaneIndex;

            if (backSameLane)
            {
                // Going back to the lane just left uses the unspent time. Example: total 0.6 with
                // 0.2 left gives 0.4, stage 1 0.12 going to Lerp(Direction, 0, 0.533), and stage 2
                // 0.28.
                _car.StateMgr.CurChangeLaneStatus.ChangedDuration = level + _car.Info.Status.AttrBuff.HandlingAddtion - _car.StateMgr.LastChangeLaneRemainDur;

                _car.StateMgr.CurChangeLaneStatus.Stage1_Duration = _car.StateMgr.CurChangeLaneStatus.ChangedDuration * 0.3f;
                _car.StateMgr.CurChangeLaneStatus.Stage1_AnimValueTo = Mathf.Lerp(_car.StateMgr.Direction, 0f, (_car.StateMgr.LastChangeLaneRemainDur + _car.StateMgr.CurChangeLaneStatus.Stage1_Duration) / (level + _car.Info.Status.AttrBuff.HandlingAddtion));
			
			    _car.StateMgr.CurChangeLaneStatus.Stage2_Duration = _car.StateMgr.CurChangeLaneStatus.ChangedDuration - _car.StateMgr.CurChangeLaneStatus.Stage1_Duration;
            }
            else
            {
                // Moving on to another lane adds the leftover time. Stage 1 spends it turning
                // fully to Direction, then stage 2 runs the full base time (0.2 + 0.6 = 0.8).
                _car.StateMgr.CurChangeLaneStatus.ChangedDuration = level + _car.Info.Status.AttrBuff.HandlingAddtion + _car.StateMgr.LastChangeLaneRemainDur;
                    _car.StateMgr.CurChangeLaneStatus.Stage1_Duration = _car.StateMgr.LastChangeLaneRemainDur;
                    _car.StateMgr.CurChangeLaneStatus.Stage1_AnimValueTo = _car.StateMgr.Direction;
			
			    _car.StateMgr.CurChangeLaneStatus.Stage2_Duration = level + _car.Info.Status.AttrBuff.HandlingAddtion;
            }
		}
		// Stage 2 picks up where stage 1 ends, so the turn value does not jump.
		_car.StateMgr.CurChangeLaneStatus.Stage2_AnimValueFrom = _car.StateMgr.CurChangeLaneStatus.Stage1_AnimValueTo;
		
		Vector3 fromPos = Vector3.zero;
		// Flattened to y = 0 so only horizontal distance is measured.
		fromPos = new Vector3(_car.CarObj.CarRootObj.position.x, 0f, _car.CarObj.CarRootObj.position.z);
		
		// LastLaneIndex becomes the lane being left. Move interpolates between the two lanes, and
		// the next change compares against it for backSameLane.
		_car.StateMgr.LastLaneIndex = _car.Info.Status.LaneIndex;
		_car.Info.Status.LaneIndex = laneIndex;
		
		
		// Finds the car's fraction between the mileage samples at the current index and the next
		// one, so index + 1 must exist.
		float stepLerp = Mathf.InverseLerp(_car.Info.Status.CurRacewayObj.MileageRuler.LaneSamplePoints[_car.Info.Status.CurRacewayMileageIndex].Distance,
			_car.Info.Status.CurRacewayObj.MileageRuler.LaneSamplePoints[_car.Info.Status.CurRacewayMileageIndex + 1].Distance, _car.Info.Status.CurRacewayMileage);
		
		// Applies the same fraction to the target lane's own sample distances, because lanes
		// differ in length.
		float laneDistance = Mathf.Lerp(_car.Info.Status.CurRacewayObj.Lanes[_car.Info.Status.LaneIndex].LaneSamplePoints[_car.Info.Status.CurRacewayMileageIndex].Distance,
			_car.Info.Status.CurRacewayObj.Lanes[_car.Info.Status.LaneIndex].LaneSamplePoints[_car.Info.Status.CurRacewayMileageIndex + 1].Distance, stepLerp);

		SamplePoint samplePoint = _car.Info.Status.CurRacewayObj.Lanes[_car.Info.Status.LaneIndex].BezierCurveObj.GetBezierPoint(laneDistance);
		
		Vector3 toPos = new Vector3(samplePoint.Position.x, 0f, samplePoint.Position.z);
		
		// The gap is unsigned; a right change (Direction 1) makes it negative. Move shrinks it to
		// 0 over ChangedDuration.
		float offsetDist = (fromPos - toPos).magnitude;
		
		if (_car.StateMgr.Direction == 1) offsetDist *= -1f;

        _car.StateMgr.CurChangeLaneStatus.OffsetDist = offsetDist;
		_car.StateMgr.CurChangeLaneStatus.Start = true;
        // Move counts this down from ChangedDuration and ends the change when it drops below 0.
        _car.StateMgr.CurChangeLaneStatus.DeltaTime = _car.StateMgr.CurChangeLaneStatus.ChangedDuration;
        _car.ToggleTyreSkidmark(true);

        EnterPassivity = _car.IsPassivity;
    }

    public override void Exit()
	{
		if (_turnLeft) _car.ToggleLeftTurnLight(false);
		else _car.ToggleRightTurnLight(false);
		_car.EventListener.OnChangeLaneExit(_turnLeft);
        _car.StateMgr.CurChangeLaneStatus.Passivity = false;
        _car.ToggleTyreSkidmark(false);
        // IsPassivity is cleared only if nothing changed it during the lane change.
        if (EnterPassivity == _car.IsPassivity) _car.IsPassivity = false;
        base.Exit();
    }
	
	public override void Update()
	{
		base.Update();
		
		// _deltaTime is game time since Enter, refreshed by base.Update.
		if (_deltaTime >= _car.StateMgr.CurChangeLaneStatus.ChangedDuration)
		{
			_car.StateMgr.ChangeState(CarRunState.ID);
		}

		Move();
	}
}
