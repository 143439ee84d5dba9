// The main scene of the app, built in code: in Unity the scene file and its prefabs set every
// public field and wire the buttons. All art is blank (see Assets). GyroCam and the interactive
// prefabs come from InteractiveScene.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Vuforia;

/// <summary>
/// Builds the app's main scene in code, in an order where each part exists before anything that
/// refers to it: the AR camera, the hidden centre view, the ARManager object with all its manager
/// components, the model prefabs and resources, the canvas UI, and last InteractiveScene's objects.
/// Assets makes the blank objects, textures, materials and sounds. Ui and Btn add UI elements, and
/// Model gives every AR model the same set of components. Dummy makes the per-card objects, which
/// point at a model either by prefab index or by resource path. Objects that stand for prefabs go
/// to UnityHost.KeepAsPrefab, and two models are registered as resources so that a dummy can load
/// them by path.
/// </summary>
public static class MainScene
{
    /// <summary>
    /// Builds the whole scene as a scene load would: fields are set while UnityHost.Loading is
    /// true, then Awake and OnEnable run. The engine must be fresh (UnityHost.Reset).
    /// </summary>
    public static void Build()
    {
        // Lifts any finger left from an earlier run, so the new scene's first frame sees no
        // touches.
        Commands.Reset();
        UnityHost.Loading = true;

        // AR camera at the origin looking along +z; Vuforia stays off until the data set is loaded.
        GameObject arCamObj = Assets.Go("ARCamera", null);
        Camera arCam = arCamObj.AddComponent<Camera>();
        arCam.fieldOfView = 60.0f;
        arCamObj.AddComponent<VuforiaBehaviour>().enabled = false;

        // Centre view: far below the AR scene, off until a model is centred.
        GameObject centerRoot = Assets.Go("CenterModelRoot", null, new Vector3(0.0f, -1000.0f, 0.0f));
        GameObject centerCamObj = Assets.Go("CenterCam", null);
        Camera centerCam = centerCamObj.AddComponent<Camera>();
        centerCam.fieldOfView = 60.0f;
        // Gets the same root that the manager receives as m_CenterObjRoot below.
        centerCamObj.AddComponent<CenterCamScript>().m_CenterModelRoot = centerRoot;
        centerCamObj.SetActive(false);

        GameObject eventSystem = Assets.Go("EventSystem", null);
        // Unity's UI needs an EventSystem in the scene for pointer input to reach the buttons.
        eventSystem.AddComponent<EventSystem>();

        // The AR manager and its parts.
        GameObject managerObj = Assets.Go("ARManager", null);
        // All the manager components sit on this one ARManager object. BuildUIRoot later hands the
        // same object to ARObjUICtrl as ArManagerObj.
        ARObjManager manager = managerObj.AddComponent<ARObjManager>();
        managerObj.AddComponent<ARSceneManager>();
        managerObj.AddComponent<WindowTouchEventProcessor>();
        managerObj.AddComponent<ARObjTouchProcessor>();
        ARInfoPanelManager infoPanel = managerObj.AddComponent<ARInfoPanelManager>();
        managerObj.AddComponent<CommentaryManager>();
        managerObj.AddComponent<ARIntroParticleManager>().m_ParticlePrefab = IntroParticlePrefab();
        ARObjPool pool = managerObj.AddComponent<ARObjPool>();
        managerObj.AddComponent<ARDataSetManager>();

        // Inactive: a model loaded from Resources waits here unseen until the pool sets it up.
        pool.m_BackupRoot = Assets.Go("ARObjBackupRoot", null);
        pool.m_BackupRoot.SetActive(false);
        // The index here is a dummy's m_PrefabIndex: Missile uses 0 and TKMK uses 1. DPC and
        // HuoJian have -1 and come from the resources registered next.
        pool.PrefabsForID = new GameObject[] { MissileModel(), TKMKModel() };
        // This path string must match the resPath given to the DPC dummy exactly. Otherwise that
        // card has no model to load.
        UnityHost.RegisterResource("ARModel/DPC", DPCModel());
        UnityHost.RegisterResource("ARModel/HuoJian", HuoJianModel());

        // The ids 1 to 4 are the same m_ObjID values that Model gives each model: Missile 1, TKMK
        // 2, DPC 3, HuoJian 4. Only Missile shows without a delay; the others wait 1 second.
        manager.DummyPrefabsForID = new GameObject[]
        {
            Dummy("Missile", 1, 0, null, 0.0f),
            Dummy("TKMK", 2, 1, null, 1.0f),
            Dummy("DPC", 3, -1, "ARModel/DPC", 1.0f),
            Dummy("HuoJian", 4, -1, "ARModel/HuoJian", 1.0f),
        };
        manager.m_ARCam = arCam;
        manager.m_CenterCam = centerCam;
        manager.m_CenterObjRoot = centerRoot;

        // The UI.
        GameObject canvas = Ui("Canvas", null, 0.0f, 0.0f);
        // Anchors from 0 to 1 with a zero sizeDelta stretch the canvas over its whole parent.
        RectTransform canvasRect = canvas.GetComponent<RectTransform>();
        canvasRect.anchorMin = Vector2.zero;
        canvasRect.anchorMax = Vector2.one;
        canvasRect.sizeDelta = Vector2.zero;
        Transform ui = canvas.transform;

        // Both voice buttons sit at x 560 and almost the same y, one over the other.
        manager.voiceButton = Btn("VoiceButton", ui, 560.0f, -18.4f);
        manager.stopVoiceButton = Btn("StopVoiceButton", ui, 560.0f, -18.0f);

        GameObject notify = Ui("NotifyText", ui, 0.0f, -250.0f);
        notify.AddComponent<Text>();
        manager.m_NotifyManager = notify.AddComponent<NotifyMsgManager>();

        // Must come before the next two lines: m_MoveBtn only exists once BuildInfoPanel has made
        // it.
        BuildInfoPanel(infoPanel, ui);
        // Opening goes through the manager, and closing is wired to the panel's own move button.
        Button openInfo = Btn("OpenInfoButton", ui, -560.0f, 60.0f, () => manager.OpenInfoPanel());
        infoPanel.m_MoveBtn.onClick.AddListener(() => manager.CloseInfoPanel());

        // Help button with its page stack and the pattern page.
        Button caozuo = Btn("CaoZuoButton", ui, -560.0f, -60.0f);
        // ImageClick and PageStackManager share the help button's object. The manager reaches
        // ImageClick through _imageClick.
        ImageClick imageClick = caozuo.gameObject.AddComponent<ImageClick>();
        imageClick.caozuoBtn = caozuo;
        manager._imageClick = imageClick;
        PageStackManager pageStack = caozuo.gameObject.AddComponent<PageStackManager>();
        // The pattern page is built with this button's object and starts hidden.
        pageStack.m_SubPage = PatternPage(ui, caozuo.gameObject);

        // Operation panel: a button of its own.
        Button operation = Btn("OperationButton", ui, -560.0f, -180.0f);
        GameObject operationPanel = Ui("OperationPanel", ui, 0.0f, 0.0f);
        operationPanel.AddComponent<CanvasGroup>();
        CaoZuoPanelCtrl operationCtrl = operationPanel.AddComponent<CaoZuoPanelCtrl>();
        operationCtrl.caozuoButton = operation;
        operationCtrl.m_FadeCurve = Curve();
        operationCtrl.m_FadeTime = 1.0f;

        // The lambdas capture manager, so each button calls ChangeLocale with its own locale
        // number.
        Btn("LocaleButton0", ui, 560.0f, 200.0f, () => manager.ChangeLocale(0));
        Btn("LocaleButton1", ui, 560.0f, 140.0f, () => manager.ChangeLocale(1));
        // Method groups are bound to this manager instance when the scene is built.
        Btn("ReplayButton", ui, 560.0f, 80.0f, manager.ReplayCommVoice);
        Btn("CameraButton", ui, 560.0f, 300.0f, manager.ChangeCamera);

        // Needs caozuo and openInfo to exist already, since ARObjUICtrl receives both.
        ARObjUICtrl uiCtrl = BuildUIRoot(ui, managerObj, caozuo, openInfo);
        manager.m_arObjUI = uiCtrl;

        // GyroCam, the interactive prefabs and the other scene objects.
        GameObject gyroCam = InteractiveScene.Build();
        uiCtrl.gyroCam = gyroCam.GetComponent<Camera>();
        // Transform.Find looks only at GyroCam's direct children. If no child named CloneManager
        // exists, GetComponent is called on null and throws.
        uiCtrl._cloneManager = gyroCam.transform.Find("CloneManager").GetComponent<ARObjCloneManager>();

        UnityHost.Loading = false;
    }

    // ---- AR models ----

    /// <summary>The card's stand-in object: Init copies it onto its card.</summary>
    static GameObject Dummy(string card, int id, int prefabIndex, string resPath, float delay)
    {
        GameObject go = Assets.Go("Dummy_" + card, null);
        ARObjDummy dummy = go.AddComponent<ARObjDummy>();
        dummy.m_TrackableName = card;
        dummy.m_ID = id;
        dummy.m_PrefabIndex = prefabIndex;
        // m_LoadRes is true exactly when a path is given, so Missile and TKMK load no resource.
        dummy.m_LoadRes = resPath != null;
        dummy.m_ResPath = resPath;
        dummy.m_DelayTime = delay;
        dummy.m_OpeningParticleIndex = 0;
        dummy.m_CenterScreen = true;
        // Kept as a prefab: it serves as a template and is not part of the running scene.
        UnityHost.KeepAsPrefab(go);
        return go;
    }

    static GameObject MissileModel()
    {
        GameObject root = Assets.Go("MissileModel", null);
        GameObject vis = Assets.Go("missile", root.transform);
        // Colliders Body and Head are laid side by side. objID 1, order 1, pages and voice in both
        // locales.
        Model(root, vis, Boxes(vis.transform, "Body", "Head"), 1, 1, true);
        // Must come after Model, because the Animation it gets is the one Model adds to root;
        // before that, GetComponent would return null.
        AddClip(root.GetComponent<Animation>(), "fire", 2.0f, false);
        root.AddComponent<MissileAnimCtrl>().m_AnimName = "fire";
        UnityHost.KeepAsPrefab(root);
        return root;
    }

    /// <summary>The vacuum chamber: "fyd/tkmk" holds AlphaCtrl, the shell, the core and five parts.</summary>
    static GameObject TKMKModel()
    {
        GameObject root = Assets.Go("TKMKModel", null);
        GameObject vis = Assets.Go("fyd", root.transform);
        GameObject tkmk = Assets.Go("tkmk", vis.transform);
        GameObject[] shellCore = Boxes(tkmk.transform, "Shell", "Core");
        // The visible object is "fyd", while the colliders sit one level lower under "tkmk". objID
        // 2, order 3.
        Model(root, vis, shellCore, 2, 3, true);

        // AlphaCtrl sits on tkmk, beside the shell and core it is given.
        AlphaCtrl alpha = tkmk.AddComponent<AlphaCtrl>();
        alpha.m_Shell = shellCore[0].transform;
        alpha.m_Core = shellCore[1].transform;
        alpha.m_ShellAlpheMat = Assets.Mat("ShellAlpha");
        alpha.m_CoreAlpheMat = Assets.Mat("CoreAlpha");
        alpha.m_TKMKObjs = new Transform[5];
        for (int i = 0; i < 5; i++)
        {
            // Five unit boxes at x = i - 2, that is -2 to 2, at height 3.
            alpha.m_TKMKObjs[i] = Assets.Box("Part" + (i + 1), tkmk.transform, new Vector3(i - 2.0f, 3.0f, 0.0f), Vector3.one).transform;
        }

        // tkmk gets an Animation of its own, apart from the one Model put on root. TKMKanimCtrl
        // drives it through animObj.
        Animation anim = tkmk.AddComponent<Animation>();
        string[] names = { "tkmk_idle", "tkmk_opening", "tkmk_open", "tkmk_closing" };
        for (int i = 0; i < names.Length; i++)
        {
            // i % 2 == 0 makes idle and open loop, while opening and closing play once.
            AddClip(anim, names[i], 2.0f, i % 2 == 0);
        }
        TKMKanimCtrl animCtrl = root.AddComponent<TKMKanimCtrl>();
        animCtrl.animObj = tkmk;
        animCtrl.animName = names;
        animCtrl.aimTime1 = 2.0f;
        animCtrl.aimTime2 = 2.0f;
        UnityHost.KeepAsPrefab(root);
        return root;
    }

    /// <summary>DPC: the model with its own centre view values.</summary>
    static GameObject DPCModel()
    {
        GameObject root = Assets.Go("DPCModel", null);
        GameObject vis = Assets.Go("dpc", root.transform);
        // objID 3, order 0. DPC is registered as a resource and not kept as a prefab.
        ARObjScript script = Model(root, vis, Boxes(vis.transform, "Chassis", "Cabin"), 3, 0, true);
        script.m_OverrideCenterCamDefault = true;
        script.m_CenterCamOffset_Near = new Vector3(0.0f, 1.0f, 0.0f);
        script.m_CenterCamOffset_Far = new Vector3(0.0f, 3.0f, 0.0f);
        script.m_CenterCamTiltLimit = new Vector2(0.0f, 1.2f);
        script.m_CenterCamDistanceLimit = new Vector2(12.0f, 30.0f);
        script.m_CenterCamDefaultVar = new Vector3(1.0f, 0.6f, 16.0f);
        script.m_CenterCamDefaultVar_Alt = new Vector3(1.0f, 0.6f, 20.0f);
        return root;
    }

    /// <summary>The rocket: info pages and voice in locale 0 only.</summary>
    static GameObject HuoJianModel()
    {
        GameObject root = Assets.Go("HuoJianModel", null);
        GameObject vis = Assets.Go("huojian", root.transform);
        // With bothLocales false, Model gives it three pages, one title and one voice, all in
        // locale 0.
        Model(root, vis, Boxes(vis.transform, "Rocket", "Pad"), 4, 0, false);
        return root;
    }

    /// <summary>A row of 4-unit boxes side by side, centred on the parent.</summary>
    static GameObject[] Boxes(Transform parent, params string[] names)
    {
        GameObject[] boxes = new GameObject[names.Length];
        for (int i = 0; i < names.Length; i++)
        {
            // Spaces the boxes 4 units apart around x 0. With two names: i 0 gives (0 - 0.5) * 4 =
            // -2, and i 1 gives 2, so two 4-unit boxes touch at the centre.
            float x = (i - (names.Length - 1) * 0.5f) * 4.0f;
            boxes[i] = Assets.Box(names[i], parent, new Vector3(x, 0.0f, 0.0f), new Vector3(4.0f, 4.0f, 4.0f));
        }
        return boxes;
    }

    /// <summary>
    /// The parts every model has: ARObjScript, its Animation (idle and two trigger clips),
    /// ARObjAnimClass, ARObjLogicClass, info pages, commentary voices.
    /// </summary>
    static ARObjScript Model(GameObject root, GameObject vis, GameObject[] colliders, int objID, int order, bool bothLocales)
    {
        // The visible object's name prefixes every clip, texture and voice, for example
        // "dpc_idle", "dpc_act0", "dpc_page0_2".
        string n = vis.name;
        ARObjScript script = root.AddComponent<ARObjScript>();
        script.m_ObjID = objID;
        script.order = order;
        script.m_VisbleGameObj = vis;
        script.m_ColliderObjs = colliders;

        Animation anim = root.AddComponent<Animation>();
        AddClip(anim, n + "_idle", 2.0f, true);
        AddClip(anim, n + "_act0", 3.0f, false);
        AddClip(anim, n + "_act1", 2.0f, false);
        root.AddComponent<ObjAnimEventClass>();
        ARObjAnimClass animClass = root.AddComponent<ARObjAnimClass>();
        animClass.m_AnimObj = root;
        animClass.m_IdleAnimName = n + "_idle";
        animClass.m_TriggerAnimNames = new string[] { n + "_act0", n + "_act1" };
        // An empty override array: no trigger clip has its time changed.
        animClass.m_TriggerAnimTimeOverride = new float[0];

        // Click id 0 from idle plays act0, and again during act0 plays act1; click id 1 plays act1
        // by default, and during act1 asks for scene 2.
        ARObjLogicClass logic = root.AddComponent<ARObjLogicClass>();
        // The five arrays are read as columns: entry k is click m_ClickID[k] in state
        // m_CurrentAniStateID[k], with action, destination and post-animation at index k. Entry 3
        // reads: click 1 in state 1 switches to scene 2, with no post-animation.
        logic.m_ClickID = new int[] { 0, 0, 1, 1 };
        logic.m_CurrentAniStateID = new int[] { -1, 0, -2, 1 };
        logic.m_ClickAction = new ARObjLogicClass.ClickAction[]
        {
            ARObjLogicClass.ClickAction.PlayTriggerAnim, ARObjLogicClass.ClickAction.PlayTriggerAnim,
            ARObjLogicClass.ClickAction.PlayTriggerAnim, ARObjLogicClass.ClickAction.SwitchScene
        };
        logic.m_DestIndex = new int[] { 0, 1, 1, 2 };
        logic.m_PostAnimIndex = new int[] { -1, -1, -1, -1 };

        // Pages: three in locale 0, two in locale 1 (given in reverse to show the page order).
        ARObjInfoPanel info = root.AddComponent<ARObjInfoPanel>();
        List<Texture2D> pages = new List<Texture2D>();
        List<int> pageIndex = new List<int>();
        List<int> pageLocale = new List<int>();
        int locales = bothLocales ? 2 : 1;
        for (int locale = 0; locale < locales; locale++)
        {
            // Locale 0 adds pages 2, 1, 0 and locale 1 adds pages 1, 0. With both locales this
            // gives m_PageIndex {2, 1, 0, 1, 0} and m_LocaleIndex {0, 0, 0, 1, 1}.
            for (int page = 2 - locale; page >= 0; page--)
            {
                pages.Add(Assets.Tex(n + "_page" + locale + "_" + page));
                pageIndex.Add(page);
                pageLocale.Add(locale);
            }
        }
        info.m_Pages = pages.ToArray();
        info.m_PageIndex = pageIndex.ToArray();
        info.m_LocaleIndex = pageLocale.ToArray();
        info.m_Titles = new Texture2D[locales];

        ARObjCommentaryClass comm = root.AddComponent<ARObjCommentaryClass>();
        comm.m_CommAudios = new AudioSource[locales];
        comm.m_AudioLocale = new int[locales];
        for (int locale = 0; locale < locales; locale++)
        {
            info.m_Titles[locale] = Assets.Tex(n + "_title" + locale);
            // Each voice is a child object, such as "dpcVoice0", holding an 8-second clip, such as
            // "dpc_voice0". m_AudioLocale[i] is simply i.
            comm.m_CommAudios[locale] = Assets.Audio(Assets.Go(n + "Voice" + locale, root.transform), n + "_voice" + locale, 8.0f);
            comm.m_AudioLocale[locale] = locale;
        }
        return script;
    }

    static void AddClip(Animation anim, string name, float length, bool loop)
    {
        AnimationClip clip = Assets.AnimClip(name, length);
        // The wrap mode is set before AddClip because the stub's AnimationState copies
        // clip.wrapMode when the clip is added. A change made later would not reach the state.
        clip.wrapMode = loop ? WrapMode.Loop : WrapMode.Once;
        anim.AddClip(clip, name);
    }

    /// <summary>The opening particle with its sound.</summary>
    static GameObject IntroParticlePrefab()
    {
        GameObject go = Assets.Go("IntroParticle", null);
        go.AddComponent<ParticleSystem>();
        // The particle prefab carries its 1-second sound on the same object.
        Assets.Audio(go, "intro_particle", 1.0f);
        go.AddComponent<ARIntroParticleScript>();
        UnityHost.KeepAsPrefab(go);
        return go;
    }

    // ---- UI ----

    /// <summary>A UI object: a RectTransform at a local position.</summary>
    static GameObject Ui(string name, Transform parent, float x, float y)
    {
        GameObject go = Assets.Go(name, parent);
        go.AddComponent<RectTransform>();
        go.transform.localPosition = new Vector3(x, y, 0.0f);
        return go;
    }

    static Button Btn(string name, Transform parent, float x, float y, UnityAction onClick = null)
    {
        GameObject go = Ui(name, parent, x, y);
        go.AddComponent<Image>();
        Button button = go.AddComponent<Button>();
        // Buttons without an action get their listeners elsewhere, from the scripts they are
        // handed to.
        if (onClick != null)
        {
            button.onClick.AddListener(onClick);
        }
        return button;
    }

    static AnimationCurve Curve()
    {
        // Runs from 0 to 1 over times 0 to 1, and is clamped outside: Evaluate(0.25) is 0.25, and
        // Evaluate(1.5) is 1.
        return AnimationCurve.Linear(0.0f, 0.0f, 1.0f, 1.0f);
    }

    /// <summary>
    /// InfoBg anchored on the right edge (400 x 600, 60 from top and bottom): hidden off screen at
    /// x 250, shown at x -300, passing x -340. Touches are taken in x 780..1180, y 60..660.
    /// </summary>
    static void BuildInfoPanel(ARInfoPanelManager panel, Transform ui)
    {
        GameObject bg = Ui("InfoBg", ui, 250.0f, 0.0f);
        RectTransform bgRect = bg.GetComponent<RectTransform>();
        bgRect.anchorMin = new Vector2(1.0f, 0.0f);
        bgRect.anchorMax = new Vector2(1.0f, 1.0f);
        bgRect.sizeDelta = new Vector2(400.0f, -120.0f);
        bg.AddComponent<CanvasGroup>();
        bg.AddComponent<Image>();

        GameObject title = Ui("InfoTitle", bg.transform, 0.0f, 270.0f);
        GameObject page = Ui("InfoPanel", bg.transform, 0.0f, -20.0f);
        page.GetComponent<RectTransform>().sizeDelta = new Vector2(360.0f, 480.0f);

        panel.m_InfoBg = bg;
        panel.m_InfoTitleImg = title.AddComponent<Image>();
        panel.m_ImgPanel = page.AddComponent<RawImage>();
        // The move button is a child of InfoBg, so it moves with the panel.
        panel.m_MoveBtn = Btn("InfoMoveButton", bg.transform, -210.0f, 0.0f);
        panel.m_DefaultLocale = 0;
        panel.m_MutexGroup = 0;
        panel.m_AutoClose = true;
        panel.m_BlockTouch = true;
        panel.m_FrameTex = Assets.Tex("InfoFrame");
        panel.m_InnerMask = Assets.Tex("InfoInnerMask");
        panel.m_BlankTex = Assets.Tex("InfoBlank");
        panel.m_CombineMat = Assets.Mat("InfoCombine");
        panel.m_Properties = new Vector4(1.0f, 1.0f, 0.0f, 0.0f);
        panel.m_FadeTimeFirst = 0.2f;
        panel.m_FadeTime = 0.4f;
        panel.m_FadeCurveFirst = Curve();
        panel.m_MovingCurve = Curve();
        panel.m_AnimType = 0;
        panel.m_MiddlePos = new Vector2(-340.0f, 0.0f);
        panel.m_ShowPos = new Vector2(-300.0f, 0.0f);
    }

    /// <summary>The help page: eight pictures (two per model), hidden at start.</summary>
    static PatternPage PatternPage(Transform ui, GameObject caozuoButton)
    {
        GameObject go = Ui("PatternPage", ui, 0.0f, 0.0f);
        go.AddComponent<CanvasGroup>();
        PatternPage page = go.AddComponent<PatternPage>();
        // Eight pictures, help_0 to help_7.
        page.m_ShowTexs = new Texture2D[8];
        for (int i = 0; i < 8; i++)
        {
            page.m_ShowTexs[i] = Assets.Tex("help_" + i);
        }
        page.m_MovingCurve = Curve();
        page.m_AnimTime = 0.4f;
        page.m_ChildImgShow = Ui("PatternImage", go.transform, 0.0f, 0.0f).AddComponent<RawImage>();
        page.caozuoButton = caozuoButton;
        page.m_CloseButton = Btn("PatternCloseButton", go.transform, 500.0f, 300.0f);
        // Deactivated only after its children are made, so the whole page starts hidden.
        go.SetActive(false);
        return page;
    }

    /// <summary>UIRoot with ARObjUICtrl: the mode button, the vacuum chamber's stage buttons, the movie panel...</summary>
    static ARObjUICtrl BuildUIRoot(Transform ui, GameObject managerObj, Button caozuo, Button openInfo)
    {
        GameObject root = Ui("UIRoot", ui, 0.0f, 0.0f);
        ARObjUICtrl ctrl = root.AddComponent<ARObjUICtrl>();
        Transform t = root.transform;
        ctrl.ArManagerObj = managerObj;
        ctrl.caozuoButton = caozuo;
        ctrl.openInfoButton = openInfo;
        ctrl.changeButton = Btn("ChangeButton", t, -500.0f, -450.0f);
        Ui("Text", ctrl.changeButton.transform, 0.0f, 0.0f).AddComponent<Text>();
        ctrl.tkmkMovieButton = Btn("TKMKMovieButton", t, -380.0f, -450.0f);
        ctrl.huojianFireButton = Btn("HuoJianFireButton", t, 500.0f, -600.0f);
        // The four stage buttons share one spot at (0, -90).
        ctrl._btn1 = Btn("Btn1", t, 0.0f, -90.0f);
        ctrl._btn2 = Btn("Btn2", t, 0.0f, -90.0f);
        ctrl._btn3 = Btn("Btn3", t, 0.0f, -90.0f);
        ctrl._btn4 = Btn("Btn4", t, 0.0f, -90.0f);
        ctrl.uiBG = Ui("UIBG", t, -124.5f, 0.0f).GetComponent<RectTransform>();
        ctrl.dpcImage = Ui("DPCImage", t, 250.0f, 0.0f).GetComponent<RectTransform>();
        GameObject joy = Ui("JoyStack", t, -450.0f, -510.0f);
        // JoystackCc sits on the inner "Joystack" child, while ctrl.joyStack is the outer
        // JoyStack's RectTransform.
        Ui("Joystack", joy.transform, 0.0f, 0.0f).AddComponent<JoystackCc>();
        ctrl.joyStack = joy.GetComponent<RectTransform>();

        GameObject hands = Ui("HJHands", t, 400.0f, -250.0f);
        RuntimeAnimatorController handsAnim = new RuntimeAnimatorController();
        // The only state, 1 second long and looping, so it is the Animator's default.
        handsAnim.AddState("hands", 1.0f, true);
        ctrl.HJ_handsImage = hands.AddComponent<Animator>();
        ctrl.HJ_handsImage.runtimeAnimatorController = handsAnim;

        ctrl.m_FadeCurve = Curve();
        ctrl.m_AnimTime = 0.4f;
        ctrl.MoviePanel = MoviePanel(t);

        // The chamber is looked up at click time, so the button acts on whichever TKMKanimCtrl is
        // active then. FindObjectOfType returns null when there is none, and the call then throws.
        Btn("TKMKOpenButton", t, 380.0f, -250.0f, () => ShownChamber().PlayOpenAnim());
        Btn("TKMKBackButton", t, 500.0f, -250.0f, () => ShownChamber().PlayBackAnim());
        return ctrl;
    }

    /// <summary>The vacuum chamber model the pool has made (the buttons act on the one shown).</summary>
    static TKMKanimCtrl ShownChamber()
    {
        return UnityEngine.Object.FindObjectOfType<TKMKanimCtrl>();
    }

    /// <summary>The movie panel, above the screen (y 720) until it slides in.</summary>
    static RectTransform MoviePanel(Transform parent)
    {
        GameObject go = Ui("MoviePanel", parent, 0.0f, 720.0f);
        IntroMoviePage_M movie = go.AddComponent<IntroMoviePage_M>();
        MoviePageCtrl ctrl = go.AddComponent<MoviePageCtrl>();
        go.AddComponent<VideoPlaybackScript_Alt>();
        movie.m_MovieName = "movie.mp4";
        movie.m_MovieLength = 5.0f;
        movie.m_MovieWidth = 640.0f;
        movie.m_MovieHight = 360.0f;
        movie.m_MovieGenMat = Assets.Mat("MovieGen");
        // The 640 x 360 size matches m_MovieWidth and m_MovieHight. The RawImage below shows this
        // texture.
        movie.m_RT = new RenderTexture(640, 360, 0, RenderTextureFormat.ARGB32);
        movie.m_RT.name = "MovieRT";
        // The page component and its controller each hold a reference to the other.
        movie._moviePageCtrl = ctrl;
        go.AddComponent<RawImage>().texture = movie.m_RT;
        ctrl._introMoviePage = movie;
        ctrl.m_FadeCurve = Curve();
        ctrl.m_AnimTime = 0.4f;
        ctrl._closeBtn = Btn("MovieCloseButton", go.transform, 560.0f, 300.0f);
        // Bound to this movie component when the panel is built.
        Btn("MoviePauseButton", go.transform, -60.0f, -300.0f, movie.StartPauseMovie);
        Btn("MovieResumeButton", go.transform, 60.0f, -300.0f, movie.ResumeMovie);
        return go.GetComponent<RectTransform>();
    }
}
