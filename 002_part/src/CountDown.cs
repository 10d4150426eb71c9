/*
 * Counts down Duration seconds from StartTime and calls TimeIsUpHander once when the time runs
 * out. Init takes the current time from WorldClockAPI. Update then moves that clock forward by
 * unscaled frame time, so changes to the time scale do not slow the countdown.
 */
using System;
using UnityEngine;

interface ICountDown
{
    int ID { get; set; }
    double Duration { get; set; }//持续时间
    DateTime StartTime { get; set; }
    TimeSpan Timer { get; set; }
    bool IsOver { get; set; }//持续时间是否到了
}

class CountDown:ICountDown
{
    public int ID{ get; set; }
    public double Duration { get; set; }//持续时间
    public DateTime StartTime { get; set; }
    public TimeSpan Timer { get; set; }
    public bool IsOver { get; set; }//持续时间是否到了

    public Action TimeIsUpHander = null;

    public DateTime NowTime;

    private bool _bInit = false;
    WorldClockAPI _worldClockAPI = new WorldClockAPI(false);
    /// <summary>
    /// StartTime and Duration must be set before Init, because InitDateTime computes the remaining
    /// time from them.
    /// </summary>
    public void Init()
    {
        _bInit = false;
        IsOver = false;
        _worldClockAPI.GetDateTime(delegate(GetDateTimeResult gdtr)
            {
                CountDown ct = (CountDown)gdtr.AsyncState;
                ct.InitDateTime(gdtr.Time);
            }, this);
    }

    public void UnInit()
    {

    }

    public void InitDateTime(DateTime dt)
    {
        NowTime = dt;
        // Remaining time is StartTime + Duration - now. For example, start 10:00:00, Duration 60
        // and now 10:00:15 give 45 seconds.
        Timer = (StartTime - NowTime).Add(TimeSpan.FromSeconds(Duration));
        _bInit = true;
    }

    private const string START_TIME = "CountDown ";
    private const string FMT = "O";

    public void Update()
    {
        if (!_bInit)
            return;
        
        NowTime = NowTime.AddSeconds(Time.unscaledDeltaTime);

        if (!IsOver)
        {
            Timer = (StartTime - NowTime).Add(TimeSpan.FromSeconds(Duration));
            if (Timer.TotalSeconds <= 0)
            {
                // IsOver stays true, so the handler fires only once until Init is called again.
                IsOver = true;
                if (TimeIsUpHander != null)
                {
                    TimeIsUpHander();
                }
            }
        }
    }
}
