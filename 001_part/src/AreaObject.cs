/*
 * Holds an area's root object, its exit block and its scenes by name, while each scene holds its
 * prefab instance and its blocks by name. A task destroys one scene object, unloads unused assets
 * and completes its request inside Start.
 */
using UnityEngine;
using System.Collections.Generic;
 
class AreaData
{
	public string Name = "";
	public Transform AreaObj = null;	// Area物件
	public Transform ExitBlockObj = null;	// 出關卡物件
	public Dictionary<string, SceneData> Scenes = new Dictionary<string, SceneData> {};	// 場景
}

class SceneData
{
	public string Name = "";
	public Transform SceneObj = null;	// Prefab物件
	public Dictionary<string, Transform> Blocks = new Dictionary<string, Transform> {};	// 所有區塊，Key為區塊名稱，Value為區塊GameObject
}

class DestroySceneTask : Task
{
	public System.Action<string, Transform> SceneCreatedHander = null;
	
	private Transform _sceneObj = null;
	
	public DestroySceneTask(Transform sceneObj)
	{
		_sceneObj = sceneObj;
	}
	
	public override void Start()
	{
		base.Start();
		
		// A null scene skips the destroy, but assets are still unloaded and the request still
		// completes.
		if (_sceneObj != null)
			Object.Destroy(_sceneObj.gameObject);
		
		Resources.UnloadUnusedAssets();
		
		Request.IsDone = true;
	}
}
