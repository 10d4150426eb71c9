/*
 * Holds a car's tunable stats together with its effect, sound and engine/turbo audio settings. The
 * default constructor allocates the three nested objects. The copy constructor copies the plain
 * fields and builds new nested objects through their own copy constructors, so the copy shares
 * none of them with the source. EngineTurboAudio supplies the pitch, volume and gear-speed values
 * that GameCarAudio reads.
 */
using UnityEngine;
using System.Collections.Generic;

public class GameCarSetting
{
	public string LayerName = "Car";	
	public int BrakeAccel = 150;

	public string DataName;
	public Color PaintColor;
	public float Life;
	public float SpeedMax;
	public float Acceleration;
	public float Handling;
	public int NOSLevel;
	public float NOSDuration;

	public CarEffect FX = null;

	public CarSoundEffect SFX = null;

	public EngineTurboAudio ETAudio = null;

	public GameCarSetting()
	{
		FX = new CarEffect();
		SFX = new CarSoundEffect();
		ETAudio = new EngineTurboAudio();
	}
	
	public GameCarSetting(GameCarSetting setting)
	{
		DataName = setting.DataName;
		PaintColor = setting.PaintColor;
		Life = setting.Life;
		SpeedMax = setting.SpeedMax;
		Acceleration = setting.Acceleration;
		Handling = setting.Handling;
		NOSLevel = setting.NOSLevel;
		NOSDuration = setting.NOSDuration;
		LayerName = setting.LayerName;
		BrakeAccel = setting.BrakeAccel;
		FX = new CarEffect(setting.FX);
		SFX = new CarSoundEffect(setting.SFX);
		ETAudio = new EngineTurboAudio(setting.ETAudio);
	}
	
	/// <summary>
	/// Overwrites this instance in place; FX and SFX are rebuilt from the source, while ETAudio is
	/// left as it was.
	/// </summary>
	public void Copy(GameCarSetting setting)
	{
		DataName = setting.DataName;
		PaintColor = setting.PaintColor;
		Life = setting.Life;
		SpeedMax = setting.SpeedMax;
		Acceleration = setting.Acceleration;
		Handling = setting.Handling;
		NOSLevel = setting.NOSLevel;
		NOSDuration = setting.NOSDuration;
		LayerName = setting.LayerName;
		BrakeAccel = setting.BrakeAccel;
		FX = new CarEffect(setting.FX);
		SFX = new CarSoundEffect(setting.SFX);
	}
}

public class EngineTurboAudio{
	/// <summary>
	/// Engine pitch and volume range that GameCarAudio lerps across using the gear fraction.
	/// </summary>
	public float minEnginePitch = 0.5f;
	public float maxEnginePitch = 1.5f;
	public float minEngineVolume = 0.1f;
	public float maxEngineVolume = 0.5f;
	
	public float turboLevel1Pitch = 0.75f;
	public float turboLevel1Volume = 0.3f;
	public float turboLevel2Pitch = 1.0f;
	public float turboLevel2Volume = 0.6f;
	public float turboLevel3Pitch = 1.25f;
	public float turboLevel3Volume = 0.8f;
	public float turboLevel4Pitch = 1.5f;
	public float turboLevel4Volume = 1.0f;
	public float turboLevel5Pitch = 1.5f;
	public float turboLevel5Volume = 1.0f;

	/// <summary>
	/// Empty by default; GameCarAudio indexes it from 0, so any setting used for audio must fill it
	/// in ascending order.
	/// </summary>
	public List<float> GearSpeeds = new List<float>();

	public EngineTurboAudio(){
	}
	
	public EngineTurboAudio(EngineTurboAudio eta){
		minEnginePitch = eta.minEnginePitch;
		maxEnginePitch = eta.maxEnginePitch;
		minEngineVolume = eta.minEngineVolume;
		maxEngineVolume = eta.maxEngineVolume;
		
		turboLevel1Pitch = eta.turboLevel1Pitch;
		turboLevel1Volume = eta.turboLevel1Volume;
		turboLevel2Pitch = eta.turboLevel2Pitch;
		turboLevel2Volume = eta.turboLevel2Volume;
		turboLevel3Pitch = eta.turboLevel3Pitch;
		turboLevel3Volume = eta.turboLevel3Volume;
		turboLevel4Pitch = eta.turboLevel4Pitch;
		turboLevel4Volume = eta.turboLevel4Volume;
		turboLevel5Pitch = eta.turboLevel5Pitch;
		turboLevel5Volume = eta.turboLevel5Volume;

		// Copies element by element into this instance's own list, so later edits to either list
		// do not affect the other.
		GearSpeeds.Clear();
		for(int i=0;i<eta.GearSpeeds.Count;i++) GearSpeeds.Add(eta.GearSpeeds[i]);
	}
}
