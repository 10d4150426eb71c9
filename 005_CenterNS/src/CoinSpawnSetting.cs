/// <summary>
/// Holds coin spawn tuning with defaults: mileage, count, top speed and three lane probabilities.
/// Clone copies these same six values from a PickUpSpawnSetting.
/// </summary>
public class CoinSpawnSetting
{
    public void Clone(PickUpSpawnSetting setting)
    {
        PassMileage = setting.PassMileage;
        Count = setting.Count;
        SpeedMax = setting.SpeedMax;
        Lane0Prob = setting.Lane0Prob;
        Lane1Prob = setting.Lane1Prob;
        Lane2Prob = setting.Lane2Prob;
    }

    public float PassMileage = 1000;
    public float Count = 5;
    public float SpeedMax = 40;
    public float Lane0Prob = 0.25f;
    public float Lane1Prob = 0.25f;
    public float Lane2Prob = 0.25f;
}
