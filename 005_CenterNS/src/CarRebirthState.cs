/*
 * Runs a revive countdown in slow motion, then restores the car. Enter saves the car's raceway
 * position, turns on collision ignoring and slows time to 0.15. Update counts RebirthDuration down
 * in real time. When it ends, Update refills Life, restores the saved position, clears limits,
 * sets speed to RebirthCarSpeed and switches to CarRunState. Exit restores timing and collisions.
 */
using UnityEngine;

public class CarRebirthState : CarState 
{
	public const string ID = "CarRebirthState";

    public float RebirthDuration = 3f;

    public float RebirthCarSpeed = 80f;

    private float _currentTime = 0f;

    private float _rebirthDeltaTime = 0f;

    private int _step = 0;

    public RacewayObject CurRacewayObj = null;

    public float CurRacewayMileage = 0f;

    public int CurRacewayMileageIndex = 0;

    private float startPhyTime = 0f;

    public CarRebirthState(GameCar car) : base(car)
	{

	}
	
	public override void Enter()
	{
		base.Enter();

        //重生时间设为真实时间
        startPhyTime = Time.fixedDeltaTime;
        // Scaling the physics step by the slow-motion time scale set below (0.15) keeps physics
        // smooth in slow motion.
        Time.fixedDeltaTime *= 0.15f;

        // realtimeSinceStartup ignores timeScale, so 3 real seconds is the wait, only 0.45 of game
        // time.
        _currentTime = Time.realtimeSinceStartup;
        _rebirthDeltaTime = RebirthDuration;
        _step = 1;
        // Saved now so the car returns to this point whatever Move does during the countdown.
        CurRacewayObj = _car.Info.Status.CurRacewayObj;
        CurRacewayMileage = _car.Info.Status.CurRacewayMileage;
        CurRacewayMileageIndex = _car.Info.Status.CurRacewayMileageIndex;
        _car.Info.Status.AttrBuff.IgnoreCol = true;

        Time.timeScale = 0.15f;

        if (_car.StateMgr.RebirthStateEnterHander != null) _car.StateMgr.RebirthStateEnterHander();
	}
	
	public override void Exit()
	{
		base.Exit();

        // Relies on Enter having stored the step, so Exit must follow an Enter.
        Time.fixedDeltaTime = startPhyTime;
        _car.Info.Status.AttrBuff.IgnoreCol = false;

        // Resets to 1, not to any scale active before Enter.
        Time.timeScale = 1f;

        if (_car.StateMgr.RebirthStateExitHander != null) _car.StateMgr.RebirthStateExitHander();
	}
	
	public override void Update()
	{
		base.Update();

        if (_step == 1)
        {
            if (_rebirthDeltaTime > 0f)
            {
                float deltaTimeReal = Time.realtimeSinceStartup - _currentTime;
                _currentTime = Time.realtimeSinceStartup;
                _rebirthDeltaTime -= deltaTimeReal;
                if (_rebirthDeltaTime <= 0f)
                {
                    _car.CStatus.Life = _car.GCSetting.Life;
                    _car.Info.Status.CurRacewayObj = CurRacewayObj;
                    _car.Info.Status.CurRacewayMileage = CurRacewayMileage;
                    _car.Info.Status.CurRacewayMileageIndex = CurRacewayMileageIndex;
                    _car.Info.Status.CurLimitTime = 0f;
                    _car.Info.Status.InfiniteLimit = false;
                    _car.Info.Status.InfiniteLimitSpeed = 0f;
                    _car.Info.Status.Speed = RebirthCarSpeed;
                    // Step 2 stops further countdown; ChangeState then runs Exit.
                    _step = 2;
                    _car.StateMgr.ChangeState(CarRunState.ID);
                }
            }
        }
        Move();
	}
}
