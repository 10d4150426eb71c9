/*
 * Spawns collectible coins ahead of the player car and recycles them from a pool. Coins are
 * GameCar objects: Init queues PoolCoinCount creation tasks, each of which parks its car far off
 * the road and adds it to CacheCoins, followed by a callback task for the caller. Update moves
 * coins between CacheCoins and _createdPickUps. It retires coins that fall out of range, and it
 * hands a pooled coin to a CreatePickUpTask whenever the next spawn point comes within
 * NPCCarManager's spawn distance. Start must run first, since Update spawns nothing until the
 * player car has been fetched; UpdateSetting supplies lanes, speed and spacing.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

//金币管理器
public class PickUpManager
{
    public PickUpSpawnSetting _spawnSetting = new PickUpSpawnSetting();
    public bool IsInit = false;
    public int PoolCoinCount = 10;
    public List<GameCar> CacheCoins = new List<GameCar>();
    public Transform PickUpRoot = null;

    #region 生成规则
    GameCar _playerCar = null;
    GameCarSetting _templateSetting = new GameCarSetting();
    /// <summary>
    /// Raceway position of the last spawned coin; each spawn measures the next coin's position from
    /// here.
    /// </summary>
    RacewayObject _lastRacewayObj = null;
    float _lastRacewayMileage = 0;
    /// <summary>
    /// Spacing between consecutive coins along the raceway. UpdateSetting replaces it with
    /// PassMileage divided by Count.
    /// </summary>
    float _interval = 100;
    float _intervalRandomOffset = 10;
    #endregion

    public List<GameCar> _createdPickUps = new List<GameCar>();
    TaskManager _taskMgr = new TaskManager();
    public static PickUpManager Instance
    {
        get
        {
            if (_instance == null)
                _instance = new PickUpManager();

            return _instance;
        }
    }

    private Action _onCompleted = null;
    public void Init(Action onCompleted)
    {
        _onCompleted = onCompleted;
        var obj = GameObject.Find("GameApp/DP_PickUp");
        if (obj == null)
            PickUpRoot = Utility.Instance.CreateGameObject(GameObject.Find("GameApp").transform, "DP_PickUp").transform;
        else
            PickUpRoot = obj.transform;

        _templateSetting.DataName = "Effect/FX_Coin";
        _templateSetting.Acceleration = 20;
        for (int i = 0; i < PoolCoinCount; i++)
        {
            // Each pooled coin is created at a hidden spot and then moved to (1000, 1000, 1000).
            // It is set to ignore collision and put on the MarkPoint layer, and the Contains check
            // keeps a car from being pooled twice.
            var task = new CreateNPCTask(PickUpRoot, _templateSetting, GameCar.ControllerType.NPC1, new Vector3(1000, -1000, 1000), Vector3.forward, (car) =>
            {
                if (car != null)
                {
                    car.CarObj.CarRootObj.position = new Vector3(1000, 1000, 1000);
                    car.Info.Status.AttrBuff.IgnoreCol = true;
                    Utility.Instance.SetLayer(car.CarObj.gameObject, LayerMask.NameToLayer("MarkPoint"));
                    if (!Instance.CacheCoins.Contains(car))
                        Instance.CacheCoins.Add(car);
                }
            });
            _taskMgr.AddTask(task);
        }

        // Added after the creation tasks, so the caller's callback is queued behind them.
        var onCompletedTask = new CallbackTask();
        {
            onCompletedTask.CallbackHander += onCompleted;
        }
        _taskMgr.AddTask(onCompletedTask);
        _taskMgr.Start();

        IsInit = true;
    }

    public void Reset()
    {
        // Destroys every coin, both active and pooled, and marks the manager as not initialised,
        // so Init must run again to rebuild the pool.
        _taskMgr.Stop();
        for (int i = _createdPickUps.Count - 1; i >= 0; i--)
        {
            var item = _createdPickUps[i];
            GameCarManager.Instance.DestoryCar(item.GUID);
            _createdPickUps.RemoveAt(i);

        }
        for (int i = CacheCoins.Count - 1; i >= 0; i--)
        {
            var item = CacheCoins[i];
            GameCarManager.Instance.DestoryCar(item.GUID);
            CacheCoins.RemoveAt(i);

        }
        _createdPickUps.Clear();
        CacheCoins.Clear();
        _playerCar = null;
        IsInit = false;
    }


    public void Start()
    {
        _playerCar = GameCarManager.Instance.GetCar(GameCarManager.PlayerCarGUID);
        _lastRacewayObj = _playerCar.Info.Status.CurRacewayObj;
        _lastRacewayMileage = _playerCar.Info.Status.CurRacewayMileage;
        _taskMgr.Start();
    }

    public void ReStart()
    {
        ClearCoin();
        _lastRacewayObj = _playerCar.Info.Status.CurRacewayObj;
        _lastRacewayMileage = _playerCar.Info.Status.CurRacewayMileage;
        _intervalRandomOffset = 0;

        IsInit = true;
    }
    public void UpdateSetting(PickUpSpawnSetting setting)
    {
        _spawnSetting.Clone(setting);
        // Example: PassMileage 1000 and Count 10 give one coin every 100 units, before the random
        // offset is added.
        _interval = _spawnSetting.PassMileage / _spawnSetting.Count;
    }

    /// <summary>
    /// Returns a collected coin to the pool: stops it, sets its top speed to zero, parks it off the
    /// road and removes it from the active list by GUID.
    /// </summary>
    public void DestoryCoin(string guid)
    {
        var car = GameCarManager.Instance.GetCar(guid);
        car.Stop();
        car.Info.Setting.Attr.SpeedMax = 0;
        car.CarObj.CarRootObj.position = new Vector3(1000, 1000, 1000);
        car.IsStart = false;
        CacheCoins.Add(car);

        for (int i = 0; i < _createdPickUps.Count; i++)
        {
            if (_createdPickUps[i].GUID == guid)
            {
                _createdPickUps.RemoveAt(i);
                break;
            }
        }
    }

    public void ClearCoin()
    {
        for (int i = _createdPickUps.Count - 1; i >= 0; i--)
        {
            var car = _createdPickUps[i];
            car.Stop();
            car.Info.Setting.Attr.SpeedMax = 0;
            car.CarObj.CarRootObj.position = new Vector3(1000, 1000, 1000);
            car.IsStart = false;
            CacheCoins.Add(car);

            _createdPickUps.RemoveAt(i);
        }
    }

    public void Update()
    {
        _taskMgr.Update();

        if (_playerCar == null)
            return;

        // Range checks run every third frame and retire at most one coin per check. A coin is
        // retired when RequestDistance reports less than minus DestroyDistance or more than
        // SpawnDistance + 10.
        if (Time.frameCount % 3 == 0)
        {
            if (_createdPickUps.Count > 0)
            {
                for (int i = _createdPickUps.Count - 1; i >= 0; i--)
                {
                    var item = _createdPickUps[i];
                    var distance = _playerCar.RequestDistance(item);
                    //近距离优先消耗
                    if (distance < -NPCCarManager.Instance.DestroyDistance || distance > NPCCarManager.Instance.SpawnDistance + 10)
                    {
                        item.Stop();
                        item.Info.Setting.Attr.SpeedMax = 0;
                        item.CarObj.CarRootObj.position = new Vector3(1000, 1000, 1000);
                        item.IsStart = false;
                        CacheCoins.Add(item);
                        _createdPickUps.RemoveAt(i);
                        break;
                    }
                }
            }
        }
        // 刷新新的金币
        var playerDistance = _playerCar.RequestDistance(_lastRacewayObj, _lastRacewayMileage);
        // A new offset from -30 to 29 is drawn every frame. Example: playerDistance 150, interval
        // 100 and offset 10 give 260. With a SpawnDistance of 300, a coin is placed at that point,
        // and the point becomes the new reference.
        _intervalRandomOffset = UnityEngine.Random.Range(-30, 30);
        var distance1 = playerDistance + _interval + _intervalRandomOffset;
        if (distance1 < NPCCarManager.Instance.SpawnDistance)
        {
            if (CacheCoins.Count > 0)
            {
                _playerCar.RequestRaceway(distance1, out _lastRacewayObj, out _lastRacewayMileage);
                int laneNo = 0;
                var randomVal = UnityEngine.Random.Range(0, 100);
                // The lane comes from cumulative probabilities compared with a roll of 0 to 99.
                // With Lane0Prob, Lane1Prob and Lane2Prob all at 0.25, rolls 0-24 give lane 0,
                // 25-49 lane 1, 50-74 lane 2 and 75-99 lane 3.
                if (randomVal < _spawnSetting.Lane0Prob * 100)
                    laneNo = 0;
                else if (randomVal < (_spawnSetting.Lane0Prob + _spawnSetting.Lane1Prob) * 100)
                    laneNo = 1;
                else if (randomVal < (_spawnSetting.Lane0Prob + _spawnSetting.Lane1Prob + _spawnSetting.Lane2Prob) * 100)
                    laneNo = 2;
                else
                    laneNo = 3;

                // A random pooled coin is taken out of CacheCoins and handed to CreatePickUpTask
                // with the new raceway position, the lane and SpeedMax.
                var index1 = UnityEngine.Random.Range(0, CacheCoins.Count);
                GameCar car = CacheCoins[index1];
                CacheCoins.RemoveAt(index1);
                _taskMgr.AddTask(new CreatePickUpTask(car, _lastRacewayObj, _lastRacewayMileage, laneNo, _spawnSetting.SpeedMax));
            }
            else
            {
                // With an empty pool no coin spawns and the reference point does not move, so the
                // spawn is tried again on later frames.
                Debug.LogWarning("Spawn Coin CacheCoins.Count is 0");
            }
        }
    }

    private static PickUpManager _instance = null;
}//~end of PickUpManager
