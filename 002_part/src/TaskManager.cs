/*
 * Runs queued tasks strictly one at a time in first-in, first-out order and reports their combined
 * progress through Request. Start records how many tasks are queued and starts the first one when
 * nothing is running. Update then polls the current task and calls its OnIdle while it runs. After
 * a task finishes, the next one is dequeued and started on the following Update. Tasks added while
 * the list is running simply join the queue.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 任务管理
/// 任务都是同步的，按顺序执行，全部任务执行完成后任务列表执行完成
/// </summary>
public class TaskManager
{
    public AsyncRequest Request = new AsyncRequest();

    public void AddTask(Task act)
    {
        _tasks.Enqueue(act);
    }

    private Queue<Task> _tasks = new Queue<Task>();
    private Task _curTask = null;

    /// <summary>
    /// Kept as a float so the progress divisions give fractions instead of truncating to 0.
    /// </summary>
    private float _totalCount = 0;
    private int _completedCount = 0;

    //开始任务列表
    public void Start()
    {
        //设置数量
        _totalCount = _tasks.Count;
        // Each Start recounts over whatever is still queued, so progress begins again at 0.
        _completedCount = 0;

        Request.Progress = 0;
        Request.IsDone = false;

        //取出第一个任务处理
        if (_tasks.Count > 0 && (_curTask == null || _curTask.Request.IsDone))
        {
            //取出任务开始执行
            _curTask = _tasks.Dequeue();
            _curTask.Start();
        }
    }

    //停止任务列表
    public void Stop()
    {
        // Drops the queued tasks and the current one without calling their own Stop.
        _tasks.Clear();
        _curTask = null;
        _totalCount = 0;
        _completedCount = 0;
    }

    public void Update()
    {
        if (_curTask == null && _tasks.Count == 0)
            return;

        //有当前任务，表示此任务列表是正在进行中（处理过了第一个任务）
        if (_curTask != null)
        {
            //当前任务已开始
            if (_curTask.IsStart)
            {
                // While a task runs, progress is the finished share plus the current task's share.
                // For example, 4 tasks with 1 done and the current one at 0.5 give 1/4 + 0.5/4 =
                // 0.375.
                if (_curTask.Request.IsDone)
                {
                    _curTask = null;
                    _completedCount++;
                    //设置进度与完成状态
                    Request.Progress = _completedCount / _totalCount;
                    // The whole list is done when the queue is empty. Any next task starts on the
                    // following Update.
                    Request.IsDone = _tasks.Count == 0;
                }
                else
                {
                    //调用任务进行完成
                    _curTask.OnIdle();

                    //防止进度重复
                    if (_curTask != null)
                        Request.Progress = _completedCount / _totalCount + _curTask.Request.Progress / _totalCount;
                }
            }
            //not start yet
            else
            {
                // A current task that has not started yet is started here.
                _curTask.Start();

            }
        }
        else if (_tasks.Count > 0)
        {
            //取出任务开始执行
            _curTask = _tasks.Dequeue();
            _curTask.Start();
        }

    }

    public Task[] GetTasks()
    {
        return _tasks.ToArray();
    }

    public float GetCurTaskProgress()
    {
        if (_curTask != null)
            return _curTask.Request.Progress;

        return 0;
    }
}
