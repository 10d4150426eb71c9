/*
 * Downloads one URL with WWW as a queued task. Start opens the request. Update copies its progress
 * and, when the request is done, either hands the WWW to the callback or reports the error. The id
 * and state given to the constructor come back in the result so callers can route it.
 */
using System;
using UnityEngine;

/// <summary>
/// 加载www资源
/// </summary>
class LoadWWWTask : Task
{
    private Action<LoadWWWResult> _callback;
    public string Url = "";

    private LoadWWWResult _result = null;


    private WWW _www = null;

    public LoadWWWTask(string id,string url, Action<LoadWWWResult> callback, object state)
    {
        this.Url = url;
        _callback = callback;
        _result = new LoadWWWResult();

        _result.AsyncState = state;
        _result.Id = id;
    }

    public override void Start()
    {
        _www = new WWW(this.Url);

        base.Start();
    }

    public override void Stop()
    {
        if (_www != null)
        {
            _www.Dispose();
            _www = null;
        }

        base.Stop();
    }


    public override void Update()
    {

        if (_www != null)
        {

            //完成
            if (_www.isDone)
            {
                //有错误
                if (!string.IsNullOrEmpty(_www.error))
                {
                    // On error ResponseCode is -1 and Www is left null, which is what the bundle
                    // tasks test for.
                    Debug.LogError("Download : [" + Url + "] failed！  \n"+"Error : " +_www.error);
                    Request.Progress = 1;
                    Request.IsDone = true;
                    if (_callback != null)
                    {
                        _result.ResponseCode = -1;
                        _callback(_result);
                    }
                }
                else
                {
                    Request.Progress = 1;
                    Request.IsDone = true;
                    if (_callback != null)
                    {
                        _result.ResponseCode = 0;
                        _result.Www = _www;
                        _callback(_result);
                    }

                    // Disposed as soon as the callback returns, so the callback must read bytes or
                    // anything else it needs before returning. The bundle tasks copy the bytes at
                    // once.
                    _www.Dispose();
                    _www = null;
                }
            }
            //进度
            else
            {
                Request.Progress = _www.progress;
            }

        }
    }
}
