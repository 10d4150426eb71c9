/*
 * Loads a prefab named by DataName as the child of this object and restores the lightmap index and
 * scale-offset its renderers had when Refresh recorded them. Renderers are matched through paths
 * relative to this transform, built by GetGameObjectFullName, so the child's name and hierarchy
 * must match those at recording time.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class VisibleObject : MonoBehaviour {

	[SerializeField]
	public string DataName = "Level/Prefab";

	[SerializeField]
	public List<RendererInfo> RendererInfos = new List<RendererInfo>();

	Transform _transform = null;

	bool _created = false;
	public bool Created
	{
		get
		{
			if (_transform == null)
				_transform = transform;

			// Infers the state from the hierarchy: a first child whose name ends DataName, such as
			// Prefab under Level/Prefab, counts as created, and having no children counts as not
			// created.
			if (_created == false && _transform.childCount > 0 && DataName.EndsWith(_transform.GetChild(0).name))
				_created = true;

			if (_created == true && _transform.childCount == 0)
				_created = false;

			return _created;
		}
	}

	Action<GameObject> _onCompleted = null;

	public void Create(Action<GameObject> onCompleted)
	{
		if (_transform == null)
			_transform = transform;

		_onCompleted = onCompleted;

		// An existing child is reported at once without loading; otherwise the load is
		// asynchronous and this object comes back through AsyncState, so OnCreate runs only if the
		// load returns an object.
		if (_transform.childCount > 0)
		{
            if (onCompleted != null)
                onCompleted(_transform.GetChild(0).gameObject);
		}
		else
		{
			Root.Instance.AssetMgr.LoadBundleAsync(DataName, (LoadObjectResult lor) =>
			{
				VisibleObject v = lor.AsyncState as VisibleObject;
				if (v != null && lor.Obj != null)
					v.OnCreate(lor.Obj);
			}, this);
		}
	}

	public void OnCreate(UnityEngine.Object obj)
	{
		GameObject o = Instantiate(obj) as GameObject;
		// Strips the clone suffix, e.g. Prefab(Clone) becomes Prefab, so the name matches
		// DataName's ending and the recorded renderer paths.
		o.name = o.name.Substring(0, o.name.LastIndexOf("(Clone)"));

		o.transform.parent = _transform;
		o.transform.localPosition = Vector3.zero;
		o.transform.localRotation = Quaternion.identity;

		// 还原Lightmap信息
		Renderer[] renderers = o.GetComponentsInChildren<Renderer>();
		for (int i = 0; i < renderers.Length; i++)
		{
			// Paths include the instance name, such as Prefab/Body; renderers with no recorded
			// entry keep the prefab's own lightmap values.
			string rendererPath = GetGameObjectFullName(renderers[i].gameObject, _transform);
			RendererInfo ri = null;
			for (int j = 0; j < RendererInfos.Count; j++)
				if (RendererInfos[j].Name == rendererPath)
				{
					ri = RendererInfos[j];
					break;
				}
			if (ri != null)
			{
				renderers[i].lightmapIndex = ri.LightmapIndex;
				renderers[i].lightmapScaleOffset = ri.LightmapScaleOffset;
			}
		}

		_created = true;

		if (_onCompleted != null)
			_onCompleted(o);
	}

	public void Destroy()
	{
		if (_transform == null)
			_transform = transform;

		if (_transform.childCount > 0)
			DestroyImmediate(_transform.GetChild(0).gameObject);

		_created = false;
	}

	public void Refresh()
	{
		if (_transform == null)
			_transform = transform;

		if (_transform.childCount > 0)
		{
			// Records again from scratch, from the first child only; with no child the old records
			// are kept.
			RendererInfos.Clear();
			GameObject o = _transform.GetChild(0).gameObject;
			Renderer[] renderers = o.GetComponentsInChildren<Renderer>();
			for (int i = 0; i < renderers.Length; i++)
			{
				RendererInfo ri = new RendererInfo();
				ri.Name = GetGameObjectFullName(renderers[i].gameObject, _transform);
				ri.LightmapIndex = renderers[i].lightmapIndex;
				ri.LightmapScaleOffset = renderers[i].lightmapScaleOffset;
				RendererInfos.Add(ri);
			}
		}
	}

	void Start()
	{
		_created = false;
		_transform = transform;
	}

	// Update is called once per frame
	void Update () {
	}

	/// <summary>
	/// 获取GameObject的完整路径名
	/// </summary>
	/// <param name="obj">GameObject</param>
	/// <returns></returns>
	public string GetGameObjectFullName(GameObject obj)
	{
		string name = "/" + obj.name;
		while (obj.transform.parent != null)
		{
			obj = obj.transform.parent.gameObject;
			name = "/" + obj.name + name;
		}
		// Removes the leading slash: an object B under scene root A gives A/B.
		name = name.Substring(1);

		return name;
	}

	/// <summary>
	/// 获取GameObject的完整路径名
	/// </summary>
	/// <param name="obj">GameObject</param>
	/// <param name="root">相对哪个根节点的路径名</param>
	/// <returns></returns>
	public string GetGameObjectFullName(GameObject obj, Transform root)
	{
		string name = "/" + obj.name;
		// Stops below root, so root's own name is left out; obj has to be a descendant of root.
		while (obj.transform.parent != root)
		{
			obj = obj.transform.parent.gameObject;
			name = "/" + obj.name + name;
		}
		name = name.Substring(1);

		return name;
	}

}

[Serializable]
public class RendererInfo
{
	/// <summary>
	/// 相对根节点的路径名
	/// </summary>
	public string Name = "";

	public int LightmapIndex = 0;
	public Vector4 LightmapScaleOffset = Vector4.zero;
}
