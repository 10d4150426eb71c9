/*
 * Base class for queued work. Start sets IsStart, OnIdle forwards to Update only while the task is
 * started, and Request holds the progress and done flag that TaskManager watches. CallbackTask
 * finishes as soon as it starts, running its handler once. WaitForTask stays pending until
 * OnTrigger marks it done.
 */
using System;
using UnityEngine;

public class AsyncResult
{
    public int ResultCode = 0;
    public object Param = null;

    public AsyncResult() { }
    public AsyncResult(int resultCode, object param)
    {
        this.ResultCode = resultCode;
        this.Param = param;
    }
}

public class Task
{
    public AsyncRequest Request = new AsyncRequest();
    public bool IsStart = false;  

    public void OnIdle()
    {
        if (IsStart)
            Update();
    }

    public virtual void Start()
    {
        IsStart = true;
    }

    public virtual void Stop()
    {
        IsStart = false;
    }

    public virtual void Update()
    {
    }

}

//回调任务
public class CallbackTask : Task
{
    public Action CallbackHander = null;

    public override void Start()
    {
        base.Start();

        if(CallbackHander != null)
        {
            CallbackHander();
            CallbackHander = null;
        }

        this.Request.IsDone = true;
    }
}

//等待某事件发生
public class WaitForTask : Task
{
    public void OnTrigger()
    {
        this.Request.IsDone = true;
    }


    public override void Start()
    {
        base.Start();

        // Done is reset on every start, so an earlier OnTrigger call does not count.
        this.Request.IsDone = false;
    }
}
