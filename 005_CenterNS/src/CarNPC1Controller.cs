/*
 * Holds this car at full throttle with no brake every frame, then runs the shared input and
 * limit-mode handling in the base Update.
 */
using UnityEngine;
 
/// <summary>正前方障碍物2</summary>
public class CarNPC1Controller : CarController
{
    /// <summary>构造函数</summary>
    public CarNPC1Controller(GameCar car) : base(car)
    {
        Type = GameCar.ControllerType.NPC1;
    }

    /// <summary>更新</summary>
    public override void Update()
    {
        _car.Info.RigInput.Motor = 1.0f;
        _car.Info.RigInput.Brake = 0;

        base.Update();
    }
}
