/*
 * Wraps Resources.LoadAsync as a queued task. Start issues the request for ResourcesPath. Update
 * copies its progress and, once the request is done, passes the loaded object to the callback in a
 * LoadObjectResult.
 */
using System;
using UnityEngine;

/// <summary>
/// 从Resources目录加载资源
/// </summary>
class LoadResourcesTask : Task
{
    public string ResourcesPath = "";

    private Action<LoadObjectResult> _callback;

    private LoadObjectResult _result = null;

    private ResourceRequest _request = null;

    public LoadResourcesTask(string resourcesPath, Action<LoadObjectResult> callback, object state)
    {
        this.ResourcesPath = resourcesPath;
        _callback = callback;
        _result = new LoadObjectResult();
        _result.AsyncState = state;
        _result.Id = ResourcesPath;
    }

    public override void Start()
    {
        _request = Resources.LoadAsync(this.ResourcesPath);

        base.Start();
    }

    public override void Stop()
    {
        _request = null;

        base.Stop();
    }


    public override void Update()
    {

        if (_request != null)
        {

            if (_request.isDone)
            {
                Request.Progress = 1;
                Request.IsDone = true;
                if (_callback != null)
                {
                    _result.ResponseCode = 0;
                    // ResponseCode is 0 on every completion, so callers must check Obj for null to
                    // learn whether anything was found at the path.
                    _result.Obj = _request.asset;
                    _callback(_result);
                }
            }
            else
            {
                Request.Progress = _request.progress;
            }

        }

    }
}
