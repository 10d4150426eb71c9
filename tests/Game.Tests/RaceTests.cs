/*
 * Runs whole races through PlayManager in end-to-end tests. Race builds the track and the player,
 * initialises PlayManager and points its result, settlement and failed-dialog handlers at three
 * static lists. It then starts the race and has a ScriptCalls component call PlayManager.Update
 * each frame. Course loads the pass points into AreaManager, places the gates ahead of the player
 * and gives each gate a collider so driving through it counts. The tests then advance frames and
 * check the countdown clock, passed gates, reported tasks and Time.timeScale. The lists are static
 * and are cleared only in Race, so every test calls Race before reading them.
 */
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using Xunit;

public class RaceTests
{
    /// <summary>
    /// Each task type passed to PlayResultHander, in the order it arrives; emptied by each Race
    /// call so it holds only the current race's reports.
    /// </summary>
    static List<PlayManager.PlayTaskType> _results = new List<PlayManager.PlayTaskType>();
    /// <summary>
    /// Each task type passed to ShowSettlementDlgHander; emptied by Race like _results.
    /// </summary>
    static List<PlayManager.PlayTaskType> _settled = new List<PlayManager.PlayTaskType>();
    /// <summary>
    /// Each task type passed to ShowFailedDlgHander; a test can check its count to see whether the
    /// failed dialog was offered more than once.
    /// </summary>
    static List<PlayManager.PlayTaskType> _failed = new List<PlayManager.PlayTaskType>();

    /// <summary>Gaps 120 m apart from the start: a checkpoint gate, then the terminal gate.</summary>
    internal static List<PassPointInfo> Points()
    {
        // All three entries have Mileage 120; the race test expects to pass exactly two gates, the
        // checkpoint and the terminal, so PassCount ends at 2.
        return new List<PassPointInfo> {
            new PassPointInfo { ID = 0, Type = PassPointInfo.PointType.Null, Mileage = 120, CountDownRadio = 1 },
            new PassPointInfo { ID = 1, Type = PassPointInfo.PointType.CheckPoint, Mileage = 120, CountDownRadio = 0.5f },
            new PassPointInfo { ID = 2, Type = PassPointInfo.PointType.TerminalPoint, Mileage = 120, CountDownRadio = 0.5f } };
    }

    /// <summary>A track, the player, and the race script's calls: PlayManager.Init and Start, its Update each frame.</summary>
    internal static GameCar Race(PlayManager.PlayMode mode, float countdown, List<PassPointInfo> points, GameCar match = null)
    {
        // A fresh track and player on each call; match is passed to Init unchanged and is null
        // unless a caller gives one.
        RaceFixture.Track();
        GameCar player = RaceFixture.Player();
        PlayManager.Instance.Init(mode, countdown, points, player, match);
        // The lists are cleared after Init but before Start, so nothing reported by an earlier
        // test is left in them when this race begins.
        _results.Clear(); _settled.Clear(); _failed.Clear();
        // The handlers are set again on each call, so a lambda from an earlier race does not keep
        // adding to the lists.
        PlayManager.Instance.PlayResultHander = t => _results.Add(t);
        PlayManager.Instance.ShowSettlementDlgHander = t => _settled.Add(t);
        PlayManager.Instance.ShowFailedDlgHander = t => _failed.Add(t);
        PlayManager.Instance.Start();
        // Without this component nothing in the test calls PlayManager.Update, so frames would
        // pass without the race clock or task queue being driven.
        GameApp.Instance.gameObject.AddComponent<ScriptCalls>().Tick = () => PlayManager.Instance.Update();
        return player;
    }

    /// <summary>The gates' art: each pass-point effect AreaManager places carries a "PassPoint..." collider on the
    /// MarkPoint layer (text bundles hold no layer, so it is set here).</summary>
    internal static void Gates(string colliderName)
    {
        // Every block in use is visited; a block without a "PassPoint" child is skipped by the
        // holder != null test in the loop condition.
        foreach (BlockObject bo in AreaManager.Instance.UsingBlocks)
        {
            Transform holder = bo.transform.Find("PassPoint");
            // Only gates that have no child yet get a collider, so calling Gates again does not
            // put a second collider on the same gate.
            for (int i = 0; holder != null && i < holder.childCount; i++)
                if (holder.GetChild(i).childCount == 0)
                {
                    GameObject col = Utility.Instance.CreateGameObject(holder.GetChild(i), colliderName);
                    // The 3 x 3 x 1 box is set on the new object so the car has something to touch
                    // as it drives through the gate.
                    col.AddComponent<BoxCollider>().size = new Vector3(3, 3, 1);
                    col.layer = LayerMask.NameToLayer("MarkPoint");
                }
        }
    }

    /// <summary>The race's gates from Points() placed ahead of the player, as the race start does.</summary>
    internal static void Course(GameCar player)
    {
        // Reflection writes AreaManager's private list directly instead of going through
        // AreaManager.Init; if the field name stops matching, GetField returns null and SetValue
        // throws a NullReferenceException.
        typeof(AreaManager).GetField("_passPointInfoList", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(AreaManager.Instance, Points());
        // The gates exist only after StartPass has placed them from the player's current raceway
        // and mileage, which is why Gates runs after it.
        AreaManager.Instance.StartPass(player.Info.Status.CurRacewayObj, player.Info.Status.CurRacewayMileage);
        Gates("PassPoint_Col");
    }

    [Fact]
    public void TheRaceCountsDownInRealTimeAddsCheckpointTimeAndEndsAtTheTerminalGate()
    {
        // Countdown, checkpoint and terminal mode with a 20 s clock.
        GameCar player = Race(PlayManager.PlayMode.Countdown_Check_Terminal, 20, Points());
        Course(player);
        Assert.Equal(20f, player.CStatus.CountdownTime);
        // The assertion below expects 30 frames to take about one second off the clock, from 20 to
        // 19 to one decimal place.
        World.Frames(30);
        Assert.Equal(19f, player.CStatus.CountdownTime, 1);

        // RunUntil gives up after 600 frames and returns false, which turns into the failure
        // message.
        Assert.True(Engine.RunUntil(() => player.Info.Status.CheckPoint == 1, 600), "the checkpoint gate was never passed");
        // Passing the checkpoint adds time: the clock must be above 20 s but no more than 30 s.
        Assert.InRange(player.CStatus.CountdownTime, 20, 30);
        // No result may be reported before the terminal gate.
        Assert.Empty(_results);
        Assert.True(Engine.RunUntil(() => _results.Count > 0, 600), "the terminal gate was never passed");
        // Win must be reported exactly once, both as a result and to the settlement dialog.
        Assert.Equal(new[] { PlayManager.PlayTaskType.Win }, _results);
        Assert.Equal(new[] { PlayManager.PlayTaskType.Win }, _settled);
        Assert.Equal(2, player.CStatus.PassCount);
        Assert.Empty(World.Logs.FindAll(l => l.Contains("Exception")));

        // A later terminal mode whose list has no terminal row is reported.
        PlayManager.Instance.Init(PlayManager.PlayMode.NoCountdown_NoCheck_Terminal, 20, new List<PassPointInfo> { new PassPointInfo() }, player, null);
        // The log line is matched exactly, so changing the wording in PlayManager.Init breaks this
        // assertion.
        Assert.Contains("Error: [PlayManager.Init] (Terminal)Mode but there is no TerminalPoint", World.Logs);
    }

    [Fact]
    public void ATimeOutOffersTheFailedDialogOnceThenSettlesAndPauseStopsTheClock()
    {
        // A 2 s countdown with no gates, so running out of time is the only way the race can end.
        GameCar player = Race(PlayManager.PlayMode.Countdown_NoCheck_NoTerminal, 2, Points());
        bool ended = false;
        PlayManager.Instance.PlayerCarCountdownEndHander = () => ended = true;
        // The 30 frames between Pause and Continue must take nothing off the clock. The 15 frames
        // after Continue take off half a second: 2 - 0.5 = 1.5.
        PlayManager.Instance.Pause();
        World.Frames(30);
        PlayManager.Instance.Continue();
        World.Frames(15);
        Assert.Equal(1.5f, player.CStatus.CountdownTime, 1);
        Assert.False(ended);

        // 47 more frames cover the remaining 1.5 s (45 frames at the rate above) plus a margin for
        // the end to be handled.
        World.Frames(47);
        Assert.True(ended);
        Assert.Equal(0f, player.CStatus.CountdownTime);
        Assert.Equal(new[] { PlayManager.PlayTaskType.TimeOut }, _failed);
        // Time is stopped while the failed dialog is offered, and nothing is settled yet.
        Assert.Equal(0f, Time.timeScale);
        Assert.True(PlayManager.Instance.HasFailed);
        Assert.Empty(_settled);

        // The dialog closes and the player chooses to go on: the task queue goes on to the next failure.
        PlayManager.Instance.IsFailedDlgShow = false;
        // The task type is passed as an int and 1 as the player's choice. Clearing IsFailedDlgShow
        // first matches the dialog having closed.
        PlayManager.Instance.OnFailedDlgReturn((int)PlayManager.PlayTaskType.TimeOut, 1);
        World.Frames(3);
        Assert.Equal(new[] { PlayManager.PlayTaskType.TimeOut }, _results);
        Assert.Equal(new[] { PlayManager.PlayTaskType.TimeOut }, _settled);
        // The failed dialog is not offered a second time for the same time-out.
        Assert.Single(_failed);
    }

    [Fact]
    public void LosingAllLifeRebirthsWithATerminalAndCrashesWithout()
    {
        // A terminal mode without a countdown, where the test expects losing all life to lead to a
        // rebirth.
        GameCar player = Race(PlayManager.PlayMode.NoCountdown_NoCheck_Terminal, 20, Points());
        // Within two frames the car must be in CarRebirthState with time slowed to 0.15.
        player.CStatus.Life = 0;
        World.Frames(2);
        Assert.Equal("CarRebirthState", player.StateMgr.CurStateId);
        Assert.Equal(0.15f, Time.timeScale);
        // A Win queued during the rebirth must be held: it is not settled after 60 frames, only
        // after the car is back in CarRunState with 3 life and normal time, and then 2 more frames
        // have passed.
        PlayManager.Instance.AddTask(PlayManager.PlayTaskType.Win);
        World.Frames(60);
        Assert.Empty(_settled);
        World.Frames(40);
        Assert.Equal("CarRunState", player.StateMgr.CurStateId);
        Assert.Equal(3f, player.CStatus.Life);
        Assert.Equal(1f, Time.timeScale);
        World.Frames(2);
        Assert.Equal(new[] { PlayManager.PlayTaskType.Win }, _settled);

        // Re-initialised in a mode with no terminal and started again on the same player; losing
        // all life now leaves the car running and sends Crashed to the failed dialog.
        PlayManager.Instance.Init(PlayManager.PlayMode.NoCountdown_NoCheck_NoTerminal, 20, Points(), player, null);
        PlayManager.Instance.Start();
        player.CStatus.Life = 0;
        World.Frames(2);
        Assert.Equal("CarRunState", player.StateMgr.CurStateId);
        Assert.Equal(new[] { PlayManager.PlayTaskType.Crashed }, _failed);
    }
}

/// <summary>The script layer's per-frame calls of the managers a test drives, beside RaceScript's.</summary>
class ScriptCalls : MonoBehaviour
{
    /// <summary>
    /// Called from Update with no null check, so it must be set before the component's first frame,
    /// as Race does right after AddComponent.
    /// </summary>
    public System.Action Tick;
    void Update() { Tick(); }
}
