using UnityEngine;


/// <summary>
/// Resource names for a car's visual effects. Empty strings are the defaults.
/// </summary>
public class CarEffect
{
    /// <summary>
    /// 前灯光
    /// </summary>
    public string FrontLightDataName = "";

    /// <summary>
    /// 刹车灯
    /// </summary>
    public string BrakeLightDataName = "";

    /// <summary>
    /// 刹车飘
    /// </summary>
    public string BrakeLightTrialDataName = "";

    /// <summary>
    /// 转向灯
    /// </summary>
    public string TurnLightDataName = "";

    /// <summary>
    /// 轮胎拖痕
    /// </summary>
    public string TyreSkidmarksDataName = "";

    /// <summary>
    /// 轮胎烟雾
    /// </summary>
    public string TyreSmokeDataName = "";

    /// <summary>
    /// 排气烟雾
    /// </summary>
    public string VentFireDataName = "";

    /// <summary>
    /// 无敌状态下车身影像
    /// </summary>
    public string InvincibleDataName = "";

    /// <summary>
    /// 载具变换特效
    /// </summary>
    public string CarChangeDataName = "";

    /// <summary>
    /// 金币星星特效
    /// </summary>
    public string CoinStar = "";

    public CarEffect()
    {

    }

    /// <summary>
    /// Copies every field, so the new instance shares no state with the source.
    /// </summary>
    public CarEffect(CarEffect fx)
    {
        FrontLightDataName = fx.FrontLightDataName;
        BrakeLightDataName = fx.BrakeLightDataName;
        BrakeLightTrialDataName = fx.BrakeLightTrialDataName;
        TurnLightDataName = fx.TurnLightDataName;
        TyreSkidmarksDataName = fx.TyreSkidmarksDataName;
        TyreSmokeDataName = fx.TyreSmokeDataName;
        VentFireDataName = fx.VentFireDataName;
        InvincibleDataName = fx.InvincibleDataName;
        CarChangeDataName = fx.CarChangeDataName;
        CoinStar = fx.CoinStar;
    }
}
