using System;
using UnityEngine;

/// <summary>
/// 核心运行时：资源管理与脚本层
/// </summary>
public class Root : TSingleton<Root>
{
    public AssetManager AssetMgr = null;

    public Script LuaScript { get; set; }

    /// <summary>
    /// AssetMgr is set before its Init, because the manifest job already reads
    /// Root.Instance.AssetMgr. onCompleted runs once the manifest is loaded.
    /// </summary>
    public void Init(GameObject appGo, Action onCompleted)
    {
        AssetMgr = new AssetManager();
        AssetMgr.Init(onCompleted);
    }

    public void Update()
    {
        if (AssetMgr != null)
            AssetMgr.Update();

        Utility.Instance.Update();
    }
}
