/*
 * Holds a car's named states and drive flags and runs the bullet-time and stop-time slow motion.
 * States are registered by id, and ChangeState exits the current state and enters the new one.
 * Update ticks the current state each frame and then steps Time.timeScale. Bullet time lerps the
 * scale over its duration, an armed stop then holds the scale at 0.1 for a span of real time, and
 * the final step restores the scale and clears the timers. None of the action fields is raised in
 * this class.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using UnityEngine;

public class CarStateManager
{
    public enum DriveState
    {
        Normal,
        DriftReady,
        DriftPrefect,
        DriftSlow,
    }

    public class ChangeLaneStatus
    {
        public bool Start = false;
        public float DeltaTime = 0f;
        public float AnimTurnOffset = 0f;
        public bool Continuous = false;
        public float Stage1_Duration = 0f;
        public float Stage1_AnimValueFrom = 0f;
        public float Stage1_AnimValueTo = 0f;
        public float Stage2_Duration = 0f;
        public float Stage2_AnimValueFrom = 0f;
        public float Stage2_AnimValueTo = 0f;
        public float ChangedDuration = 0f;
        public float OffsetDist = 0f;
        public float DeltaOffsetDist = 0f;
        public bool Passivity = false;
    }

    public System.Action ArriveHitPointHander;
    public System.Action<int> DriftEnterHander;
    public System.Action<int> DriftExitHander;
    public System.Action<float> DriftResultHander;
    public System.Action<GameCar, GameCar.HitCarPart> HitOtherCarHander;
    public System.Action<GameCar, GameCar.HitCarPart> NosHitOtherHander;
    public System.Action<int, bool> ToggleDriftHander;
    public System.Action RebirthStateEnterHander;
    public System.Action RebirthStateExitHander;
    public System.Action PickUpCoinHander;
    public System.Action<GameCar> OverHander;

    public DriveState CurDriveState = DriveState.Normal;
    public bool IsReadyForPerfect = false;
    public Car.TurnResult DriftResult = Car.TurnResult.MAX;
    public int Direction = 0;
    public float DriftReadyDist = 0.0f;
    public bool DriftInReady = false;
    public bool DriftInPrefect = false;
    public bool DriftInSlow = false;

    public int LastLaneIndex = -1;
    public float LastChangeLaneRemainDur = 0f;
    public float LastChangeLaneAnimTurnValue = 0f;
    public bool RollUp = false;
    public bool RollFront = false;
    public bool RollBack = false;
    public bool RollFreedomLeft = false;
    public bool RollFreedomRight = false;
    public bool IsComboReady = false;
    public float PunishTime = 0f;
    public ChangeLaneStatus CurChangeLaneStatus = new ChangeLaneStatus();

    public Queue<string> OverTakeMemory = new Queue<string>();
    public int OverTakeMemoryMax = 3;

    public CarState CurState = null;
    public string CurStateId;
    public string LastStateId;

    private bool _btStart = false;
    private float _btStartScale = 0;
    private float _btEndScale = 1;
    private float _btDuration = 0;
    private float _btCDTime = 0;
    private float _StopDuration = 0;

    private Dictionary<string, CarState> _states = new Dictionary<string, CarState>();
    private bool IsStop = false;

    /// <summary>
    /// The state changes only if "CarRunState" is registered; otherwise, only the drive state is
    /// reset.
    /// </summary>
    public void Reset()
    {
        CurDriveState = DriveState.Normal;
        ChangeState("CarRunState");
    }

    public void AddState(string stateId, CarState state)
    {
        // Empty ids, null states and duplicate ids are ignored, so the first registration of an id
        // wins.
        if (string.IsNullOrEmpty(stateId) || state == null || _states.ContainsKey(stateId))
        {
            return;
        }
        _states[stateId] = state;
    }

    public void Clear()
    {
        // Only the registry is emptied; CurState and the state ids keep their values.
        _states.Clear();
    }

    public void ChangeState(string stateId)
    {
        // An unknown id is ignored without exiting the current state, and asking for the current
        // id exits and re-enters it. LastStateId changes only on a successful switch.
        if (_states.ContainsKey(stateId) && _states[stateId] != null)
        {
            LastStateId = CurStateId;
            if (CurState != null)
            {
                CurState.Exit();
            }

            CurState = _states[stateId];
            CurStateId = stateId;

            if (CurState != null)
            {
                CurState.Enter();
            }
        }
    }

    public void ToggerBulletTime(float btDuration, float btStartScale, float btEndScale = 1)
    {
        _btStartScale = btStartScale;
        _btEndScale = btEndScale;
        _btDuration = btDuration;
        // Calling this while bullet time is active overwrites the timers and restarts the lerp
        // from btStartScale.
        _btCDTime = _btDuration;
        _btStart = true;
    }

    public void ToggerStopTime(float stopDuration)
    {
        IsStop = true;
        _StopDuration = stopDuration;
        // The bullet-time timers are left alone, so a running bullet time finishes before the stop
        // hold begins.
        _btStart = true;
    }

    public void Update()
    {
        if (CurState != null)
        {
            CurState.Update();
        }

        // A scale of 0 pauses all stepping, which also keeps the division below from dividing by
        // zero.
        if (_btStart && Time.timeScale != 0)
        {
            if (_btCDTime > 0)
            {
                _btCDTime -= Time.deltaTime;
                // The lerp factor is the elapsed time in seconds, which Mathf.Lerp clamps to 0..1,
                // so the scale reaches btEndScale within one second. For example, a start of 0.2,
                // an end of 1 and 0.25 seconds elapsed give 0.4.
                Time.timeScale = Mathf.Lerp(_btStartScale, _btEndScale, _btDuration - _btCDTime);
            }
            else if (_StopDuration > 0)
            {
                // Dividing by timeScale turns scaled frame time back into real time, so the stop
                // lasts its full duration even while slowed to 0.1.
                _StopDuration -= Time.deltaTime / Time.timeScale;
                Time.timeScale = 0.1f;
            }
            else
            {
                if (IsStop)
                {
                    Time.timeScale = 1;
                    if (Time.timeScale >= 1)
                    {
                        Time.timeScale = 1;
                        IsStop = false;
                        _btStartScale = 0;
                        _btDuration = 0;
                        _btCDTime = 0;
                        _btStart = false;
                    }
                }
                else
                {
                    // Bullet time on its own ends at btEndScale rather than at 1.
                    Time.timeScale = _btEndScale;
                    _btStartScale = 0;
                    _btDuration = 0;
                    _btCDTime = 0;
                    _btStart = false;
                }
            }
           
        }
    }
}
