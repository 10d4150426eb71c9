/*
 * Tests three small parts: the order of StateMachine transitions, ObjectEventListener passing
 * EventTrigger events on to its handlers, and RenderOrder setting sorting orders. Noted writes
 * each of its callbacks into a shared log, so a single list shows the order of calls across
 * states.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using Xunit;

public class StateEventRenderTests
{
    class Noted : State
    {
        public string Name;
        public List<string> Log;
        public override void Enter() { Log.Add(Name + ".Enter"); }
        public override void Exit() { Log.Add(Name + ".Exit"); }
        public override void Update() { Log.Add(Name + ".Update"); }
    }

    [Fact]
    public void ChangeStateExitsTheOldStateBeforeEnteringTheNewAndUpdateReachesIt()
    {
        List<string> log = new List<string>();
        StateMachine sm = new StateMachine();
        sm.AddState("idle", new Noted { Name = "idle", Log = log });
        sm.AddState("drive", new Noted { Name = "drive", Log = log });
        // A second state under "idle" is expected to be ignored: no "other" entry appears in the
        // log.
        sm.AddState("idle", new Noted { Name = "other", Log = log });
        sm.ChangeState("idle");
        sm.Update();
        sm.ChangeState("drive");
        // An unknown id leaves "drive" current, so the next Update still reaches it.
        sm.ChangeState("unknown");
        sm.Update();

        Assert.Equal(new[] { "idle.Enter", "idle.Update", "idle.Exit", "drive.Enter", "drive.Update" }, log);
        Assert.Equal("drive", sm.CurStateId);
    }

    [Fact]
    public void GetAddsOneListenerThatForwardsDeliveredEvents()
    {
        World.New();
        GameObject button = new GameObject("Button");
        List<string> got = new List<string>();
        // Get is called five times, yet the assertion below expects a single listener on the
        // button.
        ObjectEventListener.Get(button).PointerClickHander += e => got.Add("click " + e.clickCount);
        ObjectEventListener.Get(button).SubmitHander += e => got.Add("submit");
        ObjectEventListener.Get(button).MoveHander += e => got.Add("move " + e.moveDir);
        ObjectEventListener.Get(button).StartEventHander += () => got.Add("start");
        ObjectEventListener.Get(button).AnimatorMoveEventHander += () => got.Add("animator move");
        // The Animator gives the animator-move event a source before the first frame.
        button.AddComponent<Animator>();
        Assert.Single(button.GetComponents<ObjectEventListener>());

        // One frame runs the start and animator-move events before any of the trigger calls.
        World.Frames(1);
        // The EventTrigger is expected to be on the button once the listener is there.
        EventTrigger trigger = button.GetComponent<EventTrigger>();
        trigger.OnPointerClick(new PointerEventData(null) { clickCount = 2 });
        trigger.OnSubmit(new BaseEventData(null));
        trigger.OnMove(new AxisEventData(null) { moveDir = MoveDirection.Up });
        // No drag handler is set, so the drag adds nothing to the list.
        trigger.OnDrag(new PointerEventData(null));

        Assert.Equal(new[] { "start", "animator move", "click 2", "submit", "move Up" }, got);
    }

    [Fact]
    public void RenderOrderSetsTheCanvasAndRenderersSortingOrderOnStart()
    {
        World.New();
        GameObject panel = new GameObject("Panel");
        Canvas canvas = panel.AddComponent<Canvas>();
        Renderer own = panel.AddComponent<Renderer>();
        Renderer child = Utility.Instance.CreateGameObject(panel.transform, "Glow").AddComponent<Renderer>();
        // Order is set before the first frame; Start applies it to the canvas, to the panel's own
        // renderer and to the child renderer.
        panel.AddComponent<RenderOrder>().Order = 5;
        World.Frames(1);

        Assert.True(canvas.overrideSorting);
        Assert.Equal(new[] { 5, 5, 5 }, new[] { canvas.sortingOrder, own.sortingOrder, child.sortingOrder });
    }
}
