/*
 * Holds this traffic car at full throttle with no brake every frame, before the base Update
 * handles input triggers and limit mode.
 */
using System;
using UnityEngine;

/// <summary>交通车</summary>
public class CarNPC4Controller : CarController
{
    /// <summary>构造函数</summary>
    public CarNPC4Controller(GameCar car) : base(car)
    {
        Type = GameCar.ControllerType.NPC4;
    }

    /// <summary>更新</summary>
    public override void Update()
    {
        _car.Info.RigInput.Motor = 1.0f;
        _car.Info.RigInput.Brake = 0;

        base.Update();
    }
}
