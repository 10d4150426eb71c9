/*
 * Drives a traffic car that steers one lane at a time toward the player's lane while the player is
 * within a short negative distance. The intercept distance is computed in Start from the gap
 * between the two cars' top speeds. Update does nothing until the controller is ready, so Start
 * must run before it. Reverse lanes are disabled and the lane-change cooldown is raised to 2
 * seconds.
 */
using System;
using UnityEngine;
 
/// <summary>交通车 - 拦截玩家</summary>
public class CarNPC3Controller : CarController
{
    public float InterceptDist = 10;      // 拦截距离


    /// <summary>构造函数</summary>
    public CarNPC3Controller(GameCar car) : base(car)
    {
        Type = GameCar.ControllerType.NPC2;

        CanEnterReverseLane = false;  // 禁止换道逆行
        ChangeLaneCD = 2;  // 换道CD = 2s

        NpcAIChangeLaneTime = NPCCarManager.Instance.SpawnSetting.NpcAIChangeLaneTime;
    }

    public override void Start()
    {
        base.Start();

        // Example: a player SpeedMax of 300, an own SpeedMax of 120 and NpcAIChangeLaneTime 2 give
        // 180 / 3.6 * 2 = 100. If the player is not faster than this car, the value is zero or
        // negative and the window in Update is empty.
        InterceptDist = (_playerCar.Info.Setting.Attr.SpeedMax - _car.Info.Setting.Attr.SpeedMax) / 3.6f * NpcAIChangeLaneTime; 
    }
         
    /// <summary>更新</summary>
    public override void Update()
    {
        if (!_isReady)  return;

        _car.Info.RigInput.Motor = 1.0f;
        _car.Info.RigInput.Brake = 0;

        float dist = _car.RequestDistance(GameCarManager.PlayerCarGUID);
        // Interception happens only while the distance lies strictly between -InterceptDist and 0.
        if (dist > -InterceptDist && dist < 0) {
            FollowPlayerLane();
        }          

        base.Update();
    }

    /// <summary> 跟进玩家车道 </summary>
    private void FollowPlayerLane() {
        // No new change is requested while one is in progress, and each call moves at most one
        // lane toward the player's lane.
        if (_car.StateMgr.CurStateId == "CarChangeLaneState") return;
        if (_car.Info.Status.LaneIndex < _playerCar.Info.Status.LaneIndex) {
            _car.StateMgr.Direction = 1;
            _car.StateMgr.CurChangeLaneStatus.Continuous = false;
            _car.StateMgr.CurChangeLaneStatus.Passivity = false;
            _car.StateMgr.ChangeState("CarChangeLaneState");
        }
        else if (_car.Info.Status.LaneIndex > _playerCar.Info.Status.LaneIndex) {
            _car.StateMgr.Direction = -1;
            _car.StateMgr.CurChangeLaneStatus.Continuous = false;
            _car.StateMgr.CurChangeLaneStatus.Passivity = false;
            _car.StateMgr.ChangeState("CarChangeLaneState");
        }
    }
}
