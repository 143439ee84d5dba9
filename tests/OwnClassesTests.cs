/*
 * Tests the scripts' own helper classes outside the AR scene. These are the touch processor, which
 * turns raw touches inside an input rectangle into down, move, click and up events, and the mutex
 * panel manager, the page stack and the waypoint node. Each test first resets UnityHost so that
 * objects and simulated time start fresh. It then builds GameObjects, using small stub subclasses
 * where the class is abstract, and those stubs record what the class under test calls on them.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

/// <summary>Rules of the scripts' own classes that the modes and views rest on.</summary>
public class OwnClassesTests
{
    /// <summary>
    /// Sets only fingerId, position and phase; every other Touch field keeps its default.
    /// </summary>
    static Touch T(int id, float x, float y, TouchPhase phase)
    {
        return new Touch { fingerId = id, position = new Vector2(x, y), phase = phase };
    }

    static WindowTouchEventProcessor NewProcessor()
    {
        UnityHost.Reset();
        WindowTouchEventProcessor proc = new GameObject("input").AddComponent<WindowTouchEventProcessor>();
        // The rectangle starts at x 100 and is 1000 wide, so x 50 lies outside it and x 500 to 700
        // inside.
        proc.SetInputRect(new Rect(100, 0, 1000, 720));
        return proc;
    }

    [Fact]
    public void TouchesBecomeDownMoveClickAndUp()
    {
        WindowTouchEventProcessor proc = NewProcessor();
        // Events are keyed by fingerId, so finger 0's Began touch shows up as PT_DOWN under key 0.
        proc.UpdatePointers(new[] { T(0, 500, 300, TouchPhase.Began) });
        Assert.Equal(MyTouchEvent.POINTER_EVENT_TYPE.PT_DOWN, proc.m_PointEvents[0].PointerEvent);
        // Advances the simulated clock by only 0.05 s, so the press counts as short.
        UnityHost.Step(0.05f);
        proc.UpdatePointers(new[] { T(0, 500, 300, TouchPhase.Stationary) });
        Assert.Equal(MyTouchEvent.POINTER_EVENT_TYPE.PT_MOVE, proc.m_PointEvents[0].PointerEvent);
        // Ending two pixels right and one down after 0.05 s gives a click; compare the 200-pixel
        // drag and the one-second hold below, which both give PT_UP.
        proc.UpdatePointers(new[] { T(0, 502, 301, TouchPhase.Ended) });
        Assert.Equal(MyTouchEvent.POINTER_EVENT_TYPE.PT_CLICK, proc.m_PointEvents[0].PointerEvent);
        // ClearDeadPoint drops pointers that have finished, so the click's entry is removed.
        proc.ClearDeadPoint();
        Assert.Empty(proc.m_PointEvents);

        // A drag that ends far from its start is an up, not a click; so is a long press.
        proc.UpdatePointers(new[] { T(1, 500, 300, TouchPhase.Began) });
        proc.UpdatePointers(new[] { T(1, 700, 300, TouchPhase.Ended) });
        // Finger 1's event sits under key 1 even though the dictionary was emptied just before.
        Assert.Equal(MyTouchEvent.POINTER_EVENT_TYPE.PT_UP, proc.m_PointEvents[1].PointerEvent);
        proc.UpdatePointers(new[] { T(2, 500, 300, TouchPhase.Began) });
        UnityHost.Step(1f);
        proc.UpdatePointers(new[] { T(2, 500, 300, TouchPhase.Ended) });
        Assert.Equal(MyTouchEvent.POINTER_EVENT_TYPE.PT_UP, proc.m_PointEvents[2].PointerEvent);
    }

    [Fact]
    public void TouchOutsideRectVanishedFingerAndClearedFinger()
    {
        WindowTouchEventProcessor proc = NewProcessor();
        // The touch begins at x 50, left of the rectangle, so the finger is never tracked, even
        // once it moves inside.
        proc.UpdatePointers(new[] { T(0, 50, 300, TouchPhase.Began) });
        proc.UpdatePointers(new[] { T(0, 500, 300, TouchPhase.Moved) });
        Assert.False(proc.m_PointEvents.ContainsKey(0));

        proc.UpdatePointers(new[] { T(1, 500, 300, TouchPhase.Began) });
        // An empty touch array means finger 1 vanished without an Ended phase, and the processor
        // still reports PT_UP for it.
        proc.UpdatePointers(new Touch[0]);
        Assert.Equal(MyTouchEvent.POINTER_EVENT_TYPE.PT_UP, proc.m_PointEvents[1].PointerEvent);

        // A finger still down when the events are cleared gives nothing more until it lifts.
        proc.UpdatePointers(new[] { T(2, 500, 300, TouchPhase.Began) });
        proc.ClearEvent();
        proc.UpdatePointers(new[] { T(2, 600, 300, TouchPhase.Moved) });
        // Finger 2 was still held when ClearEvent ran, and its later Moved touch adds no entry.
        Assert.Empty(proc.m_PointEvents);
    }

    /// <summary>
    /// Opening and closing only flip m_Open, and ProcessTouchEvent returns 1 exactly when the
    /// inherited m_InterruptTouch is set, which makes the manager's choices visible.
    /// </summary>
    class Panel : MutexPanelBase
    {
        public bool m_Open;
        public override int GetMutexGroup() { return 0; }
        public override void OpenPanelInstant() { m_Open = true; }
        public override bool OpenPanel() { m_Open = true; return true; }
        public override void ClosePanelInstant() { m_Open = false; }
        public override bool ClosePanel() { m_Open = false; return true; }
        public override int CumulateBlockedTouchEvent(ref Dictionary<int, MyTouchEvent> p, ref Dictionary<int, MyTouchEvent.POINTER_EVENT_TYPE> e) { return 0; }
        public override int ProcessTouchEvent(ref Dictionary<int, MyTouchEvent> p, ref Dictionary<int, MyTouchEvent.POINTER_EVENT_TYPE> e) { return m_InterruptTouch ? 1 : 0; }
    }

    [Fact]
    public void MutexPanelsShowOneOfAGroupAndIgnoreUnknownIndex()
    {
        UnityHost.Reset();
        Panel a = new GameObject("a").AddComponent<Panel>();
        Panel b = new GameObject("b").AddComponent<Panel>();
        MutexPanelsManager manager = new MutexPanelsManager(1);
        // AddMutexPanel returns the index it assigned, in the order the panels were added.
        Assert.Equal(0, manager.AddMutexPanel(a));
        Assert.Equal(1, manager.AddMutexPanel(b));

        // Both stubs report group 0, so showing b closes a. IsPanelShow then gives 1 for a hidden
        // panel and 2 for a shown one.
        Assert.Equal(1, manager.ShowPanel(0, true));
        Assert.Equal(1, manager.ShowPanel(1, false));
        Assert.False(a.m_Open);
        Assert.True(b.m_Open);
        Assert.Equal(1, manager.IsPanelShow(0));
        Assert.Equal(2, manager.IsPanelShow(1));

        // Index 5 was never added, so showing, hiding and querying it all return 0 and change
        // nothing.
        Assert.Equal(0, manager.ShowPanel(5, true));
        Assert.Equal(0, manager.HidePanel(5));
        Assert.Equal(0, manager.IsPanelShow(5));

        // Only a shown panel that interrupts stops the frame's touches.
        b.m_InterruptTouch = true;
        a.m_InterruptTouch = true;
        Dictionary<int, MyTouchEvent> points = new Dictionary<int, MyTouchEvent>();
        Dictionary<int, MyTouchEvent.POINTER_EVENT_TYPE> except = new Dictionary<int, MyTouchEvent.POINTER_EVENT_TYPE>();
        // Both dictionaries stay empty. The result is 1 because b is shown and interrupts, while a
        // interrupts but is hidden.
        Assert.Equal(1, manager.ProcessTouchEvent_Alt(ref points, ref except));
    }

    /// <summary>
    /// Records each focus, fade and intent call in order. SetIntent casts its argument to
    /// InstructionPageIntent and logs that object's m_PatternID.
    /// </summary>
    class Page : PageBaseClass
    {
        public List<string> m_Calls = new List<string>();
        public override int GetPageID() { return 0; }
        public override void OnInFocus() { m_Calls.Add("focus"); }
        public override void OnLostFocus() { m_Calls.Add("lost"); }
        public override void ShowPage() { }
        public override void ClosePage() { }
        public override void StartFadeIn(System.Action a) { m_Calls.Add("in"); }
        public override void StartFadeOut(System.Action a) { m_Calls.Add("out"); }
        public override void SetIntent(System.Object o) { m_Calls.Add("intent " + ((InstructionPageIntent)o).m_PatternID); }
    }

    [Fact]
    public void PageStackPushesOncePopsAndIgnoresEmptyPop()
    {
        UnityHost.Reset();
        PageStackManager stack = new GameObject("help").AddComponent<PageStackManager>();
        Page page = new GameObject("page").AddComponent<Page>();
        stack.m_SubPage = page;

        // Trace of the calls: the first pop on an empty stack records nothing. Click 2 sets the
        // intent and fades in. Click 3 only sets the new intent. The next pop fades out, and the
        // last pop finds the stack empty and records nothing.
        stack.PopPage();
        stack.OnSubImgClick(2);
        stack.OnSubImgClick(3);
        stack.PopPage();
        stack.PopPage();
        Assert.Equal(new[] { "intent 2", "in", "intent 3", "out" }, page.m_Calls);
    }

    [Fact]
    public void WaypointDistancesAreStraightLines()
    {
        UnityHost.Reset();
        PathNodeClass a = new GameObject("a").AddComponent<PathNodeClass>();
        PathNodeClass b = new GameObject("b").AddComponent<PathNodeClass>();
        // The offset from a to b is (3, 4, 0), so the straight-line length is 5.
        a.transform.position = new Vector3(1, 2, 3);
        b.transform.position = new Vector3(4, 6, 3);
        a.m_ConnectNodes = new[] { b };
        a.ComputeH(b);
        // ComputeH(b) stored that length in m_H, and GetDeltaG from b back to a gives the same 5.
        Assert.Equal(5f, a.m_H, 4);
        Assert.Equal(5f, b.GetDeltaG(a), 4);
        // Both members read the m_ConnectNodes array assigned above.
        Assert.Same(b, a.GetConnectNode(0));
        Assert.Equal(1, a.ConnectNodeCount);
    }
}
