/*
 * Passes the current time to a callback inside a GetDateTimeResult that also carries the caller's
 * state. When constructed with false, GetDateTime reports the local DateTime.Now and calls back
 * before it returns.
 */
using System;
using UnityEngine;
using System.Net.Sockets;

public class GetDateTimeResult : IAsyncResult
{
    public int ResponseCode { get; set; }
    public object AsyncState { get; set; }

    public DateTime Time { get; set; }
}

public class WorldClockAPI
{
    System.Action<GetDateTimeResult> _callback;

    string worldClockUrl = "http://worldclockapi.com/api/json/est/now";
    string worldClockFMT = "yyyy-MM-dd'T'HH:mmzzz";

    bool UseWorldClockAPI = false;
    GetDateTimeResult _result = null;
    public WorldClockAPI(bool useWorldClockAPI)
    {
        UseWorldClockAPI = useWorldClockAPI;
    }

    public void GetDateTime(System.Action<GetDateTimeResult> callback, object state)
    {
        _callback = callback;

        // A new result is made for each call, and only the latest callback and state are kept.
        _result = new GetDateTimeResult();
        _result.AsyncState = state;

        if (UseWorldClockAPI)
        {
        }
        else
        {
            OnCallback(System.DateTime.Now);
        }
    }

    /// <summary>
    /// Fills in the time and calls the callback stored by the last GetDateTime call.
    /// </summary>
    public void OnCallback(System.DateTime dt)
    {
        _result.Time = dt;
        if (_callback != null)
            _callback(_result);
    }
}

public class WorldClock
{
    public string currentDateTime;
    public string utcOffset;
    public string dayOfTheWeek;
    public string timeZoneName;
    public long currentFileTime;
    public string ordinalDate;
    public string serviceResponse;
}
