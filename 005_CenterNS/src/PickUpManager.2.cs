/*
 * Holds the numbers that control pick-up spawning, and defines a task that places one coin car on
 * the raceway and starts it. The coin's layer, parent, raceway object, mileage, lane and top speed
 * are all set before its Start is called. It is then added to PickUpManager's created list, and
 * the task's request is marked done inside the same Start call.
 */
using UnityEngine;

/// <summary>
/// 拾取物刷新设置
/// </summary>
public class PickUpSpawnSetting
{
    /// <summary>
    /// 每这么多时间添加一组PickLine
    /// </summary>
    public float PassMileage = 1000;

    /// <summary>
    /// 每次添加多少列金币
    /// </summary>
    public float Count = 5;

    /// <summary>
    /// PickLine上PickItem最大速度
    /// </summary>
    public float SpeedMax = 40;

    /// <summary>
    /// 第一车道出现概率 [0, 1]
    /// </summary>
    public float Lane0Prob = 0.25f;

    /// <summary>
    /// 第二车道出现概率[0, 1]
    /// </summary>
    public float Lane1Prob = 0.25f;

    /// <summary>
    /// 第三车道出现概率[0, 1]
    /// </summary>
    public float Lane2Prob = 0.25f;

    /// <summary>
    /// Copies all six values from setting into this instance, field by field. A null setting throws
    /// on the first read.
    /// </summary>
    public void Clone(PickUpSpawnSetting setting)
    {
        this.PassMileage = setting.PassMileage;
        this.Count = setting.Count;
        this.SpeedMax = setting.SpeedMax;
        this.Lane0Prob = setting.Lane0Prob;
        this.Lane1Prob = setting.Lane1Prob;
        this.Lane2Prob = setting.Lane2Prob;
    }
}

/// <summary>
/// Sets up one coin car for the task runner. Every value it needs is captured in the constructor
/// and only used when Start runs.
/// </summary>
class CreatePickUpTask : Task
{
    GameCar _coin = null;
    RacewayObject _curRacewayObj = null;
    float _curRacewayMileage = 0;
    int _laneIndex = 0;
    float _speedMax = 0;

    public CreatePickUpTask(GameCar coin, RacewayObject curRacewayObj, float curRacewayMileage, int laneIndex, float speedMax)
    {
        _coin = coin;
        _curRacewayObj = curRacewayObj;
        _curRacewayMileage = curRacewayMileage;
        _laneIndex = laneIndex;
        _speedMax = speedMax;
    }

    public override void Start()
    {
        base.Start();

        Utility.Instance.SetLayer(_coin.CarObj.gameObject, LayerMask.NameToLayer("MarkPoint"));

        _coin.CarObj.CarRootObj.parent = PickUpManager.Instance.PickUpRoot;
        // Parks the root at (1000, 1000, 1000). The raceway object, mileage and lane that follow
        // are the coin's track position.
        _coin.CarObj.CarRootObj.position = new Vector3(1000, 1000, 1000);
        _coin.Info.Status.CurRacewayObj = _curRacewayObj;
        _coin.Info.Status.CurRacewayMileage = _curRacewayMileage;
        _coin.Info.Status.LaneIndex = _laneIndex;
        _coin.Info.Setting.Attr.SpeedMax = _speedMax;
        // The car is started only after its status and speed limit are written, so Start sees the
        // values passed to this task.
        _coin.Start();

        PickUpManager.Instance._createdPickUps.Add(_coin);

        // Completion is flagged inside Start, so the task never spans more than this one call.
        Request.IsDone = true;
    }
}
