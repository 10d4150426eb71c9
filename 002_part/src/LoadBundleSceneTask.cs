/*
 * Loads a scene packed in an encrypted AssetBundle, together with the bundles it depends on, as
 * one task with its own inner TaskManager. Start looks up dependencies in the manifest held by
 * Root.Instance.AssetMgr. It queues a download for each dependency and then one for the main
 * bundle. Each finished download queues a CreateBundleTask behind the others. Once the main bundle
 * exists, the scene is loaded by name, additively or not. When that load finishes, the callback
 * runs and every bundle is unloaded. The inner manager advances only when this task's Update is
 * called.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 加载AB场景
/// </summary>
class LoadBundleSceneTask : Task
{
    public string AssetPath = "";

    private string _bundleName = "";
    private string _assetName = "";
    private bool _additive = false;

    private Action<LoadSceneResult> _callback = null;
    private LoadSceneResult _result = null;

    private TaskManager _taskMgr = new TaskManager();

    //依赖的ab列表
   private List<AssetBundle> _dependBundles = new List<AssetBundle>();

    //主ab
   private AssetBundle _mainBundle = null;

    //异步请求
   private AsyncOperation _request = null;


    public LoadBundleSceneTask(string assetPath, bool additive, Action<LoadSceneResult> callback, object state)
    {
        // The path is split into a bundle name and an asset name, and the asset name is also used
        // as the scene name.
        this.AssetPath = assetPath;
        //bundle名称和资源名
        Utility.Instance.GetAssetBundleName(this.AssetPath, out _bundleName, out _assetName);

        _additive = additive;
        _callback = callback;
        _result = new LoadSceneResult();
        _result.AsyncState = state;
        _result.Id = assetPath;

        _result.SceneName = _assetName;
    }


    public override void Start()
    {

        //创建依赖资源的加载任务
        string[] dependBundles = Root.Instance.AssetMgr.GetAssetDependencies(_bundleName);
        if (dependBundles != null)
        {
            for (int i = 0; i < dependBundles.Length; i++)
            {
                // Bundles are fetched from AppDataUrl plus the fixed "asset/" folder, with
                // surrounding spaces trimmed.
                string url = (Utility.Instance.AppDataUrl + "asset/" + dependBundles[i]).Trim();

                LoadWWWTask loadTask = new LoadWWWTask(dependBundles[i], url, delegate(LoadWWWResult lwr)
                {
                    LoadBundleSceneTask task = (LoadBundleSceneTask)lwr.AsyncState;
                    // A failed download has no Www; that dependency is skipped.
                    if (lwr.Www == null) return;
                    byte[] loadData = lwr.Www.bytes;
                    // Queued on the inner manager behind the downloads still waiting, so creating
                    // bundles starts only after every download has finished.
                    CreateBundleTask createTask = new CreateBundleTask(lwr.Id, loadData, delegate(CreateBundleResult cbr)
                    {
                        LoadBundleSceneTask loadBundleTask = (LoadBundleSceneTask)cbr.AsyncState;
                        loadBundleTask.OnDependBundleCreated(cbr.Bundle);
                    }, task);

                    _taskMgr.AddTask(createTask);
                }, this);

                _taskMgr.AddTask(loadTask);
            }
        }

        string mainBundleUrl = (Utility.Instance.AppDataUrl + "asset/" + _bundleName).Trim();

        //加载主资源
        LoadWWWTask mainLoadTask = new LoadWWWTask(_assetName, mainBundleUrl, delegate(LoadWWWResult lwr)
         {
             LoadBundleSceneTask task = (LoadBundleSceneTask)lwr.AsyncState;
             // A failed download has no Www: finish as for a missing main bundle.
             if (lwr.Www == null) { task.OnMainBundleCreated(null); return; }
             byte[] loadData = lwr.Www.bytes;
             CreateBundleTask createTask = new CreateBundleTask(lwr.Id, loadData, delegate(CreateBundleResult cbr)
             {
                 LoadBundleSceneTask loadBundleTask = (LoadBundleSceneTask)cbr.AsyncState;
                 loadBundleTask.OnMainBundleCreated(cbr.Bundle);
             }, task);
             _taskMgr.AddTask(createTask);
         }, this);

        _taskMgr.AddTask(mainLoadTask);

        _taskMgr.Start();

        base.Start();
    }

    public override void Stop()
    {
        // Stopping unloads whatever bundles were already created.
        UnloadAllBunldes();

        _request = null;

        base.Stop();
    }

    public override void Update()
    {
        _taskMgr.Update();

        //开始加载
        if (_request != null)
        {
            if (_request.isDone)
            {
                Request.Progress = 1;
                Request.IsDone = true;
                // On success ResponseCode is never set, so the callback sees its default value of
                // 0.
                if (_callback != null)
                    _callback(_result);

                // Bundles are unloaded only after the scene has loaded. Unload(false) frees the
                // bundle data but keeps the objects already loaded from it.
                UnloadAllBunldes();
            }
            //显示激度
            else
            {
                // Download and bundle work report 0 progress, and only the scene load moves
                // progress from 0.9 to 1. For example, scene progress 0.5 gives 0.95.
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
        // Null bundles are stored too, and the unload loop skips them.
        _dependBundles.Add(ab);
    }

    /// <summary>
    /// 主ab包创建
    /// </summary>
    /// <param name="ab"></param>
    public void OnMainBundleCreated(AssetBundle ab)
    {
        _mainBundle = ab;
        // 0.9 marks that all bundle work is finished, and the scene load fills in the rest.
        Request.Progress = 0.9f;

        // Without a main bundle the job completes with ResponseCode 1 and no scene load.
        if (_mainBundle == null)
        {
            Request.Progress = 1;
            Request.IsDone = true;
            _result.ResponseCode = 1;
            if (_callback != null)
                _callback(_result);
            UnloadAllBunldes();
        }
        //开始异步加载
        else if(_additive)
            _request = Application.LoadLevelAdditiveAsync(_assetName);
        else
            _request = Application.LoadLevelAsync(_assetName);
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

}
