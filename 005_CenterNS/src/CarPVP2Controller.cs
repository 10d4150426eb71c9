/*
 * Drives a rival car that keeps full throttle, overtakes through CheckChangeLane, fires NOS, and
 * is held within a band around the player by LimitField. The integer Random.Range picks
 * LeadingDist from 120 to 149 and LaggingDist from 20 to 29. InfiniteLimit is cleared at the start
 * of each frame. A cap then lasts only for the frame in which CheckChangeLane, LimitField or the
 * base limit mode sets it, with later ones overriding earlier ones.
 */
using System;

using UnityEngine;

/// <summary>野蛮联机</summary>
public class CarPVP2Controller : CarController
{
    /// <summary>构造函数</summary>
    public CarPVP2Controller(GameCar car) : base(car)
    {
        Type = GameCar.ControllerType.PVP2;
        LeadingDist = UnityEngine.Random.Range(120, 150);  // 取120到150米
        LaggingDist = UnityEngine.Random.Range(20, 30);  // 取20到30米
        ChangeLaneCD = 2;  // 换道CD = 2s
    }

    /// <summary>更新</summary>
    public override void Update()
    {
        if (_playerCar == null || _car.StateMgr.PunishTime > 0) return;         // 被击中后的惩罚时间为0（NPC还没创建）

        if (_car.Info.Setting.Attr.SpeedMin > 0) _car.Info.Setting.Attr.SpeedMin = 0;

        _car.Info.RigInput.Motor = 1.0f;
        _car.Info.RigInput.Brake = 0;
        _car.Info.Status.InfiniteLimit = false;

        CheckChangeLane();      // 目标车道上有合适开车间距就换道

        CheckNOS();             // 检测起步和涡轮

        LimitField();           // 限速领域

        base.Update();
    }
}
