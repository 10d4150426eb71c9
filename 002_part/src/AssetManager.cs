/*
 * Loads assets, scenes and downloads through one queue of tasks, then passes each result to a
 * caller callback. The three result classes carry a response code, the caller's state object, an
 * id and the loaded payload. Each Load*Async method builds a task, adds it to the shared
 * TaskManager and calls Start, then returns the task's AsyncRequest so callers can poll its
 * progress. Tasks run one after another, and nothing advances unless Update is called every frame.
 * Init should finish first, because bundle loads ask GetAssetDependencies for the manifest that
 * Init loads.
 */
using System;
using UnityEngine;

/// <summary>
/// 加载结果
/// </summary>
public class LoadSceneResult : IAsyncResult
{
    public int ResponseCode { get; set; }
    public object AsyncState { get; set; }

    public string Id { get; set; }
    /// <summary>
    /// 场景名称
    /// </summary>
    public string SceneName { get; set; }
}

/// <summary>
/// 加载结果
/// </summary>
public class LoadWWWResult : IAsyncResult
{
    public int ResponseCode { get; set; }
    public object AsyncState { get; set; }

    public string Id { get; set; }
    /// <summary>
    /// www对象
    /// </summary>
    public WWW Www { get; set; }
}
 
public class LoadObjectResult : IAsyncResult
{
    public int ResponseCode { get; set; }
    public object AsyncState { get; set; }

    public string Id { get; set; }
    /// <summary>
    /// 加载的对象
    /// </summary>
    public UnityEngine.Object Obj { get; set; }
}

public class AssetManager
{
    //assetbundle存放的目录
    public string AssetDir = "asset";

    //任务管理
    private TaskManager _taskMgr = new TaskManager();

    /// <summary>
    /// Set only by Init's callback. Until then GetAssetDependencies returns null, and bundle loads
    /// fetch no dependencies.
    /// </summary>
    private AssetBundleManifest _abManifest = null;
 

    /// <summary>
    /// 数据来源：普通资源、WWW
    /// </summary>
    public enum Type
    {
        /// <summary>
        /// AssetBundle
        /// </summary>
        Assetbundle,

        /// <summary>
        /// 读取Resources目录下的资源
        /// </summary>
        Resources,

        /// <summary>
        /// www方式
        /// </summary>
        WWW
    }

    //初始化
    public void Init(Action onReady)
    {

        // Uses the asset-name/bundle-name constructor, so the asset "AssetBundleManifest" is read
        // from the bundle named by AssetDir. The manifest is still null at this point, so this
        // load fetches no dependencies.
        LoadBundleTask mTask = new LoadBundleTask("AssetBundleManifest", AssetDir, delegate(LoadObjectResult lor)
            {
                if (lor.Obj != null)
                {
                    _abManifest = lor.Obj as AssetBundleManifest;

                    // onReady runs only on success. On failure the error is logged and the
                    // manifest stays null.
                    if (onReady != null)
                        onReady();
                }
                else
                {
                    Debug.LogError("BundleManager.Init failed! Can't load Object.");
                }
            },null);

        _taskMgr.AddTask(mTask);

        _taskMgr.Start();
    }


    public void Update()
    {
        _taskMgr.Update();
    }

    //加载WWW资源
    public AsyncRequest LoadWWWAsync(string id,string url, Action<LoadWWWResult> callback, object state)
    {
        LoadWWWTask task = new LoadWWWTask(id,url, callback, state);
        _taskMgr.AddTask(task);
        // Start begins the first queued task only when nothing is running. A call made while
        // another task is busy leaves this task waiting its turn in the queue.
        _taskMgr.Start();

        return task.Request;
    }


    //读取Resources资源文件
    public AsyncRequest LoadResourcesAsync(string resourcesPath, 
        Action<LoadObjectResult> callback, object state)
    {

        LoadResourcesTask task = new LoadResourcesTask(resourcesPath, callback,state);
        _taskMgr.AddTask(task);

        _taskMgr.Start();

        return task.Request;
    }

    /// <summary>
    /// 加载ab
    /// </summary>
    public AsyncRequest LoadBundleAsync(string assetPath, Action<LoadObjectResult> callback, object state)
    {
        LoadBundleTask task = new LoadBundleTask(assetPath, callback, state);
        _taskMgr.AddTask(task);

        _taskMgr.Start();

        return task.Request;
    }


    //加载场景
    public AsyncRequest LoadSceneAsync(string assetPath, bool additive,
        Action<LoadSceneResult> callback, object state)
    {
        LoadBundleSceneTask task = new LoadBundleSceneTask(assetPath, additive, callback, state);
        _taskMgr.AddTask(task);

        _taskMgr.Start();

        return task.Request;
    }

    //停止所有任务
    public void StopAllTask()
    {
        _taskMgr.Stop();

        // After the queue is cleared, this frees loaded assets that nothing references any more.
        Resources.UnloadUnusedAssets();
    }

    public string[] GetAssetDependencies(string bundleName)
    {
        if(_abManifest != null)
            return _abManifest.GetAllDependencies(bundleName);

        return null;
    }
}
