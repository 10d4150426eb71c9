using UnityEngine;


/// <summary>
/// Base driving figures. Speeds are km/h and accelerations m/s^2; the motion code converts km/h to
/// m/s by dividing by 3.6.
/// </summary>
public class CarAttribute
{
    /// <summary>
    /// 基础加速度 单位m/s^2
    /// </summary>
    public float Acceleration = 15.0f;

    /// <summary>
    /// 最大速度，单位km/h
    /// </summary>
    public float SpeedMax = 100.0f;

    /// <summary>
    /// 最小速度，单位km/h
    /// </summary>
    public float SpeedMin = 0.0f;

    /// <summary>
    /// 转向操纵性 值越大，越灵活
    /// </summary>
    public float Handling = 0.6f;

    /// <summary>
    /// 刹车时的的转向加成
    /// </summary>
    public float BrakeHandling = 0.3f;

    /// <summary>
    /// 刹车加速度 单位m/s^2
    /// </summary>
    public float BrakeAccel = 100.0f;

    /// <summary>
    /// 技能id
    /// </summary>
	public string SkillID = "";

    /// <summary>
    /// 轮胎直径
    /// </summary>
    public float WheelDiameter = 0.7f;

    public CarAttribute()
    {

    }

    public CarAttribute(CarAttribute attribute)
    {
        Acceleration = attribute.Acceleration;
        SpeedMax = attribute.SpeedMax;
        SpeedMin = attribute.SpeedMin;
        Handling = attribute.Handling;
        BrakeHandling = attribute.BrakeHandling;
        BrakeAccel = attribute.BrakeAccel;
        SkillID = attribute.SkillID;
        WheelDiameter = attribute.WheelDiameter;
    }
}

/// <summary>
/// Additive modifiers applied on top of CarAttribute while a buff is active.
/// </summary>
public class CarAttributeBuff
{
    /// <summary>
    /// 加速度的增量
    /// </summary>
    public float AccelerationAddtion = 0.0f;

    /// <summary>
    /// 最大速度的增量
    /// </summary>
    public float SpeedMaxAddtion = 0.0f;

    /// <summary>
    /// 横向操纵性增量
    /// </summary>
    public float HandlingAddtion = 0.0f;

    /// <summary>
    /// 是否无碰撞
    /// </summary>
    public bool IgnoreCol = false;

    /// <summary>
    /// 战斗无敌状态
    /// </summary>
    public bool Invincible = false;

    /// <summary>
    /// 重力增量
    /// </summary>
    public float WeightAddtion = 0.0f;

    public CarAttributeBuff()
    {

    }

    public CarAttributeBuff(CarAttributeBuff attributeBuff)
    {
        AccelerationAddtion = attributeBuff.AccelerationAddtion;
        SpeedMaxAddtion = attributeBuff.SpeedMaxAddtion;
        WeightAddtion = attributeBuff.WeightAddtion;
        HandlingAddtion = attributeBuff.HandlingAddtion;
        IgnoreCol = attributeBuff.IgnoreCol;
        Invincible = attributeBuff.Invincible;
    }
}
