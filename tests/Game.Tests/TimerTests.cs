/*
 * Tests timing helpers: CountDown, driven by hand with Engine.Frame and Update calls, and
 * Utility's WaitForFrames and WaitForTime, whose callbacks get back the state passed in.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Xunit;

public class TimerTests
{
    [Fact]
    public void CountDownFiresItsHandlerOnceAfterItsDuration()
    {
        World.New();
        int fired = 0, frames = 0;
        CountDown cd = new CountDown { StartTime = DateTime.Now, Duration = 1.5 };
        cd.TimeIsUpHander = () => fired++;
        cd.Init();
        // The loop stops on the first fire or after 60 frames; the 30 frames after it must not
        // fire the handler again.
        for (; frames < 60 && fired == 0; frames++) { Engine.Frame(); cd.Update(); }
        for (int i = 0; i < 30; i++) { Engine.Frame(); cd.Update(); }

        Assert.Equal(1, fired);
        Assert.True(cd.IsOver);
        // 1.5 s is expected to take 44 to 46 frames.
        Assert.InRange(frames, 44, 46);
    }

    [Fact]
    public void UtilityWaitsCallBackAfterTheirFramesOrSecondsWithTheirState()
    {
        World.New();
        World.Manifest();
        World.StartApp();
        List<string> got = new List<string>();
        int start = Time.frameCount;
        float t0 = Time.realtimeSinceStartup;
        int frameDone = 0;
        float timeDone = 0;
        Utility.Instance.WaitForFrames(3, r => { got.Add((string)r.Param); frameDone = Time.frameCount; }, "frames");
        Utility.Instance.WaitForTime(0.5f, r => { got.Add((string)r.Param); timeDone = Time.realtimeSinceStartup; }, "time");
        World.Frames(30);

        Assert.Equal(new[] { "frames", "time" }, got);
        // The frame callback comes exactly 3 frames later, and the time callback between 0.5 s and
        // one Engine.Step past it.
        Assert.Equal(start + 3, frameDone);
        Assert.InRange(timeDone - t0, 0.5f, 0.5f + Engine.Step);
    }
}
