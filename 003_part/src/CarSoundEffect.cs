using UnityEngine;


/// <summary>
/// Resource names for a car's sound effects, copied field by field.
/// </summary>
public class CarSoundEffect
{
    /// <summary>
    /// 车辆行驶音效
    /// </summary>
    public string DriveDataName = "";

    /// <summary>
    /// 车辆漂移音效
    /// </summary>
    public string SkidDataName = "";

    /// <summary>
    /// 车辆尾气喷射音效
    /// </summary>
    public string NOSDataName = "";

    /// <summary>
    /// 侧面碰撞
    /// </summary>
    public string HitSide = "";

    /// <summary>
    /// 后方碰撞
    /// </summary>
    public string HitRear = "";

    /// <summary>
    /// 前方碰撞
    /// </summary>
    public string HitFront = "";

    /// <summary>
    /// 检查点
    /// </summary>
    public string CheckPoint = "";

    public CarSoundEffect()
    {

    }

    /// <summary>
    /// Copies every field of the source.
    /// </summary>
    public CarSoundEffect(CarSoundEffect sfx)
    {
        DriveDataName = sfx.DriveDataName;
        SkidDataName = sfx.SkidDataName;
        NOSDataName = sfx.NOSDataName;
        HitSide = sfx.HitSide;
        HitRear = sfx.HitRear;
        HitFront = sfx.HitFront;
        CheckPoint = sfx.CheckPoint;
    }
}
