using UnityEngine;

/// <summary>
/// Bundle of the three per-car parts: fixed settings, per-frame input and mutable runtime status.
/// </summary>
public class CarInfo
{
    /// <summary>
    /// 车的设置（外观/属性等信息）
    /// </summary>
    public CarSetting Setting = new CarSetting();

    /// <summary>
    /// 车的输入
    /// </summary>
    public CarRigInput RigInput = new CarRigInput();

    /// <summary>
    /// 车的状态（当前速度/当前车道等信息）
    /// </summary>
    public CarStatus Status = new CarStatus();
}

/// <summary>
/// Static look and tuning data of one car. FX, SFX and Attr are never null after either
/// constructor.
/// </summary>
public class CarSetting
{
    /// <summary>
    /// 汽车配置数据文件名称
    /// </summary>
    public string CarDataName = "";

    /// <summary>
    /// 汽车动画控制器文件名称
    /// </summary>
    public string AnimCtrllerDataName = "Car/Anim/Car_AnimCtrller";

    /// <summary>
    /// 该车所受射线碰撞检测的类型
    /// </summary>
    public string LayerName = "";

    /// <summary>
    /// 车身的渲染颜色
    /// </summary>
    public Color PaintColor = Color.black;

    /// <summary>
    /// 汽车贴花文件名称
    /// </summary>
    public string PaintDecalDataName = "";

    /// <summary>
    /// 机车属性
    /// </summary>
    public CarAttribute Attr = null;

    /// <summary>
    /// 机车特效
    /// </summary>
    public CarEffect FX = null;

    /// <summary>
    /// 机车声音
    /// </summary>
    public CarSoundEffect SFX = null;

    /// <summary>
    /// Whether the car plays its animation controller.
    /// </summary>
    public bool HasAnim = true;

    /// <summary>
    /// NPC车是否有物理碰撞
    /// </summary>
    public bool HasPhysic = true;

    public CarSetting()
    {
        FX = new CarEffect();
        SFX = new CarSoundEffect();
        Attr = new CarAttribute();
    }

    /// <summary>
    /// Copy constructor: string fields and the color are shared by value, while FX, SFX and Attr
    /// are rebuilt, so later edits to the copy's sub-objects leave the source unchanged.
    /// </summary>
    public CarSetting(CarSetting setting)
    {
        CarDataName = setting.CarDataName;
        AnimCtrllerDataName = setting.AnimCtrllerDataName;
        PaintColor = setting.PaintColor;
        LayerName = setting.LayerName;
        PaintDecalDataName = setting.PaintDecalDataName;
        FX = new CarEffect(setting.FX);
        SFX = new CarSoundEffect(setting.SFX);
        Attr = new CarAttribute(setting.Attr);
        HasAnim = setting.HasAnim;
        HasPhysic = setting.HasPhysic;
    }

    /// <summary>
    /// Same field-by-field copy as the copy constructor, applied to an existing instance; the
    /// sub-objects are replaced, not edited in place.
    /// </summary>
    public void Copy(CarSetting setting)
    {
        CarDataName = setting.CarDataName;
        AnimCtrllerDataName = setting.AnimCtrllerDataName;
        PaintColor = setting.PaintColor;
        LayerName = setting.LayerName;
        PaintDecalDataName = setting.PaintDecalDataName;
        FX = new CarEffect(setting.FX);
        SFX = new CarSoundEffect(setting.SFX);
        Attr = new CarAttribute(setting.Attr);
        HasAnim = setting.HasAnim;
        HasPhysic = setting.HasPhysic;
    }
}

public class CarRigInput
{
    /// <summary>
    /// Reset leaves the motor fully on, so a reset car accelerates forward with no other input.
    /// </summary>
    public void Reset()
    {
        Motor = 1.0f;
        Brake = 0.0f;
        TriggerLeft = false;
        TriggerRight = false;
        TriggerNOS = false;
        TriggerSkill = false;
    }

    /// <summary>
    /// 马达输入 0 ~ 1.0(Motor = 1为马力全开，Motor = 0为完全关闭输出动力)
    /// </summary>
    public float Motor = 0.0f;

    /// <summary>
    /// 车刹 0 ~ 1.0(Brake = 1为完全刹停，刹的力度与车的属性有关)
    /// </summary>
    public float Brake = 0.0f;

    /// <summary>
    /// 向左换道
    /// </summary>
    public bool TriggerLeft = false;

    /// <summary>
    /// 向右换道
    /// </summary>
    public bool TriggerRight = false;

    /// <summary>
    /// 尾焰喷射
    /// </summary>
    public bool TriggerNOS = false;

    /// <summary>
    /// 技能开火
    /// </summary>
    public bool TriggerSkill = false;
}

public class CarStatus
{
    /// <summary>
    /// Returns runtime state to the starting lane 2 and clears mileage, combo and speed limits.
    /// BodyLength, FrontLength, HorizontalPosition and the touch fields are left as they are.
    /// </summary>
    public void Reset()
    {
        AttrBuff.AccelerationAddtion = 0.0f;
        AttrBuff.SpeedMaxAddtion = 0.0f;
        AttrBuff.HandlingAddtion = 0.0f;
        AttrBuff.IgnoreCol = false;
        AttrBuff.Invincible = false;
        AttrBuff.WeightAddtion = 0.0f;
        Acceleration = 0.0f;
        Speed = 0.0f;
        Reverse = false;
        Mileage = 0.0f;
        LaneIndex = 2;
        CheckPoint = 0;
        CurRacewayObj = null;
        CurRacewayMileage = 0.0f;
        CurRacewayMileageIndex = 0;
        CurCombo = 0;
        CurComboCDTime = 0.0f;
        CurLimitTime = 0.0f;
        CurLimitSpeed = 0.0f;
        InfiniteLimit = false;
        InfiniteLimitSpeed = 0.0f;
        SpeedBeforeLimit = 0.0f;
    }

    /// <summary>
    /// 当前属性影响
    /// </summary>
    public CarAttributeBuff AttrBuff = new CarAttributeBuff();

    /// <summary>
    /// 车身长度
    /// </summary>
    public float BodyLength = 0.0f;

    /// <summary>
    /// 车头长度
    /// </summary>
    public float FrontLength = 0.0f;

    /// <summary>
    /// 汽车加速度m/s^2
    /// </summary>
    public float Acceleration = 0.0f;

    /// <summary>
    /// 速度km/h
    /// </summary>
    public float Speed = 0.0f;

    /// <summary>
    /// 是否倒车
    /// </summary>
    public bool Reverse = false;

    /// <summary>
    /// 当前总里程
    /// </summary>
    public float Mileage = 0.0f;

    /// <summary>
    /// 当前车道
    /// </summary>
    public int LaneIndex = 2;

    /// <summary>
    /// 车辆横向归一化
    /// </summary>
    public float HorizontalPosition = 0.0f;

    /// <summary>
    /// 当前检查点
    /// </summary>
    public int CheckPoint = 0;

    /// <summary>
    /// 当前所在赛道
    /// </summary>
    public RacewayObject CurRacewayObj = null;

    /// <summary>
    /// 当前赛道里程
    /// </summary>
    public float CurRacewayMileage = 0.0f;

    /// <summary>
    /// 当前归一化正常点
    /// </summary>
    public int CurRacewayMileageIndex = 0;

    /// <summary>
    /// 当前连击等级
    /// </summary>
    public int CurCombo = 0;

    /// <summary>
    /// 当前连击CD时间
    /// </summary>
    public float CurComboCDTime = 0.0f;

    /// <summary>
    /// 当前限制的速度
    /// </summary>
    public float CurLimitSpeed = 0.0f;

    /// <summary>
    /// 当前限制的时间
    /// </summary>
    public float CurLimitTime = 0.0f;

    /// <summary>
    /// 是否无尽限速
    /// </summary>
    public bool InfiniteLimit = false;

    /// <summary>
    /// 无尽限速的目标速度
    /// </summary>
    public float InfiniteLimitSpeed = 0.0f;

    /// <summary>
    /// 限速发生时的速度记录
    /// </summary>
    public float SpeedBeforeLimit = 0.0f;

    /// <summary>
    /// 触控按下
    /// </summary>
    public bool Press = false;

    /// <summary>
    /// 触控按下位置
    /// </summary>
    public Vector2 PressPosition = Vector2.zero;
}
