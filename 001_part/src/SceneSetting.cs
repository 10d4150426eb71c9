/*
 * Keeps a serializable copy of the scene's global render settings and drives every VisibleObject
 * below this object. Refresh caches those children and has each record its lightmap data from its
 * loaded model. It then snapshots RenderSettings into RSSave, which LoadRenderSettings writes
 * back. CreateAllVisibleObjs and DestoryAllVisibleObjs load or remove each child's model through
 * the same cache.
 */
using System;
using UnityEngine;
using UnityEngine.Rendering;

/// <summary>
/// Field-for-field copy of the RenderSettings properties, marked Serializable so the snapshot is
/// saved with the component's public field.
/// </summary>
[Serializable]
public class RenderSettingsSave
{
	public Color ambientEquatorColor;
	public Color ambientGroundColor;
	public float ambientIntensity;
	public Color ambientLight;
	public AmbientMode ambientMode;
	public SphericalHarmonicsL2 ambientProbe;
	public Color ambientSkyColor;
	public Cubemap customReflection;
	public DefaultReflectionMode defaultReflectionMode;
	public int defaultReflectionResolution;
	public float flareFadeSpeed;
	public float flareStrength;
	public bool fog;
	public Color fogColor;
	public float fogDensity;
	public float fogEndDistance;
	public FogMode fogMode;
	public float fogStartDistance;
	public float haloStrength;
	public int reflectionBounces;
	public float reflectionIntensity;
	public Material skybox;
}

public class SceneSetting : MonoBehaviour {

	public Transform LightsObj;

	/// <summary>
	/// 场景渲染设置
	/// </summary>
	public RenderSettingsSave RSSave = new RenderSettingsSave();

	/// <summary>
	/// 场景所有可视物体
	/// </summary>
	VisibleObject[] _visibleObjs = null;

	/// <summary>
	/// 刷新缓存
	/// </summary>
	public void Refresh()
	{
		// Re-queries children on each call, so objects added or removed since the last Refresh are
		// picked up before their lightmap data is recorded.
		_visibleObjs = GetComponentsInChildren<VisibleObject>();
		for (int i = 0; i < _visibleObjs.Length; i++)
			_visibleObjs[i].Refresh();

		SaveRenderSettings();
	}

	/// <summary>
	/// 把Unity里的RenderSettings数据保存到Save中
	/// </summary>
	public void SaveRenderSettings()
	{
		// Copies each property in turn; LoadRenderSettings writes the same set back, so a property
		// added here must also be added there and to RenderSettingsSave.
		RSSave.ambientEquatorColor = RenderSettings.ambientEquatorColor;
		RSSave.ambientGroundColor = RenderSettings.ambientGroundColor;
		RSSave.ambientIntensity = RenderSettings.ambientIntensity;
		RSSave.ambientLight = RenderSettings.ambientLight;
		RSSave.ambientMode = RenderSettings.ambientMode;
		RSSave.ambientProbe = RenderSettings.ambientProbe;
		RSSave.ambientSkyColor = RenderSettings.ambientSkyColor;
		RSSave.customReflection = RenderSettings.customReflection;
		RSSave.defaultReflectionMode = RenderSettings.defaultReflectionMode;
		RSSave.defaultReflectionResolution = RenderSettings.defaultReflectionResolution;
		RSSave.flareFadeSpeed = RenderSettings.flareFadeSpeed;
		RSSave.flareStrength = RenderSettings.flareStrength;
		RSSave.fog = RenderSettings.fog;
		RSSave.fogColor = RenderSettings.fogColor;
		RSSave.fogDensity = RenderSettings.fogDensity;
		RSSave.fogEndDistance = RenderSettings.fogEndDistance;
		RSSave.fogMode = RenderSettings.fogMode;
		RSSave.fogStartDistance = RenderSettings.fogStartDistance;
		RSSave.haloStrength = RenderSettings.haloStrength;
		RSSave.reflectionBounces = RenderSettings.reflectionBounces;
		RSSave.reflectionIntensity = RenderSettings.reflectionIntensity;
		RSSave.skybox = RenderSettings.skybox;
	}

	/// <summary>
	/// 把Save里的RenderSettings数据保存到Unity中
	/// </summary>
	public void LoadRenderSettings()
	{
		// Reapplies whatever the last SaveRenderSettings call captured, or the field defaults of a
		// new RenderSettingsSave if none was made.
		RenderSettings.ambientEquatorColor = RSSave.ambientEquatorColor;
		RenderSettings.ambientGroundColor = RSSave.ambientGroundColor;
		RenderSettings.ambientIntensity = RSSave.ambientIntensity;
		RenderSettings.ambientLight = RSSave.ambientLight;
		RenderSettings.ambientMode = RSSave.ambientMode;
		RenderSettings.ambientProbe = RSSave.ambientProbe;
		RenderSettings.ambientSkyColor = RSSave.ambientSkyColor;
		RenderSettings.customReflection = RSSave.customReflection;
		RenderSettings.defaultReflectionMode = RSSave.defaultReflectionMode;
		RenderSettings.defaultReflectionResolution = RSSave.defaultReflectionResolution;
		RenderSettings.flareFadeSpeed = RSSave.flareFadeSpeed;
		RenderSettings.flareStrength = RSSave.flareStrength;
		RenderSettings.fog = RSSave.fog;
		RenderSettings.fogColor = RSSave.fogColor;
		RenderSettings.fogDensity = RSSave.fogDensity;
		RenderSettings.fogEndDistance = RSSave.fogEndDistance;
		RenderSettings.fogMode = RSSave.fogMode;
		RenderSettings.fogStartDistance = RSSave.fogStartDistance;
		RenderSettings.haloStrength = RSSave.haloStrength;
		RenderSettings.reflectionBounces = RSSave.reflectionBounces;
		RenderSettings.reflectionIntensity = RSSave.reflectionIntensity;
		RenderSettings.skybox = RSSave.skybox;
	}

	/// <summary>
	/// 创建所有可视的物体
	/// </summary>
	public void CreateAllVisibleObjs(Action<GameObject> perGoCreated)
	{
		// Reuses the cache from Refresh when it holds objects; an empty cache is queried again on
		// each call, so children added later are still found.
		if (_visibleObjs == null || _visibleObjs.Length == 0)
			_visibleObjs = GetComponentsInChildren<VisibleObject>();

		if (_visibleObjs == null)
		{
			Debug.Log("There is no VisibleObject");
			return;
		}
		else
		{
			// Models may finish loading later; perGoCreated is handed to every object and runs for
			// each model that is already present or that loads.
			for (int i = 0; i < _visibleObjs.Length; i++)
				_visibleObjs[i].Create(perGoCreated);
		}
	}

	/// <summary>
	/// 删除所有可视物体
	/// </summary>
	public void DestoryAllVisibleObjs()
	{
		if (_visibleObjs == null || _visibleObjs.Length == 0)
			_visibleObjs = GetComponentsInChildren<VisibleObject>();

		if (_visibleObjs == null)
		{
			Debug.Log("There is no VisibleObject");
			return;
		}
		else
		{
			// Removes each object's first child and marks it not created; the cache itself is
			// kept.
			for (int i = 0; i < _visibleObjs.Length; i++)
				_visibleObjs[i].Destroy();
		}
	}
}
