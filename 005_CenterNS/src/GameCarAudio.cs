/*
 * Drives a car's engine and turbo sounds. CreateFXs queues three sound-creation tasks on the car's
 * task manager, and each finished task lands in OnCreateSFXCompleted, which fills the matching
 * AudioSource field and registers it with the car. Once the sources exist, StartEngine and
 * StartNOS restart them, and Pause, Continue and Stop follow the game's flow. Update maps the
 * current speed to a gear and then to engine pitch and volume. Gear bounds come from the
 * GearSpeeds list in the car's EngineTurboAudio setting, and the highest usable gear index is
 * fixed at construction.
 */
using UnityEngine;

public class GameCarAudio {

	private const string SFX_EngineDataName = "Sound/EngineL3";
	private const string SFX_TurboStartDataName = "Sound/Turbo_Start";
	private const string SFX_TurboLastingDataName = "Sound/Turbo_Lasting";

	public AudioManager _audioMgr = new AudioManager();
	public AudioSource _engineSource = null;
	public AudioSource _turboStart = null;
	public AudioSource _turboLasting = null;

	private GameCar _car;

	/// <summary>
	/// Set by Update and stays 0 until the car has started.
	/// </summary>
	private int _currentGear = 0;   
	private int _gearMax = 0;

	/// <summary>
	/// Fraction of the current gear's speed band, used as t in Mathf.Lerp for both engine pitch and
	/// volume; Lerp clamps it to 0..1.
	/// </summary>
	private float targetPitch = 0.0f;

	public GameCarAudio(GameCar car)
	{
		_car = car;

		// _gearMax ends as the highest index whose gear speed is below SpeedMax, or 0 if none is.
		// For example, GearSpeeds 40, 80, 120, 160 with SpeedMax 130 give 2, so any speed above
		// 120 counts as top gear.
		for(int i=0;i<_car.GCSetting.ETAudio.GearSpeeds.Count;i++){
			if(_car.Info.Setting.Attr.SpeedMax > _car.GCSetting.ETAudio.GearSpeeds[i]) _gearMax = i;
		}	
	}

	public void CreateFXs()
	{
		// Sounds are built only when the controller type is User or later in the enum order.
		// Sources arrive later through the task manager, so every field may still be null; hence
		// the null checks elsewhere.
		if(!(_car.GetCurController().Type < GameCar.ControllerType.User))
		{
			CreateSoundEffectTask cseEngine = new CreateSoundEffectTask(_car.AudioMgr, 
				SFX_EngineDataName, _car.CarObj.Dp_OriginalPoint.parent.gameObject);
			cseEngine.CreateCompleted = OnCreateSFXCompleted;
			_car._taskMgr.AddTask(cseEngine);

			CreateSoundEffectTask cseTurboStart = new CreateSoundEffectTask(_car.AudioMgr, 
				SFX_TurboStartDataName, _car.CarObj.Dp_OriginalPoint.parent.gameObject);
			cseTurboStart.CreateCompleted = OnCreateSFXCompleted;
			_car._taskMgr.AddTask(cseTurboStart);
			
			CreateSoundEffectTask cseTurboLasting = new CreateSoundEffectTask(_car.AudioMgr, 
				SFX_TurboLastingDataName, _car.CarObj.Dp_OriginalPoint.parent.gameObject);
			cseTurboLasting.CreateCompleted = OnCreateSFXCompleted;
			_car._taskMgr.AddTask(cseTurboLasting);
		}
	}

	private void OnCreateSFXCompleted(string dataName, Audio a)
	{
		// Routes by the constant the task was created with; an unknown name stores nothing but
		// still reaches StopAudio.
		switch(dataName)
		{
		case SFX_EngineDataName:
			_engineSource = a.Source;
			_engineSource.loop = true;
			_car.AudioSourceList.Add(_engineSource);
			break;
		case SFX_TurboStartDataName:
			_turboStart = a.Source;
			_turboStart.loop = true;
			_car.AudioSourceList.Add(_turboStart);
			break;
		case SFX_TurboLastingDataName:
			_turboLasting = a.Source;
			_turboLasting.loop = true;
			_car.AudioSourceList.Add(_turboLasting);
			break;
		}
		
		// Runs for every finished sound with its own name; StartEngine and StartNOS later restart
		// the sources with Stop then Play.
		_car.AudioMgr.StopAudio(dataName);	
	}
	
	public void StartEngine()
	{
		if(_engineSource != null)
		{
			// Stop before Play restarts the loop from its beginning even when it is already
			// playing.
			_engineSource.Stop();
			_engineSource.Play();
		}
	}
	
	public void StartNOS(int level)
	{
		if(_turboStart != null)
		{
			// Levels outside 1 to 5 keep the pitch and volume from the previous call but still
			// restart the sound.
			switch(level)
			{
				case 1:
					_turboStart.pitch = _car.GCSetting.ETAudio.turboLevel1Pitch;
					_turboStart.volume = _car.GCSetting.ETAudio.turboLevel1Volume;
					break;
				case 2:
					_turboStart.pitch = _car.GCSetting.ETAudio.turboLevel2Pitch;
					_turboStart.volume = _car.GCSetting.ETAudio.turboLevel2Volume;
					break;
				case 3:
					_turboStart.pitch = _car.GCSetting.ETAudio.turboLevel3Pitch;
					_turboStart.volume = _car.GCSetting.ETAudio.turboLevel3Volume;
					break;
				case 4:
					_turboStart.pitch = _car.GCSetting.ETAudio.turboLevel4Pitch;
					_turboStart.volume = _car.GCSetting.ETAudio.turboLevel4Volume;
					break;
				case 5:
					_turboStart.pitch = _car.GCSetting.ETAudio.turboLevel5Pitch;
					_turboStart.volume = _car.GCSetting.ETAudio.turboLevel5Volume;
					break;
			}

			_turboStart.Stop();
			_turboStart.Play();
		}

		// The lasting loop gets the same level values as the start sound.
		if(_turboLasting != null)
		{
			switch(level)
			{
				case 1:
					_turboLasting.pitch = _car.GCSetting.ETAudio.turboLevel1Pitch;
					_turboLasting.volume = _car.GCSetting.ETAudio.turboLevel1Volume;
					break;
				case 2:
					_turboLasting.pitch = _car.GCSetting.ETAudio.turboLevel2Pitch;
					_turboLasting.volume = _car.GCSetting.ETAudio.turboLevel2Volume;
					break;
				case 3:
					_turboLasting.pitch = _car.GCSetting.ETAudio.turboLevel3Pitch;
					_turboLasting.volume = _car.GCSetting.ETAudio.turboLevel3Volume;
					break;
				case 4:
					_turboLasting.pitch = _car.GCSetting.ETAudio.turboLevel4Pitch;
					_turboLasting.volume = _car.GCSetting.ETAudio.turboLevel4Volume;
					break;
				case 5:
					_turboLasting.pitch = _car.GCSetting.ETAudio.turboLevel5Pitch;
					_turboLasting.volume = _car.GCSetting.ETAudio.turboLevel5Volume;
					break;
			}

			_turboLasting.Stop();
			_turboLasting.Play();
		}
	}

	public void StopNOS()
	{
		if(_turboStart != null) _turboStart.Stop();
		if(_turboLasting != null) _turboLasting.Stop();
	}

	public void Pause()
	{
		if(_engineSource != null && _engineSource.isPlaying) _engineSource.Pause();
		if(_turboStart != null && _turboStart.isPlaying) _turboStart.Pause();
		if(_turboLasting != null && _turboLasting.isPlaying) _turboLasting.Pause();
	}
	
	public void Continue()
	{
		// Resumes from car state rather than from what Pause caught: the engine plays only if the
		// car has started, and both turbo sources play only while the current NOS is playing.
		if(_engineSource != null && _car.IsStart) _engineSource.Play();
		if(_turboStart != null && _car.CurNOS.IsPlaying) _turboStart.Play();
		if(_turboLasting != null && _car.CurNOS.IsPlaying) _turboLasting.Play();
	}

	public void Stop()
	{
		if(_engineSource != null && _engineSource.isPlaying) _engineSource.Stop();
		if(_turboStart != null && _turboStart.isPlaying) _turboStart.Stop();
		if(_turboLasting != null && _turboLasting.isPlaying) _turboLasting.Stop();
	}

	public void Update()
	{
		if(_engineSource == null) return;

		if(!_car.IsStart){
			// When the car has not started, the pitch target drops to zero and the source is
			// disabled below.
			targetPitch = 0.0f;
		}else{
			// Above GearSpeeds[_gearMax] counts as gear 6. Below the first entry counts as gear 1.
			// Otherwise gear i+2 covers [GearSpeeds[i], GearSpeeds[i+1]). This needs GearSpeeds
			// sorted ascending and non-empty.
			if(_car.Info.Status.Speed > _car.GCSetting.ETAudio.GearSpeeds[_gearMax])
				_currentGear = 6;
			else if(_car.Info.Status.Speed < _car.GCSetting.ETAudio.GearSpeeds[0])
				_currentGear = 1;
			else{
				for (int i = 0; i < _car.GCSetting.ETAudio.GearSpeeds.Count - 1; i++) {
					if (_car.Info.Status.Speed >= _car.GCSetting.ETAudio.GearSpeeds[i] && _car.Info.Status.Speed < _car.GCSetting.ETAudio.GearSpeeds[i + 1]) {
						_currentGear = i + 2;
						break;
					}
				}
			}

			// Gear 6 matches no branch, so targetPitch keeps its value from the previous frame.
			// For gear 3 with GearSpeeds 40, 80, 120, a speed of 100 gives (100-80)/(120-80) =
			// 0.5.
			if(_currentGear == 1){
				targetPitch = (_car.Info.Status.Speed - _car.Info.Setting.Attr.SpeedMin) / (_car.GCSetting.ETAudio.GearSpeeds[0] - _car.Info.Setting.Attr.SpeedMin);
			}else if(_currentGear > 1 && _currentGear < 6){
				float minSpeed = _car.GCSetting.ETAudio.GearSpeeds[_currentGear-2];
				float maxSpeed = _car.GCSetting.ETAudio.GearSpeeds[_currentGear-1];
				targetPitch = (_car.Info.Status.Speed - minSpeed) / (maxSpeed - minSpeed);
			}
		}

		if(_engineSource != null){
			if(_car.IsStart){
				_engineSource.enabled = true;
				
				// With the default settings, t = 0.5 gives pitch 1.0 and volume 0.3.
				float pitch = Mathf.Lerp(_car.GCSetting.ETAudio.minEnginePitch, _car.GCSetting.ETAudio.maxEnginePitch, targetPitch);
				_engineSource.pitch = pitch;
				
				float volume = Mathf.Lerp(_car.GCSetting.ETAudio.minEngineVolume, _car.GCSetting.ETAudio.maxEngineVolume, targetPitch);
				_engineSource.volume = volume;
			}else{
				_engineSource.enabled = false;
			}
		}	
	}

	public void OnGUI()
	{
		// This debug readout is drawn only for the player's car.
		if(_car.GUID == GameCarManager.PlayerCarGUID)
			GUI.Label(new Rect(50,50,200,50), "_currentGear : "+_currentGear +" \n targetPitch : "+targetPitch);
	}
}
