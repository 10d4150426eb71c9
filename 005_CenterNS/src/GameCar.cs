/*
 * Extends Car with race gameplay. The constructor turns a GameCarSetting into a CarSetting and
 * passes it to Create, whose callback runs OnCarCreate on this instance. OnCarCreate builds one
 * controller per ControllerType, registers the driving states, adds NOS and a chosen skill for
 * types at or above User, and then reports completion. Start, Stop, Pause, Continue and
 * OnObjectUpdate forward to the controller that CurCtrllerType selects. Distance queries measure
 * signed offsets along linked raceway segments, lane queries scan every car from GameCarManager,
 * and trigger input either fills RigInput or switches drift effects, depending on the drive state.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class GameCar : Car
{
    /// <summary>
    /// A private copy of the incoming setting. OnCarCreate and UpdateGSetting write its speed,
    /// acceleration, brake and handling values back into Info.Setting.Attr and its life into
    /// CStatus.
    /// </summary>
    public GameCarSetting GCSetting = null;
    public CarStateManager StateMgr = new CarStateManager();
    public SkillManager SkillMgr = new SkillManager();

    /// <summary>
    /// The declaration order matters because the code compares these values with &lt; and &gt;=.
    /// NPC1 to NPC6 (below User) get hit-tip effects and no skills. User and everything after it
    /// get draft and NOS effects plus skills. MAX is the unset default and has no controller.
    /// </summary>
    public enum ControllerType
    {
        NPC1 = 0,
        NPC2,
        NPC3,
        NPC4,
        NPC5,
        NPC6,
        User,
        AI1,
        AI2,
        AI3,
        AI4,
        PVP,
        PVP2,
        MAX,
    }

    public enum HitCarPart
    {
        Front = 0,
        Rear,
        Left,
        Right,
        MAX,
    }

    /// <summary>
    /// Per-race statistics. Reset sets every counter to zero, except CountdownTime, which becomes
    /// 100, and Life, which becomes GCSetting.Life.
    /// </summary>
    public class CSCompeteStatus
    {
        public float TotalMileage = 0;
        public float TotalTime = 0;
        public int Overtakes = 0;
        public int MaxCombo = 0;
        public int CrashCars = 0;
        public int Pickups = 0;
        public float CountdownTime = 0;
        public float PassMileage = 0;
        public int PassCount = 0;
        public float Life = 0;
    }

    /// <summary>
    /// Starts as MAX, which has no entry in _controllers. Start, Stop, Pause and Continue index the
    /// dictionary directly, so this must hold a real type before they run.
    /// </summary>
    public ControllerType CurCtrllerType = ControllerType.MAX;
    /// <summary>
    /// Set in OnCarCreate only for types at or above User. For NPC types it stays null, and
    /// TriggerNOS and the vent-effect setup in CreateFXs dereference it.
    /// </summary>
    public SkillNOS CurNOS = null;
    public GameCarAudio GCAudio = null;
    public CSCompeteStatus CStatus = new CSCompeteStatus();

    public float ComboCDDuration = 2;
    public int CurrentNOSLevel = 1;

    /// <summary>
    /// Filled in OnCarCreate with one controller for every ControllerType except MAX. It stays null
    /// until the car has finished loading.
    /// </summary>
    public Dictionary<ControllerType, CarController> _controllers = null;
    public bool IsControlled = false;
    public CarRule _rule = null;
    /// <summary>
    /// True from ToggleDrift(true) until ToggleDrift(false). While it is set, the trigger methods
    /// accept only a release, and Reset ends the drift before resetting the states.
    /// </summary>
    private bool _inDrift = false;
    /// <summary>
    /// Counted down by Time.deltaTime in OnObjectUpdate while positive. The last step can leave it
    /// slightly below zero.
    /// </summary>
    public float TriggerLeftCD = 0;
    public float TriggerRightCD = 0;

    /// <summary>
    /// Local z of CarObj.DataObj, captured once in OnCarCreate and only when a body mesh render
    /// object exists.
    /// </summary>
    public float PosZ = 0;
    public bool IsPassivity = false;

    /// <summary>
    /// Carries the guid. It is handed to the caller's completion callback at the end of
    /// OnCarCreate.
    /// </summary>
    private AsyncResult _ar = null;
    /// <summary>
    /// These data names also act as keys in OnCreateFXCompleted, which uses them to decide which
    /// field receives a finished effect.
    /// </summary>
    private string _fxDraftDataName = "Effect/FX_SpeedupSmall";
    private string _fxDraft1DataName = "Effect/FX_Speed_Color";
    private string _fxVentNOSDataName = "Effect/FX_VentNOS";
    /// <summary>
    /// Index 0 is the left-side tip and index 1 the right-side tip. A slot stays null when the car
    /// model has no matching child.
    /// </summary>
    private Effect[] _fxCanHits = new Effect[2];
    private Effect[] _fxCannotHits = new Effect[2];
    private Effect _fxDraft = null;
    private Effect _fxDraft1 = null;
    public Effect _fxVentNOS = null;

    private Action<AsyncResult> _onCompleted;
    private Action _createFXsCallback;

    /// <summary>
    /// These flags make repeated toggle calls idempotent: Play runs only on a stopped effect, and
    /// Stop only on a playing one.
    /// </summary>
    private bool _isLeftFxCanHitPlaying = false;
    private bool _isRightFxCanHitPlaying = false;
    private bool _isLeftFxCannotHitPlaying = false;
    private bool _isRightFxCannotHitPlaying = false;
    private bool _isFxDraftPlaying = false;

    /// <summary>
    /// Copies the incoming setting and builds the CarSetting the base loader needs, with Handling
    /// scaled down by 100 at this point. Later, OnCarCreate overwrites Info.Setting.Attr with the
    /// GCSetting values.
    /// </summary>
    public GameCar(string guid, GameCarSetting setting, ControllerType ctrllerType,
             bool dataAsCarRootObj, Transform root, Vector3 position, Vector3 direction, Action<AsyncResult> onCompleted)
    {
        Utility.Instance.StartGlobalTimer();

        GCSetting = new GameCarSetting(setting);
        CurCtrllerType = ctrllerType;

        _ar = new AsyncResult(0, guid);

        CarSetting carSetting = new CarSetting();
        carSetting.CarDataName = setting.DataName;
        carSetting.AnimCtrllerDataName = "Car/Anim/Car_AnimCtrller";
        carSetting.LayerName = setting.LayerName;
        carSetting.PaintColor = setting.PaintColor;
        carSetting.FX = new CarEffect(setting.FX);
        carSetting.SFX = new CarSoundEffect(setting.SFX);
        carSetting.Attr.SpeedMax = setting.SpeedMax;
        carSetting.Attr.Acceleration = setting.Acceleration;
        carSetting.Attr.Handling = setting.Handling / 100;
        carSetting.Attr.BrakeAccel = setting.BrakeAccel;

        _onCompleted = onCompleted;

        // The instance is passed as the AsyncResult parameter. The lambda casts it back, so
        // OnCarCreate runs on this car once Create finishes.
        Create(guid, carSetting, dataAsCarRootObj, root, position, direction, (ar) =>
        {
            GameCar gc = (GameCar)ar.Param;
            gc.OnCarCreate();
        }, this);
    }

    /// <summary>
    /// Passes null to the base so the base does not invoke the caller's callback. The callback is
    /// stored instead and run from a CallbackTask queued after the effect tasks that this method
    /// adds.
    /// </summary>
    public override void CreateFXs(Action createFXsCallback)
    {
        _createFXsCallback = createFXsCallback;
        base.CreateFXs(null);

        // Takes the text after the last '/', so "Car/Sedan" yields "Sedan". A name with no '/'
        // gives LastIndexOf -1, which becomes index 0 and keeps the whole name.
        string carName = Info.Setting.CarDataName.Substring(Info.Setting.CarDataName.LastIndexOf("/") + 1);
        string chassisPath = "BodyMesh/ChassisMesh/" + carName + "/";

        // For NPC types, NPC6 gets the "no destroy" tips and NPC1 to NPC5 get the "destroy" tips.
        // Both kinds are existing child objects found under the chassis path, not loaded assets.
        if (CurCtrllerType < ControllerType.User)
        {
            if (CurCtrllerType == ControllerType.NPC6)
            {
                Transform leftTip = CarObj.CarRootObj.Find(chassisPath + "D_Left/FX_NoDestoryTip");
                if (leftTip != null)
                    _fxCannotHits[0] = new Effect(leftTip.gameObject, -1);
            }
            else if (CurCtrllerType < ControllerType.NPC6)
            {
                Transform leftTip = CarObj.CarRootObj.Find(chassisPath + "D_Left/FX_DestoryTip");
                if (leftTip != null)
                    _fxCanHits[0] = new Effect(leftTip.gameObject, -1);
            }

            if (CurCtrllerType == ControllerType.NPC6)
            {
                Transform rightTip = CarObj.CarRootObj.Find(chassisPath + "D_Right/FX_NoDestoryTip");
                if (rightTip != null)
                    _fxCannotHits[1] = new Effect(rightTip.gameObject, -1);
            }
            else if (CurCtrllerType < ControllerType.NPC6)
            {
                Transform rightTip = CarObj.CarRootObj.Find(chassisPath + "D_Right/FX_DestoryTip");
                if (rightTip != null)
                    _fxCanHits[1] = new Effect(rightTip.gameObject, -1);
            }
        }
        else
        {
            // For User and later types, the draft, color-speed and NOS-vent effects are loaded
            // through queued tasks, and only when their field is still null. DestoryFXs clears the
            // two draft fields but not _fxVentNOS, so the vent task is queued only once.
            if (_fxDraft == null)
            {
                List<Transform> draftPoints = new List<Transform>();
                draftPoints.Add(CarObj.Dp_Front);
                CreateEffectTask draftTask = new CreateEffectTask(_fxDraftDataName, draftPoints, -1);
                draftTask.CreateCompleted = OnCreateFXCompleted;
                _taskMgr.AddTask(draftTask);
            }

            if (_fxDraft1 == null)
            {
                List<Transform> draft1Points = new List<Transform>();
                draft1Points.Add(CarObj.Dp_OriginalPoint);
                CreateEffectTask draft1Task = new CreateEffectTask(_fxDraft1DataName, draft1Points, -1);
                draft1Task.CreateCompleted = OnCreateFXCompleted;
                _taskMgr.AddTask(draft1Task);
            }

            if (_fxVentNOS == null)
            {
                List<Transform> ventPoints = new List<Transform>();
                // Only tail-gas points that exist are used, so the list may be empty.
                if (CarObj.Dp_Tail_Gas_01 != null)
                    ventPoints.Add(CarObj.Dp_Tail_Gas_01);
                if (CarObj.Dp_Tail_Gas_02 != null)
                    ventPoints.Add(CarObj.Dp_Tail_Gas_02);
                if (CarObj.Dp_Tail_Gas_03 != null)
                    ventPoints.Add(CarObj.Dp_Tail_Gas_03);
                if (CarObj.Dp_Tail_Gas_04 != null)
                    ventPoints.Add(CarObj.Dp_Tail_Gas_04);
                CreateEffectTask ventTask = new CreateEffectTask(_fxVentNOSDataName, ventPoints, -1);
                ventTask.CreateCompleted = OnCreateFXCompleted;
                // CurNOS is also subscribed, so it must already be set here. For these types, that
                // happens in OnCarCreate.
                ventTask.CreateCompleted += CurNOS.OnCreateFXCompleted;
                _taskMgr.AddTask(ventTask);
            }
        }

        // GCAudio is created in OnCarCreate, so this call needs that method to have run first.
        GCAudio.CreateFXs();

        CallbackTask callbackTask = new CallbackTask();
        callbackTask.CallbackHander = () =>
        {
            if (_createFXsCallback != null)
                _createFXsCallback();
        };
        _taskMgr.AddTask(callbackTask);
    }

    /// <summary>
    /// Clears _isFxDraftPlaying along with the draft effects, so that ToggleFxDraft(true) plays the
    /// effects created by the next CreateFXs.
    /// </summary>
    public override void DestoryFXs()
    {
        base.DestoryFXs();

        if (_fxDraft != null)
            _fxDraft.Destory();
        _fxDraft = null;

        if (_fxDraft1 != null)
            _fxDraft1.Destory();
        _fxDraft1 = null;
        _isFxDraftPlaying = false;
    }

    /// <summary>
    /// Runs once the car object is loaded. Controllers and states are registered before the skills,
    /// the loader's attributes are replaced by GCSetting values, and the collider stays off until
    /// Start. The completion callback runs last, so the caller only sees a fully built car.
    /// </summary>
    public void OnCarCreate()
    {
        Enter(CurCtrllerType);

        _controllers = new Dictionary<ControllerType, CarController>();
        _controllers[ControllerType.NPC1] = new CarNPC1Controller(this);
        _controllers[ControllerType.NPC2] = new CarNPC2Controller(this);
        _controllers[ControllerType.NPC3] = new CarNPC3Controller(this);
        _controllers[ControllerType.NPC4] = new CarNPC4Controller(this);
        _controllers[ControllerType.NPC5] = new CarNPC5Controller(this);
        _controllers[ControllerType.NPC6] = new CarNPC6Controller(this);
        _controllers[ControllerType.User] = new CarUserController(this);
        _controllers[ControllerType.AI1] = new CarAI1Controller(this);
        _controllers[ControllerType.AI2] = new CarAI2Controller(this);
        _controllers[ControllerType.AI3] = new CarAI3Controller(this);
        _controllers[ControllerType.AI4] = new CarAI4Controller(this);
        _controllers[ControllerType.PVP] = new CarPVPController(this);
        _controllers[ControllerType.PVP2] = new CarPVP2Controller(this);

        StateMgr.Clear();
        StateMgr.AddState("CarOverStopState", new CarOverStopState(this));
        StateMgr.AddState("CarOverRollState", new CarOverRollState(this));
        StateMgr.AddState("CarRunState", new CarRunState(this));
        StateMgr.AddState("CarChangeLaneState", new CarChangeLaneState(this));
        StateMgr.AddState("CarDriftState", new CarDriftState(this));
        StateMgr.AddState("CarRebirthState", new CarRebirthState(this));
        StateMgr.AddState("CarGoToHitPointState", new CarGoToHitPointState(this));
        // Every new car begins in CarRunState. Start forces that state again.
        StateMgr.ChangeState("CarRunState");

        // Only types at or above User get skills. NOS is added and enabled first, and then at most
        // one of three skills is added based on Attr.SkillID. ToggleSkill is called with that ID
        // even when no case matched.
        if (CurCtrllerType >= ControllerType.User)
        {
            SkillMgr.Clear();
            SkillMgr.AddSkill(SkillNOS.ID, new SkillNOS(this));
            SkillMgr.ToggleSkill(SkillNOS.ID, true);
            CurNOS = SkillMgr.GetSkill(SkillNOS.ID) as SkillNOS;

            switch (Info.Setting.Attr.SkillID)
            {
                case "Skill01":
                    SkillMgr.AddSkill("Skill01", new Skill01(this));
                    break;

                case "Skill02":
                    SkillMgr.AddSkill("Skill02", new Skill02(this));
                    break;

                case "Skill03":
                    SkillMgr.AddSkill("Skill03", new Skill03(this));
                    break;
            }

            SkillMgr.ToggleSkill(Info.Setting.Attr.SkillID, true);
            // With PlayDeltaTime at 0, TriggerNOS leaves RigInput.TriggerNOS false until the NOS
            // skill raises the value above zero.
            CurNOS.PlayDeltaTime = 0;
        }

        _rule = new CarRule(this);

        if (CarObj.BodyMeshRenderObj != null)
            PosZ = CarObj.DataObj.localPosition.z;

        Info.Setting.Attr.Acceleration = GCSetting.Acceleration;
        Info.Setting.Attr.BrakeAccel = GCSetting.BrakeAccel;
        Info.Setting.Attr.Handling = GCSetting.Handling;
        Info.Setting.Attr.SpeedMax = GCSetting.SpeedMax;

        // The cast drops any fraction, so a Life of 3.7 is stored as 3.
        CStatus.Life = (int)GCSetting.Life;

        // Disabled until Start so that a car that has not started does not collide. Stop disables
        // it again.
        ThisCollider.enabled = false;

        GCAudio = new GameCarAudio(this);

        if (_onCompleted != null)
            _onCompleted(_ar);
    }

    /// <summary>
    /// Routes a finished effect to its field by data name and ignores unknown names. For the vent
    /// effect, this also notifies CurNOS when it exists.
    /// </summary>
    private void OnCreateFXCompleted(string dataName, Effect fx)
    {
        if (dataName == _fxDraftDataName)
        {
            _fxDraft = fx;
        }
        else if (dataName == _fxDraft1DataName)
        {
            _fxDraft1 = fx;
        }
        else if (dataName == _fxVentNOSDataName)
        {
            _fxVentNOS = fx;
            if (CurNOS != null)
            {
                CurNOS.OnfxVentNOSCreateCompleted();
            }
        }
    }

    /// <summary>
    /// Copies new values into the existing GCSetting and reapplies the same four attributes and
    /// life. The other race statistics are left untouched.
    /// </summary>
    public void UpdateGSetting(GameCarSetting setting)
    {
        GCSetting.Copy(setting);

        Info.Setting.Attr.Acceleration = GCSetting.Acceleration;
        Info.Setting.Attr.BrakeAccel = GCSetting.BrakeAccel;
        Info.Setting.Attr.Handling = GCSetting.Handling;
        Info.Setting.Attr.SpeedMax = GCSetting.SpeedMax;

        CStatus.Life = (int)GCSetting.Life;
    }

    public void Enter(ControllerType ctrllerType)
    {
        CurCtrllerType = ctrllerType;
    }

    /// <summary>
    /// Clears any speed limit left from a drift or earlier race, then starts the engine audio. It
    /// runs one update so the states and position catch up, then forces CarRunState before starting
    /// the selected controller and enabling the collider.
    /// </summary>
    public override void Start()
    {
        base.Start();
        Info.Status.CurLimitTime = 0;
        Info.Status.CurLimitSpeed = 0;
        Info.Status.InfiniteLimit = false;
        Info.Status.InfiniteLimitSpeed = 0;

        GCAudio.StartEngine();

        OnObjectUpdate();
        StateMgr.ChangeState("CarRunState");

        _controllers[CurCtrllerType].Start();

        if (CarObj != null)
            ThisCollider.enabled = true;
    }

    /// <summary>
    /// GCAudio is null-checked, but the controller lookup is not, so this needs OnCarCreate to have
    /// run and CurCtrllerType to be a real type.
    /// </summary>
    public override void Stop()
    {
        base.Stop();

        if (GCAudio != null)
            GCAudio.Stop();

        _controllers[CurCtrllerType].Stop();
        ThisCollider.enabled = false;
    }

    public void Pause()
    {
        if (GCAudio != null)
            GCAudio.Pause();

        _controllers[CurCtrllerType].Pause();
    }

    public void Continue()
    {
        if (GCAudio != null)
            GCAudio.Continue();

        _controllers[CurCtrllerType].Continue();
    }

    /// <summary>
    /// Returns null instead of throwing when the controllers are not built yet or when
    /// CurCtrllerType is MAX.
    /// </summary>
    public CarController GetCurController()
    {
        if (_controllers != null && _controllers.ContainsKey(CurCtrllerType))
            return _controllers[CurCtrllerType];
        return null;
    }

    /// <summary>
    /// An active drift is ended first so that its effects, skid audio and speed limit are cleared
    /// before the states reset. The car is then marked as not started, NOS stops, and the
    /// statistics return to their starting values.
    /// </summary>
    public override void Reset()
    {
        base.Reset();

        if (_inDrift)
            ToggleDrift(false, false);

        StateMgr.Reset();
        OnObjectUpdate();

        IsStart = false;
        if (CurNOS != null)
            CurNOS.StopWork();

        CStatus.TotalMileage = 0;
        CStatus.TotalTime = 0;
        CStatus.Overtakes = 0;
        CStatus.MaxCombo = 0;
        CStatus.CrashCars = 0;
        CStatus.Pickups = 0;
        CStatus.CountdownTime = 100f;
        CStatus.PassMileage = 0;
        CStatus.PassCount = 0;
        CStatus.Life = (int)GCSetting.Life;

        if (GCAudio != null)
            GCAudio.Stop();
    }

    /// <summary>
    /// Returns the nearest other car that has started, does not have IgnoreCol set, and is either
    /// in the given lane (0 to 3) or changing into it from a neighbor. Its signed distance must
    /// reach the threshold distanceFrom - (own BodyLength - own FrontLength) - other FrontLength.
    /// With distanceFrom 0, own body 4, own front 1 and other front 1, any car at distance -4 or
    /// more qualifies.
    /// </summary>
    public GameCar RequestFrontCar(int laneIndex, float distanceFrom = 0)
    {
        if (laneIndex < 0 || laneIndex > 3)
        {
            return null;
        }

        GameCar resultCar = null;
        // Matches the "unreachable" value of RequestDistance. Because the comparison is strict, a
        // car on a segment two or more away (distance 10000) is never chosen.
        float minDistance = 10000;

        List<string> carList = GameCarManager.Instance.GetCarList();
        for (int i = 0; i < carList.Count; ++i)
        {
            GameCar gc = GameCarManager.Instance.GetCar(carList[i]);
            if (gc != null && gc.GUID != GUID && gc.IsStart && !gc.Info.Status.AttrBuff.IgnoreCol)
            {
                if (gc.Info.Status.LaneIndex == laneIndex)//正常道路
                {
                    float distance = RequestDistance(gc.GUID);
                    if (distance >= distanceFrom - (Info.Status.BodyLength - Info.Status.FrontLength) - gc.Info.Status.FrontLength && distance < minDistance)
                    {
                        resultCar = gc;
                        minDistance = distance;
                    }
                }

                // A car on the left neighbor lane moving right (Direction 1) counts as being in
                // this lane while it is in CarChangeLaneState. A car that matches more than one
                // block is still kept only once by the minimum check.
                if (laneIndex > 0 && gc.StateMgr.LastLaneIndex == laneIndex - 1 && gc.StateMgr.CurStateId == "CarChangeLaneState" && gc.StateMgr.Direction == 1)//从左换到自己所在的车道上
                {
                    float distance = RequestDistance(gc.GUID);
                    if (distance >= distanceFrom - (Info.Status.BodyLength - Info.Status.FrontLength) - gc.Info.Status.FrontLength && distance < minDistance)
                    {
                        resultCar = gc;
                        minDistance = distance;
                    }
                }

                // The mirror case: a car on the right neighbor lane moving left (Direction -1)
                // during a lane change.
                if (laneIndex < 3 && gc.StateMgr.LastLaneIndex == laneIndex + 1 && gc.StateMgr.CurStateId == "CarChangeLaneState" && gc.StateMgr.Direction == -1)//从右换到自己所在的车道上
                {
                    float distance = RequestDistance(gc.GUID);
                    if (distance >= distanceFrom - (Info.Status.BodyLength - Info.Status.FrontLength) - gc.Info.Status.FrontLength && distance < minDistance)
                    {
                        resultCar = gc;
                        minDistance = distance;
                    }
                }
            }
        }

        return resultCar;
    }

    /// <summary>
    /// An unknown guid gives a null car, so the result is 10000.
    /// </summary>
    public float RequestDistance(string guid)
    {
        GameCar gc = GameCarManager.Instance.GetCar(guid);
        return RequestDistance(gc);
    }

    /// <summary>
    /// Signed distance from this car to another along the track, positive when the other car is
    /// ahead. Example on the next segment: own segment total 100 and own mileage 90, other car at
    /// mileage 5, giving 5 + 10 = 15. Example on the previous segment: that segment's total 100 and
    /// other car at 95, own mileage 3, giving -(5 + 3) = -8. Anything further away, or a missing
    /// raceway, gives 10000.
    /// </summary>
    public float RequestDistance(GameCar car)
    {
        float distance = 10000;
        if (car != null && car.Info.Status.CurRacewayObj != null && Info.Status.CurRacewayObj != null)
        {
            if (car.Info.Status.CurRacewayObj == Info.Status.CurRacewayObj)
            {
                distance = car.Info.Status.CurRacewayMileage - Info.Status.CurRacewayMileage;
            }
            else if (car.Info.Status.CurRacewayObj == Info.Status.CurRacewayObj.NextRacewayObject)
            {
                distance = car.Info.Status.CurRacewayMileage + (Info.Status.CurRacewayObj.TotalMileage - Info.Status.CurRacewayMileage);
            }
            else if (car.Info.Status.CurRacewayObj == Info.Status.CurRacewayObj.LastRacewayObject)
            {
                distance = -(car.Info.Status.CurRacewayObj.TotalMileage - car.Info.Status.CurRacewayMileage + Info.Status.CurRacewayMileage);
            }
        }

        return distance;
    }

    /// <summary>
    /// The same calculation as the car overload, but for a raw segment and mileage pair instead of
    /// another car.
    /// </summary>
    public float RequestDistance(RacewayObject curRacewayObj, float curRacewayMileage)
    {
        float distance = 10000;
        if (curRacewayObj != null && Info.Status.CurRacewayObj != null)
        {
            if (curRacewayObj == Info.Status.CurRacewayObj)
            {
                distance = curRacewayMileage - Info.Status.CurRacewayMileage;
            }
            else if (curRacewayObj == Info.Status.CurRacewayObj.NextRacewayObject)
            {
                distance = curRacewayMileage + (Info.Status.CurRacewayObj.TotalMileage - Info.Status.CurRacewayMileage);
            }
            else if (curRacewayObj == Info.Status.CurRacewayObj.LastRacewayObject)
            {
                distance = -(curRacewayObj.TotalMileage - curRacewayMileage + Info.Status.CurRacewayMileage);
            }
        }

        return distance;
    }

    /// <summary>
    /// The inverse of RequestDistance. It turns a signed offset from this car into a segment and
    /// mileage, spilling into at most one neighbor segment. Backward example: mileage 3, distance
    /// -8, previous segment total 100, giving 95 on the previous segment. When no neighbor exists,
    /// the results stay null and 0. CurRacewayObj is read without a null check.
    /// </summary>
    public void RequestRaceway(float distance, out RacewayObject racewayObj, out float racewayMileage)
    {
        racewayObj = null;
        racewayMileage = 0;
        if (distance < 0)
        {
            if (distance >= -Info.Status.CurRacewayMileage)
            {
                racewayObj = Info.Status.CurRacewayObj;
                racewayMileage = Info.Status.CurRacewayMileage + distance;
            }
            else if (Info.Status.CurRacewayObj.LastRacewayObject != null)
            {
                racewayObj = Info.Status.CurRacewayObj.LastRacewayObject;
                racewayMileage = Info.Status.CurRacewayMileage + distance + racewayObj.TotalMileage;
            }
        }
        else if (distance > 0)
        {
            if (distance <= Info.Status.CurRacewayObj.TotalMileage - Info.Status.CurRacewayMileage)
            {
                racewayObj = Info.Status.CurRacewayObj;
                racewayMileage = Info.Status.CurRacewayMileage + distance;
            }
            else if (Info.Status.CurRacewayObj.NextRacewayObject != null)
            {
                racewayObj = Info.Status.CurRacewayObj.NextRacewayObject;
                // The result is not checked against the next segment's length, so an offset longer
                // than the rest of this segment plus the next segment returns a mileage past that
                // segment's end.
                racewayMileage = distance - (Info.Status.CurRacewayObj.TotalMileage - Info.Status.CurRacewayMileage);
            }
        }
        else
        {
            racewayObj = Info.Status.CurRacewayObj;
            racewayMileage = Info.Status.CurRacewayMileage;
        }
    }

    /// <summary>
    /// Returns the guids of cars in the lane whose distance lies between distanceFrom - 1.1 ×
    /// BodyLength and distanceTo. With BodyLength 4 and distanceFrom 0, the lower bound is -4.4. A
    /// lane outside 0 to 3 gives an empty list. This car is not skipped, so its own guid appears
    /// when its lane matches and the range covers 0.
    /// </summary>
    public List<string> CheckCar(int laneIndex, float distanceFrom, float distanceTo)
    {
        List<string> carList = new List<string>();
        if (laneIndex < 0 || laneIndex > 3)
        {
            return carList;
        }

        List<string> resultCar = GameCarManager.Instance.GetCarList();
        for (int i = 0; i < resultCar.Count; ++i)
        {
            GameCar car = GameCarManager.Instance.GetCar(resultCar[i]);
            if (car.Info.Status.LaneIndex == laneIndex)
            {
                float distance = RequestDistance(car.GUID);
                if ((distance + Info.Status.BodyLength * 1.1f) >= distanceFrom && distance <= distanceTo)
                    carList.Add(car.GUID);
            }
        }

        return carList;
    }

    /// <summary>
    /// In Normal driving, this mirrors the button into RigInput. In either drift state, a press
    /// starts a drift only when the state's Direction is -1 and no drift is active, while a release
    /// ends any active drift. Only DriftPrefect passes prefect as true, which allows a Perfect
    /// result.
    /// </summary>
    public void TriggerLeft(bool down)
    {
        switch (StateMgr.CurDriveState)
        {
            case CarStateManager.DriveState.Normal:
                {
                    if (down == true)
                    {
                        Info.RigInput.TriggerLeft = true;
                    }
                    else
                    {
                        Info.RigInput.TriggerLeft = false;
                    }
                }
                break;

            case CarStateManager.DriveState.DriftPrefect:
                {
                    if ((StateMgr.Direction == -1 && down == true && _inDrift == false) || (down == false && _inDrift == true))
                    {
                        ToggleDrift(down, true);
                    }
                }
                break;

            case CarStateManager.DriveState.DriftSlow:
                {
                    if ((StateMgr.Direction == -1 && down == true && _inDrift == false) || (down == false && _inDrift == true))
                    {
                        ToggleDrift(down, false);
                    }
                }
                break;

            default:
                break;
        }
    }

    /// <summary>
    /// The right-side counterpart of TriggerLeft. A press starts a drift only when Direction is 1.
    /// </summary>
    public void TriggerRight(bool down)
    {
        switch (StateMgr.CurDriveState)
        {
            case CarStateManager.DriveState.Normal:
                {
                    if (down == true)
                    {
                        Info.RigInput.TriggerRight = true;
                    }
                    else
                    {
                        Info.RigInput.TriggerRight = false;
                    }
                }
                break;

            case CarStateManager.DriveState.DriftPrefect:
                {
                    if ((StateMgr.Direction == 1 && down == true && _inDrift == false) || (down == false && _inDrift == true))
                    {
                        ToggleDrift(down, true);
                    }
                }
                break;

            case CarStateManager.DriveState.DriftSlow:
                {
                    if ((StateMgr.Direction == 1 && down == true && _inDrift == false) || (down == false && _inDrift == true))
                    {
                        ToggleDrift(down, false);
                    }
                }
                break;

            default:
                break;
        }
    }

    /// <summary>
    /// Acts only in Normal driving and reads CurNOS without a null check, so it needs a type at or
    /// above User. NOS input is on only while PlayDeltaTime is positive.
    /// </summary>
    public void TriggerNOS()
    {
        if (StateMgr.CurDriveState == CarStateManager.DriveState.Normal)
        {
            if (CurNOS.PlayDeltaTime > 0)
                Info.RigInput.TriggerNOS = true;
            else
                Info.RigInput.TriggerNOS = false;
        }
    }

    /// <summary>
    /// Does nothing outside CarDriftState. Turning on grades the drift as Perfect only when the
    /// state is ready and prefect is true, which also clears the ready flag; otherwise the grade is
    /// Good. It then captures the current speed as an unlimited speed cap. Effects are looked up
    /// under "Effect/" plus the data name and are skipped if absent, and the state's handler is
    /// told the direction and on/off.
    /// </summary>
    public void ToggleDrift(bool on, bool prefect = false)
    {
        string curStateId = StateMgr.CurStateId;

        switch (curStateId)
        {
            case "CarDriftState":
                {
                    if (on)
                    {
                        if (StateMgr.IsReadyForPerfect && prefect)
                        {
                            StateMgr.DriftResult = TurnResult.Perfect;
                            StateMgr.IsReadyForPerfect = false;
                        }
                        else
                            StateMgr.DriftResult = TurnResult.Good;

                        Info.Status.InfiniteLimit = true;
                        Info.Status.InfiniteLimitSpeed = Info.Status.Speed;

                        if (Effects.ContainsKey("Effect/" + Info.Setting.FX.TyreSmokeDataName))
                            Effects["Effect/" + Info.Setting.FX.TyreSmokeDataName].Play();

                        if (Effects.ContainsKey("Effect/" + Info.Setting.FX.BrakeLightTrialDataName))
                            Effects["Effect/" + Info.Setting.FX.BrakeLightTrialDataName].Play();

                        ToggleTyreSkidmark(true);

                        Animator.DriftEnter(StateMgr.Direction, StateMgr.DriftResult);

                        AudioMgr.PlayAudio(Info.Setting.SFX.SkidDataName, true);

                        _inDrift = true;

                        if (StateMgr.ToggleDriftHander != null)
                            StateMgr.ToggleDriftHander(StateMgr.Direction, true);
                    }
                    else
                    {
                        Info.Status.InfiniteLimit = false;

                        if (Effects.ContainsKey("Effect/" + Info.Setting.FX.TyreSmokeDataName))
                            Effects["Effect/" + Info.Setting.FX.TyreSmokeDataName].Stop();

                        if (Effects.ContainsKey("Effect/" + Info.Setting.FX.BrakeLightTrialDataName))
                            Effects["Effect/" + Info.Setting.FX.BrakeLightTrialDataName].Stop();

                        ToggleTyreSkidmark(false);

                        Animator.DriftExit();

                        AudioMgr.StopAudio(Info.Setting.SFX.SkidDataName);

                        _inDrift = false;

                        if (StateMgr.ToggleDriftHander != null)
                            StateMgr.ToggleDriftHander(StateMgr.Direction, false);
                    }
                }
                break;

            default:
                break;
        }
    }

    /// <summary>
    /// Applies to every AudioSource in AudioSourceList. The volume setter does the same.
    /// </summary>
    public void ToggleAudioMute(bool mute)
    {
        for (int i = 0; i < AudioSourceList.Count; i++)
            AudioSourceList[i].mute = mute;
    }

    public void SetAudioVolume(float volume)
    {
        for (int i = 0; i < AudioSourceList.Count; i++)
            AudioSourceList[i].volume = volume;
    }

    /// <summary>
    /// Works only for NPC types and only when the left "destroy" tip exists. The flag keeps
    /// repeated calls from restarting the effect. The other three tip toggles follow the same rules
    /// for their own slot.
    /// </summary>
    public void ToggleLeftFxCanHit(bool on)
    {
        if (CurCtrllerType >= ControllerType.User)
            return;

        if (_fxCanHits == null || _fxCanHits[0] == null)
            return;

        if (on)
        {
            if (!_isLeftFxCanHitPlaying)
            {
                _fxCanHits[0].Play();
                _isLeftFxCanHitPlaying = true;
            }
        }
        else
        {
            if (_isLeftFxCanHitPlaying)
            {
                _fxCanHits[0].Stop();
                _isLeftFxCanHitPlaying = false;
            }
        }
    }

    public void ToggleRightFxCanHit(bool on)
    {
        if (CurCtrllerType >= ControllerType.User)
            return;

        if (_fxCanHits == null || _fxCanHits[1] == null)
            return;

        if (on)
        {
            if (!_isRightFxCanHitPlaying)
            {
                _fxCanHits[1].Play();
                _isRightFxCanHitPlaying = true;
            }
        }
        else
        {
            if (_isRightFxCanHitPlaying)
            {
                _fxCanHits[1].Stop();
                _isRightFxCanHitPlaying = false;
            }
        }
    }

    /// <summary>
    /// Only NPC6 fills _fxCannotHits, so for NPC1 to NPC5 this returns early.
    /// </summary>
    public void ToggleLeftFxCannotHit(bool on)
    {
        if (CurCtrllerType >= ControllerType.User)
            return;

        if (_fxCannotHits == null || _fxCannotHits[0] == null)
            return;

        if (on)
        {
            if (!_isLeftFxCannotHitPlaying)
            {
                _fxCannotHits[0].Play();
                _isLeftFxCannotHitPlaying = true;
            }
        }
        else
        {
            if (_isLeftFxCannotHitPlaying)
            {
                _fxCannotHits[0].Stop();
                _isLeftFxCannotHitPlaying = false;
            }
        }
    }

    public void ToggleRightFxCannotHit(bool on)
    {
        if (CurCtrllerType >= ControllerType.User)
            return;

        if (_fxCannotHits == null || _fxCannotHits[1] == null)
            return;

        if (on)
        {
            if (!_isRightFxCannotHitPlaying)
            {
                _fxCannotHits[1].Play();
                _isRightFxCannotHitPlaying = true;
            }
        }
        else
        {
            if (_isRightFxCannotHitPlaying)
            {
                _fxCannotHits[1].Stop();
                _isRightFxCannotHitPlaying = false;
            }
        }
    }

    /// <summary>
    /// Turning on sets the flag even when neither draft effect has loaded yet, so effects that load
    /// later stay silent until this is switched off and on again. Turning off always stops both
    /// effects and clears the flag.
    /// </summary>
    public void ToggleFxDraft(bool on)
    {
        if (on)
        {
            if (!_isFxDraftPlaying)
            {
                if (_fxDraft != null)
                    _fxDraft.Play();

                if (_fxDraft1 != null)
                    _fxDraft1.Play();

                _isFxDraftPlaying = true;
            }
        }
        else
        {
            if (_fxDraft != null)
                _fxDraft.Stop();

            if (_fxDraft1 != null)
                _fxDraft1.Stop();

            _isFxDraftPlaying = false;
        }
    }

    /// <summary>
    /// Each frame, this updates states, then audio, then the base car. Every fifth frame it asks
    /// the rule whether the car may start, until the rule reports it has. It then counts down both
    /// trigger cooldowns, and only after the car has started does it record mileage and update the
    /// controller and skills. The controller lookup tolerates calls made before OnCarCreate.
    /// </summary>
    public override void OnObjectUpdate()
    {
        StateMgr.Update();

        if (GCAudio != null)
            GCAudio.Update();

        base.OnObjectUpdate();

        if (Time.frameCount % 5 == 0 && _rule != null && !_rule.Start)
            _rule.CheckIfCanStart();

        if (TriggerLeftCD > 0)
        {
            TriggerLeftCD -= Time.deltaTime;
        }

        if (TriggerRightCD > 0)
        {
            TriggerRightCD -= Time.deltaTime;
        }

        if (IsStart)
        {
            CStatus.TotalMileage = Info.Status.Mileage;

            if (_controllers != null && _controllers.ContainsKey(CurCtrllerType))
                _controllers[CurCtrllerType].Update();

            SkillMgr.Update();
        }
    }

    /// <summary>
    /// A debug overlay drawn only when CarObj.ShowInfo is set. The 500-wide box is centered
    /// horizontally, so on a 1920-wide screen it starts at x 710, and the text block is inset by 30
    /// inside it.
    /// </summary>
    protected override void OnObjectGUI()
    {
        if (CarObj.ShowInfo)
        {
            float boxWidth = 500;
            float boxHeight = 720;
            float boxPosX = (Screen.width - boxWidth) / 2;
            float boxPosY = 30;
            GUI.Box(new Rect(boxPosX, boxPosY, boxWidth, boxHeight),
                "GUID : " + GUID + "\n" +
                " CtrllerType : " + CurCtrllerType.ToString() + "\n" +
                " State : " + StateMgr.CurStateId + "\n" +
                " IsStart : " + IsStart.ToString());

            string text = "";

            text += " [UI] Max Life : \t\t\t" + GCSetting.Life + "\n";
            text += " [UI] SpeedMax : \t\t\t\t" + GCSetting.SpeedMax + "\n";
            text += " [UI] Acceleration : \t\t\t" + GCSetting.Acceleration + "\n";
            text += " [UI] Handling : \t\t\t" + GCSetting.Handling + "\n";
            text += " [UI] NOS Level : \t\t\t" + GCSetting.NOSLevel + "\n";
            text += " [UI] NOS Duration : \t\t\t" + GCSetting.NOSDuration + "\n";

            text += "\n TriggerLeftCD : " + TriggerLeftCD + "\n\n";

            text += "\n\n [Attribute] Acceleration : \t\t" + Info.Setting.Attr.Acceleration + "\n";
            text += " [Attribute] SpeedMax : \t\t" + Info.Setting.Attr.SpeedMax + "\n";
            text += " [Attribute] SpeedMin : \t\t" + Info.Setting.Attr.SpeedMin + "\n";
            text += " [Attribute] Handling : \t\t\t" + Info.Setting.Attr.Handling + "\n";

            text += "\n [AttributeBuff] AccelerationAddtion : \t" + Info.Status.AttrBuff.AccelerationAddtion + "\n";
            text += " [AttributeBuff] SpeedMaxAddtion : \t" + Info.Status.AttrBuff.SpeedMaxAddtion + "\n";
            text += " [AttributeBuff] HandlingAddtion : \t" + Info.Status.AttrBuff.HandlingAddtion + "\n";
            text += " [AttributeBuff] IgnoreCol : \t\t" + Info.Status.AttrBuff.IgnoreCol + "\n";
            text += " [AttributeBuff] Invincible : \t\t" + Info.Status.AttrBuff.Invincible + "\n";

            text += "\n [RigInput] Motor : \t\t\t" + Info.RigInput.Motor + "\n";
            text += " [RigInput] Brake : \t\t\t" + Info.RigInput.Brake + "\n";

            text += "\n [Status] BodyLength : \t\t" + Info.Status.BodyLength + "\n";
            text += " [Status] Acceleration : \t\t\t" + Info.Status.Acceleration + "\n";
            text += " [Status] Speed : \t\t\t" + Info.Status.Speed + "\n";
            text += " [Status] Reverse : \t\t\t" + Info.Status.Reverse + "\n";
            text += " [Status] Mileage : \t\t\t" + Info.Status.Mileage + "\n";
            text += " [Status] LaneIndex : \t\t\t" + Info.Status.LaneIndex + "\n";
            text += " [Status] HorizontalPosition : \t\t" + Info.Status.HorizontalPosition + "\n";
            text += " [Status] PassCount : \t\t" + Info.Status.CheckPoint + "\n";
            text += " [Status] CurRacewayObj : \t\t" + Info.Status.CurRacewayObj + "\n";

            // Segment details are added only when a raceway is set, because the area name comes
            // from that raceway's parent transform.
            if (Info.Status.CurRacewayObj != null)
            {
                text += " [Status] CurRacewayArea : \t\t" + Info.Status.CurRacewayObj.transform.parent.name + "\n";
                text += " [Status] CurRacewayMileage : \t\t" + Info.Status.CurRacewayMileage + "\n";
                text += " [Status] CurRacewayMileageIndex : \t" + Info.Status.CurRacewayMileageIndex + "\n";
            }

            text += " [Status] InfiniteLimit : \t\t" + Info.Status.InfiniteLimit + "\n";
            text += " [Status] InfiniteLimitSpeed : \t\t" + Info.Status.InfiniteLimitSpeed + "\n";
            text += " [Status] CurLimitTime : \t\t" + Info.Status.CurLimitTime + "\n";
            text += " [Status] CurLimitSpeed : \t\t" + Info.Status.CurLimitSpeed + "\n";

            text += " [Status] CurCombo : \t\t\t" + Info.Status.CurCombo + "\n";
            text += " [Status] CurComboCDTime : \t\t" + Info.Status.CurComboCDTime + "\n";

            if (CurNOS != null)
            {
                string isOn = CurNOS.IsOn ? "On" : "Off";
                text += " [NOS] NOS : \t\t\t" + isOn + "\n";
                text += " [NOS] CDDeltaTime : \t\t" + CurNOS.CDDeltaTime + "\n";
                text += " [NOS] PlayDeltaTime : \t\t" + CurNOS.PlayDeltaTime + "\n";
            }

            GUI.Label(new Rect(boxPosX + 30, boxPosY + 30, boxWidth - 60, boxHeight - 30), text);
        }
    }
}
