using System;
using System.Collections.Generic;
using UnityEngine;
using System.Diagnostics;

/// <summary>
/// 一次加载一组ab包资源
/// </summary>
class LoadBundleTask : Task
{
    /// <summary>
    /// Loads one asset. It downloads, decrypts and creates each dependency bundle, then the main
    /// bundle, then reads the asset from it.
    /// </summary>
    public string AssetPath = "";

    private string _bundleName = "";
    private string _assetName = "";

    private Action<LoadObjectResult> _callback = null;
    private LoadObjectResult _result = new LoadObjectResult();

    private TaskManager _taskMgr = new TaskManager();
   private List<AssetBundle> _dependBundles = new List<AssetBundle>();
   private AssetBundle _mainBundle = null;

   private AssetBundleRequest _request = null;


   float _globalStartTime;

    public LoadBundleTask(string assetPath, Action<LoadObjectResult> callback, object state)
    {
        this.AssetPath = assetPath;
        //bundle名称和资源名
        Utility.Instance.GetAssetBundleName(this.AssetPath, out _bundleName, out _assetName);

        _callback = callback;
        _result.AsyncState = state;
        _result.Id = assetPath;
    }


    /// <summary>
    /// Takes the names directly. Init uses it to read "AssetBundleManifest", and Id is the asset
    /// name.
    /// </summary>
    public LoadBundleTask(string assetName,string bundleName, Action<LoadObjectResult> callback, object state)
    {
        _assetName = assetName;
        _bundleName = bundleName;

        _callback = callback;
        _result.AsyncState = state;
        _result.Id = assetName;
    }


    public override void Start()
    {

        //创建依赖资源的加载任务
        string[] dependBundles = Root.Instance.AssetMgr.GetAssetDependencies(_bundleName);
        if (dependBundles != null)
        {
            for (int i = 0; i < dependBundles.Length; i++)
            {
                string url = (Utility.Instance.AppDataUrl + "asset/" + dependBundles[i]).Trim();

                LoadWWWTask loadTask = new LoadWWWTask(dependBundles[i], url, delegate(LoadWWWResult lwr)
                {
                    LoadBundleTask task = (LoadBundleTask)lwr.AsyncState;
                    byte[] loadData = lwr.Www.bytes;
                    CreateBundleTask createTask = new CreateBundleTask(lwr.Id, loadData, delegate(CreateBundleResult cbr)
                    {
                        LoadBundleTask loadBundleTask = (LoadBundleTask)cbr.AsyncState;
                        loadBundleTask.OnDependBundleCreated(cbr.Bundle);
                    }, task);

                    // Appended behind the queued downloads, so dependency bundles are created
                    // before the main one, in queue order.
                    _taskMgr.AddTask(createTask);
                }, this);

                _taskMgr.AddTask(loadTask);
            }
        }

        string mainBundleUrl = (Utility.Instance.AppDataUrl + "asset/" + _bundleName).Trim();

        //加载主资源
        LoadWWWTask mainLoadTask = new LoadWWWTask(_assetName, mainBundleUrl, delegate(LoadWWWResult lwr)
         {
             LoadBundleTask task = (LoadBundleTask)lwr.AsyncState;
             if (lwr.ResponseCode != 0) { task.OnMainBundleCreated(null); return; }
             byte[] loadData = lwr.Www.bytes;
             CreateBundleTask createTask = new CreateBundleTask(lwr.Id, loadData, delegate(CreateBundleResult cbr)
             {
                 LoadBundleTask loadBundleTask = (LoadBundleTask)cbr.AsyncState;
                 loadBundleTask.OnMainBundleCreated(cbr.Bundle);
             }, task);
             _taskMgr.AddTask(createTask);
         }, this);

        _taskMgr.AddTask(mainLoadTask);

        _taskMgr.Start();

        // Marked as started after the inner queue, so the outer manager then polls Update.
        base.Start();
    }

    public override void Stop()
    {
        UnloadAllBunldes();

        _request = null;

        base.Stop();
    }

    public override void Update()
    {
        // The inner queue runs first, so a request started by OnMainBundleCreated is polled in the
        // same frame.
        _taskMgr.Update();

        //开始加载
        if (_request != null)
        {
            if (_request.isDone)
            {
                Request.Progress = 1;
                Request.IsDone = true;
                if (_callback != null)
                {
                    _result.ResponseCode = 0;
                    _result.Obj = _request.asset;
                    _callback(_result);
                }

                // Unload(false) frees the bundle data but keeps the loaded object alive, so it
                // must come after the load finishes.
                UnloadAllBunldes();
            }
            //显示激度
            else
            {
                // Progress stays unset through downloads and creation until the main bundle gives
                // 0.9. An asset load at 0.5 gives 0.95.
                Request.Progress = 0.9f + _request.progress * 0.1f;
            }

        }

    }

    /// <summary>
    /// 依赖的ab包创建
    /// </summary>
    /// <param name="ab"></param>
    public void OnDependBundleCreated(AssetBundle ab)
    {
        _dependBundles.Add(ab);
    }

    /// <summary>
    /// 主ab包创建
    /// </summary>
    /// <param name="ab"></param>
    public void OnMainBundleCreated(AssetBundle ab)
    {
        _mainBundle = ab;
        Request.Progress = 0.9f;

        // Without a main bundle the job completes with ResponseCode 1 and a null Obj.
        if (_mainBundle != null)
            _request = _mainBundle.LoadAssetAsync(_assetName);
        else
        {
            UnityEngine.Debug.LogError("AssetPath : " + AssetPath + " \t OnMainBundleCreated ab == nil");
            Request.Progress = 1;
            Request.IsDone = true;
            if (_callback != null)
            {
                _result.ResponseCode = 1;
                _result.Obj = null;
                _callback(_result);
            }
            UnloadAllBunldes();
        }
    }

    //卸载所有ab
    private void UnloadAllBunldes()
    {
        if (_mainBundle != null)
            _mainBundle.Unload(false);
        for (int i = 0; i < _dependBundles.Count; i++)
            if (_dependBundles[i] != null)
                _dependBundles[i].Unload(false);
    }


    private void StartGlobalTimer()
    {
        _globalStartTime = Time.realtimeSinceStartup;       
    }

    private float GetCurrentGlobalDeltaTime()
    {
        return Time.realtimeSinceStartup - _globalStartTime;
    }
}
