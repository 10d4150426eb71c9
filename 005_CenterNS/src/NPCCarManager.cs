/*
 * Pools NPC cars for a lane-based raceway and streams them around the player car. Init queues the
 * creation of every pooled car on TaskMgr, and each finished car is placed into a cache list for
 * its controller type. Start or ReStart anchors spawning at the player's raceway position. After
 * that, each Update moves cached cars into active lists: forward cars go ahead of the player, and
 * oncoming cars are added when traffic is two-way. Update also sends cars that drift too far
 * behind or ahead back to the caches and toggles hit hints while the player's NOS plays. RemoveCar
 * and AddNPCCar are the only paths between the caches and the active lists, and a one-way/two-way
 * change is staged over several frames by Update_SwitchOneTwoWay.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>
/// npc车辆管理块
/// </summary>
public class NPCCarManager
{
    /// <summary>
    /// 生成设置.
    /// </summary>
    public NPCCarSpawnSetting SpawnSetting = new NPCCarSpawnSetting();
    /// <summary>
    /// 起始生成距离.
    /// </summary>
    public float SpawnStartDistance = 100f;
    /// <summary>
    /// 生成距离.
    /// </summary>
    public float SpawnDistance = 200f;
    /// <summary>
    /// 往回生成距离
    /// </summary>
    public float ReverseSpawnDistance = 250f;
    /// <summary>
    /// 销毁距离
    /// </summary>
    public float DestroyDistance = 15f;
    /// <summary>
    /// npc总数百分比
    /// </summary>
    public float NpcAIPercentage = 0.1f;
    /// <summary>
    /// npc某一路线占总数百份比
    /// </summary>
    public float NpcDoublePercentage = 0.1f;
    /// <summary>
    /// npc特殊车种出现的总概率
    /// </summary>
    public float NpcExtProb = 0.5f;
    /// <summary>
    /// npc特殊车种出现的权重列表
    /// </summary>
    public List<float> NpcExtPercentages = new List<float>();
    /// <summary>
    /// 池车辆.
    /// </summary>
    public int PoolCars = 8;
    /// <summary>
    /// 扩展池车辆
    /// </summary>
    public int PoolExtCars = 4;
    /// <summary>
    /// 显示FX
    /// </summary>
    public float ShowFxCanHitDistance = 100f;

    /// <summary>
    /// 特殊警车资源名
    /// </summary>
    public string PoliceCarDataName = "NPC_Car_Police";
    /// <summary>
    /// 是否播放警车
    /// </summary>
    public bool IsPolice = false;
    /// <summary>
    /// 是否初始化.
    /// </summary>
    public bool IsInit = false;
    /// <summary>
    /// 向前生产机率
    /// </summary>
    private float IntervalRandomProb = 0f;
    /// <summary>
    /// Random jitter added to SpawnSetting.Interval for the next forward spawn. AddNPCCar rerolls
    /// it after every placed car, and Start and ReStart zero it.
    /// </summary>
    private float _intervalRandomOffset = 0f;
    /// <summary>
    /// Same as _intervalRandomOffset, but applied to SpawnSetting.ReverseInterval for oncoming
    /// spawns.
    /// </summary>
    private float _reverseIntervalRandomOffset = 0f;

    /// <summary>
    /// Data names with the "Car/NPCCar/" prefix already added by Init. CreateNPC cycles through
    /// them by index.
    /// </summary>
    private List<string> TrafficCarDataNames = new List<string>();
    private List<string> AiCarDataNames = new List<string>();
    private List<string> ExtCashCarDataNames = new List<string>();
    private List<string> ExtRacingCarDataNames = new List<string>();
    private List<string> ExtNoHitCarDataNames = new List<string>();

    /// <summary>
    /// npc根节点
    /// </summary>
    public Transform NpcRoot = null;
    /// <summary>
    /// Runs the queued car-creation tasks and the completion callback. Update ticks it every frame,
    /// even while paused.
    /// </summary>
    public TaskManager TaskMgr = new TaskManager();
    /// <summary>
    /// Set in Start. Every spawn and recycle distance is measured from this car, so Start must run
    /// before Update spawns anything.
    /// </summary>
    public GameCar PlayerCar = null;
    /// <summary>
    /// Target texture of the player's reflection camera. It is applied to new cars only on iOS.
    /// </summary>
    public Texture RefTexture = null;
    /// <summary>
    /// 用于初始化的参数
    /// </summary>
    private RacewayObject _lastRacewayObj = null;
    /// <summary>
    /// Raceway mileage where the last forward car was anchored. It is paired with _lastRacewayObj
    /// and passed to AddNPCCar.
    /// </summary>
    private float _lastRacewayMileage = 0f;
    /// <summary>
    /// Anchor for oncoming spawns. It is seeded at the player's position and moved by
    /// ReverseSpawnNPC.
    /// </summary>
    private RacewayObject _reverseLastRacewayObj = null;
    private float _reverseLastRacewayMileage = 0f;
    /// <summary>
    /// 完成时的动作
    /// </summary>
    private Action _onCompleted = null;
    /// <summary>
    /// 赛车设置模版
    /// </summary>
    private GameCarSetting _templateSetting = null;

    /// <summary>
    /// 车道池内存
    /// </summary>
    private List<int> _laneIndexMemory = new List<int>();
    /// <summary>
    /// Lanes recently used by oncoming spawns. After trimming it holds at most one lane, so
    /// oncoming cars alternate between lanes 0 and 1.
    /// </summary>
    private List<int> _reverseLaneIndexMemory = new List<int>();
    /// <summary>
    /// 是否正在切换单双行
    /// </summary>
    private bool _inSwitchWay = false;
    /// <summary>
    /// 已创建的车辆
    /// </summary>
    private List<GameCar> _createdCars = new List<GameCar>();
    /// <summary>
    /// Active oncoming regular cars (NPC1 to NPC3), in the order they were added. Spawning anchors
    /// on the last entry.
    /// </summary>
    private List<GameCar> _reverseCreatedCars = new List<GameCar>();
    /// <summary>
    /// Active forward special cars (NPC4 to NPC6). AddNPC keeps them apart from _createdCars so
    /// that they never become spawn anchors.
    /// </summary>
    private List<GameCar> _createdExtCars = new List<GameCar>();
    /// <summary>
    /// Active oncoming special cars.
    /// </summary>
    private List<GameCar> _reverseCreatedExtCars = new List<GameCar>();

    /// <summary>
    /// Idle NPC1 traffic cars parked off-screen by RemoveCar, ready to be reused. Together with
    /// CacheNPC2Cars and CacheNPC3Cars, they form the regular pool that SpawnNPC draws from.
    /// </summary>
    private List<GameCar> CacheNPC1Cars = new List<GameCar>();
    private List<GameCar> CacheNPC2Cars = new List<GameCar>();
    private List<GameCar> CacheNPC3Cars = new List<GameCar>();
    /// <summary>
    /// Idle special cars, one list per controller type (NPC4 to NPC6). They are drawn as a single
    /// combined range when a special car is spawned.
    /// </summary>
    private List<GameCar> CacheExtNPC4Cars = new List<GameCar>();
    private List<GameCar> CacheExtNPC5Cars = new List<GameCar>();
    private List<GameCar> CacheExtNPC6Cars = new List<GameCar>();

    /// <summary>
    /// Gates spawning, recycling and hints in Update. Start, ReStart and Continue set it, and Pause
    /// and Reset clear it.
    /// </summary>
    private bool _start = false;
    /// <summary>
    /// Target of a pending switch: true means switching to two-way. Update_SwitchOneTwoWay reads it
    /// only while _inSwitchWay is set.
    /// </summary>
    private bool _willTwoWay = false;

    /// <summary>
    /// Created lazily by Instance. RemoveCar and the creation callback write to this instance's
    /// caches.
    /// </summary>
    private static NPCCarManager _instance = null;

    /// <summary>
    /// npc实例.
    /// </summary>
    /// <value>The instance.</value>
    public static NPCCarManager Instance
    {
        get
        {
            // The first access creates the manager, so every caller of Instance shares one pool.
            if (_instance == null)
            {
                _instance = new NPCCarManager();
            }
            return _instance;
        }
    }

    /// <summary>
    /// Running x coordinate used by RemoveCar to park cars far from the track. It grows by 20 for
    /// each removal, so parked cars do not overlap.
    /// </summary>
    private float DisIndex = 10000f;

    /// <summary>
    /// 初始化.
    /// </summary>
    /// <param name="templateSetting">赛车设置模版.</param>
    /// <param name="trafficCarDataNames">原住民数据名称列表.</param>
    /// <param name="aiCarDataNames">AI车数据名称列表.</param>
    /// <param name="onCompleted">初始化完成事件</param>
    public void Init(GameCarSetting templateSetting, List<string> trafficCarDataNames, List<string> aiCarDataNames, List<string> extNoHitCarDataNames, List<string> extCashCarDataNames, List<string> extRacingCarDataNames, Action onCompleted)
    {
        // Reset stops pending tasks and returns active cars to the caches without emptying the
        // caches. Because of that, the totals below subtract the cached counts, and a repeated
        // Init only tops up the pool.
        Reset();
        if (templateSetting != null && trafficCarDataNames != null && aiCarDataNames != null)
        {
            _templateSetting = templateSetting;

            //增加数据名称前缀:
            string pFix = "";
            {
                // Every pooled data name gets this resource folder prefix. CreateNPC adds the same
                // prefix to PoliceCarDataName.
                pFix = "Car/NPCCar/";
            }

            // Clearing each list first stops a repeated Init from appending duplicate names.
            TrafficCarDataNames.Clear();
            for (int i = 0; i < trafficCarDataNames.Count; ++i)
            {
                TrafficCarDataNames.Add(pFix + trafficCarDataNames[i]);
            }
            AiCarDataNames.Clear();
            for (int i = 0; i < aiCarDataNames.Count; ++i)
            {
                AiCarDataNames.Add(pFix + aiCarDataNames[i]);
            }
            ExtNoHitCarDataNames.Clear();
            for (int i = 0; i < extNoHitCarDataNames.Count; ++i)
            {
                ExtNoHitCarDataNames.Add(pFix + extNoHitCarDataNames[i]);
            }
            ExtCashCarDataNames.Clear();
            for (int i = 0; i < extCashCarDataNames.Count; ++i)
            {
                ExtCashCarDataNames.Add(pFix + extCashCarDataNames[i]);
            }
            ExtRacingCarDataNames.Clear();
            for (int i = 0; i < extRacingCarDataNames.Count; ++i)
            {
                ExtRacingCarDataNames.Add(pFix + extRacingCarDataNames[i]);
            }
            _onCompleted = onCompleted;

            // The scene must contain this exact hierarchy path. New cars are parented under it.
            NpcRoot = GameObject.Find("GameApp/DP_Area/Root/DP_NPC").transform;

            // With the defaults PoolCars 8 and NpcAIPercentage 0.1, ceil(0.8) gives 1. That means
            // 7 traffic cars, 1 AI car and 1 police car, because AI and police both use
            // policeTotal, so the regular pool is PoolCars + policeTotal cars.
            int policeTotal = Mathf.CeilToInt(PoolCars * NpcAIPercentage);
            int trafficTotal = PoolCars - policeTotal;
            int aiTotal = policeTotal;
            // The index i chooses the data name cyclically in CreateNPC. Cars already cached lower
            // the number of new ones queued.
            for (int i = 0; i < trafficTotal - CacheNPC1Cars.Count; ++i)
                CreateNPC(GameCar.ControllerType.NPC1, i);
            for (int i = 0; i < aiTotal - CacheNPC2Cars.Count; ++i)
                CreateNPC(GameCar.ControllerType.NPC2, i);
            for (int i = 0; i < aiTotal - CacheNPC3Cars.Count; ++i)
                CreateNPC(GameCar.ControllerType.NPC3, i);

            // NpcExtPercentages needs at least two entries. With PoolExtCars 4 and weights 0.25
            // and 0.25, this gives 1 NPC4, 1 NPC5 and ceil(4*0.5)=2 NPC6. Because each count
            // rounds up, weights of 0.3 and 0.3 give 2+2+2=6, which is more than PoolExtCars.
            int npc4Total = Mathf.CeilToInt(PoolExtCars * NpcExtPercentages[0]); //缺圆宝车
            for (int i = 0; i < npc4Total - CacheExtNPC4Cars.Count; ++i)
                CreateNPC(GameCar.ControllerType.NPC4, i);

            int npc5Total = Mathf.CeilToInt(PoolExtCars * NpcExtPercentages[1]); //F1车
            for (int i = 0; i < npc5Total - CacheExtNPC5Cars.Count; ++i)
                CreateNPC(GameCar.ControllerType.NPC5, i);

            int npc6Total = Mathf.CeilToInt(PoolExtCars * (1.0f - NpcExtPercentages[0] - NpcExtPercentages[1])); //无敌车
            for (int i = 0; i < npc6Total - CacheExtNPC6Cars.Count; ++i)
                CreateNPC(GameCar.ControllerType.NPC6, i);

            Debug.Log("NPC Count : \t Traffic : " + trafficTotal + " \t AI : " + aiTotal + " \t\t Police : " + aiTotal + " \t\t Cash : " + npc4Total + " \t\t Racing : " + npc5Total + " \t NoHit : " + npc6Total);

            // The completion callback is queued after every creation task added above. It then
            // starts the task manager.
            CallbackTask task = new CallbackTask();
            task.CallbackHander += onCompleted;
            TaskMgr.AddTask(task);
            TaskMgr.Start();
        }
        else
        {
            Debug.LogError("NPCCarManager.Init Error!");
        }
        // This is set on the error branch as well, so IsInit being true does not by itself mean
        // the pool was built.
        IsInit = true;
    }

    public void Start()
    {
        // The player car must already exist in GameCarManager, and its root must have the
        // ParRefCamera child only if reflections are wanted.
        PlayerCar = GameCarManager.Instance.GetCar(GameCarManager.PlayerCarGUID);
        Transform parRef = PlayerCar.CarObj.CarRootObj.Find("ParRefCamera");
        // When ParRefCamera is missing, RefTexture keeps its previous value.
        if (parRef != null)
            RefTexture = parRef.GetComponentInChildren<Camera>().targetTexture;

        // The forward anchor and the oncoming anchor both start at the player's current raceway
        // spot. The first spawns are then placed SpawnStartDistance ahead of it.
        _lastRacewayObj = PlayerCar.Info.Status.CurRacewayObj;
        _lastRacewayMileage = PlayerCar.Info.Status.CurRacewayMileage;
        _reverseLastRacewayObj = PlayerCar.Info.Status.CurRacewayObj;
        _reverseLastRacewayMileage = PlayerCar.Info.Status.CurRacewayMileage;

        // The offsets are zeroed so that the first spacing after a start is the exact configured
        // interval.
        _intervalRandomOffset = 0;
        _reverseIntervalRandomOffset = 0;
        _start = true;
    }

    public void ReStart()
    {
        // Active cars go back to the caches, and the pool itself is not rebuilt. PlayerCar must
        // still be the car set by an earlier Start.
        ClearNPC();

        _lastRacewayObj = PlayerCar.Info.Status.CurRacewayObj;
        _lastRacewayMileage = PlayerCar.Info.Status.CurRacewayMileage;
        _reverseLastRacewayObj = PlayerCar.Info.Status.CurRacewayObj;
        _reverseLastRacewayMileage = PlayerCar.Info.Status.CurRacewayMileage;

        _intervalRandomOffset = 0;
        _reverseIntervalRandomOffset = 0;
        _start = true;

        // Marks the manager usable again after a ReStart, with no new Init.
        IsInit = true;
    }

    /// <summary>
    /// 暂停NPC.
    /// </summary>
    public void Pause()
    {
        // Only spawning, recycling and hints stop. Update keeps ticking TaskMgr, so queued
        // creations still finish.
        _start = false;
    }

    /// <summary>
    /// 继续NPC.
    /// </summary>
    public void Continue()
    {
        _start = true;
    }

    /// <summary>
    /// 车超出赛道结束事件.
    /// </summary>
    /// <param name="car">车.</param>
    public void OnCarOver(GameCar car)
    {
        // Hooked to every pooled car's StateMgr.OverHander in CreateNPC. The car is cached, then
        // removed from whichever active list holds it; Remove does nothing on the lists that do
        // not contain it.
        RemoveCar(car);
        _createdCars.Remove(car);
        _reverseCreatedCars.Remove(car);
        _createdExtCars.Remove(car);
        _reverseCreatedExtCars.Remove(car);
    }

    /// <summary>
    /// 更新设置.
    /// </summary>
    /// <param name="setting">设置.</param>
    public void UpdateSetting(NPCCarSpawnSetting setting)
    {
        // The comparison runs before Clone, so it sees the old OneWay. Before Start, a change is
        // only copied and no staged switch happens.
        if (_start && setting.OneWay != SpawnSetting.OneWay)
            SwitchWay(setting.OneWay);
        SpawnSetting.Clone(setting);
    }

    /// <summary>
    /// 重设.
    /// </summary>
    public void Reset()
    {
        // Tasks are stopped first so that no queued creation finishes while the lists are being
        // cleared. The caches survive, and Init relies on that to top up the pool.
        TaskMgr.Stop();
        ClearNPC();
        _laneIndexMemory.Clear();
        _reverseLaneIndexMemory.Clear();
        _createdCars.Clear();
        _reverseCreatedCars.Clear();
        // Drops any half-done one-way/two-way switch, so the next Start spawns normally.
        _inSwitchWay = false;
        _start = false;
        IsInit = false;
    }

    /// <summary>
    /// 切换单双行
    /// </summary>
    /// <param name="oneWay">单行呢.</param>
    private void SwitchWay(bool oneWay)
    {
        // Only records the target. While _inSwitchWay is set, Update runs Update_SwitchOneTwoWay
        // in place of normal spawning until that method clears the flag.
        _inSwitchWay = true;
        _willTwoWay = !oneWay;
    }

    /// <summary>
    /// 清理NPC
    /// </summary>
    public void ClearNPC()
    {
        // Each list is walked backwards so that RemoveAt never shifts an entry that has not been
        // visited yet.
        for (int i = _createdCars.Count - 1; i >= 0; i--)
        {
            GameCar car = _createdCars[i];
            RemoveCar(car);
            _createdCars.RemoveAt(i);
        }
        for (int i = _reverseCreatedCars.Count - 1; i >= 0; i--)
        {
            GameCar car = _reverseCreatedCars[i];
            RemoveCar(car);
            _reverseCreatedCars.RemoveAt(i);
        }

        for (int i = _createdExtCars.Count - 1; i >= 0; i--)
        {
            GameCar car = _createdExtCars[i];
            RemoveCar(car);
            _createdExtCars.RemoveAt(i);
        }
        for (int i = _reverseCreatedExtCars.Count - 1; i >= 0; i--)
        {
            GameCar car = _reverseCreatedExtCars[i];
            RemoveCar(car);
            _reverseCreatedExtCars.RemoveAt(i);
        }
    }

    public void AddNPC(GameCar car, bool reverse)
    {
        // Cars are sorted by controller type, relying on the enum ordering NPC1 to NPC3 before the
        // special types. Only the regular lists serve as spawn anchors.
        if (reverse)
        {
            if (car.CurCtrllerType <= GameCar.ControllerType.NPC3)
                _reverseCreatedCars.Add(car);
            else
                _reverseCreatedExtCars.Add(car);
        }
        else
        {
            if (car.CurCtrllerType <= GameCar.ControllerType.NPC3)
                _createdCars.Add(car);
            else
                _createdExtCars.Add(car);
        }
    }

    public void Update()
    {
        // TaskMgr is updated even while paused, so queued car creation keeps running. Spawning,
        // recycling and hints run only while started; a pending one-way/two-way switch spawns by
        // itself.
        TaskMgr.Update();

        if (_start)
        {
            if (_inSwitchWay)
                Update_SwitchOneTwoWay();
            else
                Update_SpawnNewNPC();

            // This runs whether or not a switch is pending, but it acts only every third frame.
            Update_RecycleNPC();

            Update_ShowFxCanHit();
        }
    }

    /// <summary>
    /// 显示FX
    /// </summary>
    private void Update_ShowFxCanHit()
    {
        // Hints depend on the player's NOS. Without a NOS object, nothing is toggled and the
        // existing hint states stay as they are.
        if (PlayerCar == null || PlayerCar.CurNOS == null)
            return;
        ShowFxCanHit(_createdCars, false);
        ShowFxCanHit(_reverseCreatedCars, true);
        ShowFxCanHit(_createdExtCars, false);
        ShowFxCanHit(_reverseCreatedExtCars, true);
    }

    private void ShowFxCanHit(List<GameCar> carList, bool reverse)
    {
        for (int i = carList.Count - 1; i >= 0; i--)
        {
            // Controller types above NPC6 are skipped, so their hints are never touched here.
            if (carList[i].CurCtrllerType > GameCar.ControllerType.NPC6)
                continue;
            // Hints show only while NOS plays. Otherwise both sides are switched off.
            if (PlayerCar.CurNOS.IsPlaying)
            {
                float distance = PlayerCar.RequestDistance(carList[i]);
                // The car gets a hint only within ShowFxCanHitDistance (100 by default) of the
                // player and only while it is in CarRunState. Out of range or in another state,
                // both sides are turned off.
                if (distance < ShowFxCanHitDistance && carList[i].StateMgr.CurStateId == "CarRunState")
                {
                    // An NPC in a lower-numbered lane than the player gets the right hint when it
                    // drives forward. For an oncoming car the sides are swapped.
                    if (carList[i].Info.Status.LaneIndex < PlayerCar.Info.Status.LaneIndex)
                    {
                        if (!reverse)
                        {
                            // NPC6 cars use the "cannot hit" pair of effects, and every other type
                            // uses the "can hit" pair. The same rule applies in each branch below.
                            if (carList[i].CurCtrllerType == GameCar.ControllerType.NPC6)
                            {
                                carList[i].ToggleLeftFxCannotHit(false);
                                carList[i].ToggleRightFxCannotHit(true);
                            }
                            else
                            {
                                carList[i].ToggleLeftFxCanHit(false);
                                carList[i].ToggleRightFxCanHit(true);
                            }
                        }
                        else
                        {
                            if (carList[i].CurCtrllerType == GameCar.ControllerType.NPC6)
                            {
                                carList[i].ToggleLeftFxCannotHit(true);
                                carList[i].ToggleRightFxCannotHit(false);
                            }
                            else
                            {
                                carList[i].ToggleLeftFxCanHit(true);
                                carList[i].ToggleRightFxCanHit(false);
                            }
                        }
                    }
                    else if (carList[i].Info.Status.LaneIndex > PlayerCar.Info.Status.LaneIndex)
                    {
                        if (!reverse)
                        {
                            if (carList[i].CurCtrllerType == GameCar.ControllerType.NPC6)
                            {
                                carList[i].ToggleLeftFxCannotHit(true);
                                carList[i].ToggleRightFxCannotHit(false);
                            }
                            else
                            {
                                carList[i].ToggleLeftFxCanHit(true);
                                carList[i].ToggleRightFxCanHit(false);
                            }
                        }
                        else
                        {
                            if (carList[i].CurCtrllerType == GameCar.ControllerType.NPC6)
                            {
                                carList[i].ToggleLeftFxCannotHit(false);
                                carList[i].ToggleRightFxCannotHit(true);
                            }
                            else
                            {
                                carList[i].ToggleLeftFxCanHit(false);
                                carList[i].ToggleRightFxCanHit(true);
                            }
                        }
                    }
                    else
                    {
                        // A car in the player's lane is hinted only while the player changes
                        // lanes. Direction -1 lights the right side and 1 the left, whether or not
                        // the car is oncoming. In any other state, the car's hints are left
                        // unchanged.
                        if (PlayerCar.StateMgr.CurStateId == "CarChangeLaneState")
                        {
                            if (PlayerCar.StateMgr.Direction == -1)
                            {
                                if (carList[i].CurCtrllerType == GameCar.ControllerType.NPC6)
                                {
                                    carList[i].ToggleLeftFxCannotHit(false);
                                    carList[i].ToggleRightFxCannotHit(true);
                                }
                                else
                                {
                                    carList[i].ToggleLeftFxCanHit(false);
                                    carList[i].ToggleRightFxCanHit(true);
                                }
                            }
                            else if (PlayerCar.StateMgr.Direction == 1)
                            {
                                if (carList[i].CurCtrllerType == GameCar.ControllerType.NPC6)
                                {
                                    carList[i].ToggleLeftFxCannotHit(true);
                                    carList[i].ToggleRightFxCannotHit(false);
                                }
                                else
                                {
                                    carList[i].ToggleLeftFxCanHit(true);
                                    carList[i].ToggleRightFxCanHit(false);
                                }
                            }
                        }
                    }
                }
                else
                {
                    if (carList[i].CurCtrllerType == GameCar.ControllerType.NPC6)
                    {
                        carList[i].ToggleLeftFxCannotHit(false);
                        carList[i].ToggleRightFxCannotHit(false);
                    }
                    else
                    {
                        carList[i].ToggleLeftFxCanHit(false);
                        carList[i].ToggleRightFxCanHit(false);
                    }
                }
            }
            else
            {
                if (carList[i].CurCtrllerType == GameCar.ControllerType.NPC6)
                {
                    carList[i].ToggleLeftFxCannotHit(false);
                    carList[i].ToggleRightFxCannotHit(false);
                }
                else
                {
                    carList[i].ToggleLeftFxCanHit(false);
                    carList[i].ToggleRightFxCanHit(false);
                }
            }
        }
    }

    private void Update_RecycleNPC()
    {
        // Recycling runs on every third frame only.
        if (Time.frameCount % 3 == 0)
        {

            if (_createdCars.Count > 0)
            {
                //只遍历一段，超出范围就break
                for (int i = _createdCars.Count - 1; i >= 0; i--)
                {
                    float distance = PlayerCar.RequestDistance(_createdCars[i]);

                    // With SpawnDistance 200 and Interval 30, a forward car is recycled once it is
                    // more than 230 ahead or more than DestroyDistance (15) behind. The break
                    // limits each list to one removal per pass, so a backlog drains over several
                    // passes.
                    if (distance < -DestroyDistance || distance > SpawnDistance + SpawnSetting.Interval)
                    {
                        GameCar car = _createdCars[i];

                        RemoveCar(car);
                        _createdCars.RemoveAt(i);
                        break;
                    }
                }
            }

            if (_reverseCreatedCars.Count > 0)
            {
                for (int i = _reverseCreatedCars.Count - 1; i >= 0; i--)
                {
                    float distance = PlayerCar.RequestDistance(_reverseCreatedCars[i]);
                    // Oncoming cars use ReverseSpawnDistance (250) plus the forward Interval as
                    // their far limit.
                    if (distance < -DestroyDistance || distance > ReverseSpawnDistance + SpawnSetting.Interval)
                    {
                        GameCar car = _reverseCreatedCars[i];
                        RemoveCar(car);
                        _reverseCreatedCars.RemoveAt(i);
                        break;
                    }
                }
            }

            if (_createdExtCars.Count > 0)
            {
                //只遍历一段，超出范围就break
                for (int i = _createdExtCars.Count - 1; i >= 0; i--)
                {
                    float distance = PlayerCar.RequestDistance(_createdExtCars[i]);

                    if (distance < -DestroyDistance || distance > SpawnDistance + SpawnSetting.Interval)
                    {
                        GameCar car = _createdExtCars[i];

                        RemoveCar(car);
                        _createdExtCars.RemoveAt(i);
                        break;
                    }
                }
            }

            if (_reverseCreatedExtCars.Count > 0)
            {
                for (int i = _reverseCreatedExtCars.Count - 1; i >= 0; i--)
                {
                    float distance = PlayerCar.RequestDistance(_reverseCreatedExtCars[i]);
                    if (distance < -DestroyDistance || distance > ReverseSpawnDistance + SpawnSetting.Interval)
                    {
                        GameCar car = _reverseCreatedExtCars[i];
                        RemoveCar(car);
                        _reverseCreatedExtCars.RemoveAt(i);
                        break;
                    }
                }
            }
        }
    }

    /// <summary>
    /// 生成新车辆
    /// </summary>
    private void Update_SpawnNewNPC()
    {
        SpawnNPC();
        // Oncoming cars are spawned only in two-way mode.
        if (!SpawnSetting.OneWay)
            ReverseSpawnNPC();
    }

    /// <summary>
    /// 移除一辆车
    /// </summary>
    /// <param name="car"></param>
    private void RemoveCar(GameCar car)
    {
        switch (car.CurCtrllerType)
        {
            case GameCar.ControllerType.NPC1:
                // Each car goes back to the cache of its controller type. The Contains check keeps
                // a car from being cached twice when both OnCarOver and a recycle remove it.
                if (!Instance.CacheNPC1Cars.Contains(car))
                    Instance.CacheNPC1Cars.Add(car);
                break;
            case GameCar.ControllerType.NPC2:
                if (!Instance.CacheNPC2Cars.Contains(car))
                    Instance.CacheNPC2Cars.Add(car);
                break;
            case GameCar.ControllerType.NPC3:
                if (!Instance.CacheNPC3Cars.Contains(car))
                    Instance.CacheNPC3Cars.Add(car);
                break;
            case GameCar.ControllerType.NPC4:
                if (!Instance.CacheExtNPC4Cars.Contains(car))
                    Instance.CacheExtNPC4Cars.Add(car);
                break;
            case GameCar.ControllerType.NPC5:
                if (!Instance.CacheExtNPC5Cars.Contains(car))
                    Instance.CacheExtNPC5Cars.Add(car);
                break;
            case GameCar.ControllerType.NPC6:
                if (!Instance.CacheExtNPC6Cars.Contains(car))
                    Instance.CacheExtNPC6Cars.Add(car);
                break;
        }

        // The car is parked instead of destroyed: it is stopped, its speed limit is zeroed,
        // collision is turned off, and it is moved far from the track. AddNPCCar reverses each of
        // these steps when the car is reused.
        car.Stop();
        car.Info.Setting.Attr.SpeedMax = 0;
        car.ToggleCollision(false);
        // For example, starting from 10000, the first parked car goes to x 10020 and the next to
        // 10040, both at y and z 999.
        DisIndex += 20f;
        car.CarObj.CarRootObj.position = new Vector3(DisIndex, 999f, 999f);

        car.IsStart = false;

        car.Animator.Reset();
        car.Animator.DipCrash();
    }

    /// <summary>
    /// 切换单双行
    /// </summary>
    private void Update_SwitchOneTwoWay()
    {
        if (_willTwoWay)
        {
            bool finish = false;
            //切换到双行,要清理型内车辆
            if (_createdCars.Count > 0)
            {
                for (int i = _createdCars.Count - 1; i >= 0; i--)
                {
                    // Moving to two-way hands lanes 0 and 1 to oncoming traffic, so forward cars
                    // in those lanes have to leave first.
                    if (_createdCars[i].Info.Status.LaneIndex == 0 || _createdCars[i].Info.Status.LaneIndex == 1)
                    {
                        float distance = PlayerCar.RequestDistance(_createdCars[i]);
                        // A car more than 50 ahead, or with a distance of exactly 10000, is pooled
                        // at once. A nearer car, or one behind the player, sets finish, which
                        // keeps the switch pending until it moves away or the recycle step drops
                        // it at -15.
                        if (distance > 50 || distance == 10000)
                        {
                            GameCar car = _createdCars[i];
                            RemoveCar(car);
                            _createdCars.RemoveAt(i);
                        }
                        else
                            finish = true;
                    }
                }
            }

            // OneWay is set to false before spawning. This lets SpawnNPC use lanes 2 and 3 and
            // lets oncoming spawns start while lanes 0 and 1 are still clearing.
            SpawnSetting.OneWay = !_willTwoWay;
            SpawnNPC();
            if (!SpawnSetting.OneWay)
                ReverseSpawnNPC();

            // The switch completes on the first frame when no forward car remains in lanes 0 or 1
            // within 50 of the player.
            if (!finish)
            {
                SpawnSetting.OneWay = !_willTwoWay;
                _inSwitchWay = false;
            }
        }
        else
        {

            // Moving to one-way pools every oncoming car more than 50 away. This branch spawns
            // nothing, so forward spawning also pauses until all oncoming cars are gone.
            if (_reverseCreatedCars.Count > 0)
            {
                for (int i = _reverseCreatedCars.Count - 1; i >= 0; i--)
                {
                    float distance = PlayerCar.RequestDistance(_reverseCreatedCars[i]);
                    if (distance > 50 || distance == 10000)
                    {
                        GameCar car = _reverseCreatedCars[i];
                        RemoveCar(car);
                        _reverseCreatedCars.RemoveAt(i);
                    }
                }
            }
            // OneWay becomes true only once the oncoming list is empty, which also ends the
            // switch.
            if (_reverseCreatedCars.Count == 0)
            {
                SpawnSetting.OneWay = !_willTwoWay;
                _inSwitchWay = false;
            }
        }
    }

    /// <summary>
    /// 生成NPC
    /// </summary>
    private void SpawnNPC()
    {
        float x = 0f;
        float racewayX = 0f;
        // The forward spawn is anchored on the most recently added regular forward car, which is
        // the last entry in _createdCars.
        if (_createdCars.Count > 0)
        {
            GameCar xcar = _createdCars[_createdCars.Count - 1];
            float distance = PlayerCar.RequestDistance(xcar.GUID);

            // For example, with Interval 30 and no offset, a newest car at 150 gives a target of
            // 180, which is under SpawnDistance (200), so a car is placed 30 past it. A newest car
            // at 180 gives 210, so nothing spawns this frame.
            x = SpawnSetting.Interval + _intervalRandomOffset;
            racewayX = distance + x;

            // A negative result means the newest car is far behind. Spawning then waits until
            // recycling removes it.
            if (racewayX >= SpawnDistance || racewayX < 0)
                return;

            // The anchor is moved here even if no cached car is picked below.
            xcar.RequestRaceway(x, out _lastRacewayObj, out _lastRacewayMileage);
        }
        else
        {
            // With no regular forward car, the first spawn is placed SpawnStartDistance (100)
            // ahead of the player.
            PlayerCar.RequestRaceway(SpawnStartDistance, out _lastRacewayObj, out _lastRacewayMileage);
        }
        int laneIndex = -1;
        GameCar curCar = null;
        bool isPolice = true;
        int random = 0;
        // One index is drawn over the traffic cache plus either the police cache (when IsPolice is
        // set) or the AI cache. If both are empty, Range(0, 0) returns 0, which falls through to a
        // warning and a return below.
        if (IsPolice)
            random = UnityEngine.Random.Range(0, CacheNPC1Cars.Count + CacheNPC3Cars.Count);
        else
            random = UnityEngine.Random.Range(0, CacheNPC1Cars.Count + CacheNPC2Cars.Count);
        // For example, with 5 traffic cars and 1 AI car cached, the index lies in [0, 6). Values 0
        // to 4 take a traffic car, and 5 takes AI car 0 (5 - 5).
        if (random < CacheNPC1Cars.Count)
        {
            if (CacheNPC1Cars.Count > 0)
            {
                curCar = CacheNPC1Cars[random];
                isPolice = true;
                CacheNPC1Cars.RemoveAt(random);
            }
            else
            {
                Debug.LogWarning("[NPCCarManager.SpawnNPC] CacheCars is 0");
                return;
            }
        }
        else
        {
            int currentRandom = random - CacheNPC1Cars.Count;
            if (IsPolice)
            {
                if (CacheNPC3Cars.Count > 0)
                {
                    curCar = CacheNPC3Cars[currentRandom];
                    CacheNPC3Cars.RemoveAt(currentRandom);
                }
                else
                {
                    Debug.LogWarning("[NPCCarManager.SpawnNPC] CachePoliceCars is 0");
                    return;
                }
            }
            else
            {
                if (CacheNPC2Cars.Count > 0)
                {
                    curCar = CacheNPC2Cars[currentRandom];
                    CacheNPC2Cars.RemoveAt(currentRandom);
                }
                else
                {
                    Debug.LogWarning("[NPCCarManager.SpawnNPC] CacheAICars is 0");
                    return;
                }
            }
            // isPolice stays true only for NPC1 picks, so only traffic cars can get the double car
            // below.
            isPolice = false;
        }

        // One-way mode uses lanes 0 to 3 and excludes the two most recently used lanes. For
        // example, with memory [1, 3], the new car goes to lane 0 or 2.
        if (SpawnSetting.OneWay)
        {
            //清理内存
            while (_laneIndexMemory.Count > 2)
                _laneIndexMemory.RemoveAt(0);

            List<int> temp = new List<int>();
            //查找
            for (int i = 0; i < 4; ++i)
            {
                bool canAdd = false;
                for (int j = 0; j < _laneIndexMemory.Count; ++j)
                {
                    if (i == _laneIndexMemory[j])
                    {
                        canAdd = true;
                        break;
                    }
                }
                if (!canAdd)
                {
                    temp.Add(i);
                }
            }
            // Memory holds at most two of the four lanes here, so at least two candidates remain.
            laneIndex = temp[UnityEngine.Random.Range(0, temp.Count)];
            _laneIndexMemory.Add(laneIndex);

            //清理内存
            if (_laneIndexMemory.Count > 2)
                _laneIndexMemory.RemoveAt(0);
        }
        else
        {
            //清理内存
            while (_laneIndexMemory.Count > 1)
                _laneIndexMemory.RemoveAt(0);

            List<int> temp = new List<int>();
            //查找
            for (int i = 2; i < 4; ++i)
            {
                bool canAdd = false;
                for (int j = 0; j < _laneIndexMemory.Count; ++j)
                {
                    if (i == _laneIndexMemory[j])
                    {
                        canAdd = true;
                        break;
                    }
                }
                if (!canAdd)
                {
                    temp.Add(i);
                }
            }
            // After trimming, memory excludes at most one of the two lanes, so temp is never
            // empty.
            laneIndex = temp[UnityEngine.Random.Range(0, temp.Count)];
            _laneIndexMemory.Add(laneIndex);

            //清理内存
            if (_laneIndexMemory.Count > 1)
                _laneIndexMemory.RemoveAt(0);
        }

        AddNPCCar(curCar, laneIndex, false, _lastRacewayObj, _lastRacewayMileage);

        if (isPolice)
        {
            int random2 = UnityEngine.Random.Range(0, 100);
            // With NpcDoublePercentage 0.1, 10 of the 100 draws (0 to 9) add a second traffic car
            // beside the first.
            bool canCreateAiCar = random2 < NpcDoublePercentage * 100; //最大双倍载入
            //双份NPC
            if (canCreateAiCar)
            {
                if (CacheNPC1Cars.Count > 0)
                {
                    int randomCar = UnityEngine.Random.Range(0, CacheNPC1Cars.Count);
                    GameCar doubleCar = CacheNPC1Cars[randomCar];
                    CacheNPC1Cars.RemoveAt(randomCar);
                    // The second car takes a neighbouring lane: lane 0 goes to 1 and lane 3 goes
                    // to 2. Middle lanes pick a random side in one-way mode, or move outward in
                    // two-way mode (1 to 0, 2 to 3).
                    if (curCar.Info.Status.LaneIndex == 0)
                        laneIndex = 1;
                    else if (curCar.Info.Status.LaneIndex == 3)
                        laneIndex = 2;
                    else
                    {
                        if (SpawnSetting.OneWay)
                        {
                            int random3 = UnityEngine.Random.Range(0, 2);
                            laneIndex = random3 == 0 ? curCar.Info.Status.LaneIndex - 1 : curCar.Info.Status.LaneIndex + 1;
                        }
                        else
                        {
                            if (curCar.Info.Status.LaneIndex == 1)
                                laneIndex = 0;
                            else if (curCar.Info.Status.LaneIndex == 2)
                                laneIndex = 3;
                        }
                    }

                    RacewayObject extraRacewayObj = null;
                    float extraRacewayMileage = 0f;
                    // The int overload of Range returns 1, 2 or 3, so the second car sits 1 to 3
                    // units ahead of the first.
                    float intervalRandom = UnityEngine.Random.Range(1, 4);
                    curCar.RequestRaceway(intervalRandom, out extraRacewayObj, out extraRacewayMileage);
                    AddNPCCar(doubleCar, laneIndex, false, extraRacewayObj, extraRacewayMileage);
                }
                else
                {
                    Debug.LogWarning("[NPCCarManager.SpawnNPC.CreateDoubleNPC] CacheCars is null");
                    // An empty traffic cache ends the spawn here, which also skips the special car
                    // below.
                    return;
                }

            }
        }

        //特殊NPC
        int randomCount = _createdCars.Count;
        if (randomCount == 0) //特殊显示不能放在当前创建的第一辆车，有路面遮挡问题
            return;
        int extRandomProb = UnityEngine.Random.Range(0, 100);
        // With NpcExtProb 0.5, draws 0 to 49 (half of them) add a special car.
        bool canCreateExtCar = extRandomProb < NpcExtProb * 100;
        if (canCreateExtCar)
        {
            int totalCount = CacheExtNPC4Cars.Count + CacheExtNPC5Cars.Count + CacheExtNPC6Cars.Count;
            if (totalCount <= 0)
            {
                Debug.LogWarning("[NPCCarManager.SpawnNPC.CreateExtNPC] CacheExtCars is null");
                return;
            }
            else
            {
                GameCar extCar = null;
                // The three special caches are treated as one range. With counts 1, 1 and 2, index
                // 0 picks NPC4, index 1 picks NPC5, and indices 2 to 3 pick NPC6 entries 0 and 1.
                int extRandomCar = UnityEngine.Random.Range(0, totalCount);

                if (extRandomCar < CacheExtNPC4Cars.Count)
                {
                    int index = extRandomCar;
                    extCar = CacheExtNPC4Cars[index];
                    CacheExtNPC4Cars.RemoveAt(index);
                }
                else if (extRandomCar >= CacheExtNPC4Cars.Count && extRandomCar < (CacheExtNPC4Cars.Count + CacheExtNPC5Cars.Count))
                {
                    int index = extRandomCar - CacheExtNPC4Cars.Count;
                    extCar = CacheExtNPC5Cars[index];
                    CacheExtNPC5Cars.RemoveAt(index);
                }
                else if (extRandomCar >= (CacheExtNPC4Cars.Count + CacheExtNPC5Cars.Count))
                {
                    int index = extRandomCar - CacheExtNPC4Cars.Count - CacheExtNPC5Cars.Count;
                    extCar = CacheExtNPC6Cars[index];
                    CacheExtNPC6Cars.RemoveAt(index);
                }

                // The special car uses the same neighbouring-lane rule as the double car.
                if (curCar.Info.Status.LaneIndex == 0)
                    laneIndex = 1;
                else if (curCar.Info.Status.LaneIndex == 3)
                    laneIndex = 2;
                else
                {
                    if (SpawnSetting.OneWay)
                    {
                        int random3 = UnityEngine.Random.Range(0, 2);
                        laneIndex = random3 == 0 ? curCar.Info.Status.LaneIndex - 1 : curCar.Info.Status.LaneIndex + 1;
                    }
                    else
                    {
                        if (curCar.Info.Status.LaneIndex == 1)
                            laneIndex = 0;
                        else if (curCar.Info.Status.LaneIndex == 2)
                            laneIndex = 3;
                    }
                }

                RacewayObject extraRacewayObj = null;
                float extraRacewayMileage = 0f;
                // The special car is placed half an interval past the car just spawned, for
                // example 15 ahead when Interval is 30.
                curCar.RequestRaceway(SpawnSetting.Interval * 0.5f, out extraRacewayObj, out extraRacewayMileage);

                AddNPCCar(extCar, laneIndex, false, extraRacewayObj, extraRacewayMileage);
            }
        }
    }

    /// <summary>
    /// 往回生成NPC
    /// </summary>
    private void ReverseSpawnNPC()
    {
        float x = 0f;
        if (_reverseCreatedCars.Count > 0)
        {
            // Oncoming spawns are anchored on the newest regular oncoming car and spaced by
            // ReverseInterval plus its jitter.
            GameCar xcar = _reverseCreatedCars[_reverseCreatedCars.Count - 1];
            float distance = PlayerCar.RequestDistance(xcar.GUID);
            float targetDistance = SpawnSetting.ReverseInterval + _reverseIntervalRandomOffset;
            x = distance + targetDistance;

            // This check uses > where the forward side uses >=. With ReverseInterval 40, a newest
            // car at 210 gives 250, which still spawns, while a car at 211 gives 251, which does
            // not.
            if (x > ReverseSpawnDistance || x < 0)
                return;

            // As on the forward side, the anchor moves before the cache is checked.
            xcar.RequestRaceway(targetDistance, out _reverseLastRacewayObj, out _reverseLastRacewayMileage);
        }
        else
        {
            PlayerCar.RequestRaceway(SpawnStartDistance, out _reverseLastRacewayObj, out _reverseLastRacewayMileage);
        }

        int laneIndex = -1;
        GameCar curCar = null;

        // Only traffic cars are used for oncoming traffic. With an empty cache, nothing is placed
        // this frame.
        if (CacheNPC1Cars.Count <= 0)
        {
            Debug.LogWarning("[NPCCarManager.ReverseSpawnNPC] CacheCars is null");
        }
        else
        {
            int random = UnityEngine.Random.Range(0, CacheNPC1Cars.Count);
            curCar = CacheNPC1Cars[random];
            CacheNPC1Cars.RemoveAt(random);

            //清理内存
            while (_reverseLaneIndexMemory.Count > 1)
                _reverseLaneIndexMemory.RemoveAt(0);

            List<int> temp = new List<int>();
            //查找
            for (int i = 0; i < 2; ++i)
            {
                bool canAdd = false;
                for (int j = 0; j < _reverseLaneIndexMemory.Count; ++j)
                {
                    if (i == _reverseLaneIndexMemory[j])
                    {
                        canAdd = true;
                        break;
                    }
                }
                if (!canAdd)
                {
                    temp.Add(i);
                }
            }
            laneIndex = temp[UnityEngine.Random.Range(0, temp.Count)];
            _reverseLaneIndexMemory.Add(laneIndex);

            //清理内存
            if (_reverseLaneIndexMemory.Count > 1)
                _reverseLaneIndexMemory.RemoveAt(0);

            AddNPCCar(curCar, laneIndex, true, _reverseLastRacewayObj, _reverseLastRacewayMileage);

            //特殊NPC
            int randomCount = _createdCars.Count;
            if (randomCount == 0) //特殊显示不能放在当前创建的第一辆车，有路面遮挡问题
                return;
            int randomProb = UnityEngine.Random.Range(0, 100);
            bool canCreateExtCar = randomProb < NpcExtProb * 100;
            if (canCreateExtCar)
            {
                int totalCount = CacheExtNPC4Cars.Count + CacheExtNPC5Cars.Count + CacheExtNPC6Cars.Count;
                if (totalCount <= 0)
                {
                    Debug.LogWarning("[NPCCarManager.SpawnNPC.CreateExtNPC] CacheExtCars is null");
                    return;
                }
                else
                {
                    GameCar extCar = null;
                    int extRandomCar = UnityEngine.Random.Range(0, totalCount);

                    if (extRandomCar < CacheExtNPC4Cars.Count)
                    {
                        int index = extRandomCar;
                        extCar = CacheExtNPC4Cars[index];
                        CacheExtNPC4Cars.RemoveAt(index);
                    }
                    else if (extRandomCar >= CacheExtNPC4Cars.Count && extRandomCar < (CacheExtNPC4Cars.Count + CacheExtNPC5Cars.Count))
                    {
                        int index = extRandomCar - CacheExtNPC4Cars.Count;
                        extCar = CacheExtNPC5Cars[index];
                        CacheExtNPC5Cars.RemoveAt(index);
                    }
                    else if (extRandomCar >= (CacheExtNPC4Cars.Count + CacheExtNPC5Cars.Count))
                    {
                        int index = extRandomCar - CacheExtNPC4Cars.Count - CacheExtNPC5Cars.Count;
                        extCar = CacheExtNPC6Cars[index];
                        CacheExtNPC6Cars.RemoveAt(index);
                    }

                    // Both callers run this method only when OneWay is false, so lane 0 maps to 1
                    // and lane 1 maps to 0.
                    if (curCar.Info.Status.LaneIndex == 0)
                        laneIndex = 1;
                    else if (curCar.Info.Status.LaneIndex == 3)
                        laneIndex = 2;
                    else
                    {
                        if (SpawnSetting.OneWay)
                        {
                            int random3 = UnityEngine.Random.Range(0, 2);
                            laneIndex = random3 == 0 ? curCar.Info.Status.LaneIndex - 1 : curCar.Info.Status.LaneIndex + 1;
                        }
                        else
                        {
                            if (curCar.Info.Status.LaneIndex == 1)
                                laneIndex = 0;
                            else if (curCar.Info.Status.LaneIndex == 2)
                                laneIndex = 3;
                        }
                    }

                    RacewayObject extraRacewayObj = null;
                    float extraRacewayMileage = 0f;
                    // The oncoming special car is offset by half of the forward Interval, not
                    // ReverseInterval.
                    curCar.RequestRaceway(SpawnSetting.Interval * 0.5f, out extraRacewayObj, out extraRacewayMileage);

                    AddNPCCar(extCar, laneIndex, true, extraRacewayObj, extraRacewayMileage);
                }
            }
        }

    }

    private void CreateNPC(GameCar.ControllerType type, int index)
    {
        if (type == GameCar.ControllerType.NPC1)
        {
            // The index picks names cyclically. For example, with 3 traffic names and 7 cars, the
            // names used are 0, 1, 2, 0, 1, 2, 0. Each list must be non-empty when cars of its
            // type are created, because index % 0 throws.
            int con = index % TrafficCarDataNames.Count;
            _templateSetting.DataName = TrafficCarDataNames[con];
        }
        else if (type == GameCar.ControllerType.NPC2)
        {
            int con = index % AiCarDataNames.Count;
            _templateSetting.DataName = AiCarDataNames[con];
        }
        else if (type == GameCar.ControllerType.NPC3)
        {

            string pFix = "";
            {
                pFix = "Car/NPCCar/";
            }
            // Police cars always use the single PoliceCarDataName with the same folder prefix.
            _templateSetting.DataName = pFix + PoliceCarDataName;
        }
        else if (type == GameCar.ControllerType.NPC4)
        {
            int con = index % ExtCashCarDataNames.Count;
            _templateSetting.DataName = ExtCashCarDataNames[con];
        }
        else if (type == GameCar.ControllerType.NPC5)
        {
            int con = index % ExtRacingCarDataNames.Count;
            _templateSetting.DataName = ExtRacingCarDataNames[con];
        }
        else if (type == GameCar.ControllerType.NPC6)
        {
            int con = index % ExtNoHitCarDataNames.Count;
            _templateSetting.DataName = ExtNoHitCarDataNames[con];
        }

        string guid = Guid.NewGuid().ToString();

        // The shared _templateSetting is modified just before each task is built. The task is
        // handed the template object and spawns the car far off the track.
        CreateNPCTask task = new CreateNPCTask(NpcRoot, _templateSetting, type, new Vector3(1000f, -1000f, 1000f), Vector3.forward, (GameCar car) =>
        {
            if (car != null)
            {
                // On iOS, the player's reflection texture is applied to the new car.
                if (GameApp.Instance.CurPlatform == GameApp.Platform.iOS)
                    car.CarObj.SetReflectionTexture(RefTexture);
                // Hooking OnCarOver means a car ending its run through its state machine goes back
                // to the pool.
                car.StateMgr.OverHander += Instance.OnCarOver;
                // New cars start in the cache of their type. The Contains check stops a repeated
                // callback from adding the same car twice.
                if (car.CurCtrllerType == GameCar.ControllerType.NPC1)
                {
                    if (!Instance.CacheNPC1Cars.Contains(car))
                        Instance.CacheNPC1Cars.Add(car);
                }
                else if (car.CurCtrllerType == GameCar.ControllerType.NPC2)
                {
                    if (!Instance.CacheNPC2Cars.Contains(car))
                        Instance.CacheNPC2Cars.Add(car);
                }
                else if (car.CurCtrllerType == GameCar.ControllerType.NPC3)
                {
                    if (!Instance.CacheNPC3Cars.Contains(car))
                        Instance.CacheNPC3Cars.Add(car);
                }
                else if (car.CurCtrllerType == GameCar.ControllerType.NPC4)
                {
                    if (!Instance.CacheExtNPC4Cars.Contains(car))
                        Instance.CacheExtNPC4Cars.Add(car);
                }
                else if (car.CurCtrllerType == GameCar.ControllerType.NPC5)
                {
                    if (!Instance.CacheExtNPC5Cars.Contains(car))
                        Instance.CacheExtNPC5Cars.Add(car);
                }
                else if (car.CurCtrllerType == GameCar.ControllerType.NPC6)
                {
                    if (!Instance.CacheExtNPC6Cars.Contains(car))
                        Instance.CacheExtNPC6Cars.Add(car);
                }
            }
        });

        TaskMgr.AddTask(task);
    }

    /// <summary>
    /// 增加单个车
    /// </summary>
    private void AddNPCCar(GameCar curCar, int laneIndex, bool reverse, RacewayObject racewayObj, float racewayMileage)
    {
        // A car without its object tree is skipped, and nothing is placed for it.
        if (curCar == null || curCar.CarObj == null || curCar.CarObj.CarRootObj == null)
            return;

        curCar.Info.Status.LaneIndex = laneIndex;
        curCar.Info.Status.Reverse = reverse;
        curCar.Info.Status.CurRacewayObj = racewayObj;
        curCar.Info.Status.CurRacewayMileage = racewayMileage;
        // The car is positioned and rotated from the lane's sample point at the given mileage. Its
        // status carries the same lane and mileage, so later RequestRaceway calls continue from
        // there.
        SamplePoint sPoint = racewayObj.GetPoint(laneIndex, racewayMileage);
        curCar.CarObj.CarRootObj.position = sPoint.Position;
        curCar.CarObj.CarRootObj.rotation = sPoint.Rotation;

        CarController controller = curCar.GetCurController();
        if (controller != null)
        {
            // These controller flags are cleared because pooled cars keep them from their previous
            // run.
            controller._isHitMe = false;
            controller._isChangeLine = false;
        }

        // The speed cap depends on the type. NPC5 uses NpcExtRacingSpeedMax, and the other types
        // use NpcTrafficSpeedMax.
        if (curCar.CurCtrllerType == GameCar.ControllerType.NPC1)
        {
            curCar.Info.Setting.Attr.SpeedMax = Instance.SpawnSetting.NpcTrafficSpeedMax;
        }
        else if (curCar.CurCtrllerType == GameCar.ControllerType.NPC2)
        {
            // This cast assumes NPC2 cars always carry a CarNPC2Controller. The NPC3 branch makes
            // the same assumption for CarNPC3Controller.
            CarNPC2Controller controller2 = (CarNPC2Controller)curCar.GetCurController();
            controller2.NpcAIChangeLaneTime = SpawnSetting.NpcAIChangeLaneTime;
            curCar.Info.Setting.Attr.SpeedMax = Instance.SpawnSetting.NpcTrafficSpeedMax;
        }
        else if (curCar.CurCtrllerType == GameCar.ControllerType.NPC3)
        {
            // Police cars get a fixed handling of 1.2.
            curCar.Info.Setting.Attr.Handling = 1.2f;
            CarNPC3Controller controller2 = (CarNPC3Controller)curCar.GetCurController();
            controller2.NpcAIChangeLaneTime = SpawnSetting.NpcAIChangeLaneTime;
            curCar.Info.Setting.Attr.SpeedMax = Instance.SpawnSetting.NpcTrafficSpeedMax;
        }
        else if (curCar.CurCtrllerType == GameCar.ControllerType.NPC4)
        {
            curCar.Info.Setting.Attr.SpeedMax = Instance.SpawnSetting.NpcTrafficSpeedMax;
        }
        else if (curCar.CurCtrllerType == GameCar.ControllerType.NPC5)
        {
            curCar.Info.Setting.Attr.SpeedMax = Instance.SpawnSetting.NpcExtRacingSpeedMax;
        }
        else if (curCar.CurCtrllerType == GameCar.ControllerType.NPC6)
        {
            curCar.Info.Setting.Attr.SpeedMax = Instance.SpawnSetting.NpcTrafficSpeedMax;
        }




        // Oncoming cars of every type override the per-type cap with ReverseSpeedMax.
        if (curCar.Info.Status.Reverse)
            curCar.Info.Setting.Attr.SpeedMax = Instance.SpawnSetting.ReverseSpeedMax;

        curCar.Info.Status.AttrBuff.HandlingAddtion = 0;
        // Current speed is set to the cap, so a placed car starts at full speed.
        curCar.Info.Status.Speed = curCar.Info.Setting.Attr.SpeedMax;

        if (curCar.CarObj.BodyMeshRenderObj != null)
        {
            BoxCollider box = curCar.ThisCollider;
            if (box != null)
            {
                // The collider is re-enabled as a trigger, but only when the body mesh renderer
                // exists.
                box.enabled = true;
                box.isTrigger = true;
            }
            else
                Debug.LogWarning("Can't find BoxCollider !");
        }

        // The data object's local transform is reset to (0, 0, PosZ) with no rotation and unit
        // scale.
        curCar.CarObj.DataObj.localPosition = new Vector3(0f, 0f, curCar.PosZ);
        curCar.CarObj.DataObj.localEulerAngles = Vector3.zero;
        curCar.CarObj.DataObj.localScale = Vector3.one;

        UnityEngine.Object.Destroy(curCar.CarObj.DataObj.GetComponent<Rigidbody>());

        curCar.CarObj.CarRootObj.Find("BodyMesh/WheelMeshs").gameObject.SetActive(true);
        curCar.CarObj.CarRootObj.Find("BodyMesh/ChassisMesh/EffectRoot").gameObject.SetActive(true);

        // Collision is turned back on after RemoveCar disabled it while the car was parked.
        curCar.ToggleCollision(true);
        curCar.Start();

        // A reused car keeps its GUID. When the player's overtake memory holds that GUID, the
        // whole memory is cleared.
        if (PlayerCar.StateMgr.OverTakeMemory.Contains(curCar.GUID))
        {
            PlayerCar.StateMgr.OverTakeMemory.Clear();
        }
        curCar.StateMgr.ChangeState("CarRunState");
        curCar.IsStart = true;
        curCar.CarObj.CarRootObj.Find("BodyMesh").gameObject.SetActive(true);
        curCar.ToggleFrontLight(false);

        // The jitter is rerolled after every placed car, double and special cars included. With
        // the default IntervalRandomProb of 0, the range is (-0, 0), so the offsets stay 0. With
        // 0.2 and an Interval of 30, they would fall within ±6.
        float offset = IntervalRandomProb * SpawnSetting.Interval;
        _intervalRandomOffset = UnityEngine.Random.Range(-offset, offset);
        float offset2 = IntervalRandomProb * SpawnSetting.ReverseInterval;
        _reverseIntervalRandomOffset = UnityEngine.Random.Range(-offset2, offset2);

        // Registering the car last makes it the newest entry of its list, so the next spawn of
        // that direction anchors on it if it is a regular car.
        AddNPC(curCar, reverse);
    }
}
