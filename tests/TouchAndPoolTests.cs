using System;
using System.Collections.Generic;
using UnityEngine;
using Xunit;
using Act = ARObjLogicClass.ClickAction;

/// <summary>Touches on the models, the centre view's gestures, the model pool.</summary>
public class TouchAndPoolTests
{
    static float Yaw(string model)
    {
        return SceneFixture.Find(model).transform.eulerAngles.y;
    }

    /// <summary>The centre camera's (pan, tilt, distance) about CenterModelRoot's vertical line.</summary>
    static Vector3 CenterView()
    {
        Vector3 p = SceneFixture.Find("CenterCam").transform.position - SceneFixture.Find("CenterModelRoot").transform.position;
        double h = Math.Sqrt(p.x * p.x + p.z * p.z);
        double tilt = (SceneFixture.Find("CenterCam").transform.eulerAngles.x + 180.0) % 360.0 - 180.0;
        tilt *= Math.PI / 180.0;
        return new Vector3((float)Math.Atan2(p.z, p.x), (float)tilt, (float)(h / Math.Cos(tilt)));
    }

    static void Drag(params string[] points)
    {
        SceneFixture.Run("down 0 " + points[0]);
        for (int i = 1; i < points.Length; i++)
        {
            SceneFixture.Run("move 0 " + points[i], "wait 0.7");
        }
        SceneFixture.Run("up 0");
    }

    static void Pinch(float from, float to)
    {
        SceneFixture.Run("down 0 " + (600 - from) + " 360", "down 1 " + (600 + from) + " 360",
            "move 0 " + (600 - to) + " 360", "move 1 " + (600 + to) + " 360", "wait 1", "up 0", "up 1");
    }

    [Fact]
    public void DragInTheARViewTurnsTheModel()
    {
        SceneFixture.Start();
        SceneFixture.Run("card Missile on", "wait 1");
        // Left across the whole rect (x 120..1155): +180 at the default speed.
        SceneFixture.Run("down 0 1150 360", "move 0 632.5 360", "move 0 115 360", "up 0");
        Assert.Equal(180.0f, Yaw("MissileModel(Clone)"), 1);
        // Right by 103.5 px: -18.
        SceneFixture.Run("down 0 600 360", "move 0 703.5 360", "up 0");
        // A drag under 0.01 degrees and a drag begun outside the rect do nothing.
        SceneFixture.Run("down 0 600 360", "wait 0.5", "move 0 600.05 360", "up 0");
        SceneFixture.Run("down 0 1200 360", "move 0 700 360", "up 0");
        Assert.Equal(162.0f, Yaw("MissileModel(Clone)"), 3);
    }

    [Fact]
    public void CentreViewOrbitsPinchesShiftsAndDropsTheTouchOnASwitch()
    {
        SceneFixture.Start();
        SceneFixture.Run("card Missile on", "wait 1", "card Missile off", "wait 1");
        Vector3 start = CenterView();
        Assert.Equal(0.5f, start.y, 3);
        Assert.Equal(19.0f, start.z, 2);

        // Half the rect to the left pans pi/2; dragging up far tilts down to the limit -0.3.
        Drag("1000 360", "482.5 360");
        Drag("600 60", "600 700");
        Vector3 view = CenterView();
        Assert.Equal(Mathf.PI / 2, view.x, 2);
        Assert.Equal(-0.3f, view.y, 2);

        // Pinches stop at the distance limits 17.3 and 40.
        Pinch(100, 400);
        Assert.Equal(17.3f, CenterView().z, 2);
        Pinch(400, 10);
        Assert.Equal(40.0f, CenterView().z, 2);

        // Held past m_transitTime then dragged 200 px: the view shifts sideways, and stays shifted.
        Vector3 before = SceneFixture.Find("CenterCam").transform.position;
        SceneFixture.Run("down 0 600 360", "wait 0.5", "move 0 800 360", "up 0", "wait 1");
        Vector3 shift = SceneFixture.Find("CenterCam").transform.position - before;
        Assert.Equal(200.0 * 2 * 40 * Math.Tan(Math.PI / 6) / 720, shift.magnitude, 2);

        // A finger down when the card comes back does not turn the model in the AR view.
        SceneFixture.Run("down 0 600 360", "move 0 650 360", "card Missile on", "wait 0.5", "move 0 100 360", "up 0");
        Assert.Equal(0.0f, Yaw("MissileModel(Clone)"), 3);
    }

    static string Playing(string model)
    {
        string s = "";
        foreach (AnimationState state in SceneFixture.Get<Animation>(model))
        {
            s += state.enabled ? state.name + " " : "";
        }
        return s;
    }

    [Fact]
    public void TapsOnTheChamberAndTheMissile()
    {
        SceneFixture.Start();
        SceneFixture.Run("press LocaleButton0", "card TKMK on 0 0 20", "wait 2");
        int mark = SceneFixture.Trace.Count;
        // The shell (collider 0) in idle plays act0; again during act0 plays act1; then back to idle.
        SceneFixture.Run("tap 600 360");
        Assert.Contains("fyd_act0", Playing("TKMKModel(Clone)"));
        Assert.Equal(1, Singleton<Toolbox>.Instance.GetLocale());
        SceneFixture.Run("press LocaleButton0", "wait 1", "tap 600 360");
        Assert.Contains("fyd_act1", Playing("TKMKModel(Clone)"));
        Assert.Equal(0, Singleton<Toolbox>.Instance.GetLocale());
        SceneFixture.Run("wait 6");
        Assert.Equal("fyd_idle ", Playing("TKMKModel(Clone)"));
        List<string> parts = SceneFixture.Since(mark).FindAll(l => l.StartsWith("shown Part"));
        Assert.Equal(new[] { "shown Part1", "shown Part2", "shown Part3", "shown Part4", "shown Part5" }, parts);
        // The core (collider 1): the default entry plays act1, and during act1 it asks for scene 2.
        SceneFixture.Run("tap 680 360");
        Assert.Contains("fyd_act1", Playing("TKMKModel(Clone)"));
        SceneFixture.Run("tap 680 360");
        Assert.Equal(new List<int> { 2 }, UnityHost.SceneRequests);

        // The missile: the open info panel takes the touch, a tap beside does nothing, a tap on it fires.
        SceneFixture.Run("card TKMK off", "card Missile on 6 0 20", "wait 1", "press OpenInfoButton", "wait 1", "tap 870 360");
        Assert.Equal("missile_idle ", Playing("MissileModel(Clone)"));
        SceneFixture.Run("press InfoMoveButton", "wait 1", "tap 200 600");
        Assert.Equal("missile_idle ", Playing("MissileModel(Clone)"));
        Assert.Equal(0, Singleton<Toolbox>.Instance.GetLocale());
        SceneFixture.Run("tap 870 360");
        Assert.Contains("fire", Playing("MissileModel(Clone)"));
        Assert.Equal(1, Singleton<Toolbox>.Instance.GetLocale());

        // The chassis car's own colliders take the tap: its chassis (collider 0) in idle plays act0.
        SceneFixture.Run("card Missile off", "card DPC on 0 0 20", "wait 2", "tap 600 360");
        Assert.Contains("dpc_act0", Playing("DPCModel(Clone)"));
    }

    static int Cleans(int mark)
    {
        return SceneFixture.Since(mark).FindAll(l => l == "unused assets unloaded").Count;
    }

    [Fact]
    public void PoolMakesEachModelOnceWaitsForItsLoadAndCleans()
    {
        SceneFixture.Start();
        int mark = SceneFixture.Trace.Count;
        SceneFixture.Run("card DPC on", "frames 2");
        GameObject dpc = SceneFixture.Find("DPCModel(Clone)");
        Assert.False(SceneFixture.Find("dpc").activeInHierarchy);
        SceneFixture.Run("wait 1");
        Assert.True(SceneFixture.Find("dpc").activeInHierarchy);
        SceneFixture.Run("card DPC off", "card Missile on", "wait 1", "card Missile off", "card DPC on", "wait 1.5");
        Assert.Same(dpc, SceneFixture.Find("DPCModel(Clone)"));
        Assert.Single(Array.FindAll(UnityEngine.Object.FindObjectsOfType<ARObjScript>(), m => m.name == "DPCModel(Clone)"));

        // One clean after the loads (15 s after start); the next no sooner than 5 s after it.
        SceneFixture.Run("wait 10");
        Assert.Equal(1, Cleans(mark));
        // A load that fails shows nothing; the card's next showing loads it again.
        UnityEngine.Object rocket = Resources.Load("ARModel/HuoJian");
        UnityHost.RegisterResource("ARModel/HuoJian", null);
        SceneFixture.Run("card DPC off", "card HuoJian on", "wait 1.5");
        Assert.Null(SceneFixture.Find("HuoJianModel(Clone)"));
        Assert.Equal(1, Cleans(mark));
        UnityHost.RegisterResource("ARModel/HuoJian", rocket);
        SceneFixture.Run("card HuoJian off", "card DPC on", "wait 1.5", "card DPC off", "card HuoJian on", "wait 2");
        Assert.True(SceneFixture.Find("huojian").activeInHierarchy);
        Assert.Equal(2, Cleans(mark));
    }

    [Fact]
    public void RotateSpeedIsClampedToItsRange()
    {
        SceneFixture.Start();
        SceneFixture.Run("card Missile on", "wait 1");
        ARObjManager manager = SceneFixture.Get<ARObjManager>("ARManager");
        float yaw = 0.0f;
        // A tenth of the rect: 100..500 degrees per rect by speed 0..1, clamped outside.
        foreach (float speed in new[] { 0.5f, 1.0f, 4.0f, -2.0f })
        {
            Singleton<Toolbox>.Instance.m_PanSpeed = speed;
            manager.RefreshCamSpeed();
            SceneFixture.Run("down 0 700 360", "move 0 596.5 360", "up 0");
            yaw += 10.0f * Mathf.Clamp01(speed) * 4.0f + 10.0f;
            Assert.Equal(yaw, Yaw("MissileModel(Clone)"), 1);
        }
    }

    [Fact]
    public void CentreViewKeepsTheModelsOwnLimits()
    {
        // DPC gives its own view: default (1, 0.6, 16), tilt 0..1.2, distance 12..30.
        SceneFixture.Start();
        SceneFixture.Run("card DPC on", "wait 1.5", "card DPC off", "wait 1");
        Vector3 view = CenterView();
        Assert.Equal(1.0f, view.x, 2);
        Assert.Equal(0.6f, view.y, 2);
        Assert.Equal(16.0f, view.z, 2);
        // It looks at the near centre (0, 1, 0) and the far one (0, 3, 0) weighted 14:4 by distance.
        float height = SceneFixture.Find("CenterCam").transform.position.y - SceneFixture.Find("CenterModelRoot").transform.position.y;
        Assert.Equal(1.0f + 2.0f * 4.0f / 18.0f + 16.0f * Mathf.Sin(0.6f), height, 2);
        Drag("600 700", "600 60");
        Assert.Equal(1.2f, CenterView().y, 2);
        Drag("600 60", "600 700");
        Assert.Equal(0.0f, CenterView().y, 2);
        Pinch(100, 400);
        Assert.Equal(12.0f, CenterView().z, 2);
        Pinch(400, 10);
        Assert.Equal(30.0f, CenterView().z, 2);
        // The pan wraps: four drags across the rect turn it 4 x 3.14 on.
        for (int i = 0; i < 4; i++)
        {
            Drag("1150 360", "115 360");
        }
        Assert.Equal(1.0 + 4 * 3.14 - 4 * Math.PI, CenterView().x, 2);
    }

    [Fact]
    public void LogicPicksTheStateEntryThenTheDefaultThenNoAction()
    {
        UnityHost.Reset();
        ARObjLogicClass logic = new GameObject("logic").AddComponent<ARObjLogicClass>();
        logic.m_ClickID = new[] { 0, 0, 1, 1, 1 };
        logic.m_CurrentAniStateID = new[] { -1, 0, -2, 1, -2 };
        logic.m_ClickAction = new[] { Act.PlayTriggerAnim, Act.PlayTriggerAnim, Act.PlayTriggerAnim, Act.SwitchScene, Act.SwitchScene };
        logic.m_DestIndex = new[] { 0, 1, 1, 2, 3 };
        logic.m_PostAnimIndex = new[] { 5 };
        logic.InitStateLogic();
        Assert.Equal(0, logic.GetAction(0, -1).m_ActionDest);
        Assert.Equal(1, logic.GetAction(0, 0).m_ActionDest);
        Assert.Equal(Act.NoAction, logic.GetAction(0, 1).m_Action);
        Assert.Equal(Act.SwitchScene, logic.GetAction(1, 1).m_Action);
        // The first default of a click id is kept; a post animation array of another length is ignored.
        Assert.Equal(Act.PlayTriggerAnim, logic.GetAction(1, 0).m_Action);
        Assert.Equal(-1, logic.GetAction(1, 0).m_PostAnimIndex);
        Assert.Equal(Act.NoAction, logic.GetAction(7, -1).m_Action);

        // Arrays of different lengths give no actions at all.
        logic.m_DestIndex = new[] { 0 };
        logic.InitStateLogic();
        Assert.Equal(Act.NoAction, logic.GetAction(0, -1).m_Action);
    }

    [Fact]
    public void PoolEvictsTheUnusedModelsNotReferencedLongest()
    {
        SceneFixture.Start();
        ARObjPool pool = SceneFixture.Get<ARObjPool>("ARManager");
        List<ARObjDummy> dummies = SceneFixture.Get<ARObjManager>("ARManager").m_ConnectedObjScript;
        Func<string, ARObjDummy> dummy = name => dummies.Find(d => d.m_TrackableName == name);
        pool.m_ARObjLimit = 3;
        ARObjScript missile = pool.GetARObjInstance(dummy("Missile"));
        ARObjScript chamber = pool.GetARObjInstance(dummy("TKMK"));
        SceneFixture.Run("frames 1");
        ARObjScript car = pool.GetARObjInstance(dummy("DPC"));
        SceneFixture.Run("frames 1");
        // The missile, made first, is referenced last: the two others go when a fourth is made.
        Assert.Same(missile, pool.GetARObjInstance(dummy("Missile")));
        foreach (ARObjDummy d in dummies)
        {
            pool.ReleaseARObj(d);
        }
        pool.GetARObjInstance(dummy("HuoJian"));
        SceneFixture.Run("frames 1");
        Assert.True(car == null && chamber == null);
        Assert.Same(missile, pool.GetARObjInstance(dummy("Missile")));

        // A model made while a load waits for a clean is only taken up by that load; cleaning goes on.
        int mark = SceneFixture.Trace.Count;
        pool.CleanUnuseRes();
        pool.StartCoroutine(pool.WaitLoadResource(dummy("DPC")));
        pool.GetARObjInstance(dummy("DPC"));
        SceneFixture.Run("wait 6");
        Assert.Equal(2, Cleans(mark));
    }
}
