/*
 * Four AI driving controllers built on CarController, each driven once per frame through Update.
 * Update forces full throttle and no brake and sets speed caps, then hands control to base.Update.
 * AI1 and AI2 set fixed leading and lagging distances and call the base lane-change and
 * field-limit helpers, with AI2 also calling CheckNOS. AI3 and AI4 chase the player: they cap
 * their own speed relative to the player's current speed through InfiniteLimit and
 * InfiniteLimitSpeed, and they move into the player's lane through the CarChangeLaneState state.
 * AI3 paces lane changes with an accumulated timer, while AI4 uses a countdown taken from its
 * handling value.
 */
using System;

/// <summary>
/// 固定N公里左右
/// </summary>
public class CarAI1Controller : CarController
{
    public CarAI1Controller(GameCar car) : base(car)
    {
        Type = GameCar.ControllerType.AI1;

        // Both distances are 300 here, while AI2 uses 80 ahead and 30 behind.
        LeadingDist = 300;
        LaggingDist = 300;
    }

    public override void Update()
    {
        // While there is no player car or a punishment timer is running, nothing is written this
        // frame and base.Update is skipped as well.
        if (null == _playerCar || _car.StateMgr.PunishTime > 0)
            return;

        // A positive minimum speed is reset to zero on every frame, so this code only ever lowers
        // it; zero or negative values are left untouched.
        if (_car.Info.Setting.Attr.SpeedMin > 0)
            _car.Info.Setting.Attr.SpeedMin = 0;

        _car.Info.RigInput.Motor = 1;
        _car.Info.RigInput.Brake = 0;

        // 无极限速度
        _car.Info.Status.InfiniteLimit = false;


        CheckChangeLane();
        LimitField();

        base.Update();
    }
}

public class CarAI2Controller : CarController
{
    public CarAI2Controller(GameCar car) : base(car)
    {
        Type = GameCar.ControllerType.AI2;

        LeadingDist = 80;
        LaggingDist = 30;
        AvoidPlayer = false;
    }

    public override void Update()
    {
        if (null == _playerCar || _car.StateMgr.PunishTime > 0)
            return;

        if (_car.Info.Setting.Attr.SpeedMin > 0)
            _car.Info.Setting.Attr.SpeedMin = 0;

        _car.Info.RigInput.Motor = 1;
        _car.Info.RigInput.Brake = 0;

        // 无极限速度
        _car.Info.Status.InfiniteLimit = false;


        CheckChangeLane();
        // Unlike AI1, AI2 also calls CheckNOS, between the lane check and LimitField.
        CheckNOS();
        LimitField();

        base.Update();
    }
}


public class CarAI3Controller : CarController
{
    /// <summary>
    /// Read on every Update. When false, the car paces the player through FollowPlayer. When true,
    /// the speed cap becomes 1.5 times the player's speed and this car's handling becomes half of
    /// the player's.
    /// </summary>
    public bool StartKill = false;

    private float _defaultHanding = 0;

    /// <summary>
    /// Seconds that have built up while no lane change is pending; a change starts only after this
    /// exceeds 0.3, and it is reset to zero when the change is issued.
    /// </summary>
    float _timeCd = 0;

    public CarAI3Controller(GameCar car) : base(car)
    {
        Type = GameCar.ControllerType.AI3;

        // LaggingDist is the threshold in FollowPlayer: beyond 50 the car speeds up to 1.2 times
        // the player's speed.
        LaggingDist = 50;
        FollowPlayerDist = 8;

        // Stores the configured handling and writes it back to the attribute when not in kill
        // mode.
        _defaultHanding = _car.GCSetting.Handling;
    }

    public override void Update()
    {
        if (null == _playerCar || _car.StateMgr.PunishTime > 0)
            return;

        if (_car.Info.Setting.Attr.SpeedMin > 0)
            _car.Info.Setting.Attr.SpeedMin = 0;

        _car.Info.RigInput.Motor = 1;
        _car.Info.RigInput.Brake = 0;

        // InfiniteLimit is cleared here and then set to true again by either FollowPlayer or the
        // kill branch, so it is true on both paths by the time base.Update runs.
        _car.Info.Status.InfiniteLimit = false;

        // Lane following runs before the speed logic and in both modes.
        FollowPlayerLine();

        if (!StartKill)
        {
            // 正常速度
            _car.Info.Setting.Attr.Handling = _defaultHanding;

            FollowPlayer();
            
        }
        else
        {
            // 无极限速度
            _car.Info.Status.InfiniteLimit = true;
            // Example: with the player at 40, the cap is 60; with player handling 0.8, this car's
            // handling becomes 0.4.
            _car.Info.Status.InfiniteLimitSpeed = _playerCar.Info.Status.Speed * 1.5f;

            _car.Info.Setting.Attr.Handling = _playerCar.Info.Setting.Attr.Handling * 0.5f;
        }

        base.Update();
    }

    protected override void FollowPlayer()
    {
        // Example with LaggingDist 50 and the player at speed 40: at distance 70 the cap is 48,
        // and at distance 30 the cap equals the player's 40.
        float currdist = _car.RequestDistance(GameCarManager.PlayerCarGUID);
        if (currdist > LaggingDist)
        {
            // 无极限速度
            _car.Info.Status.InfiniteLimit = true;
            _car.Info.Status.InfiniteLimitSpeed = _playerCar.Info.Status.Speed * 1.2f;
        }
        else
        {
            // 无极限速度
            _car.Info.Status.InfiniteLimit = true;
            _car.Info.Status.InfiniteLimitSpeed = _playerCar.Info.Status.Speed;
        }
    }


    /// <summary>
    /// 跟随玩家汽车偏移到相同的行
    /// </summary>
    public void FollowPlayerLine()
    {
        // The timer only advances while no change is pending.
        if (!_isChangeLine)
        {
            _timeCd += UnityEngine.Time.deltaTime;
            // Once past 0.3 s, the direction is +1 toward a higher lane index and -1 toward a
            // lower one. When the lanes are equal nothing is set and the timer keeps growing, so
            // the next lane difference triggers a change at once.
            if (_timeCd > 0.3f)
            {
                //如果自已的当前道相比玩家的道小，
                if (_car.Info.Status.LaneIndex < _playerCar.Info.Status.LaneIndex)
                {
                    _car.StateMgr.Direction = 1;
                    _isChangeLine = true;
                }
                else if (_car.Info.Status.LaneIndex > _playerCar.Info.Status.LaneIndex)
                {
                    _car.StateMgr.Direction = -1;
                    _isChangeLine = true;
                }
            }
        }

        if (_isChangeLine)
        {
            // The change is issued in the same call that chose it, with Continuous and Passivity
            // cleared first. The flag and timer are then reset, so the next change waits another
            // 0.3 s.
            _car.StateMgr.CurChangeLaneStatus.Continuous = false;
            _car.StateMgr.CurChangeLaneStatus.Passivity = false;
            _car.StateMgr.ChangeState("CarChangeLaneState");
            _isChangeLine = false;
            _timeCd = 0;
        }
    }
}

public class CarAI4Controller : CarController
{
    /// <summary>
    /// When true, FollowPlayerNear keeps the car in a close band around the player; when false,
    /// FollowPlayerFar hangs back using FarDist.
    /// </summary>
    public bool Arrest = false;

    public float FarDist = 20f;
    /// <summary>
    /// NearDist and NearDist1 bound a 10 to 11 band in which the car matches the player's speed
    /// exactly.
    /// </summary>
    public float NearDist = 10f;
    public float NearDist1 = 11f;

    /// <summary>
    /// Distance to the player, refreshed at the start of each Update and read by both speed
    /// methods.
    /// </summary>
    private float _dist = 0f;

    /// <summary>
    /// Lane change lock. It is set when a change is ordered and counted down in Update by frame
    /// time, starting from the car's Handling value. No new change is ordered until it reaches
    /// zero.
    /// </summary>
    private bool _startChangeLane = false;
    private float _startChangeLaneTime = 0f;

    public CarAI4Controller(GameCar car) : base(car)
    {
        Type = GameCar.ControllerType.AI4;
    }

    public override void Start()
    {
        base.Start();

        // Handling is fixed at 0.6 after base.Start; with that value each lane change lock lasts
        // 0.6 s.
        _car.Info.Setting.Attr.Handling = 0.6f;
    }

    public override void Update()
    {
        // Unlike the other controllers, this one waits on _isReady instead of checking for the
        // player car, and it does not check punishment time.
        if (!_isReady)
            return;

        _car.Info.RigInput.Motor = 1;
        _car.Info.RigInput.Brake = 0;

        _dist = _car.RequestDistance(GameCarManager.PlayerCarGUID);

        if (Arrest)
            FollowPlayerNear();
        else
            FollowPlayerFar();

        FollowPlayerLane();

        base.Update();

        // The lock is counted down after base.Update, so a change ordered this frame starts its
        // full wait next frame.
        if (_startChangeLane)
        {
            _startChangeLaneTime -= UnityEngine.Time.deltaTime;
            if(_startChangeLaneTime <= 0)
            {
                _startChangeLane = false;
                _startChangeLaneTime = 0f;
            }
        }
    }

    private void FollowPlayerNear()
    {
        // Above NearDist1 (11), the car closes in at 1.1 times the player's speed.
        if (_dist > NearDist1)
        {
            // 无极限速度
            _car.Info.Status.InfiniteLimit = true;
            _car.Info.Status.InfiniteLimitSpeed = _playerCar.Info.Status.Speed * 1.1f;
        }
        else if(_dist < NearDist)
        {
            // 无极限速度
            _car.Info.Status.InfiniteLimit = true;
            // Below NearDist, the cap scales with distance. Example: at distance 5 with NearDist
            // 10 and the player at 40, the cap is 20. It falls to zero at distance zero.
            _car.Info.Status.InfiniteLimitSpeed = _playerCar.Info.Status.Speed * (_dist / NearDist);
        }
        else
        {
            // 无极限速度
            _car.Info.Status.InfiniteLimit = true;
            _car.Info.Status.InfiniteLimitSpeed = _playerCar.Info.Status.Speed;
        }
    }

    private void FollowPlayerFar()
    {
        // Within FarDist (20), the car drops back at 0.9 times the player's speed; otherwise it
        // matches the player's speed.
        if (_dist < FarDist)
        {
            // 无极限速度
            _car.Info.Status.InfiniteLimit = true;
            _car.Info.Status.InfiniteLimitSpeed = _playerCar.Info.Status.Speed * 0.9f;
        }
        else
        {
            // 无极限速度
            _car.Info.Status.InfiniteLimit = true;
            _car.Info.Status.InfiniteLimitSpeed = _playerCar.Info.Status.Speed;
        }
    }

    private void FollowPlayerLane()
    {
        if (_startChangeLane)
            return;

        // There is no timer beyond the lock, and unlike AI3 the Continuous and Passivity flags are
        // not changed here.
        if(_car.Info.Status.LaneIndex < _playerCar.Info.Status.LaneIndex)
        {
            _car.StateMgr.Direction = 1;
            _car.StateMgr.ChangeState("CarChangeLaneState");
            _startChangeLane = true;
            _startChangeLaneTime = _car.Info.Setting.Attr.Handling;
        }
        else if (_car.Info.Status.LaneIndex > _playerCar.Info.Status.LaneIndex)
        {
            _car.StateMgr.Direction = -1;
            _car.StateMgr.ChangeState("CarChangeLaneState");
            _startChangeLane = true;
            _startChangeLaneTime = _car.Info.Setting.Attr.Handling;
        }
    }
}
