// The interactive part of the example's scene: the GyroCam with its clone manager and the prefabs
// it copies (target, bomber, vacuum chamber, DPC map and car, rocket), their animator controllers,
// and the scene objects no script creates (VideoPlayer, a UV clip renderer). Engine work only:
// objects, components and the public fields the scene would set. All art is blank.
using UnityEngine;

public static class InteractiveScene
{
    /// <summary>Builds the GyroCam (Camera + GyroCtrl, child CloneManager) and returns it.</summary>
    public static GameObject Build()
    {
        GameObject gyroCam = Assets.Go("GyroCam", null);
        // Above the other cameras, so touches go to the interactive copies while it is on.
        gyroCam.AddComponent<Camera>().depth = 2.0f;
        gyroCam.AddComponent<GyroCtrl>();
        GameObject manager = Assets.Go("CloneManager", gyroCam.transform);
        ARObjCloneManager clone = manager.AddComponent<ARObjCloneManager>();
        clone.targetPrefab = Prefab(Assets.Box("Target", null, Vector3.zero, new Vector3(0.5f, 1.8f, 0.5f)));
        clone.feijiPrefab = Prefab(Assets.Box("Bomber", null, Vector3.zero, new Vector3(3.0f, 0.5f, 2.0f)));
        clone.tkmkPrefab = Prefab(VacuumChamber());
        clone.dpcPrefab = Prefab(DPC());
        clone.huojianPrefab = Prefab(Rocket());
        clone.m_TitlePanelAnchor = Assets.Go("TitlePanelAnchor", manager.transform, new Vector3(0.0f, 0.0f, 10.0f)).transform;

        Assets.Go("VideoPlayer", null).AddComponent<VideoPlaybackScript>().m_path = "movie.mp4";
        UVClipScript uvClip = Mesh("UVClipPlane", null, new Vector3(0.0f, 0.0f, 5.0f)).AddComponent<UVClipScript>();
        uvClip.m_UClip = 0.5f;
        return gyroCam;
    }

    static GameObject Prefab(GameObject go)
    {
        UnityHost.KeepAsPrefab(go);
        return go;
    }

    /// <summary>A renderer with its own blank material and no collider.</summary>
    static GameObject Mesh(string name, Transform parent, Vector3 localPos)
    {
        GameObject go = Assets.Go(name, parent, localPos);
        go.AddComponent<MeshRenderer>().sharedMaterial = Assets.Mat(name);
        return go;
    }

    /// <summary>n renderers (or particle systems) named name0..name(n-1), step apart.</summary>
    static Transform[] Row(string name, Transform parent, int n, Vector3 start, Vector3 step, bool particles)
    {
        Transform[] row = new Transform[n];
        for (int i = 0; i < n; i++)
        {
            GameObject go = particles ? Assets.Go(name + i, parent, start + step * i) : Mesh(name + i, parent, start + step * i);
            if (particles)
            {
                go.AddComponent<ParticleSystem>();
            }
            row[i] = go.transform;
        }
        return row;
    }

    static ParticleSystem[] Particles(Transform[] row)
    {
        ParticleSystem[] ps = new ParticleSystem[row.Length];
        for (int i = 0; i < row.Length; i++)
        {
            ps[i] = row[i].GetComponent<ParticleSystem>();
        }
        return ps;
    }

    /// <summary>One AudioSource per clip name on go, each clip of that length.</summary>
    static AudioSource[] Audios(GameObject go, float length, params string[] clips)
    {
        AudioSource[] sources = new AudioSource[clips.Length];
        for (int i = 0; i < clips.Length; i++)
        {
            sources[i] = Assets.Audio(go, clips[i], length);
        }
        return sources;
    }

    /// <summary>A renderer that LineMeshAlpha fades; it starts transparent.</summary>
    static LineMeshAlpha Fader(string name, Transform parent, Vector3 localPos)
    {
        GameObject go = Mesh(name, parent, localPos);
        go.GetComponent<Renderer>().sharedMaterial.color = new Color(1.0f, 1.0f, 1.0f, 0.0f);
        LineMeshAlpha alpha = go.AddComponent<LineMeshAlpha>();
        alpha.m_FadeSpeed = 1.0f;
        return alpha;
    }

    static Animator Anim(GameObject go, RuntimeAnimatorController controller)
    {
        Animator anim = go.AddComponent<Animator>();
        anim.runtimeAnimatorController = controller;
        return anim;
    }

    /// <summary>idle -open-> open or move -down-> down -close-> idle; the first state is the default.</summary>
    static RuntimeAnimatorController Controller(string name, params string[] statesAndTriggers)
    {
        RuntimeAnimatorController c = new RuntimeAnimatorController();
        c.name = name;
        for (int i = 0; i < statesAndTriggers.Length; i += 2)
        {
            c.AddState(statesAndTriggers[i], i == 0 ? 0.5f : 2.0f);
        }
        for (int i = 1; i < statesAndTriggers.Length; i += 2)
        {
            string to = i + 1 < statesAndTriggers.Length ? statesAndTriggers[i + 1] : statesAndTriggers[0];
            c.AddTriggerTransition(statesAndTriggers[i - 1], to, statesAndTriggers[i]);
        }
        return c;
    }

    /// <summary>
    /// The rocket's flight: "fly" 1..5 are the stages HuoJianAnimParticle sets, 6 the rocket resting in
    /// the sky. Events come early in each clip; the stage chain after them runs on the script's own
    /// timers (fly 1 at 36.9 s after the fire press, the last title panel at about 113 s).
    /// </summary>
    static RuntimeAnimatorController FlightController()
    {
        RuntimeAnimatorController c = new RuntimeAnimatorController();
        c.name = "RocketFlight";
        c.AddState("idle", 0.5f, true);
        for (int n = 1; n <= 6; n++)
        {
            c.AddState("fly" + n, n == 1 ? 5.0f : 3.0f, n == 6);
            c.AddIntTransition(null, "fly" + n, "fly", n);
        }
        c.AddEvent("fly1", 0.5f, "TaoYiSmoke");
        c.AddEvent("fly1", 4.0f, "HideTaoYi");
        c.AddEvent("fly2", 0.5f, "HideYiJiHuoJian");
        c.AddEvent("fly2", 1.0f, "ErJiHuoJianFire");
        c.AddEvent("fly3", 2.0f, "HideJianTou");
        c.AddEvent("fly4", 0.5f, "ErJiHuoJianFireStop");
        c.AddEvent("fly4", 1.0f, "HideErJiHuoJian");
        return c;
    }

    static GameObject VacuumChamber()
    {
        GameObject root = Assets.Go("TKMKInteract", null);
        TKMKInteract tkmk = root.AddComponent<TKMKInteract>();
        Transform t = root.transform;
        tkmk.neizhenkong = Mesh("neizhenkong", t, new Vector3(0.0f, 0.0f, 1.0f)).transform;
        tkmk.xianquan = Mesh("xianquan", t, new Vector3(0.0f, 0.1f, 1.0f)).transform;
        tkmk.neibu = Mesh("neibu", t, new Vector3(0.0f, -0.05f, 1.0f)).transform;
        tkmk.m_Lizi2 = Assets.Go("lizi2", t, new Vector3(0.0f, 0.0f, 1.0f)).transform;
        Assets.Go("light02", t, new Vector3(0.0f, 0.2f, 0.8f)).AddComponent<Light>();
        Assets.Go("light", t, new Vector3(0.0f, -0.2f, 0.8f)).AddComponent<Light>();
        tkmk.m_TitlePanels = Row("TitlePanel", t, 3, new Vector3(0.25f, 0.2f, 1.0f), new Vector3(0.0f, -0.15f, 0.0f), false);
        return root;
    }

    /// <summary>
    /// The DPC prefab is modelled small and scaled 20 times: the car's rest place (-0.001, -0.001, 0.05)
    /// that DPCMapManager.InitCarPosition uses is then the map's centre, 1 unit in front of GyroCam.
    /// </summary>
    static GameObject DPC()
    {
        GameObject root = Assets.Go("DPCInteract", null);
        root.transform.localScale = Vector3.one * 20.0f;
        DPCInteract dpc = root.AddComponent<DPCInteract>();
        dpc._dpcAudios = Audios(root, 4.0f, "dpc_start", "dpc_move", "dpc_grow", "dpc_window", "dpc_down");

        GameObject map = Assets.Go("Map", root.transform, new Vector3(0.0f, 0.0f, 0.05f));
        DPCMapManager mapManager = map.AddComponent<DPCMapManager>();
        mapManager._anchorArr = new Transform[16];
        mapManager._colliderArr = new Transform[16];
        mapManager._lineArr = new UVTest[16];
        for (int i = 0; i < 16; i++)
        {
            Vector3 pos = new Vector3((i % 4 - 1.5f) * 0.015f, (i / 4 - 1.5f) * 0.015f, 0.0f);
            GameObject anchor = Assets.Go("Anchor" + (i + 1), map.transform, pos);
            anchor.transform.localScale = Vector3.one * 0.2f;
            AnchorCtrl pulse = Mesh("Marker", anchor.transform, Vector3.zero).AddComponent<AnchorCtrl>();
            pulse.speed = 0.5f;
            pulse.smallX = 0.8f;
            pulse.bigX = 1.2f;
            mapManager._anchorArr[i] = anchor.transform;

            GameObject hit = Assets.Go("Collider" + (i + 1), map.transform, pos);
            hit.AddComponent<BoxCollider>().size = new Vector3(0.01f, 0.01f, 0.002f);
            hit.AddComponent<DPCAnchor>()._anchorID = i + 1;
            mapManager._colliderArr[i] = hit.transform;

            mapManager._lineArr[i] = Mesh("Line" + (i + 1), map.transform, pos * 0.5f).AddComponent<UVTest>();
        }
        dpc._maps = map;
        Fader("maps", map.transform, new Vector3(0.0f, 0.0f, 0.001f));
        Fader("carPic", map.transform, new Vector3(0.03f, 0.03f, 0.0f));

        GameObject car = Assets.Box("Car", root.transform, new Vector3(-0.001f, -0.001f, 0.05f), new Vector3(0.01f, 0.006f, 0.02f));
        Anim(car, Controller("DPCCar", "idle", "open", "move", "down", "down", "close"));
        car.AddComponent<DPCInteractAnim>();
        mapManager._car = car.transform;
        dpc._car = car;
        dpc._window = Fader("window", root.transform, new Vector3(0.0f, 0.012f, 0.045f)).gameObject;
        return root;
    }

    /// <summary>
    /// The rocket on its launch pad. The route rises 78 waypoints from the pad (39 units up and 4 back a
    /// step, about 121 s for the marker at RouteManager's 25 units a second), so the stages run out
    /// before the marker reaches waypoint 78.
    /// </summary>
    static GameObject Rocket()
    {
        GameObject root = Assets.Go("HuoJianInteract", null);
        Transform t = root.transform;
        HuoJianInteract rocket = root.AddComponent<HuoJianInteract>();
        HuoJianVisable visable = root.AddComponent<HuoJianVisable>();
        rocket._huojianVisable = visable;
        rocket.m_HuoJianAudios = Audios(root, 6.0f, "hj_ready", "hj_countdown", "hj_launch");

        HuoJianPanelCtrls panels = Assets.Go("TitlePanels", t, new Vector3(0.0f, 4.0f, 0.0f)).AddComponent<HuoJianPanelCtrls>();
        panels._titlePanels = Row("TitlePanel", panels.transform, 8, Vector3.zero, Vector3.zero, false);
        rocket.m_HuoJianPanel = panels;

        rocket.m_Smoke = Row("Smoke", t, 1, Vector3.zero, Vector3.zero, true)[0];
        rocket.m_HuoJian2 = Mesh("LaunchPad", t, Vector3.zero).transform;
        Anim(rocket.m_HuoJian2.gameObject, Controller("LaunchPad", "idle", "open", "open", "close"));

        GameObject body = Mesh("RocketBody", t, new Vector3(0.0f, 0.2f, 0.0f));
        Anim(body, FlightController());
        HuoJianAnimParticle stages = body.AddComponent<HuoJianAnimParticle>();
        stages.HuoJianObjs = Row("RocketPart", body.transform, 9, Vector3.zero, new Vector3(0.0f, 0.3f, 0.0f), false);
        stages.m_WeinXingObjs = Row("Satellite", body.transform, 7, new Vector3(0.0f, 2.8f, 0.0f), new Vector3(0.0f, 0.05f, 0.0f), false);
        stages.m_fires = Particles(Row("Fire", body.transform, 6, Vector3.zero, new Vector3(0.0f, 0.5f, 0.0f), true));
        stages.m_smokes = Particles(Row("StageSmoke", body.transform, 4, Vector3.zero, new Vector3(0.0f, 0.3f, 0.0f), true));
        stages.m_huoJianAudios = Audios(body, 6.0f, "hj_stage1", "hj_stage1_out", "hj_stage2_fire", "hj_fairing",
            "hj_stage2_out", "hj_satellite", "hj_orbit", "hj_solar_panels", "hj_end");
        stages._huojianPanel = panels;
        rocket.m_Rock = body.transform;
        rocket.m_HuoJian1 = body.transform;
        visable.m_HuoJian = body.transform;

        GameObject route = Assets.Go("Route", t);
        PathNodeManager nodes = route.AddComponent<PathNodeManager>();
        nodes.m_WayPoints = new PathNodeClass[78];
        for (int i = 0; i < 78; i++)
        {
            nodes.m_WayPoints[i] = Assets.Go("Node" + (i + 1), route.transform, new Vector3(0.0f, 39.0f * i, 4.0f * i)).AddComponent<PathNodeClass>();
            nodes.m_WayPoints[i].m_ID = i + 1;
        }
        for (int i = 0; i < 78; i++)
        {
            nodes.m_WayPoints[i].m_ConnectNodes = i == 0 ? new PathNodeClass[] { nodes.m_WayPoints[1] }
                : i == 77 ? new PathNodeClass[] { nodes.m_WayPoints[76] }
                : new PathNodeClass[] { nodes.m_WayPoints[i - 1], nodes.m_WayPoints[i + 1] };
        }
        RouteManager routeManager = route.AddComponent<RouteManager>();
        routeManager.m_MovingMark = Mesh("FlightMark", route.transform, Vector3.zero);
        routeManager.m_Parent = t;
        routeManager.rotateSpeed = 2.0f;
        rocket.m_Route = route.transform;
        return root;
    }
}
