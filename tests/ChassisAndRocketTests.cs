/*
 * Plays the chassis car (DPC) and rocket modes through SceneFixture, aliased S, by sending it
 * scripted input commands (gyro, card, tap, press, touch down/move/up, wait, frames) and then
 * checking object state and the lines the host appends to S.Trace. Each test starts a fresh scene
 * with Enter, which scans a card and switches mode with the camera turned to a chosen view. Tests
 * save S.Trace.Count as a mark and look only at the lines written since then, so older lines
 * cannot satisfy a check. At steps the game one frame at a time up to a given clock time, which
 * lets a test assert just before and just after a timed step.
 */
using System.Globalization;
using System.Linq;
using UnityEngine;
using Xunit;
using S = SceneFixture;

/// <summary>The chassis car (DPC) and rocket modes, and the rules they rest on.</summary>
public class ChassisAndRocketTests
{
    // Screen points of the map's anchors 6 and 16 and of the grown car, seen from GyroCam at the origin.
    const string Anchor6 = "546 266", Anchor16 = "920 640", CarPoint = "640 360";
    const string Dpc = "audio play DPCInteract(Clone): dpc_";

    /// <summary>Scans the card, centre view, ChangeButton; the camera turned to rotation view.</summary>
    static void Enter(string card, Quaternion view)
    {
        // The view is pre-rotated by -90° about x so that an identity view means the phone held
        // upright; Euler(-90,0,0) is (-0.7071, 0, 0, 0.7071), and with z and w negated that
        // becomes -0.7071 0 0 -0.7071, the same rotation as the "0.7071 0 0 0.7071" used in
        // MissileAndChamberTests.
        Quaternion q = Quaternion.Euler(-90f, 0f, 0f) * view;
        // "R" with the invariant culture writes each float with a dot and enough digits for it to
        // be read back exactly.
        string gyro = string.Join(" ", new[] { q.x, q.y, -q.z, -q.w }.Select(f => f.ToString("R", CultureInfo.InvariantCulture)));
        S.Start();
        // The card is shown for 3 s and then lost so its model stays in the centre view;
        // ChangeButton then enters the interactive mode.
        S.Run("gyro " + gyro, "card " + card + " on", "wait 3", "card " + card + " off", "wait 1", "press ChangeButton", "wait 1");
    }

    /// <summary>
    /// The 1 ms slack keeps float rounding of Time.time from costing one extra frame; if the time
    /// has already passed, no frame is run.
    /// </summary>
    static void At(float time)
    {
        while (Time.time < time - 0.001f)
        {
            S.Run("frames 1");
        }
    }

    /// <summary>
    /// Transform.Find gives null for a wrong path, so a bad path fails here with a
    /// NullReferenceException rather than an assertion.
    /// </summary>
    static float Alpha(GameObject root, string path)
    {
        return root.transform.Find(path).GetComponent<Renderer>().material.color.a;
    }

    static bool Playing(GameObject root, string path)
    {
        return root.transform.Find(path).GetComponent<ParticleSystem>().isPlaying;
    }

    [Fact]
    public void ChassisCarDrivesToATappedAnchorThenGrowsAndOpens()
    {
        Enter("DPC", Quaternion.identity);
        GameObject dpc = S.Find("DPCInteract(Clone)");
        DPCMapManager map = dpc.transform.Find("Map").GetComponent<DPCMapManager>();
        Transform car = map._car, cam = S.Find("GyroCam").transform, image = S.Find("DPCImage").transform;
        Vector3 carStart = car.position;
        // A scale of 0.2 on anchor 16 (index 15) is the shown state; an anchor that has been
        // reached drops to zero.
        Assert.Equal(Vector3.one * 0.2f, map._anchorArr[15].localScale);
        Assert.True(Alpha(dpc, "Map/maps") > 0.9f && Alpha(dpc, "Map/carPic") > 0.9f);
        Assert.Contains(Dpc + "start", S.Trace);

        int mark = S.Trace.Count;
        float t0 = Time.time;
        // Anchor 6 is index 5 in _anchorArr and _lineArr, so its line object is Line6.
        S.Run("tap " + Anchor6);
        Assert.Contains("shown Line6", S.Since(mark));
        Assert.Contains(Dpc + "move", S.Since(mark));
        // While it drives: one finger pans (clamped to -1), two fingers zoom (clamped to 0.75).
        S.Run("down 0 640 700", "move 0 1240 720", "wait 0.3", "up 0");
        Assert.Equal(-1f, cam.position.x);
        S.Run("down 0 640 700", "down 1 640 20", "move 0 100 700", "move 1 1200 20", "up 0", "up 1");
        Assert.Equal(0.75f, cam.position.z);
        // The drive takes about 4 s, so 4.1 s after the tap the car sits on anchor 6.
        At(t0 + 4.1f);
        Assert.True(Vector3.Distance(car.position, map._anchorArr[5].position) < 0.01f);

        // The map is still up but fading at 15.2 s and is switched off by 16.3 s.
        At(t0 + 15.2f);
        Assert.True(dpc.transform.Find("Map").gameObject.activeSelf && Alpha(dpc, "Map/maps") < 0.8f);
        At(t0 + 16.3f);
        Assert.False(dpc.transform.Find("Map").gameObject.activeSelf);
        Assert.Equal(250f, image.localPosition.x);
        // Once the map closes, the car is back at its start position, the camera pan and zoom are
        // undone, and the car grows from a small scale to 1 by 17.4 s.
        Assert.Equal(carStart, car.position);
        Assert.Equal(Vector3.zero, cam.position);
        Assert.True(car.localScale.x > 0f && car.localScale.x < 1f);
        At(t0 + 17.4f);
        Assert.Equal(Vector3.one, car.localScale);
        Assert.Contains(Dpc + "grow", S.Since(mark));

        // One finger turns the car, two fingers scale it; a step past 2 is skipped.
        S.Run("down 0 " + CarPoint, "move 0 690 360", "wait 0.3", "up 0");
        // eulerAngles.y is read in the 0–360 range, so a turn of -50° after the 50-pixel drag
        // shows as 310.
        Assert.Equal(310f, car.eulerAngles.y, 2);
        S.Run("down 0 100 360", "down 1 400 360", "move 1 900 360", "move 1 1100 360", "up 0", "up 1");
        // The finger gap goes from 300 to 800 and then to 1000 pixels; 1.75 is the scale left once
        // the step that would pass 2 has been dropped.
        Assert.Equal(1.75f, car.localScale.x, 3);

        float t1 = Time.time;
        S.Run("tap " + CarPoint);
        // The window opens between 2.9 s and 3.1 s after the tap on the car.
        At(t1 + 2.9f);
        Assert.False(dpc.transform.Find("window").gameObject.activeSelf);
        At(t1 + 3.1f);
        Assert.True(dpc.transform.Find("window").gameObject.activeSelf);
        Assert.Contains(Dpc + "window", S.Since(mark));
        float t2 = Time.time;
        S.Run("tap " + CarPoint);
        Assert.Contains(Dpc + "down", S.Since(mark));
        // The window has faded to alpha 0 by 11.2 s after the second tap, and the Car animator's
        // last state change is back to idle by 12.2 s.
        At(t2 + 11.2f);
        Assert.Equal(0f, Alpha(dpc, "window"));
        At(t2 + 12.2f);
        Assert.Equal("anim Car -> idle", S.Since(mark).Last(l => l.StartsWith("anim Car")));

        // Leaving resets; coming back shows the map and anchors with the camera unzoomed.
        S.Run("press ChangeButton");
        // Leaving the mode resets the camera and stops every DPC audio source.
        Assert.True(cam.position == Vector3.zero && dpc.GetComponent<DPCInteract>()._dpcAudios.All(a => !a.isPlaying));
        S.Run("press ChangeButton", "wait 1");
        Assert.Equal(Vector3.zero, cam.position);
        // The car comes back at zero scale with anchor 1 shown again, so the whole sequence can be
        // run again.
        Assert.Equal(Vector3.zero, car.localScale);
        Assert.Equal(Vector3.one * 0.2f, map._anchorArr[0].localScale);
    }

    [Fact]
    public void RocketFliesItsRouteStaysInTheSkyAndLeavingResetsIt()
    {
        // The view is pitched 30° and yawed 40°, so only the horizontal part of the camera's
        // forward gives the rocket's direction.
        Enter("HuoJian", Quaternion.Euler(-30f, 40f, 0f));
        Camera cam = S.Get<Camera>("GyroCam");
        GameObject rocket = S.Find("HuoJianInteract(Clone)");
        Transform fire = S.Find("HuoJianFireButton").transform;
        Animator pad = rocket.transform.Find("LaunchPad").GetComponent<Animator>();
        HuoJianVisable follow = rocket.GetComponent<HuoJianVisable>();
        HuoJianAnimParticle stages = rocket.transform.Find("RocketBody").GetComponent<HuoJianAnimParticle>();
        Vector3 level = cam.transform.forward;
        level.y = 0f;
        Assert.Equal(7f, cam.fieldOfView);
        // The rocket is placed 40 units away along that level direction, at camera height.
        Assert.True(Vector3.Distance(level.normalized * 40f, rocket.transform.position) < 0.01f);
        Assert.True(S.Get<Animator>("HJHands").enabled);
        Assert.Equal(-305f, fire.localPosition.y);

        int mark = S.Trace.Count;
        float t0 = Time.time;
        // The second press 1 s later must not restart the launch; a single hj_ready line proves
        // it.
        S.Run("press HuoJianFireButton", "wait 1", "press HuoJianFireButton");
        // The fire button sits at -305 while waiting and moves down to -600 for the whole flight.
        Assert.Equal(-600f, fire.localPosition.y);
        Assert.Single(S.Since(mark), "audio play HuoJianInteract(Clone): hj_ready");
        Assert.True(pad.GetCurrentAnimatorStateInfo(0).IsName("open"));
        // Smoke starts by 8.5 s and the first engine fire between 8.5 s and 9.0 s, while the pad
        // returns to idle by 10.5 s.
        At(t0 + 8.5f);
        Assert.True(Playing(rocket, "Smoke0") && !Playing(rocket, "RocketBody/Fire0"));
        At(t0 + 9.0f);
        Assert.True(Playing(rocket, "RocketBody/Fire0"));
        At(t0 + 10.5f);
        Assert.True(pad.GetCurrentAnimatorStateInfo(0).IsName("idle"));
        // The camera starts following the rocket between 36.8 s and 37.0 s after launch.
        At(t0 + 36.8f);
        Assert.False(follow.isUpdate);
        At(t0 + 37.0f);
        Assert.True(follow.isUpdate);

        // Each title panel comes in turn to the anchor 10 units in front of the camera.
        bool[] seen = new bool[8];
        Transform[] panels = rocket.GetComponent<HuoJianInteract>().m_HuoJianPanel._titlePanels;
        // The 140 s cap ends the loop even if the button never comes back to -305.
        while (fire.localPosition.y != -305f && Time.time < t0 + 140f)
        {
            S.Run("frames 1");
            Assert.True(follow.isUpdate || fire.localPosition.y == -305f);
            for (int i = 0; i < 8; i++)
            {
                // A panel counts as seen once it lies 10 units (within 0.01) from the camera in
                // any frame of the flight.
                seen[i] |= Mathf.Abs(Vector3.Distance(panels[i].position, cam.transform.position) - 10f) < 0.01f;
            }
        }
        Assert.All(seen, Assert.True);
        Assert.All(stages.m_huoJianAudios, a => Assert.Contains("audio play RocketBody: " + a.clip.name, S.Since(mark)));
        // The whole flight, until the fire button returns, lasts between 125 s and 135 s.
        Assert.InRange(Time.time - t0, 125f, 135f);
        Transform marker = rocket.transform.Find("Route/FlightMark");
        Assert.True(Vector3.Distance(rocket.transform.Find("Route/Node78").position, marker.position) < 0.01f);
        Assert.False(Playing(rocket, "RocketBody/Fire5"));
        // Reaching Node78 sets off the fly6 animation and turns the follow off one frame later.
        S.Run("frames 1");
        Assert.Contains("anim RocketBody -> fly6", S.Since(mark));
        Assert.False(follow.isUpdate);

        // A second flight, left at 9.2 s with the smoke on and the pad still open.
        float t1 = Time.time;
        S.Run("press HuoJianFireButton");
        // At 9.2 s the smoke is on and the first fire has started, so leaving here must stop both
        // and every audio source.
        At(t1 + 9.2f);
        S.Run("press ChangeButton");
        Assert.False(Playing(rocket, "RocketBody/Fire0"));
        Assert.True(rocket.GetComponent<HuoJianInteract>().m_HuoJianAudios.All(a => !a.isPlaying));
        mark = S.Trace.Count;
        // The 30 s wait with no RocketBody or particle lines shows that no timer from the left
        // flight fires after coming back.
        S.Run("press ChangeButton", "wait 30");
        Assert.True(pad.GetCurrentAnimatorStateInfo(0).IsName("idle"));
        Assert.DoesNotContain(S.Since(mark), l => l.Contains("RocketBody") || l.StartsWith("particles"));
        float t2 = Time.time;
        // A fresh launch opens the pad within two frames.
        S.Run("press HuoJianFireButton", "frames 2");
        Assert.True(pad.GetCurrentAnimatorStateInfo(0).IsName("open"));
        At(t2 + 10.5f);
        Assert.True(pad.GetCurrentAnimatorStateInfo(0).IsName("idle"));

        // Left in the frames that the route to waypoint 78 is worked out, the next flight walks it all the same.
        S.Run("press ChangeButton", "press ChangeButton", "wait 1", "press HuoJianFireButton");
        // Leaving 8.4 s after launch falls in the frames where the route to waypoint 78 is worked
        // out.
        At(Time.time + 8.4f);
        S.Run("press ChangeButton", "press ChangeButton", "wait 1", "press HuoJianFireButton", "wait 9.5");
        Vector3 walked = marker.position;
        S.Run("wait 0.5");
        // At 25 units a second the marker covers 12.5 units in 0.5 s, more than the 10 required,
        // so the route is being walked.
        Assert.True(Vector3.Distance(walked, marker.position) > 10f);
    }

    [Fact]
    public void RouteMarkerWalksAt25UnitsASecondAndItsEndKeepsTheRocketInTheSky()
    {
        Enter("HuoJian", Quaternion.identity);
        GameObject rocket = S.Find("HuoJianInteract(Clone)");
        RouteManager route = rocket.transform.Find("Route").GetComponent<RouteManager>();
        Transform mark = route.m_MovingMark.transform, node75 = rocket.transform.Find("Route/Node75"), node78 = rocket.transform.Find("Route/Node78");
        HuoJianVisable follow = rocket.GetComponent<HuoJianVisable>();
        int traceMark = S.Trace.Count;

        // The start clicked twice is no route; then 75 to 78, three segments of 39.2 units.
        Vector3 rest = mark.position;
        // Clicking the same node twice picks it as both start and end, which gives no route, so
        // the marker stays at rest.
        route.OnClickNode(75);
        route.OnClickNode(75);
        S.Run("wait 1");
        Assert.Equal(rest, mark.position);
        route.OnClickNode(78);
        S.Run("wait 1");
        Vector3 p1 = mark.position;
        S.Run("wait 1");
        // One second of walking covers 25 units, checked to one decimal place.
        Assert.Equal(25f, Vector3.Distance(p1, mark.position), 1);
        // The route from 75 to 78 climbs, so the marker rises along it.
        Assert.True(mark.position.y > p1.y && p1.y > node75.position.y);

        // StopWalk freezes the marker and clears the route; a new start and end walk again.
        route.StopWalk();
        Vector3 stopped = mark.position;
        S.Run("wait 3");
        Assert.Equal(stopped, mark.position);
        Assert.DoesNotContain("anim RocketBody -> fly6", S.Since(traceMark));
        route.OnClickNode(75);
        route.OnClickNode(78);
        // Setting isUpdate by hand lets the test see the end of the route turn it off.
        follow.isUpdate = true;
        S.Run("wait 0.5");
        // The new walk starts again at node 75, below where the marker was frozen.
        Assert.True(mark.position.y < stopped.y);
        S.Run("wait 4.5");
        // The three segments of 39.2 units make 117.6 units, about 4.7 s at 25 units a second, so
        // the marker is at Node78 after 5 s.
        Assert.True(Vector3.Distance(node78.position, mark.position) < 0.01f);
        Assert.Contains("anim RocketBody -> fly6", S.Since(traceMark));
        Assert.False(follow.isUpdate);

        // Stopped while a new destination is worked out, the next route still walks to its end.
        route.OnClickNode(75);
        route.OnClickNode(78);
        S.Run("frames 2");
        route.OnClickNode(77);
        // StopWalk is called while the route to 77 is still being worked out; the route from 75 to
        // 78 that follows must still reach its end.
        route.StopWalk();
        route.OnClickNode(75);
        route.OnClickNode(78);
        S.Run("wait 5");
        Assert.True(Vector3.Distance(node78.position, mark.position) < 0.01f);
    }

    [Fact]
    public void MapCarTakesFourSecondsToAnyAnchorAndDrawsOnlyThatAnchorsLine()
    {
        Enter("DPC", Quaternion.identity);
        DPCMapManager map = S.Find("DPCInteract(Clone)").transform.Find("Map").GetComponent<DPCMapManager>();
        // Anchors 6 and 16 lie at different distances from the car, yet both drives take the same
        // 4 s.
        foreach (int id in new[] { 6, 16 })
        {
            Vector3 from = map._car.position, to = map._anchorArr[id - 1].position;
            map.ReceivePos(to, id);
            Assert.Equal(new[] { id - 1 }, Enumerable.Range(0, 16).Where(i => map._lineArr[i].gameObject.activeSelf));
            Assert.Equal(0.25f, map._lineArr[id - 1]._speed);
            S.Run("wait 2");
            // After 2 s the car is halfway, so it covers any distance at a constant speed over 4
            // s.
            Assert.Equal(Vector3.Distance(from, to) / 2f, Vector3.Distance(map._car.position, to), 3);
            S.Run("wait 1.6");
            // Still short of the anchor at 3.6 s and on it by 4.1 s, where that anchor shrinks to
            // zero.
            Assert.True(Vector3.Distance(map._car.position, to) > 0.01f);
            S.Run("wait 0.5");
            Assert.True(Vector3.Distance(map._car.position, to) < 0.01f && map._anchorArr[id - 1].localScale == Vector3.zero);
            Assert.True(map._lineArr.All(l => !l.gameObject.activeSelf) && map._colliderArr.All(c => !c.gameObject.activeSelf));
                // DisplayAnchor shows the anchors again so that the next id in the loop can be
                // sent.
                map.DisplayAnchor();
        }
    }

    [Fact]
    public void OnlyQuickTapsAtTheRightMomentSendTheCarOrWorkItsDoor()
    {
        Enter("DPC", Quaternion.identity);
        DPCMapManager map = S.Find("DPCInteract(Clone)").transform.Find("Map").GetComponent<DPCMapManager>();
        int mark = S.Trace.Count;
        // A press held for 0.3 s is not a tap, so the car does not move.
        S.Run("down 0 " + Anchor6, "wait 0.3", "up 0");
        Assert.DoesNotContain(Dpc + "move", S.Since(mark));
        // A tap on anchor 16 while the car drives to 6 is locked out.
        S.Run("tap " + Anchor6, "tap " + Anchor16, "wait 4.5");
        Assert.True(Vector3.Distance(map._car.position, map._anchorArr[5].position) < 0.01f);
        // The tap on anchor 16 during the drive gives no second move line, and the car ends on
        // anchor 6.
        Assert.Single(S.Since(mark), Dpc + "move");

        // After the map has closed, a held press on the car does not start the Car move animation
        // either.
        S.Run("wait 13.5", "down 0 " + CarPoint, "wait 0.3", "up 0");
        Assert.DoesNotContain(S.Since(mark), l => l.StartsWith("anim Car -> move"));
        // Opening: a tap before the window is up does not lower it; after it, one tap lowers, a next does nothing.
        S.Run("tap " + CarPoint, "wait 1", "tap " + CarPoint);
        Assert.Contains("anim Car -> move", S.Since(mark));
        Assert.DoesNotContain("anim Car -> down", S.Since(mark));
        // Once the window is up, the first tap lowers it and the tap after it gives no second down
        // line or animation.
        S.Run("wait 2.5", "tap " + CarPoint, "wait 1", "tap " + CarPoint, "wait 1");
        Assert.Single(S.Since(mark), Dpc + "down");
        Assert.Single(S.Since(mark), "anim Car -> down");
    }
}
