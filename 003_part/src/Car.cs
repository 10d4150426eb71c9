/*
 * Loads a car asset asynchronously, builds it in the scene, and then drives its light, smoke,
 * skidmark and sound effects during a race. Create copies the setting, resets state and starts a
 * bundle load. The load callback goes to OnLoadDataCompleted, which picks or makes the root
 * object, places it and initialises CarObject. CarObject's callback optionally finds front lights
 * and loads an animator controller, then ends in Finish. Finish builds the animator, motion and
 * sense helpers, activates the root and reports through the AsyncResult callback. Effects and
 * sounds are queued on _taskMgr, which only advances inside OnObjectUpdate; the toggle methods
 * look effects up by "Effect/" plus the setting's data name.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>
/// 語意：描述一台車具體是怎樣的車，例如：乘用的RACCA赛车 (car data + car prefab)
/// </summary>
public class Car
{
	#region var
	/// <summary>
	/// Names the root GameObject built in OnLoadDataCompleted, and is the child name searched for
	/// under the given root when the data object is not used as root.
	/// </summary>
	public string GUID;
	/// <summary>
	/// 是否为玩家所驾驶的车辆(包含Sense触碰监听，输入控制等…)
	/// </summary>
	public bool IsPlayer = false;
	/// <summary>
	/// 车的各种资料
	/// </summary>
	public CarInfo Info;
	/// <summary>
	/// 汽车相关事件的驱动器
	/// </summary>
	public CarEventListener EventListener = new CarEventListener();
	/// <summary>
	/// 存放特效
	/// data name, fx or null
	/// </summary>
	public Dictionary<string, Effect> Effects = new Dictionary<string, Effect>();
	/// <summary>
	/// 轮胎痕迹粒子特效管理己
	/// </summary>
	public FxTyreSkidmark Effect_TyreSkidmark = null;
	/// <summary>
	/// 以下为组件，依照使用目的而获取，还有属于汽车的行为也会在这里
	/// </summary>
	public CarObject CarObj;
	/// <summary>
	/// Animator, Motion and Sense are built in Finish; Animator stays null when the setting has no
	/// animation or no Animator component exists, so every caller tests it first.
	/// </summary>
	public CarAnimator Animator;
	public CarMotion Motion;
	public CarSense Sense;
	/// <summary>
	/// Taken in Finish from the data object, or from CarObject's own object when the data is the
	/// root; ToggleCollision uses it without a null check.
	/// </summary>
	public BoxCollider ThisCollider;
	public Rigidbody RigidbodyCom;
	public AudioManager AudioMgr = new AudioManager();

	/// <summary>
	/// Set by Start and cleared by Stop; OnObjectUpdate runs sensing, skidmarks and the body-change
	/// timeline only while it is true.
	/// </summary>
	public bool IsStart = false;
	/// <summary>
	/// Read in the CarObject init callback: while false, front light lookup and animator setup are
	/// skipped and Finish runs with no animator.
	/// </summary>
	public bool IsCreated = false;

	/// <summary>
	/// Receives the source of each sound as its creation task completes; cleared in DestoryFXs.
	/// </summary>
	public List<AudioSource> AudioSourceList = new List<AudioSource>();
	/// <summary>
	/// Holds effect and sound creation tasks; it advances only in OnObjectUpdate, so nothing queued
	/// by CreateFXs completes until the car object is being updated.
	/// </summary>
	public TaskManager _taskMgr = new TaskManager();

	/// <summary>
	/// Called with _createResult once creation ends; ResultCode is set to -1 on a failed load or an
	/// exception in Finish.
	/// </summary>
	public Action<AsyncResult> _createCallback = null;
	public AsyncResult _createResult = null;

	// 暫存propierties
	private Transform _root;
	/// <summary>
	/// True makes the instantiated data object itself the car root (renamed to GUID); false puts
	/// the car under a separate root found or created by GUID.
	/// </summary>
	private bool _dataAsCarRootObj;
	/// <summary>
	/// Position and direction are kept until the asynchronous load ends, then applied as local
	/// position and LookRotation.
	/// </summary>
	private Vector3 _position;
	private Vector3 _direction;

	private Effect _fxFrontLightLeft = null;  // 長燈時使用，因為在Effects中兩個都有效果所以沿南個變數控制開關
	private Effect _fxFrontLightRight = null; // 長燈時使用，因為在Effects中兩個都有效果所以沿南個變數控制開關

	#endregion


	#region Constructor

	#endregion

	#region Method: interface
	
	/// <summary>
	/// Queues one creation task per effect whose data name is set; empty names are skipped. The
	/// final CallbackTask carries createFXsCallback. Results land in Effects, in
	/// Effect_TyreSkidmark or in AudioSourceList as each task completes.
	/// </summary>
	public virtual void CreateFXs(Action createFXsCallback)
	{
		// Stored in a field so the CallbackTask queued at the end can invoke it.
		_createFXsCallback = createFXsCallback;

		// Keeps the last path segment, e.g. "Car/RACCA" gives "RACCA" and dummyPath
		// "BodyMesh/ChassisMesh/RACCA/"; with no '/', LastIndexOf gives -1 and the whole name is
		// kept.
		string dataName = Info.Setting.CarDataName.Substring(Info.Setting.CarDataName.LastIndexOf("/") + 1);
		string dummyPath = "BodyMesh/ChassisMesh/" + dataName + "/";
		if(!string.IsNullOrEmpty(Info.Setting.FX.BrakeLightDataName)){
			List<Transform> inputPosList = new List<Transform>();
			// Brake light and brake trail both use the two rear light points, so one task produces
			// an effect at each.
			inputPosList.Add(CarObj.Dp_Light_RL);
			inputPosList.Add(CarObj.Dp_Light_RR);
			CreateEffectTask createBrakeFXTask = new CreateEffectTask("Effect/" + Info.Setting.FX.BrakeLightDataName, inputPosList, -1);
			createBrakeFXTask.CreateCompleted = OnCreateFXCompleted;
			_taskMgr.AddTask(createBrakeFXTask);
		}
		if(!string.IsNullOrEmpty(Info.Setting.FX.BrakeLightTrialDataName)){
			List<Transform> inputPosList = new List<Transform>();
			inputPosList.Add(CarObj.Dp_Light_RL);
			inputPosList.Add(CarObj.Dp_Light_RR);			
			CreateEffectTask createBrakeTrialFXTask = new CreateEffectTask("Effect/" + Info.Setting.FX.BrakeLightTrialDataName, inputPosList, -1);
			createBrakeTrialFXTask.CreateCompleted = OnCreateFXCompleted;
			_taskMgr.AddTask(createBrakeTrialFXTask);
		}

		// Both turn lights share one data name, so each task stores its result under a "Left" or
		// "Right" suffix to keep two separate entries.
		if(IsPlayer){
			if(!string.IsNullOrEmpty(Info.Setting.FX.TurnLightDataName)){
				List<Transform> inputPosList = new List<Transform>();
				inputPosList.Add(CarObj.Dp_Light_RL);
				CreateEffectTask createTurnLightFXTaskLeft = new CreateEffectTask("Effect/" + Info.Setting.FX.TurnLightDataName, inputPosList, -1);
				// A lambda replaces OnCreateFXCompleted here; the shared handler would store both
				// lights under the same key, and the second would overwrite the first.
				createTurnLightFXTaskLeft.CreateCompleted = (name, fx) => Effects[name + "Left"] = fx;
				_taskMgr.AddTask(createTurnLightFXTaskLeft);
			}
			if(!string.IsNullOrEmpty(Info.Setting.FX.TurnLightDataName)){
				List<Transform> inputPosList = new List<Transform>();
				inputPosList.Add(CarObj.Dp_Light_RR);
				CreateEffectTask createTurnLightFXTaskRight = new CreateEffectTask("Effect/" + Info.Setting.FX.TurnLightDataName, inputPosList, -1);
				createTurnLightFXTaskRight.CreateCompleted = (name, fx) => Effects[name + "Right"] = fx;
				_taskMgr.AddTask(createTurnLightFXTaskRight);
			}
		}else{
			// For other cars, FX_TurnLight children already in the model are wrapped, with keys
			// built the same way as the player's so both Toggle*TurnLight methods work for either;
			// a missing child leaves no entry and the toggle does nothing.
			Transform findTrasnform = CarObj.CarRootObj.Find(dummyPath + "D_Light_RL/FX_TurnLight");
			if(findTrasnform != null)
				Effects["Effect/" + Info.Setting.FX.TurnLightDataName + "Left"] = new Effect(findTrasnform.gameObject, -1);

			findTrasnform = CarObj.CarRootObj.Find(dummyPath + "D_Light_RR/FX_TurnLight");
			if(findTrasnform != null)
				Effects["Effect/" + Info.Setting.FX.TurnLightDataName + "Right"] = new Effect(findTrasnform.gameObject, -1);
		}

		if(!string.IsNullOrEmpty(Info.Setting.FX.TyreSkidmarksDataName)){
			// The skidmark task needs the wheel objects and wheel diameter; without wheels it is
			// not queued and ToggleTyreSkidmark stays a no-op.
			if(CarObj.WheelObjs != null){
				CreateEffectTyreSkidmarkTask createTyreSkidmarkTask = new CreateEffectTyreSkidmarkTask("Effect/" + Info.Setting.FX.TyreSkidmarksDataName, null, CarObj.WheelObjs.ToArray(), Info.Setting.Attr.WheelDiameter);
				createTyreSkidmarkTask.CreateCompleted = OnCreateFXTyreSkidmarkCompleted;
				_taskMgr.AddTask(createTyreSkidmarkTask);
			}
		}

		if(!string.IsNullOrEmpty(Info.Setting.FX.TyreSmokeDataName)){
			List<Transform> inputPosList = new List<Transform>();
			inputPosList.Add(CarObj.Dp_Wheel_FL);
			inputPosList.Add(CarObj.Dp_Wheel_FR);
			inputPosList.Add(CarObj.Dp_Wheel_RL);
			inputPosList.Add(CarObj.Dp_Wheel_RR);
			CreateEffectTask createTyreSmokeFXTask = new CreateEffectTask("Effect/" + Info.Setting.FX.TyreSmokeDataName, inputPosList, -1);
			createTyreSmokeFXTask.CreateCompleted = OnCreateFXCompleted;
			_taskMgr.AddTask(createTyreSmokeFXTask);
		}

		if(!string.IsNullOrEmpty(Info.Setting.FX.InvincibleDataName)){
			List<Transform> inputPosList = new List<Transform>();
			inputPosList.Add(CarObj.Dp_Front);
			CreateEffectTask createInvincibleFXTask = new CreateEffectTask("Effect/" + Info.Setting.FX.InvincibleDataName, inputPosList, -1);
			createInvincibleFXTask.CreateCompleted = OnCreateFXCompleted;
			_taskMgr.AddTask(createInvincibleFXTask);
		}

		if(!string.IsNullOrEmpty(Info.Setting.FX.CarChangeDataName)){
			List<Transform> inputPosList = new List<Transform>();
			inputPosList.Add(CarObj.Dp_OriginalPoint);
			CreateEffectTask createTagChangeFXTask = new CreateEffectTask("Effect/" + Info.Setting.FX.CarChangeDataName, inputPosList, -1);
			createTagChangeFXTask.CreateCompleted = OnCreateFXCompleted;
			_taskMgr.AddTask(createTagChangeFXTask);
		}

		if(!string.IsNullOrEmpty(Info.Setting.FX.VentFireDataName)){
			List<Transform> inputPosList = new List<Transform>();
			// Only tail gas points that exist are used, so the list can hold zero to four
			// transforms.
			if(CarObj.Dp_Tail_Gas_01 != null) inputPosList.Add(CarObj.Dp_Tail_Gas_01);
			if(CarObj.Dp_Tail_Gas_02 != null) inputPosList.Add(CarObj.Dp_Tail_Gas_02);
			if(CarObj.Dp_Tail_Gas_03 != null) inputPosList.Add(CarObj.Dp_Tail_Gas_03);
			if(CarObj.Dp_Tail_Gas_04 != null) inputPosList.Add(CarObj.Dp_Tail_Gas_04);
			CreateEffectTask createVentFXTask = new CreateEffectTask("Effect/" + Info.Setting.FX.VentFireDataName, inputPosList, -1);
			createVentFXTask.CreateCompleted = OnCreateFXCompleted;
			_taskMgr.AddTask(createVentFXTask);
		}

		// Sound tasks are queued before the callback task, so they sit ahead of it in the task
		// manager.
		CreateSoundEffect();
		_taskMgr.AddTask(new CallbackTask { CallbackHander = _createFXsCallback });
	}

	/// <summary>
	/// Effects entries are destroyed and removed only for the player car; for others the dictionary
	/// keeps its entries. Sources and AudioMgr are cleared in either case.
	/// </summary>
	public virtual void DestoryFXs()
	{
		if(Effects != null){
			// Keys are copied first because the loop removes entries from Effects, which a direct
			// enumeration of the dictionary does not allow.
			List<string> effectKeyList = new List<string>(Effects.Keys);

			for(int i = 0; i < effectKeyList.Count; i++){
				if(IsPlayer) {
					Effects[effectKeyList[i]].Destory();
					Effects[effectKeyList[i]] = null;
					Effects.Remove(effectKeyList[i]);
				}
			}
		}

		AudioSourceList.Clear();

		AudioMgr.DestoryAll();
	}

	/// <summary>
	/// Each set sound name gets a task that creates it through AudioMgr on the car's origin point.
	/// </summary>
	private void CreateSoundEffect()
	{
		if(!string.IsNullOrEmpty(Info.Setting.SFX.SkidDataName)){
			CreateSoundEffectTask createSkidTask = new CreateSoundEffectTask(AudioMgr, Info.Setting.SFX.SkidDataName, CarObj.Dp_OriginalPoint.gameObject);
			createSkidTask.CreateCompleted = OnCreateSFXCompleted;
			_taskMgr.AddTask(createSkidTask);
		}

		if(!string.IsNullOrEmpty(Info.Setting.SFX.NOSDataName)){
			CreateSoundEffectTask createNOSTask = new CreateSoundEffectTask(AudioMgr, Info.Setting.SFX.NOSDataName, CarObj.Dp_OriginalPoint.gameObject);
			createNOSTask.CreateCompleted = OnCreateSFXCompleted;
			_taskMgr.AddTask(createNOSTask);
		}
		
	  	if(!string.IsNullOrEmpty(Info.Setting.SFX.HitSide)){
			CreateSoundEffectTask createHitSideTask = new CreateSoundEffectTask(AudioMgr, Info.Setting.SFX.HitSide, CarObj.Dp_OriginalPoint.gameObject);
			createHitSideTask.CreateCompleted = OnCreateSFXCompleted;
			_taskMgr.AddTask(createHitSideTask);
		}

		if(!string.IsNullOrEmpty(Info.Setting.SFX.HitRear)){
			CreateSoundEffectTask createHitRearTask = new CreateSoundEffectTask(AudioMgr, Info.Setting.SFX.HitRear, CarObj.Dp_OriginalPoint.gameObject);
			createHitRearTask.CreateCompleted = OnCreateSFXCompleted;
			_taskMgr.AddTask(createHitRearTask);
		}
		
		if(!string.IsNullOrEmpty(Info.Setting.SFX.HitFront)){
			CreateSoundEffectTask createHitFrontTask = new CreateSoundEffectTask(AudioMgr, Info.Setting.SFX.HitFront, CarObj.Dp_OriginalPoint.gameObject);
			createHitFrontTask.CreateCompleted = OnCreateSFXCompleted;
			_taskMgr.AddTask(createHitFrontTask);
		}
		
		if(!string.IsNullOrEmpty(Info.Setting.SFX.CheckPoint)){
			CreateSoundEffectTask createCheckPointTask = new CreateSoundEffectTask(AudioMgr, Info.Setting.SFX.CheckPoint, CarObj.Dp_OriginalPoint.gameObject);
			createCheckPointTask.CreateCompleted = OnCreateSFXCompleted;
			_taskMgr.AddTask(createCheckPointTask);
		}
	}

	private void OnCreateFXCompleted(string dataName, Effect fx)
	{
		Effects[dataName] = fx;
	}

	private void OnCreateFXTyreSkidmarkCompleted(FxTyreSkidmark fxTyreSkidmark)
	{
		Effect_TyreSkidmark = fxTyreSkidmark;
	}

	private void OnCreateSFXCompleted(string dataName, Audio audio)
	{
		// Each sound is stopped as soon as it is created, so it stays silent until something plays
		// it.
		AudioSourceList.Add(audio.Source);

		AudioMgr.StopAudio(dataName);
	}

	Action _createFXsCallback = null;

	/// <summary>
	/// 第一階段
	/// 佈置ellectron車子的數值屬性
	/// 初始化
	/// </summary>
	public void Create(
		string guid, 
		CarSetting setting, 
		bool dataAsCarRootObj, 
		Transform root, 
		Vector3 position, 
		Vector3 direction, 
		Action<AsyncResult> callback, 
		object state)
	{
		// Info is rebuilt on every call with a copy of the given setting; Reset must follow, since
		// it touches Info's input and status.
		GUID = guid;
		Info = new CarInfo();
		Info.Setting = new CarSetting(setting);

		Reset();

		_root = root;
		_dataAsCarRootObj = dataAsCarRootObj;
		_position = position;
		_direction = direction;
		_createCallback = callback;
		// The caller's state object is carried back in Param.
		_createResult = new AsyncResult();
		_createResult.Param = state;

		string dataName = Info.Setting.CarDataName.Substring(Info.Setting.CarDataName.LastIndexOf('/') + 1);

		// The car passes itself as async state so the delegate reaches it; a null load result
		// reports ResultCode -1, otherwise a clone of the loaded object is passed on.
		Root.Instance.AssetMgr.LoadBundleAsync(Info.Setting.CarDataName, delegate(LoadObjectResult lor) {
			var owner = lor.AsyncState as Car;
			if (null != lor.Obj) {
				GameObject dataObj = UnityEngine.Object.Instantiate(lor.Obj) as GameObject;
				owner.OnLoadDataCompleted(dataObj);
			} else {
				owner._createResult.ResultCode = -1;
				if (null != owner._createCallback)
					owner._createCallback(owner._createResult);
			}
		}, this);
	}

	void OnLoadDataCompleted(GameObject dataObj)
	{
		Transform cacheRootObj = null;
		// Root choice: the data object itself, an existing child of _root named GUID, or a new
		// empty object named GUID.
		if (_dataAsCarRootObj) {
			cacheRootObj = dataObj.transform;
			cacheRootObj.name = GUID;
		} else {
			if (_root != null && _root.childCount > 0 && _root.Find(GUID) != null) {
				cacheRootObj = _root.Find(GUID);
			} else {
				cacheRootObj = new GameObject(GUID).transform;
			}
		}

		// Placement is applied as local values relative to _root.
		cacheRootObj.parent = _root;

		cacheRootObj.transform.localPosition = _position;
		cacheRootObj.transform.localRotation = Quaternion.LookRotation(_direction);

		// 有使用get component並且初始相關參數
		if (cacheRootObj.GetComponent<CarObject>() != null)
			CarObj = cacheRootObj.GetComponent<CarObject>();
		else
			CarObj = cacheRootObj.gameObject.AddComponent<CarObject>();

		// Every branch of this continuation ends in Finish, so the create callback runs once
		// CarObject init completes.
		CarObj.Init(this, _dataAsCarRootObj, cacheRootObj, dataObj, delegate() {

			// 在初始化player時debug會用到由CarObj.OnGUI事件分派過來
			CarObj.OnGUIEventHander += OnObjectGUI;

			// Skips front lights and animation for cars not yet marked created and for data names
			// not starting with "Car".
			if (!IsCreated || !Info.Setting.CarDataName.StartsWith("Car")) {
				Finish();
				return;
			}

			string dataName = Info.Setting.CarDataName.Substring(Info.Setting.CarDataName.LastIndexOf("/") + 1);
			string dummyPath = "BodyMesh/ChassisMesh/" + dataName + "/";
			// Front lights are found under the FL and FR light dummies and stopped at once, so
			// they start off until ToggleFrontLight turns them on.
			if(!string.IsNullOrEmpty(Info.Setting.FX.FrontLightDataName)){
				Transform findTrasnform = CarObj.CarRootObj.Find(dummyPath + "D_Light_FL/" + Info.Setting.FX.FrontLightDataName);
				if(findTrasnform != null){
					_fxFrontLightLeft = new Effect(findTrasnform.gameObject, -1);
					_fxFrontLightLeft.Stop();
				}
				findTrasnform = CarObj.CarRootObj.Find(dummyPath + "D_Light_FR/" + Info.Setting.FX.FrontLightDataName);
				if(findTrasnform != null){
					_fxFrontLightRight = new Effect(findTrasnform.gameObject, -1);
					_fxFrontLightRight.Stop();
				}
			}

			// With the data as root, whatever Animator exists is used as is, even null. Otherwise
			// an Animator is added if missing and a controller loaded if it has none, with Finish
			// deferred until that load returns.
			if (Info.Setting.HasAnim) {
				Animator anim = CarObj.GetComponent<Animator>();

				if (!_dataAsCarRootObj) {
					if (anim == null)
						anim = CarObj.gameObject.AddComponent<Animator>();

					if (anim.runtimeAnimatorController == null) {
						// No reference is kept; the task passes itself as async state to the load,
						// which keeps it reachable until the callback runs.
						new CreateAnimCtrllerTask(Info.Setting.AnimCtrllerDataName, anim, delegate() {
							Finish(anim);
						});
					} else Finish(anim);
				} else Finish(anim);
			} else Finish();
		});
	}

	/// <summary>
	/// Loads an animator controller bundle, assigns it to the given Animator and then runs the
	/// completion action.
	/// </summary>
	private class CreateAnimCtrllerTask
	{
		private Animator _animCom;
		private Action _completedHander = null;

		public CreateAnimCtrllerTask(string dataName, Animator animCom, Action onCompleted)
		{
			_animCom = animCom;
			
			_completedHander = onCompleted;

			Root.Instance.AssetMgr.LoadBundleAsync(
				dataName, 
				delegate(LoadObjectResult lor) {
					var owner = lor.AsyncState as CreateAnimCtrllerTask;
					owner.OnAnimCtrllerCreate(lor.Obj);
				}, 
				this);
		}

		public void OnAnimCtrllerCreate(UnityEngine.Object obj)
		{
			if(obj != null && _animCom != null)
				_animCom.runtimeAnimatorController = (RuntimeAnimatorController)obj;
			
			// The completion runs even when the load returned nothing, so Finish is still reached.
			if(_completedHander != null) _completedHander();
		}
	}

	/// <summary>
	/// Needs Info to be set; on the first call from Create, Animator is still null and is skipped.
	/// </summary>
	public virtual void Reset()
	{
		Info.RigInput.Reset();
		Info.Status.Reset();
		if (Animator != null) Animator.Reset();
	}

	/// <summary>
	/// Lights the front light effect when reversing, otherwise the brake light; sets the lateral
	/// position to the lane index, full motor and no brake, and puts the animator in a neutral
	/// pose.
	/// </summary>
	public virtual void Start()
	{
		IsStart = true;

		if(Effects != null){
			if(Info.Status.Reverse){
				if(Effects.ContainsKey("Effect/" + Info.Setting.FX.FrontLightDataName)) Effects["Effect/" + Info.Setting.FX.FrontLightDataName].Play();
			}else{
				if(Effects.ContainsKey("Effect/" + Info.Setting.FX.BrakeLightDataName)) Effects["Effect/" + Info.Setting.FX.BrakeLightDataName].Play();
			}
		}

		Info.Status.HorizontalPosition = Info.Status.LaneIndex;
		Info.RigInput.Motor = 1;
		Info.RigInput.Brake = 0;

		if (Animator != null){
			Animator.Turn(0);
			Animator.DriftExit();
			Animator.RollUp(false);
			Animator.RollFront(0);
			Animator.RollBack(0);
		}
	}

	/// <summary>
	/// Reverses Start's input: no motor, full brake.
	/// </summary>
	public virtual void Stop()
	{
		IsStart = false;
		Info.RigInput.Motor = 0;
		Info.RigInput.Brake = 1;
		if (Animator != null) Animator.Reset();
	}

	/// <summary>
	/// Destroys the CarObject's GameObject only; Effects and audio are not touched here.
	/// </summary>
	public void Destory()
	{
		if (CarObj != null)
			GameObject.Destroy(CarObj.gameObject);
	}

	/// <summary>
	/// 开/关 碰撞，車體消失時IgnoreCol要设置为true以关闭车道的音效，並且头上无任何bug icon explain
	/// </summary>
	/// <param name="on"></param>
	public void ToggleCollision(bool on)
	{
		ThisCollider.enabled = on;
		Info.Status.AttrBuff.IgnoreCol = !on;
	}

	/// <summary>
	/// The invincible flag is set even when no effect is available to show.
	/// </summary>
	public void ToggleBuffInvincible(bool on)
	{
		Info.Status.AttrBuff.Invincible = on;

		if(Effects == null) return;

		if(on)
		{
			if(!string.IsNullOrEmpty("Effect/" + Info.Setting.FX.InvincibleDataName) && Effects.ContainsKey("Effect/" + Info.Setting.FX.InvincibleDataName)) Effects["Effect/" + Info.Setting.FX.InvincibleDataName].Play();
		}else{
			if(!string.IsNullOrEmpty("Effect/" + Info.Setting.FX.InvincibleDataName) && Effects.ContainsKey("Effect/" + Info.Setting.FX.InvincibleDataName)) Effects["Effect/" + Info.Setting.FX.InvincibleDataName].Stop();
		}
	}
	
	/// <summary>
	/// CCTV展示相機的開關
	/// </summary>
	public void ToggleCCTVCamera(bool on)
	{
		// Hands the camera the car root when turning on and null when turning off; does nothing
		// while the car is on no raceway.
		if(Info.Status.CurRacewayObj != null)
			Info.Status.CurRacewayObj.ParentBlock.ToggleCCTVCamera(Info.Status.LaneIndex, on, on ? CarObj.CarRootObj : null);
	}

	// 開關前燈的總成
	public void ToggleFrontLight(bool on)
	{
		if(on)
		{
            if(_fxFrontLightLeft != null) _fxFrontLightLeft.Play();
            if(_fxFrontLightRight != null) _fxFrontLightRight.Play();
		}else{
            if(_fxFrontLightLeft != null) _fxFrontLightLeft.Stop();
            if(_fxFrontLightRight != null) _fxFrontLightRight.Stop();
        }
	}

	// 開關煞車燈的總成
	public void ToggleBrakeLight(bool on)
	{
		if(Effects == null) return;

		if(on)
		{
			if(!string.IsNullOrEmpty("Effect/" + Info.Setting.FX.BrakeLightDataName) && Effects.ContainsKey("Effect/" + Info.Setting.FX.BrakeLightDataName)) Effects["Effect/" + Info.Setting.FX.BrakeLightDataName].Play();
		}else{
			if(!string.IsNullOrEmpty("Effect/" + Info.Setting.FX.BrakeLightDataName) && Effects.ContainsKey("Effect/" + Info.Setting.FX.BrakeLightDataName)) Effects["Effect/" + Info.Setting.FX.BrakeLightDataName].Stop();
		}
	}

	public void ToggleLeftTurnLight(bool on)
	{
		if(Effects == null) return;

		if(on)
		{
			// Keys carry the "Left" or "Right" suffix set in CreateFXs.
			if(Effects.ContainsKey("Effect/" + Info.Setting.FX.TurnLightDataName + "Left")) Effects["Effect/" + Info.Setting.FX.TurnLightDataName + "Left"].Play();
		}else{
			if(Effects.ContainsKey("Effect/" + Info.Setting.FX.TurnLightDataName + "Left")) Effects["Effect/" + Info.Setting.FX.TurnLightDataName + "Left"].Stop();
		}
	}

	public void ToggleRightTurnLight(bool on)
	{
		if(Effects == null) return;

		if(on)
		{
			if(Effects.ContainsKey("Effect/" + Info.Setting.FX.TurnLightDataName + "Right")) Effects["Effect/" + Info.Setting.FX.TurnLightDataName + "Right"].Play();
		}else{
			if(Effects.ContainsKey("Effect/" + Info.Setting.FX.TurnLightDataName + "Right")) Effects["Effect/" + Info.Setting.FX.TurnLightDataName + "Right"].Stop();
		}
	}

	public void ToggleTyreSkidmark(bool on)
	{
		if(Effect_TyreSkidmark != null) Effect_TyreSkidmark.Switch(on);
	}
	
	/// <summary>
	/// Body-change timeline in seconds since StartChangeBody: hide the body at 0.67, swap it at
	/// 0.9, stop the effect at 5.0. All three flags true means no change is running.
	/// </summary>
	private float _fxChangeCar_Step1 = 0.67f;
	private bool _step1 = true;
	private float _fxChangeCar_Step2 = 0.9f;
	private bool _step2 = true;
	private float _fxChangeCarDeltaTime = 0.0f;
	private string _changeToCar = "";
	private bool _step3 = true;
	private float _fxDuration = 5.0f;
	
	/// <summary>
	/// Clears all three step flags and the timer; FxChangeCarUpdate then advances only while
	/// IsStart is true and the change effect exists in Effects.
	/// </summary>
	public void StartChangeBody(string dataName)
	{
		_changeToCar = dataName;
		_fxChangeCarDeltaTime = 0.0f;
		_step1 = false;
		_step2 = false;
		_step3 = false;

		if(Effects != null && Effects.ContainsKey("Effect/" + Info.Setting.FX.CarChangeDataName)) Effects["Effect/" + Info.Setting.FX.CarChangeDataName].Play();
	}

	void CreatePhysic()
	{
	}

	private void Finish(Animator anim = null)
	{
		// Any exception in this setup is logged as a warning. If the create callback has not been
		// called yet, it then gets ResultCode -1, as after a failed load.
		bool calledBack = false;
		try {
			if (null != anim)
				Animator = new CarAnimator(this, anim);

			Motion = new CarMotion(this);

			Sense = new CarSense(this);

			if (!string.IsNullOrEmpty(Info.Setting.LayerName))
				Utility.Instance.SetLayer(CarObj.CarRootObj.gameObject, LayerMask.NameToLayer(Info.Setting.LayerName));

			// Everything below reads through this alias, so it acts on this instance.
			Car car = this;
			if(car.CarObj != null && car.CarObj.DataObj != null){
				if (!_dataAsCarRootObj)
					car.ThisCollider = car.CarObj.DataObj.GetComponent<BoxCollider>();
				else
					car.ThisCollider = car.CarObj.GetComponent<BoxCollider>();

				if (null == car.ThisCollider)
					Debug.LogError(car.Info.Setting.CarDataName + " has no BoxCollider");
			}else{
				Debug.LogError(car.Info.Setting.CarDataName + " has no CarObj");
			}

			// A null CarObj throws here; the catch then reports ResultCode -1.
			car.CarObj.CarRootObj.gameObject.SetActive(true);

			// Set before invoking, so an exception thrown by the callback itself does not trigger
			// a second call from the catch block.
			calledBack = true;
			if (null != car._createCallback)
				car._createCallback(car._createResult);

		} catch (Exception e) {
			Debug.LogWarning("Car.Finish e : " + e.ToString());
			if (!calledBack && null != _createCallback) {
				_createResult.ResultCode = -1;
				_createCallback(_createResult);
			}
		}
	}

	/// <summary>
	/// Adds Time.deltaTime each frame. At about 60 fps (0.0167 s a frame) step 1 fires on frame 41,
	/// when the total passes 0.67. Each step is checked separately, so one long frame can fire
	/// several steps in order.
	/// </summary>
	private void FxChangeCarUpdate()
	{
		if(_step1 && _step2 && _step3) return;

		_fxChangeCarDeltaTime +=  Time.deltaTime;

		if(_step1 == false && _fxChangeCarDeltaTime >= _fxChangeCar_Step1)
		{
			_step1 = true;

			// Hides the parent of the data object and the sibling "WheelMeshs" under its
			// grandparent, so the body is gone before the swap at step 2.
			CarObj.DataObj.parent.gameObject.SetActive(false);
			CarObj.DataObj.parent.parent.Find("WheelMeshs").gameObject.SetActive(false);
		}

		if(_step2 == false && _fxChangeCarDeltaTime >= _fxChangeCar_Step2)
		{
			_step2 = true;

			// With no target name the body is not swapped, but the effect still stops at 5
			// seconds.
			if(!string.IsNullOrEmpty(_changeToCar)){
				CarObj.ChangeBody(_changeToCar);
			}
		}

		if(_step3 == false && _fxChangeCarDeltaTime >= _fxDuration)
		{
			_step3 = true;

			if(Effects != null && Effects.ContainsKey("Effect/" + Info.Setting.FX.CarChangeDataName)) Effects["Effect/" + Info.Setting.FX.CarChangeDataName].Stop();
		}
	}

	/// <summary>
	/// OnUpdate is called by CarObject's Update
	/// </summary>
	public virtual void OnObjectUpdate()
	{
		// Runs every frame regardless of IsStart, so effects and sounds can finish creating before
		// the race starts.
		_taskMgr.Update();

		if (IsStart)
		{
			if(Sense != null) Sense.Update();

			if(Effect_TyreSkidmark != null)	Effect_TyreSkidmark.OnIdle();

			if(Effects != null && Effects.ContainsKey("Effect/" + Info.Setting.FX.CarChangeDataName)) FxChangeCarUpdate();
		}
	}

	/// <summary>
	/// Attached to CarObject's GUI event during init; empty here, and subclasses can override it.
	/// </summary>
	protected virtual void OnObjectGUI()
	{
	}

	public enum TurnResult
	{
		Bad,
		Good,
		Perfect,
		MAX
	}

	#endregion

}
