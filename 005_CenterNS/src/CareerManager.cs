/*
 * Tracks one career mission for the player car and decides whether the mission and its time bonus
 * were met. Init hooks the car's combo, NOS-hit and coin-pickup events and PlayManager's
 * finish-line event. Each handler reads the matching counter from the car's status and reports it
 * through MissionProgressChangedHander; once the counter reaches the goal, the handler sets the
 * completion flags and calls TriggerMissionResult. That method reports both flags to listeners and
 * queues PlayManager's Win task at most once per run. Start or ReStart must clear the flags before
 * each run, and UnInit removes the same handlers Init added.
 */
using System;
using UnityEngine;

/// <summary>
/// 生涯任务管理
/// </summary>
public class CareerManager
{
    /// <summary>
    /// Mission definition passed to Init. Type selects which counter is compared with Goal. Bonus
    /// is the least remaining countdown time, read from the car's CountdownTime, that earns the
    /// bonus.
    /// </summary>
    public class MissionInfo
    {
        public enum MType
        {
            ReachFinishLine = 1,
            OvertakeCars = 2,
            ReachMaxCombo = 3,
            CrashedCars = 4,
            CollectCoins = 5,
        };
        public PlayManager.SettlementType Type;
        public int Goal = 0;
        public float Countdown = 0;
        public int Reward = 0;
        public float Bonus = 0;
        public int BonusReward = 0;
    }

    #region 事件
    // ------ 表现相关 ------
    public bool IsBonusDlgShow = false;
    public Action ShowBonusDlgHander = null;

    /// <summary>
    /// Called with the current value of the tracked counter each time a matching event arrives,
    /// including after the goal is reached.
    /// </summary>
    public Action<int/*progress:current mission progress*/> MissionProgressChangedHander = null;
    /// <summary>
    /// Receives the mission and bonus flags every time TriggerMissionResult runs, which can happen
    /// several times in one run.
    /// </summary>
    public Action<bool/*missionComleted*/, bool/*bonusCompleted*/> MissionResultHander = null;
    #endregion

    #region 属性
    public bool IsInit = false;
    private int _careerID = 0;


    private MissionInfo _missionInfo = null;
    bool _missionCompleted = false;
    bool _bonusCompleted = false;
    /// <summary>
    /// Set once Win has been queued, so repeated results in one run queue it only once; Start and
    /// ReStart clear it.
    /// </summary>
    bool _winQueued = false;

    float _currentCountdown = 0;
    GameCar _playerCar = null;

    #endregion

    /// <summary>
    /// Created on first access and shared by every caller afterwards.
    /// </summary>
    public static CareerManager Instance
    {
        get
        {
            if (_instance == null)
                _instance = new CareerManager();
            return _instance;
        }
    }

    /// <summary>
    /// 初始化进程信息
    /// </summary>
    public void Init(int careerID, MissionInfo missionInfo, GameCar playerCar)
    {
        // The mission and car are stored before subscribing, because the handlers read both as
        // soon as an event arrives.
        _careerID = careerID;
        _missionInfo = missionInfo;
        _playerCar = playerCar;
        _playerCar.EventListener.ComboChangedHander += OnPlayerCar_ComboChanged;
        _playerCar.StateMgr.NosHitOtherHander += OnPlayerCar_NOSHitCar;
        _playerCar.StateMgr.PickUpCoinHander += OnPlayerCar_PickUpCoin;

        PlayManager.Instance.PlayerCarArriveTerminalHander += OnPlayerCar_ArriveTerminal;

        // Turned off here; in this class Win is queued by TriggerMissionResult once the mission is
        // met.
        PlayManager.Instance.CanAddTaskWin = false;
        IsInit = true;
    }

    public void UnInit()
    {
        // Expects Init to have run first: _playerCar is dereferenced, so calling this before Init
        // throws a NullReferenceException.
        _playerCar.EventListener.ComboChangedHander -= OnPlayerCar_ComboChanged;
        _playerCar.StateMgr.NosHitOtherHander -= OnPlayerCar_NOSHitCar;
        _playerCar.StateMgr.PickUpCoinHander -= OnPlayerCar_PickUpCoin;

        PlayManager.Instance.PlayerCarArriveTerminalHander -= OnPlayerCar_ArriveTerminal;
    }

    /// <summary>
    /// Clears the per-run result so the next run can complete the mission and queue Win again;
    /// ReStart does the same.
    /// </summary>
    public void Start()
    {
        _missionCompleted = false;
        _winQueued = false;
        _bonusCompleted = false;
        _currentCountdown = 0;
    }

    public void ReStart()
    {
        _missionCompleted = false;
        _winQueued = false;
        _bonusCompleted = false;
        _currentCountdown = 0;
    }

    public void Pause()
    {

    }

    public void Continue()
    {

    }

    public void Update()
    {

    }

    /// <summary>
    /// Both flags are always reported, but Win is queued only when the mission is completed, and once.
    /// </summary>
    public void TriggerMissionResult()
    {
        if (MissionResultHander != null)
            MissionResultHander(_missionCompleted, _bonusCompleted);

        if (_missionCompleted && !_winQueued)
        {
            _winQueued = true;
            PlayManager.Instance.AddTask(PlayManager.PlayTaskType.Win);
        }
    }

    private void OnPlayerCar_ArriveTerminal()
    {
        // Reaching the finish line completes a mileage or time mission; a count mission (overtakes,
        // combo, crashes, coins) stays as its goal left it.
        if (_missionInfo.Type == PlayManager.SettlementType.TotalMileage || _missionInfo.Type == PlayManager.SettlementType.TotalTime)
            _missionCompleted = true;
        if (_missionCompleted && !PlayManager.Instance.HasFailed)
        {
            // The bonus needs the mission met, no failure and remaining time at least Bonus, e.g.
            // Bonus 10 with 12 left earns it, with 9 left does not.
            _bonusCompleted = (_playerCar.CStatus.CountdownTime >= _missionInfo.Bonus ? true : false);
        }
        else
        {
            _bonusCompleted = false;
        }

        TriggerMissionResult();
    }

    private void OnPlayerCar_ComboChanged(int comboLevel, int combo)
    {
        // A combo that resets to zero sends no progress report and cannot complete a mission.
        if (combo == 0)
            return;

        // Only overtake and max-combo missions advance on combo changes; other mission types
        // ignore this event. Example: with Goal 5, the change that brings Overtakes to 5 reports
        // 5, marks the mission met and queues Win. A later change that reports 6 repeats the
        // result, but Win is not queued again.
        switch (_missionInfo.Type)
        {
            case PlayManager.SettlementType.OvertakeCars:
                {
                    if (MissionProgressChangedHander != null)
                        MissionProgressChangedHander(_playerCar.CStatus.Overtakes);
                    if (_playerCar.CStatus.Overtakes >= _missionInfo.Goal)
                    {
                        _missionCompleted = true;
                        if (!PlayManager.Instance.HasFailed)
                        {
                            _bonusCompleted = (_playerCar.CStatus.CountdownTime >= _missionInfo.Bonus ? true : false);
                        }
                        else
                        {
                            _bonusCompleted = false;
                        }

                        TriggerMissionResult();
                    }
                }
                break;
            case PlayManager.SettlementType.MaxCombo:
                {
                    if (MissionProgressChangedHander != null)
                        MissionProgressChangedHander(_playerCar.CStatus.MaxCombo);
                    if (_playerCar.CStatus.MaxCombo >= _missionInfo.Goal)
                    {
                        _missionCompleted = true;
                        if (!PlayManager.Instance.HasFailed)
                        {
                            _bonusCompleted = (_playerCar.CStatus.CountdownTime >= _missionInfo.Bonus ? true : false);
                        }
                        else
                        {
                            _bonusCompleted = false;
                        }

                        TriggerMissionResult();
                    }
                }
                break;
        }
    }

    private void OnPlayerCar_NOSHitCar(GameCar car, GameCar.HitCarPart part)
    {
        // Only hits on the Left or Right part count, and only during a crashed-cars mission.
        if (_missionInfo.Type == PlayManager.SettlementType.CrashedCars && (part == GameCar.HitCarPart.Left || part == GameCar.HitCarPart.Right))
        {
            if (MissionProgressChangedHander != null)
                MissionProgressChangedHander(_playerCar.CStatus.CrashCars);
            if (_playerCar.CStatus.CrashCars >= _missionInfo.Goal)
            {
                _missionCompleted = true;
                if (!PlayManager.Instance.HasFailed)
                {
                    _bonusCompleted = (_playerCar.CStatus.CountdownTime >= _missionInfo.Bonus ? true : false);
                }
                else
                {
                    _bonusCompleted = false;
                }

                TriggerMissionResult();
            }
        }
    }

    private void OnPlayerCar_PickUpCoin()
    {
        // Coin missions compare the car's Pickups counter with Goal on every pickup, and the
        // progress report comes before that check.
        if (_missionInfo.Type == PlayManager.SettlementType.CollectCoins)
        {
            if (MissionProgressChangedHander != null)
                MissionProgressChangedHander(_playerCar.CStatus.Pickups);
            if (_playerCar.CStatus.Pickups >= _missionInfo.Goal)
            {
                _missionCompleted = true;
                if (!PlayManager.Instance.HasFailed)
                {
                    _bonusCompleted = (_playerCar.CStatus.CountdownTime >= _missionInfo.Bonus ? true : false);
                }
                else
                {
                    _bonusCompleted = false;
                }

                TriggerMissionResult();
            }
        }
    }

    private static CareerManager _instance = null;
}
