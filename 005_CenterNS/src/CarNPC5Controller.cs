/*
 * Drives a traffic car that overtakes traffic ahead through CheckChangeLane. The constructor marks
 * the car IsControlled, which TurnLeft and TurnRight require. It also sets Handling to 0.3, which
 * shortens the safe gap and the player-avoid distance that CheckChangeLane computes.
 */
using System;
using UnityEngine;

/// <summary>追尾交通车</summary>
public class CarNPC5Controller : CarController
{
    /// <summary>构造函数</summary>
    public CarNPC5Controller(GameCar car) : base(car)
    {
        Type = GameCar.ControllerType.NPC5;

        _car.IsControlled = true;
        _car.Info.Setting.Attr.Handling = 0.3f;   // 操控力 
    }

    /// <summary>更新</summary>
    public override void Update()
    {
        if (_playerCar == null || _car.StateMgr.PunishTime > 0) return;         // 被击中后的惩罚时间为0（NPC还没创建）

        // A positive SpeedMin is dropped to 0, and the cap is cleared every frame before
        // CheckChangeLane may set its follow cap.
        if (_car.Info.Setting.Attr.SpeedMin > 0) _car.Info.Setting.Attr.SpeedMin = 0;
            
        _car.Info.RigInput.Motor = 1.0f;  
        _car.Info.RigInput.Brake = 0;
        _car.Info.Status.InfiniteLimit = false;

        CheckChangeLane();

        base.Update();
    }
}
