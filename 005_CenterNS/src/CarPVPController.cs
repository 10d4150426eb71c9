/*
 * Drives a rival car like the PVP2 one, but with LeadingDist from 140 to 159, LaggingDist 100, no
 * player avoidance and no lane-change cooldown. CheckChangeLane therefore never applies its follow
 * cap, and it can change lanes again on the frame after a change completes.
 */
using System;

using UnityEngine;

/// <summary>联机模式</summary>
public class CarPVPController : CarController
{
    /// <summary>构造函数</summary>
    public CarPVPController(GameCar car) : base(car)
    {
        Type = GameCar.ControllerType.PVP;
        LeadingDist = UnityEngine.Random.Range(140, 160); // 取140到160米
        LaggingDist = 100;
        AvoidPlayer = false;
        ChangeLaneCD = 0;  // 换道CD = 0s
    }

    /// <summary>更新</summary>
    public override void Update()
    {
        if (_playerCar == null || _car.StateMgr.PunishTime > 0) return;         // 被击中后的惩罚时间为0（NPC还没创建）

        if (_car.Info.Setting.Attr.SpeedMin > 0) _car.Info.Setting.Attr.SpeedMin = 0;

        // Unlike CarPVP2Controller, this Update does not clear InfiniteLimit, so nothing here
        // lifts a cap that LimitField set on an earlier frame.
        _car.Info.RigInput.Motor = 1.0f;
        _car.Info.RigInput.Brake = 0;

        CheckChangeLane();      // 目标车道上有合适开车间距就换道
        
        CheckNOS();             // 检测起步和涡轮

        LimitField();           // 限速领域

        base.Update();
    }
}
