/*
 * Runs the race rules for a player car and an optional rival car. Init reads the mode's countdown,
 * check and terminal flags, subscribes to each car's raycast hits and finds the terminal pass
 * point. Start then seeds each car's status from the first pass point. Each Update call first runs
 * the task queue, and while running it adds real elapsed time to the player's clocks and turns a
 * time-out or lost life into queued tasks. Hits on objects named "PassPoint..." advance a car's
 * pass count and award mileage or time, and a gate is pooled and destroyed once the other car is
 * not ahead of the hitting car.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class PlayManager
{
	/// <summary>
	/// Created on first access; Init and Reset reuse this one object rather than making a new one.
	/// </summary>
	public static PlayManager Instance
	{
		get 
		{
			if (_instance == null)
				_instance = new PlayManager(); 
			return _instance;
		}
	}

	private static PlayManager _instance = null;

	public enum PlayTaskType
	{
		Win,
		TimeOut,
		Crashed,
		Behind,
		Rebirth,
		ShowFailedDlg,
		ShowSettlementDlg,
	}

	/// <summary>
	/// Each name packs the three flags that Init decodes into ModeInfo; MAX is the no-mode value
	/// that Reset writes.
	/// </summary>
	public enum PlayMode
	{
		Countdown_Check_Terminal,
		Countdown_NoCheck_Terminal,
		Countdown_Check_NoTerminal,
		Countdown_NoCheck_NoTerminal,
		NoCountdown_Check_Terminal,
		NoCountdown_NoCheck_Terminal,
		NoCountdown_Check_NoTerminal,
		NoCountdown_NoCheck_NoTerminal,
		MAX,
	}

	public class PlayModeInfo
	{
		public bool HasCountdown = false;
		public bool HasCheck = false;
		public bool HasTerminal = false;
	}

	public enum SettlementType
	{
		TotalMileage = 1,
		TotalTime = 2,
		OvertakeCars = 3,
		MaxCombo = 4,
		CrashedCars = 5,
		CollectCoins = 6,
	}

	/// <summary>
	/// result hander
	/// </summary>
	public Action<PlayTaskType> PlayResultHander = null;

	public PlayModeInfo ModeInfo = new PlayModeInfo();

	/// <summary>
	/// plater car countdown end hander
	/// 玩家车辆倒计时结束回调事件
	/// </summary>
	public Action PlayerCarCountdownEndHander;

	/// <summary>
	/// plater car arrive terminalPoint hander
	/// 玩家车辆到达终点回调事件
	/// </summary>
	public Action PlayerCarArriveTerminalHander;

	/// <summary>
	/// TaskManager
	/// </summary>
	private TaskManager TaskMgr = new TaskManager();

	/// <summary>
	/// 是否已经初始化
	/// </summary>
	public bool IsInit = false;

	/// <summary>
	/// failed dlg is showing or not
	/// </summary>
	public bool IsFailedDlgShow = false;

	/// <summary>
	/// failed dlg can choose count
	/// </summary>
	public int FailedChooseCount = 1;

	/// <summary>
	/// Index of the first TerminalPoint in the pass point list, or -1 after Reset or when none
	/// exists.
	/// </summary>
	public int TerminalPointPassID = -1;

	/// <summary>
	/// When false, reaching the terminal still stops the clock but queues neither Win nor Behind;
	/// Reset turns it back on.
	/// </summary>
	public bool CanAddTaskWin = true;

	public Action<PlayTaskType> ShowFailedDlgHander = null;

	public Action<PlayTaskType> ShowSettlementDlgHander = null;

	/// <summary>
	/// has failed?
	/// </summary>
	public bool HasFailed = false;

	public Action SettlementHideHander;

	/// <summary>
	/// Base seconds, scaled by each point's CountDownRadio when time is granted.
	/// </summary>
	private float _passCountDown = 0f;

	private List<PassPointInfo> _passPointInfoList = new List<PassPointInfo>();

	private PlayMode _mode = PlayMode.MAX;

	private GameCar _playerCar = null;

	private GameCar _matchCar = null;

	private int _failedChoose = 0;

	private bool _start = false;

	/// <summary>
	/// Mileage at the player's last counted gate; hits within 100 mileage of it are ignored.
	/// </summary>
	private float _playerLastPassPointMileage = 0f;

	private float _matchLastPassPointMileage = 0f;

	private bool _matchArriveTerminalPoint = false;

	private float _startTime = 0f;

	/// <summary>
	/// A zero resultCode does nothing; any other value casts the int back to PlayTaskType and
	/// queues it, e.g. (4, 1) queues Rebirth.
	/// </summary>
	public void OnFailedDlgReturn(int playTaskType, int resultCode)
	{
		if (resultCode != 0)
		{
			PlayTaskType type = (PlayTaskType)playTaskType;
			AddTask(type);
		}
	}

	public void Init(PlayMode mode, float passCountDown, List<PassPointInfo> passPointInfoList, GameCar playerCar, GameCar matchCar)
	{
		// Reset must run first so the handlers on the previous cars are removed before those
		// references are overwritten.
		Reset();

		_mode = mode;

		// E.g. Countdown_Check_Terminal sets all three flags, while NoCountdown_NoCheck_NoTerminal
		// sets none.
		if (_mode == PlayMode.Countdown_Check_NoTerminal ||
		    _mode == PlayMode.Countdown_Check_Terminal ||
		    _mode == PlayMode.Countdown_NoCheck_NoTerminal ||
		    _mode == PlayMode.Countdown_NoCheck_Terminal)
		{
			ModeInfo.HasCountdown = true;
		}

		if (_mode == PlayMode.Countdown_Check_NoTerminal ||
		    _mode == PlayMode.Countdown_Check_Terminal ||
		    _mode == PlayMode.NoCountdown_Check_NoTerminal ||
		    _mode == PlayMode.NoCountdown_Check_Terminal)
		{
			ModeInfo.HasCheck = true;
		}

		if  (_mode == PlayMode.Countdown_Check_Terminal ||
		     _mode == PlayMode.Countdown_NoCheck_Terminal ||
		     _mode == PlayMode.NoCountdown_Check_Terminal ||
		     _mode == PlayMode.NoCountdown_NoCheck_Terminal)
		{
			ModeInfo.HasTerminal = true;
		}

		_passCountDown = passCountDown;

		// The caller's list is kept by reference, so later changes to it affect indexing here.
		_passPointInfoList = passPointInfoList;
	
		_playerCar = playerCar;

		_matchCar = matchCar;

		IsInit = true;

		_start = false;

		if (_playerCar != null)
		{
			_playerCar.EventListener.RaycastHitHander += OnPlayerCar_RaycastHit;
		}

		if (_matchCar != null)
		{
			_matchCar.EventListener.RaycastHitHander += OnMatchCar_RaycastHit;
		}

		if (ModeInfo.HasCountdown)
		{
			
		}
		
		if (ModeInfo.HasCheck)
		{
			
		}
		
		if (ModeInfo.HasTerminal)
		{
			// Only the first TerminalPoint is recorded; with none, the mode stays terminal and
			// only an error is logged.
			for (int i = 0; i < _passPointInfoList.Count; i++)
			{
				if (_passPointInfoList[i].Type == PassPointInfo.PointType.TerminalPoint)
				{
					TerminalPointPassID = i;
					break;
				}
			}

			if (TerminalPointPassID == -1)
				Debug.LogError("[PlayManager.Init] (Terminal)Mode but there is no TerminalPoint");
		}
	}

	/// <summary>
	/// TimeOut, Crashed and Behind mark HasFailed. With FailedChooseCount above zero they freeze
	/// scaled time and queue the failed dialog, otherwise the settlement. ShowFailedDlg and
	/// ShowSettlementDlg fall through with no task.
	/// </summary>
	public void AddTask(PlayTaskType type)
	{
		switch (type)
		{
		case PlayTaskType.Win:
		{
			TaskMgr.AddTask(new PlayShowSettlementDlgTask(PlayTaskType.Win));
			break;
		}
		case PlayTaskType.TimeOut:
		{
			HasFailed = true;
			if (FailedChooseCount > 0)
			{
				// Setting scaled time to zero does not stop this class's clocks, which read
				// realtimeSinceStartup.
				Time.timeScale = 0;
				TaskMgr.AddTask(new PlayShowFailedDlgTask(PlayTaskType.TimeOut));
			}
			else
				TaskMgr.AddTask(new PlayShowSettlementDlgTask(PlayTaskType.TimeOut));
			break;
		}
		case PlayTaskType.Crashed:
		{
			HasFailed = true;
			if (FailedChooseCount > 0)
			{
				Time.timeScale = 0;
				TaskMgr.AddTask(new PlayShowFailedDlgTask(PlayTaskType.Crashed));
			}
			else
				TaskMgr.AddTask(new PlayShowSettlementDlgTask(PlayTaskType.Crashed));
			break;
		}
		case PlayTaskType.Behind:
		{
			HasFailed = true;
			if (FailedChooseCount > 0)
			{
				Time.timeScale = 0;
				TaskMgr.AddTask(new PlayShowFailedDlgTask(PlayTaskType.Behind));
			}
			else
				TaskMgr.AddTask(new PlayShowSettlementDlgTask(PlayTaskType.Behind));
			break;
		}
		case PlayTaskType.Rebirth:
		{
			TaskMgr.AddTask(new PlayRebirthTask(_playerCar));
			break;
		}
		}
	}

	/// <summary>
	/// Needs a non-empty pass point list, because index 0 sets the opening countdown, e.g. 30 × 1.5
	/// = 45 seconds.
	/// </summary>
	public virtual void Start()
	{
		_start = true;

		if (_playerCar != null)
		{
			_playerCar.CStatus.TotalMileage = _playerCar.Info.Status.Mileage;
			_playerCar.CStatus.PassCount = 0;
			_playerCar.CStatus.CountdownTime = _passCountDown * _passPointInfoList[0].CountDownRadio ;
			_playerCar.CStatus.TotalTime = 0;
		}

		if (_matchCar != null)
		{
			_matchCar.CStatus.TotalMileage = _matchCar.Info.Status.Mileage;
			_matchCar.CStatus.PassCount = 0;
			_matchCar.CStatus.CountdownTime = _passCountDown * _passPointInfoList[0].CountDownRadio;
			_matchCar.CStatus.TotalTime = 0;
		}

		// Baseline for the first Update delta.
		_startTime = Time.realtimeSinceStartup;

		TaskMgr.Start();

		HasFailed = false;
	}

	/// <summary>
	/// Handlers are removed before the car references are nulled. The pass point list, base
	/// countdown, IsInit and the task queue are left as they are.
	/// </summary>
	public virtual void Reset()
	{
		if (_playerCar != null)
		{
			_playerCar.EventListener.RaycastHitHander -= OnPlayerCar_RaycastHit;
		}
		
		if (_matchCar != null)
		{
			_matchCar.EventListener.RaycastHitHander -= OnMatchCar_RaycastHit;
		}

		_mode = PlayMode.MAX;
		ModeInfo.HasCountdown = false;
		ModeInfo.HasCheck = false;
		ModeInfo.HasTerminal = false;
		_playerCar = null;
		_matchCar = null;
		_start = false;
		TerminalPointPassID = -1;
		_playerLastPassPointMileage = 0f;
		_matchLastPassPointMileage = 0f;
		_matchArriveTerminalPoint = false;
		FailedChooseCount = 1;

		CanAddTaskWin = true;
		HasFailed = false;
	}

	public virtual void Pause()
	{
		_start = false;
	}

	/// <summary>
	/// Moving the baseline to now keeps the paused span out of the next delta.
	/// </summary>
	public virtual void Continue()
	{
		_start = true;
		_startTime = Time.realtimeSinceStartup;
	}

	public virtual void Update()
	{
		// Runs before the running check so queued dialogs and rebirths still advance while
		// stopped.
		TaskMgr.Update();

		if (_start == false)
			return;

		// Real seconds since the last Update, Start or Continue. E.g. a countdown of 2.0 with a
		// delta of 2.5 gives -0.5, which is clamped to 0 and queues TimeOut.
		float deltaTime = Time.realtimeSinceStartup - _startTime;

		// Only the player's clocks advance here; the rival's TotalTime and CountdownTime do not.
		if (_playerCar != null && _playerCar.IsStart)
		{
			_playerCar.CStatus.TotalTime += deltaTime;

			if (ModeInfo.HasCountdown)
			{
				_playerCar.CStatus.CountdownTime -= deltaTime;
				if (_playerCar.CStatus.CountdownTime <= 0)
				{
					_playerCar.CStatus.CountdownTime = 0;

					if (PlayerCarCountdownEndHander != null)
						PlayerCarCountdownEndHander();

					AddTask(PlayTaskType.TimeOut);
					_start = false;
				}
			}

			// With neither a terminal nor a countdown, zero life ends the run as Crashed.
			// Otherwise the car enters CarRebirthState once, and the state check stops repeat
			// Rebirth tasks.
			if (!ModeInfo.HasTerminal && !ModeInfo.HasCountdown)
			{
				if (_playerCar.CStatus.Life <= 0)
				{
					AddTask(PlayTaskType.Crashed);
					_start = false;
				}
			}
			else
			{
				if (_playerCar.StateMgr.CurStateId != "CarRebirthState")
				{
					if (_playerCar.CStatus.Life <= 0)
					{
						_playerCar.StateMgr.ChangeState("CarRebirthState");
						AddTask(PlayTaskType.Rebirth);
					}
				}
			}
		}

		// Moved after the checks so each frame's time is counted exactly once.
		_startTime = Time.realtimeSinceStartup;
	}

	void OnPlayerCar_RaycastHit(RaycastHit hit)
	{
		if (_start == false)
			return;

		Collider co = hit.collider;
		if (co == null)
			return;

		if (co.name.StartsWith("PassPoint"))
		{
			// One gate can be hit by several raycasts; the 100-mileage gap keeps it from counting
			// twice.
			if (Mathf.Abs(_playerCar.Info.Status.Mileage - _playerLastPassPointMileage) < 100f)
			{
				return;
			}
			_playerLastPassPointMileage = _playerCar.Info.Status.Mileage;

			_playerCar.CStatus.PassCount++;

			// Mileage comes from the point just passed, clamped to the last entry, e.g. a list of
			// 3 with PassCount 5 gives index min(4, 2) = 2.
			int passCount = _playerCar.CStatus.PassCount - 1 < _passPointInfoList.Count ? _playerCar.CStatus.PassCount - 1 : _passPointInfoList.Count - 1;
			_playerCar.CStatus.PassMileage += _passPointInfoList[passCount].Mileage;

			// The type is read one index ahead of the mileage, e.g. PassCount 1 takes its mileage
			// from [0] and its type from [1], also clamped to the last entry.
			int passType = (_playerCar.CStatus.PassCount < _passPointInfoList.Count) ? _playerCar.CStatus.PassCount : _passPointInfoList.Count - 1;
			PassPointInfo.PointType type = _passPointInfoList[passType].Type;

			switch (type)
			{
			case PassPointInfo.PointType.Null:
				{
					break;
				}
			case PassPointInfo.PointType.CheckPoint:
				{
					// Grants more countdown, e.g. 30 × 0.5 = 15 seconds.
					_playerCar.CStatus.CountdownTime += _passCountDown * _passPointInfoList[passType].CountDownRadio;
					_playerCar.Info.Status.CheckPoint ++;
					_playerCar.EventListener.OnArriveCheckPoint();
					break;
				}
			case PassPointInfo.PointType.TerminalPoint:
				{
					if (PlayerCarArriveTerminalHander != null)
						PlayerCarArriveTerminalHander();

					if (ModeInfo.HasTerminal)
					{
						if (CanAddTaskWin)
						{
							// If the rival has already flagged the terminal, the player is Behind;
							// otherwise this is a Win.
							if (_matchArriveTerminalPoint)
							{
								AddTask(PlayTaskType.Behind);
							}
							else
							{
								AddTask(PlayTaskType.Win);
							}
						}
						// The race clock stops at the terminal also when CanAddTaskWin is off.
						_start = false;
					}

					break;
				}
			default:
				{
					break;
				}
			}

			// The gate stays for the rival to hit unless the rival is missing or is level with or
			// ahead of the player on both pass count and TotalMileage.
			if ((_matchCar != null && _matchCar.CStatus.PassCount >= _playerCar.CStatus.PassCount && _matchCar.CStatus.TotalMileage >= _playerCar.CStatus.TotalMileage)|| _matchCar == null)
			{
				_playerCar.AudioMgr.PlayAudio(_playerCar.Info.Setting.SFX.CheckPoint, true);

				// Expects the hit collider's grandparent to hold the two gate halves as children 0
				// and 1, which go back to the pool for their type before the container is
				// destroyed.
				Transform p = hit.transform.parent.parent;
				GameObject one = p.GetChild(0).gameObject;
				GameObject two = p.GetChild(1).gameObject;

				switch (type)
				{
				case PassPointInfo.PointType.Null:
					AreaManager.Instance.ReturnPassPointNullToPool(one);
					AreaManager.Instance.ReturnPassPointNullToPool(two);
					break;
				case PassPointInfo.PointType.CheckPoint:
					AreaManager.Instance.ReturnPassPointCheckToPool(one);
					AreaManager.Instance.ReturnPassPointCheckToPool(two);
					break;
				case PassPointInfo.PointType.TerminalPoint:
					AreaManager.Instance.ReturnPassPointTerminalToPool(one);
					AreaManager.Instance.ReturnPassPointTerminalToPool(two);
					break;
				}
				
				GameObject.DestroyImmediate(p.gameObject);
			}
		}
	}

	/// <summary>
	/// Mirrors the player handler for the rival. Here the terminal only sets
	/// _matchArriveTerminalPoint, which the player handler reads to choose Behind over Win.
	/// </summary>
	void OnMatchCar_RaycastHit(RaycastHit hit)
	{
		if (_start == false)
			return;
		
		Collider co = hit.collider;
		
		if (co.name.StartsWith("PassPoint"))
		{
			if (Mathf.Abs(_matchCar.Info.Status.Mileage - _matchLastPassPointMileage) < 100f)
			{
				return;
			}
			_matchLastPassPointMileage = _matchCar.Info.Status.Mileage;

			_matchCar.CStatus.PassCount++;
			
			int passCount = _matchCar.CStatus.PassCount - 1 < _passPointInfoList.Count ? _matchCar.CStatus.PassCount - 1 : _passPointInfoList.Count - 1;
			_matchCar.CStatus.PassMileage += _passPointInfoList[passCount].Mileage;
			
			int passType = (_matchCar.CStatus.PassCount < _passPointInfoList.Count) ? _matchCar.CStatus.PassCount : _passPointInfoList.Count - 1;
			PassPointInfo.PointType type = _passPointInfoList[passType].Type;
			
			switch (type)
			{
			case PassPointInfo.PointType.Null:
			{
				break;
			}
			case PassPointInfo.PointType.CheckPoint:
			{
				_matchCar.CStatus.CountdownTime += _passCountDown * _passPointInfoList[passType].CountDownRadio;
				_matchCar.EventListener.OnArriveCheckPoint();
				break;
			}
			case PassPointInfo.PointType.TerminalPoint:
			{
				_matchArriveTerminalPoint = true;
				break;
			}
			}
			
			// Removes the gate only when the player is level with or ahead of the rival, so a
			// trailing player can still hit it.
			if (_playerCar.CStatus.PassCount >= _matchCar.CStatus.PassCount && _playerCar.CStatus.TotalMileage >= _matchCar.CStatus.TotalMileage)
			{
				_matchCar.AudioMgr.PlayAudio(_matchCar.Info.Setting.SFX.CheckPoint, true);
				
				Transform p = hit.transform.parent.parent;
				GameObject one = p.GetChild(0).gameObject;
				GameObject two = p.GetChild(1).gameObject;
				switch (type)
				{ 
					case PassPointInfo.PointType.Null:
						AreaManager.Instance.ReturnPassPointNullToPool(one);
						AreaManager.Instance.ReturnPassPointNullToPool(two);
						break;
					case PassPointInfo.PointType.CheckPoint:
						AreaManager.Instance.ReturnPassPointCheckToPool(one);
						AreaManager.Instance.ReturnPassPointCheckToPool(two);
						break;
					case PassPointInfo.PointType.TerminalPoint:
						AreaManager.Instance.ReturnPassPointTerminalToPool(one);
						AreaManager.Instance.ReturnPassPointTerminalToPool(two);
						break;
				}
				GameObject.DestroyImmediate(p.gameObject);
			}
		}
	}
}
