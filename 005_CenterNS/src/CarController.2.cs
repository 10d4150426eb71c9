/*
 * Drives one GameCar frame by frame. The base class turns queued rig-input flags into lane
 * changes, NOS and skills. It also supplies helpers that subclasses call to choose overtaking
 * lanes and to cap speed relative to the player through Info.Status.InfiniteLimit and
 * InfiniteLimitSpeed. Start must run before Update does any input work, since it looks up the
 * player car and sets _isReady. Subclasses set their tuning in their constructors, call helpers in
 * their Update, and call base.Update last, so that LimiteMode overrides any cap they wrote that
 * frame.
 */
using System;
using UnityEngine;

/// <summary>控制优先级为:引擎控制 > 控制器控制 > 用户控制</summary>
public class CarController
{
    public GameCar.ControllerType Type = GameCar.ControllerType.MAX;                      // 类型
    public float ChangeDistMinRadio = 0.6f;     // 换道距离系数
    public float ChangeLaneCD = 0.5f;         // 换道CD
    public float LeadingDist = 80;                  // 超出玩家X米
    public float LaggingDist = 30;                  // 落后玩家X米
    public float FollowPlayerDist = 5;                    // 跟车玩家X米
    public float FollowCD = 1;                    // 跟车CD
    private float _followTime = 0;                        // 跟车CD计时
    private float _followLimiteSpeed = 0;                 // 跟车限速
    public bool AvoidPlayer = true;                   // 是否避免超过玩家
    /// <summary>
    /// CheckChangeLane sets this to the speed gap times Handling. A change into the player's lane
    /// is skipped while the player-relative distance lies in [-this, 0).
    /// </summary>
    protected float _avoidPlayerDistance = 0;           // 超过玩家的距离
    public bool CanEnterReverseLane = true;           // 能否进入逆向车道
    public bool LimiteMode = false;                   // 是否处于限制状态
    public float LimitModeSpeed = 0;                      // 限速速度
    /// <summary>
    /// This gates only the rig-input handling in Update. The LimiteMode cap in Update is applied
    /// whether or not the controller is ready.
    /// </summary>
    protected bool _isReady = false;                      // 是否就绪
    protected GameCar _car = null;                        // 当前操控的车
    protected GameCar _playerCar = null;
    /// <summary>
    /// CheckChangeLane reads this cooldown timer while _canChangeLane is false. It counts down by
    /// Time.deltaTime and re-enables lane changes once it is no longer positive.
    /// </summary>
    private float _changeLaneTime = 0;                    // 换道CD
    private bool _canChangeLane = true;               // 是否可以换道
    /// <summary>
    /// TurnLeft and TurnRight set this flag, and CheckChangeLane clears it once the car is back in
    /// CarRunState. While it is set, CheckChangeLane evaluates nothing else.
    /// </summary>
    private bool _startChangeLane = false;            // 开始换道
    public float NpcAIChangeLaneTime = 0;                      //npc智能换道时间
    public bool _isHitMe = false;                     // npc换道受玩家撞击后开始换道
    public bool _isChangeLine = false;                // 普通npc换道bool
    /// <summary>构造函数</summary>
    public CarController(GameCar car)
    {
        // Reset runs before _car is assigned, which works because it touches only this
        // controller's fields. Subclass constructors run after it, so their tuning overrides these
        // defaults.
        Reset();

        _car = car;
    }

    //启动技能
    public void StartSkill()
    {
        // Skills are refused for cars not marked IsControlled, and while drifting or rolling over.
        if (!_car.IsControlled) return;
        string state = _car.StateMgr.CurStateId;
        if (state != "CarDriftState" && state != "CarOverRollState")
            _car.SkillMgr.StartSkill(_car.Info.Setting.Attr.SkillID);
    }
    public void StartNOS()
    {
        if (!_car.IsControlled) return;
        // NOS fires only once the time since its last play exceeds its cooldown, and not while
        // drifting or rolling over.
        if (_car.CurNOS != null && _car.CurNOS.PlayDeltaTime > _car.CurNOS.NOSCD)
        {
            string state = _car.StateMgr.CurStateId;
            if (state != "CarDriftState" && state != "CarOverRollState")
                _car.SkillMgr.StartSkill(SkillNOS.ID);       //涡轮
        }
    }

    /// <summary>开始</summary>
    public virtual void Start()
    {
        // The player car is looked up here rather than in the constructor. Subclass Updates return
        // early while _playerCar is still null.
        _playerCar = GameCarManager.Instance.GetCar(GameCarManager.PlayerCarGUID);
        _isReady = true;

        _changeLaneTime = ChangeLaneCD + _car.Info.Setting.Attr.Handling;
    }

    /// <summary>停止</summary>
    public virtual void Stop()
    {
        // Reset restores the base defaults, including the ChangeLaneCD, LeadingDist, LaggingDist,
        // AvoidPlayer and CanEnterReverseLane values that subclass constructors changed. Type and
        // the car's own settings are left as they are.
        Reset();
        _isReady = false;
    }

    /// <summary>暂停</summary>
    public virtual void Pause()
    {
        _isReady = false;
    }

    /// <summary>继续</summary>
    public virtual void Continue()
    {
        _isReady = true;
    }

    /// <summary>重置</summary>
    private void Reset()
    {
        ChangeDistMinRadio = 0.6f;
        ChangeLaneCD = 0.5f;
        LeadingDist = 80;
        LaggingDist = 30;
        FollowPlayerDist = 5;
        FollowCD = 1;
        _followTime = 0;
        _followLimiteSpeed = 0;
        AvoidPlayer = true;
        _avoidPlayerDistance = 0;
        CanEnterReverseLane = true;
        LimiteMode = false;
        LimitModeSpeed = 0;
        _isReady = false;
        _changeLaneTime = 0;
        _canChangeLane = true;
        _startChangeLane = false;
        NpcAIChangeLaneTime = 0;
        _isHitMe = false;
        _isChangeLine = false;
    }

    /********************************************************************/
    /*** 左变道     右变道
    /********************************************************************/
    /// <summary>向左变道</summary>
    public void TurnLeft()
    {
        if (!_car.IsControlled) return;
        string state = _car.StateMgr.CurStateId;
        // A lane change starts only from normal running or while a change is already under way.
        // TryChangeLane returning -1 means there is no lane on that side.
        if (state == "CarRunState" || state == "CarChangeLaneState")
        {
            // 如果有车道 则变道
            if (_car.Sense.TryChangeLane(-1) != -1)
            {
                // Direction -1 marks a left change. The previous change's remaining duration and
                // turn-animation value are zeroed before switching state.
                _car.StateMgr.Direction = -1;
                _car.StateMgr.LastChangeLaneRemainDur = 0;
                _car.StateMgr.LastChangeLaneAnimTurnValue = 0;
                _car.StateMgr.CurChangeLaneStatus.Continuous = false;  // 是否连续 变道 （单次 false）
                _car.StateMgr.ChangeState("CarChangeLaneState");
                // This tells CheckChangeLane to hold off until the car returns to CarRunState,
                // after which the cooldown starts.
                _startChangeLane = true;
            }
        }
    }

    /// <summary>向右变道</summary>
    public void TurnRight()
    {
        if (!_car.IsControlled) return;
        string state = _car.StateMgr.CurStateId;
        if (state == "CarRunState" || state == "CarChangeLaneState")
        {
            // 如果有车道 则变道
            if (_car.Sense.TryChangeLane(1) != -1)
            {
                // Same sequence as TurnLeft, with Direction 1 for a right change.
                _car.StateMgr.Direction = 1;
                _car.StateMgr.LastChangeLaneRemainDur = 0;
                _car.StateMgr.LastChangeLaneAnimTurnValue = 0;
                _car.StateMgr.CurChangeLaneStatus.Continuous = false;
                _car.StateMgr.ChangeState("CarChangeLaneState");
                _startChangeLane = true;
            }
        }
    }
    
    /// <summary>设置 限制模式</summary>
    public void ToggleLimiteMode(bool on, float speed)
    {
        // This writes both this controller's fields and the car status at once. While limit mode
        // is on, Update re-applies the cap every frame once PunishTime has run out, overriding
        // caps set by the helpers.
        if (on)
        {
            LimiteMode = true;
            LimitModeSpeed = speed;
            _car.Info.Status.InfiniteLimit = true;
            _car.Info.Status.InfiniteLimitSpeed = speed;
        }
        else
        {
            LimiteMode = false;
            LimitModeSpeed = 0;
            _car.Info.Status.InfiniteLimit = false;
            _car.Info.Status.InfiniteLimitSpeed = 0;
        }
    }

    /********************************************************************/
    /*** Helper
    /********************************************************************/
 
    /// <summary>检测换道</summary>
    protected void CheckChangeLane() {
        // While a requested change is in progress nothing else is evaluated. When the state
        // returns to CarRunState, the cooldown restarts at ChangeLaneCD.
        if (_startChangeLane) {
            if (_car.StateMgr.CurStateId  == "CarRunState") {
                _startChangeLane = false;
                _canChangeLane = false;
                _changeLaneTime = ChangeLaneCD;
            }
            return;
        }                

        // 计算换道时间
        if (!_canChangeLane) {
            // On the frame the timer is no longer positive, only the flag is set. The check
            // further down reads _canChangeLane afterwards, so a change can still happen on that
            // same frame.
            if (_changeLaneTime > 0) _changeLaneTime -= Time.deltaTime;
            else _canChangeLane = true;
        }

        // Only the nearest car ahead in the current lane matters. With no such car, the method
        // changes nothing.
        GameCar lookCar = _car.RequestFrontCar(_car.Info.Status.LaneIndex, 0);
        if (lookCar != null) {
            // 速度差*反应时间 + 车身 除以3
            float carLen = Mathf.Max(lookCar.Info.Status.BodyLength + _car.Info.Status.BodyLength, 15f);
            // The safe gap is the speed difference converted from km/h to m/s, times Handling as a
            // reaction time, plus the two body lengths (at least 15), all scaled by 0.6. Example:
            // 100 vs 64 km/h gives 10 m/s, and with Handling 0.5 that is 5. Bodies of 4.5 + 4.5
            // are raised to 15, so min = (5 + 15) * 0.6 = 12.
            float min = (Mathf.Abs(_car.Info.Status.Speed - lookCar.Info.Status.Speed) / 3.6f * _car.Info.Setting.Attr.Handling + carLen) * 0.6f;
            float dist = _car.RequestDistance(lookCar.GUID);

            bool turnLeft = false;
            bool turnRight = false;

            // The car reacts once the gap is below min plus GameCarManager.OverTakeDistMin. The
            // follow cap further down needs the tighter condition dist <= min.
            if (dist < min + GameCarManager.OverTakeDistMin)   // 距离小于最小距离 
            {
                // 换道中就不切换了 , 判断是否可以自然换道 检测
                if (_canChangeLane && !_startChangeLane) {
                    // 左边有车道 
                    // 检测两侧能否通过
                    int nLaneIndex = -1;
                    // With reverse lanes allowed, lanes 0 to 3 are handled explicitly. Edge lanes
                    // can only move inward, and any other lane index leaves nLaneIndex at -1.
                    if (CanEnterReverseLane)
                    {
                        if (_car.Info.Status.LaneIndex == 0)
                        {
                            bool canTurnRight = _car.Sense.TryChangeLane(1) != -1;  // 是否是可用车道
                            if (canTurnRight)
                                nLaneIndex = 1;
                        }
                        else if (_car.Info.Status.LaneIndex == 3)
                        {
                            bool canTurnLeft = _car.Sense.TryChangeLane(-1) != -1;  // 是否是可用车道
                            if (canTurnLeft)
                                nLaneIndex = 2;
                        }
                        else if (_car.Info.Status.LaneIndex == 1)
                        {
                            // 检测左右
                            bool canTurnLeft = _car.Sense.TryChangeLane(-1) != -1;  // 是否是可用车道
                            bool canTurnRight = _car.Sense.TryChangeLane(1) != -1;  // 是否是可用车道
                            // When both sides are open, lane 0 or lane 2 is chosen 50/50, since
                            // the integer Random.Range excludes its upper bound.
                            if (canTurnLeft && canTurnRight)
                                nLaneIndex = UnityEngine.Random.Range(0, 2) == 0 ? 0 : 2;
                            else if (canTurnLeft && !canTurnRight)
                                nLaneIndex = 0;
                            else if (canTurnRight && !canTurnLeft)
                                nLaneIndex = 2;
                        }
                        else if (_car.Info.Status.LaneIndex == 2)
                        {
                            // 检测左右
                            bool canTurnLeft = _car.Sense.TryChangeLane(-1) != -1;  // 是否是可用车道
                            bool canTurnRight = _car.Sense.TryChangeLane(1) != -1;  // 是否是可用车道
                            if (canTurnLeft && canTurnRight)
                                nLaneIndex = UnityEngine.Random.Range(0, 2) == 0 ? 1 : 3;
                            else if (canTurnLeft && !canTurnRight)
                                nLaneIndex = 1;
                            else if (canTurnRight && !canTurnLeft)
                                nLaneIndex = 3;
                        }
                    }
                    else
                    {
                        // 只能左右换道
                        switch (_car.Info.Status.LaneIndex)
                        {
                            // Without reverse lanes, lane 0 can only move right and lane 3 only
                            // left.
                            case 0:
                                {
                                    bool canTurnRight = _car.Sense.TryChangeLane(1) != -1;  // 是否是可用车道
                                    if (canTurnRight)
                                        nLaneIndex = _car.Info.Status.LaneIndex + 1;
                                }
                                break;
                            case 1:
                            case 2:
                                {
                                    // A middle lane picks one side at random and tries only that
                                    // side. If that side is blocked, no lane is chosen this frame.
                                    bool isLeft = UnityEngine.Random.Range(0, 2) == 0;
                                    if (isLeft)
                                    {
                                        bool canTurnRight = _car.Sense.TryChangeLane(1) != -1;  // 是否是可用车道
                                        if (canTurnRight)
                                            nLaneIndex = _car.Info.Status.LaneIndex + 1;
                                    }
                                    else
                                    {
                                        bool canTurnLeft = _car.Sense.TryChangeLane(-1) != -1;  // 是否是可用车道
                                        if (canTurnLeft)
                                            nLaneIndex = _car.Info.Status.LaneIndex - 1;
                                    }
                                    
                                }
                                break;
                            case 3:
                                {
                                    bool canTurnLeft = _car.Sense.TryChangeLane(-1) != -1;  // 是否是可用车道
                                    if (canTurnLeft)
                                        nLaneIndex = _car.Info.Status.LaneIndex - 1;
                                }
                                break;
                        }
                    }


                    // 是否有效的车道
                    bool canChange = false;
                    // A target lane with no car ahead counts as free; with nLaneIndex still -1
                    // no lane was chosen and the car stays.
                    GameCar otherFrontCar = _car.RequestFrontCar(nLaneIndex, 0);
                    // The target lane is accepted only if its front car is at least as far away as
                    // the car blocking the current lane.
                    if (otherFrontCar != null) {
                        float len = _car.RequestDistance(otherFrontCar.GUID);
                        if (len >= dist)
                            canChange = true;
                    } else if (nLaneIndex != -1) {
                        canChange = true;
                    }

                    // 转换
                    if (canChange) {
                        // A target lane below the current one turns left.
                        if (nLaneIndex > _car.Info.Status.LaneIndex) {
                            turnLeft = false;
                            turnRight = true;
                            GameCar newFrontCar = _car.RequestFrontCar(_car.Info.Status.LaneIndex, 0);
                        }
                        else {
                            turnLeft = true;
                            turnRight = false;
                        }
                    }
                }

                // 安全超车
                bool Follow = false;
                // With AvoidPlayer on, a car inside the plain safe gap slows to 90% of the front
                // car's speed and skips the lane change this frame. For example, a front car at
                // 100 km/h caps this car at 90.
                if (AvoidPlayer) {
                    if (dist <= min) {
                        _car.Info.Status.InfiniteLimit = true;
                        _car.Info.Status.InfiniteLimitSpeed = lookCar.Info.Status.Speed * 0.9f;
                        Follow = true;
                    }
                }

                // 变道
                if (!Follow && (turnLeft || turnRight)) {
                    int lane = -1;
                    // 随机选择
                    if (turnLeft && turnRight) {
                        int rand = UnityEngine.Random.Range(0, 2);
                        if (rand == 0) lane = _car.Info.Status.LaneIndex - 1;
                        else if (rand == 1) lane = _car.Info.Status.LaneIndex + 1;
                    }
                    else if (turnLeft && !turnRight) lane = _car.Info.Status.LaneIndex - 1;
                    else if (turnRight && !turnLeft) lane = _car.Info.Status.LaneIndex + 1;

                    if (AvoidPlayer) {
                        // 不允许和玩家一个车道不能跟车
                        if (lane == _playerCar.Info.Status.LaneIndex) {
                            // A change into the player's lane is cancelled when the
                            // player-relative distance is negative but no more than the speed gap
                            // times Handling. Example: speeds of 120 and 100 with Handling 0.5
                            // give 10, so distances from -10 up to, but not including, 0 block the
                            // change.
                            _avoidPlayerDistance = Mathf.Abs(_playerCar.Info.Status.Speed - _car.Info.Status.Speed) * _car.Info.Setting.Attr.Handling;
                            float ldist = _car.RequestDistance(_playerCar.GUID);
                            if (ldist >= _avoidPlayerDistance * -1.0f && ldist < 0)
                            {
                                return;
                            }
                        }
                    }

                    // TurnLeft and TurnRight re-check the state, IsControlled and lane
                    // availability before acting.
                    if (lane != -1) {
                        if (lane < _car.Info.Status.LaneIndex) {
                            TurnLeft();
                        }
                        else if (lane > _car.Info.Status.LaneIndex)
                        {
                            TurnRight();
                        }
                    }
                }
            }
        }
    }

    /// <summary>检测NOS</summary>
    protected void CheckNOS() {
        _car.TriggerNOS();
    }

    /// <summary>限速场 - 超过玩家范围 限速</summary>
    protected void LimitField() {
        // This caps speed only outside the band [-LeadingDist, LaggingDist]. Inside the band
        // InfiniteLimit is left untouched, so callers clear it beforehand when they want no cap.
        // Example with the defaults and the player at 200: a distance of -90 caps at 160, and a
        // distance of 40 caps at 240.
        float distance = _car.RequestDistance(GameCarManager.PlayerCarGUID);
        if (distance < -LeadingDist) {
            _car.Info.Status.InfiniteLimit = true;
            _car.Info.Status.InfiniteLimitSpeed = _playerCar.Info.Status.Speed * 0.8f;
        }
        else if (distance > LaggingDist) {
            _car.Info.Status.InfiniteLimit = true;
            _car.Info.Status.InfiniteLimitSpeed = _playerCar.Info.Status.Speed * 1.2f;
        }
    }
    /// <summary> 带CD 跟车 </summary>
    protected void FollowPlayerWithCD() {
        float distance = _car.RequestDistance(GameCarManager.PlayerCarGUID);
        // Beyond LaggingDist the cap is raised to 120% of this car's own SpeedMax. Otherwise the
        // cap is cleared before the follow timer may set one.
        if (distance > LaggingDist) {
            _car.Info.Status.InfiniteLimit = true;
            _car.Info.Status.InfiniteLimitSpeed = _car.Info.Setting.Attr.SpeedMax * 1.2f;
        }
        else
            _car.Info.Status.InfiniteLimit = false;

        // While the follow timer runs, the stored follow speed overrides the cap set above.
        if (_followTime > 0) {
            _followTime -= Time.deltaTime;
            _car.Info.Status.InfiniteLimit = true;
            _car.Info.Status.InfiniteLimitSpeed = _followLimiteSpeed;
        }
        else {
            // A new follow speed is taken only when the distance is below -FollowPlayerDist and
            // the player is not faster than this car's SpeedMax. It is the player's speed plus the
            // negative distance, so -8 with the player at 100 gives 92. The next frames apply it
            // for FollowCD seconds.
            if (distance < -FollowPlayerDist && _playerCar.Info.Status.Speed <= _car.Info.Setting.Attr.SpeedMax) {
                _followLimiteSpeed = _playerCar.Info.Status.Speed;
                if (Mathf.Abs(distance) >= 0) _followLimiteSpeed += distance;
                    
                _followTime = FollowCD;
            }
        }
    }

    /// <summary> 时刻跟车 </summary>
    protected virtual void FollowPlayer() {
        float distance = _car.RequestDistance(GameCarManager.PlayerCarGUID);
        
        // Beyond LaggingDist the car may run at up to 120% of the player's speed.
        if (distance > LaggingDist) {
            _car.Info.Status.InfiniteLimit = true;
            _car.Info.Status.InfiniteLimitSpeed = _playerCar.Info.Status.Speed * 1.2f;
        }
        else {
            if (_car.Info.Setting.Attr.SpeedMax > _playerCar.Info.Status.Speed)
            {
                // With the default FollowPlayerDist of 5 the band is 4 to 6. Below 4 the cap is
                // 80% of the player's speed, above 6 it is 120%, and inside the band it is the
                // player's speed plus 3.
                float min = FollowPlayerDist - 1;
                float max = FollowPlayerDist + 1;
                if (distance < min) {
                    _car.Info.Status.InfiniteLimit = true;
                    _car.Info.Status.InfiniteLimitSpeed = _playerCar.Info.Status.Speed * 0.8f;
                }
                else if (distance > max)
                {
                    _car.Info.Status.InfiniteLimit = true;
                    _car.Info.Status.InfiniteLimitSpeed = _playerCar.Info.Status.Speed * 1.2f;
                }
                else {
                    _car.Info.Status.InfiniteLimit = true;
                    _car.Info.Status.InfiniteLimitSpeed = _playerCar.Info.Status.Speed * 1.0f + 3.0f;
                }
            } else {
                // When the player is at least as fast as this car's SpeedMax, the cap is simply
                // that SpeedMax.
                _car.Info.Status.InfiniteLimit = true;
                _car.Info.Status.InfiniteLimitSpeed = _car.Info.Setting.Attr.SpeedMax;
            }
        }
    }

    /// <summary>更新</summary>
    public virtual void Update() {
        // Each trigger flag is cleared after one check whether or not the action was accepted, so
        // a refused request is not retried.
        if (_isReady) {
            // 触发左右换道
            if (_car.Info.RigInput.TriggerLeft) {
                TurnLeft();
                _car.Info.RigInput.TriggerLeft = false;
            }
            if (_car.Info.RigInput.TriggerRight) {
                TurnRight();
                _car.Info.RigInput.TriggerRight = false;
            }
            // 触发NOS
            if (_car.Info.RigInput.TriggerNOS) {
                // NOS is not restarted while one is still playing. StartNOS adds the cooldown and
                // state checks.
                if (_car.CurNOS != null && !_car.CurNOS.IsPlaying)
                    StartNOS();
                _car.Info.RigInput.TriggerNOS = false;
            }
            // 触发技能  技能：意味着 CD OK 。 NOS是非技能
            if (_car.Info.RigInput.TriggerSkill) {
                StartSkill();
                _car.Info.RigInput.TriggerSkill = false;
            }
        }

        // Limit mode is not applied during a hit penalty. Subclasses call this method last, so it
        // overrides any caps they set that frame.
        if (_car.StateMgr.PunishTime <= 0) {
            // 限速模式
            if (LimiteMode) {
                _car.Info.Status.InfiniteLimit = true;
                _car.Info.Status.InfiniteLimitSpeed = LimitModeSpeed;
            }
        }
    }
}
