/*
 * Two one-shot timers that call a callback with the caller's state once a wait has passed: one
 * counts rendered frames and the other counts real seconds. The owner must call Start and then
 * call OnFrameUpdate every frame. Nothing is checked before Start, and after firing, the timer
 * stops checking and sets IsOver.
 */
using System;

public class CountDownFrame
{
    private Action<AsyncResult> _callback = null;
    private AsyncResult _result = null;
    public bool IsOver = false;
    private int _cd = 0;
    private bool _frameCounting = false;
    private int _startCDFrame = 0;

    public CountDownFrame(int cd,Action<AsyncResult> callback,object state)
    {
        _cd = cd;
        _callback = callback;
        _result = new AsyncResult();
        _result.Param = state;
    }
    public void Start()
    {
        _startCDFrame = UnityEngine.Time.frameCount;
        _frameCounting = true;
    }
    public void OnFrameUpdate()
    {
        if (_frameCounting)
        {
            // Fires on the first update where at least cd frames have passed since Start. With cd
            // 3 and Start at frame 100, it fires at frame 103; with cd 0, it fires on the first
            // update.
            if (UnityEngine.Time.frameCount - _startCDFrame >= _cd)
            {
                _frameCounting = false;
                if (_callback != null)
                    _callback(_result);
                IsOver = true;
            }
        }
    }
}
public class CountDownTime
{
    private Action<AsyncResult> _callback = null;
    private AsyncResult _result = null;
    public bool IsOver = false;
    private float _cd = 0;
    private bool _timeCounting = false;
    private float _startCDTime = 0;

    public CountDownTime(float cd, Action<AsyncResult> callback, object state)
    {
        _cd = cd;
        _callback = callback;
        _result = new AsyncResult();
        _result.Param = state;
    }
    public void Start()
    {
        _startCDTime = UnityEngine.Time.realtimeSinceStartup;
        _timeCounting = true;
    }
    public void OnFrameUpdate()
    {
        if (_timeCounting)
        {
            // realtimeSinceStartup ignores Time.timeScale, so the wait runs in wall-clock seconds
            // even while game time is scaled or paused.
            if (UnityEngine.Time.realtimeSinceStartup - _startCDTime >= _cd)
            {
                _timeCounting = false;
                if (_callback != null)
                    _callback(_result);
                IsOver = true;
            }
        }
    }
}
