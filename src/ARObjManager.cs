/*
 * Ties Vuforia-tracked objects to spawned model dummies and switches between an AR view and an
 * off-target center view. Init builds one ARObjDummy per known trackable; tracking changes are
 * queued through SetObjTrackModify and applied in one batch by ProcessModify, which keeps the set
 * of detected indices. When nothing is tracked, ProcessModify moves the last center-screen object
 * under m_CenterObjRoot for the center camera, and it returns to AR when anything is tracked
 * again. ProcessTouches first gives pointers to mutex panels, then ray-tests clicks, then sends
 * drags to the camera orbit or model rotation. Locale, info panel, commentary, mute buttons and
 * camera switching are routed through sibling components.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using Vuforia;
/// <summary>
/// Needs WindowTouchEventProcessor, ARObjTouchProcessor, ARInfoPanelManager, CommentaryManager and
/// ARIntroParticleManager on the same GameObject, because Awake fetches them with GetComponent;
/// Init also fetches ARObjPool.
/// </summary>
public class ARObjManager : MonoBehaviour
{
    public Button voiceButton;
    public Button stopVoiceButton;
    /// <summary>
    /// Each prefab must carry an ARObjDummy whose m_TrackableName is unique, because Awake adds the
    /// names to a Dictionary and a repeated name throws there.
    /// </summary>
    public GameObject[] DummyPrefabsForID;                  // here you can drag and drop the dummy prefabs 
    public Camera m_ARCam;
    public Camera m_CenterCam;
    public GameObject m_CenterObjRoot;
    private CenterCamScript m_CenterCamScript;
    [HideInInspector]
    public List<ARObjDummy> m_ConnectedObjScript = new List<ARObjDummy>();
    [HideInInspector]
    public bool m_bEnableAtStart = false;
    /// <summary>
    /// Indices into m_ConnectedObjScript that are currently tracked; only ProcessModify changes it
    /// after Init.
    /// </summary>
    private HashSet<int> m_DetectedIndexSet = new HashSet<int>();
    private StateManager m_SM;
    private Dictionary<string, int> m_ObjMapping = new Dictionary<string, int>();
    /// <summary>
    /// -1 before Init runs, 0 once Init has started but has no state manager yet, 1 once dummies
    /// are built, after which Init returns at once.
    /// </summary>
    private int m_initState = -1;
    /// <summary>
    /// Set by HodeAllObjs; while true, ProcessModify throws away queued tracking changes instead of
    /// applying them.
    /// </summary>
    private bool m_StopProcess = false;
    public NotifyMsgManager m_NotifyManager;
    /// <summary>
    /// Last detected object flagged m_CenterScreen; it is the one moved to the center view when
    /// tracking is lost.
    /// </summary>
    private int m_LastDetectIndex = -1;
    /// <summary>
    /// Index of the object shown in the center view, or -1 in AR mode; it decides which camera and
    /// range ProcessTouches uses.
    /// </summary>
    private int m_CenterObjIndex = -1;
    private WindowTouchEventProcessor m_TouchEventProcessor;
    private ARObjTouchProcessor m_ARTouchProcessor;
    private ARInfoPanelManager m_InfoPanelManager;
    private ARIntroParticleManager m_IntroParticleManager;
    private CommentaryManager m_CommentaryManager;

    public int m_PanelMutexGroupNumber = 1;
    private MutexPanelsManager m_PanelManager;
    /// <summary>
    /// Pointer id mapped to its original event type for pointers the panel manager reported; filled
    /// by ProcessTouchEvent_Alt each frame.
    /// </summary>
    private Dictionary<int, MyTouchEvent.POINTER_EVENT_TYPE> m_PanelContainPoints = new Dictionary<int, MyTouchEvent.POINTER_EVENT_TYPE>();

    private int m_LocaleChangePanelIndex = 1;
    private int m_ARInfoPanelIndex = 0;

    /// <summary>
    /// Taken from m_CenterObjRoot's position in Awake and sent to shaders as _WorldCenterOffset
    /// only while the center view is active.
    /// </summary>
    private Vector3 m_CenterOffset;

    void Awake()
    {
        // The index returned by AddMutexPanel is what OpenInfoPanel and CloseInfoPanel pass back
        // to this manager.
        m_PanelManager = new MutexPanelsManager(m_PanelMutexGroupNumber);
        m_LastDetectIndex = -1;
        m_CenterObjIndex = -1;
        m_StopProcess = false;

        m_CenterCamScript = m_CenterCam.gameObject.GetComponent<CenterCamScript>();
        for (int i = 0; i < DummyPrefabsForID.Length; i++)
        {
            ARObjDummy tempDummyScript = DummyPrefabsForID[i].GetComponent<ARObjDummy>();
            m_ObjMapping.Add(tempDummyScript.m_TrackableName, i);
        }

        m_TouchEventProcessor = this.GetComponent<WindowTouchEventProcessor>();
        m_ARTouchProcessor = this.GetComponent<ARObjTouchProcessor>();

        m_InfoPanelManager = this.GetComponent<ARInfoPanelManager>();
        m_CommentaryManager = this.GetComponent<CommentaryManager>();
        m_IntroParticleManager = this.GetComponent<ARIntroParticleManager>();

        m_ARInfoPanelIndex = m_PanelManager.AddMutexPanel(m_InfoPanelManager);
        m_CenterOffset = m_CenterObjRoot.transform.position;


        // voiceButton runs the mute handler StopARVoive and stopVoiceButton runs the unmute
        // handler ReplayARVoice.
        voiceButton.onClick.RemoveAllListeners();
        voiceButton.onClick.AddListener(StopARVoive);
        stopVoiceButton.onClick.RemoveAllListeners();
        stopVoiceButton.onClick.AddListener(ReplayARVoice);
    }
    public ImageClick _imageClick;
    public ARObjUICtrl m_arObjUI;
    void Start()
    {
        m_initState = -1;
        // The callback re-runs the focus sequence when the app resumes from pause.
        VuforiaBehaviour.Instance.RegisterOnPauseCallback(OnPaused);

        Rect inputRect = new Rect();
        // Margins scale with screen height against 720. At 1280x720 the scale is 1, so the rect
        // starts at x 120 and is 1035 wide, leaving 125 on the right; at height 1080 the scale is
        // 1.5, so x is 180 and the margins total 367.5.
        inputRect.width = Screen.width - 245.0f * (Screen.height / 720.0f);
        inputRect.height = Screen.height;
        inputRect.x = 120.0f * (Screen.height / 720.0f);
        inputRect.y = 0;

        m_TouchEventProcessor.SetInputRect(inputRect);
        m_CenterCamScript.SetInputRect(inputRect);
        m_ARTouchProcessor.SetInputRect(inputRect);

        // The app starts in AR mode, so the center camera ignores input until ProcessModify
        // enables it.
        m_CenterCamScript.DisableEvent();

        SetWorldCenter(false);

        // stopVoiceButton, shown while the voice is stopped, starts below the visible area;
        // StopARVoive and ReplayARVoice swap it with voiceButton.
        stopVoiceButton.transform.localPosition = new Vector3(stopVoiceButton.transform.localPosition.x, -200f, stopVoiceButton.transform.localPosition.z);

    }
    /// <summary>
    /// Passing true shifts shader world positions by the center root's position; passing false
    /// sends zero.
    /// </summary>
    void SetWorldCenter(bool bCenterObjShow)
    {
        if (bCenterObjShow)
            Shader.SetGlobalVector("_WorldCenterOffset", m_CenterOffset);
        else
            Shader.SetGlobalVector("_WorldCenterOffset", Vector4.zero);

        

    }
    /// <summary>
    /// Can be called repeatedly: it returns while the dataset is still loading and retries the
    /// state-manager lookup on later calls.
    /// </summary>
    public void Init()
    {
        if (m_initState == 1)
            return;

        if (!Singleton<Toolbox>.Instance.m_bDatasetLoadFinish)
        {
            return;
        }
        m_initState = 0;
        if (m_SM == null)
        {
            m_SM = TrackerManager.Instance.GetStateManager();
        }
        if (m_SM != null)
        {
            m_DetectedIndexSet.Clear();
            // Pending tracking changes are dropped because their indices refer to the list that is
            // rebuilt below.
            m_ObjTrackModQueue.Clear();
            m_LastDetectIndex = -1;
            m_CenterObjIndex = -1;

            m_ConnectedObjScript.Clear();

            IEnumerable<TrackableBehaviour> tbs = m_SM.GetTrackableBehaviours();
            foreach (TrackableBehaviour tb in tbs)
            {
                if (m_ObjMapping.ContainsKey(tb.TrackableName))
                {
                    tb.gameObject.name = tb.TrackableName;
                    GameObject tempObj = Instantiate(DummyPrefabsForID[m_ObjMapping[tb.TrackableName]]);

                    ARObjDummy dummyScript = tempObj.GetComponent<ARObjDummy>();
                    // The dummy's index is the list count before it is added, so it equals its
                    // list position. For example, if trackables A, B and C arrive and only B and C
                    // are mapped, B gets 0 and C gets 1.
                    dummyScript.Init(tb, this, m_ConnectedObjScript.Count, this.GetComponent<ARObjPool>());

                    if (!m_bEnableAtStart)
                        dummyScript.HideAndStop();

                    m_ConnectedObjScript.Add(dummyScript);
                }
            }

            m_initState = 1;
            StartCoroutine(SetCamFocusMode());
        }
    }
    /// <summary>
    /// Waits one frame, triggers a single autofocus, waits a second for it to settle, then switches
    /// to continuous autofocus.
    /// </summary>
    IEnumerator SetCamFocusMode()
    {
        yield return null;

        CameraDevice.Instance.SetFocusMode(CameraDevice.FocusMode.FOCUS_MODE_TRIGGERAUTO);
        yield return new WaitForSeconds(1.0f);
        CameraDevice.Instance.SetFocusMode(CameraDevice.FocusMode.FOCUS_MODE_CONTINUOUSAUTO);

    }
    public void OnPaused(bool paused)
    {
        if (!paused)
        {
            StartCoroutine(SetCamFocusMode());
        }
    }

    /// <summary>
    /// Calls HoldARCamera on every dummy and stops tracking updates; ReactiveAllObjs undoes both.
    /// </summary>
    public void HodeAllObjs()
    {
        for (int i = 0; i < m_ConnectedObjScript.Count; i++)
        {
            m_ConnectedObjScript[i].HoldARCamera();
        }
        m_StopProcess = true;
    }
    public void ReactiveAllObjs()
    {
        for (int i = 0; i < m_ConnectedObjScript.Count; i++)
        {
            m_ConnectedObjScript[i].ResumeUpdate();
        }
        m_StopProcess = false;
    }

    /// <summary>
    /// Scratch values for ProcessTouches, reset at the start of every call.
    /// </summary>
    private bool bHasClickRay = false;
    private int ClosetIndex = -1;
    private int ClickSubID = -1;
    private int hitsubIndex = 0;
    private float MinHitLength = 100000.0f;
    private float tempHitLength = 0;

    private Vector3 ClickPos = Vector3.zero;

    private bool bNeedClearEvent = false;
    /// <summary>
    /// Returns the hit dummy's ProcessClick result and sets ClickID to its m_ID. On every other
    /// path it returns 0, and ClickID stays -1.
    /// </summary>
    public int ProcessTouches(Touch[] touches,ref int ClickID)
    {
        bHasClickRay = false;
        ClosetIndex = -1;
        ClickID = -1;
        ClickSubID = -1;
        MinHitLength = 100000.0f;
        tempHitLength = 0;
        hitsubIndex = 0;
        m_TouchEventProcessor.UpdatePointers(touches);
        // ProcessModify sets this flag when the view changes, so the first frame afterwards drops
        // all pointer events and an ongoing gesture does not carry over to the other camera.
        if (bNeedClearEvent)
        {
            bNeedClearEvent = false;
            m_TouchEventProcessor.ClearEvent();
            return 0;
        }
        m_PanelContainPoints.Clear();
        // A positive result means a panel used the input, so no world interaction happens this
        // frame.
        if (m_PanelManager.ProcessTouchEvent_Alt(ref m_TouchEventProcessor.m_PointEvents, ref m_PanelContainPoints) > 0)             //if the left mouse button down position is contained by panel, then we return
        {
            m_TouchEventProcessor.ClearDeadPoint();
            return 0;
        }

        // Pointers over panels are marked PT_UP for now, so the click and drag code below ignores
        // them; RestorePanelEventPoints puts back their real state before returning.
        ReservePanelEventPoints();

        foreach (KeyValuePair<int, MyTouchEvent> key_value in m_TouchEventProcessor.m_PointEvents)
        {
            // Only the first click found is ray-tested.
            if (key_value.Value.PointerEvent == (MyTouchEvent.POINTER_EVENT_TYPE.PT_CLICK))
            {
                bHasClickRay = true;
                ClickPos = new Vector3(key_value.Value.Position.x, key_value.Value.Position.y, 1.0f);
                break;
            }
        }

        if (bHasClickRay)
        {
            // In the center view, only the centered object is tested, through the center camera,
            // with range 2000.
            if (m_CenterObjIndex >= 0)
            {
                Ray tempRay = m_CenterCam.ScreenPointToRay(ClickPos);

                hitsubIndex = m_ConnectedObjScript[m_CenterObjIndex].CheckClosetHit(tempRay, 2000.0f, ref tempHitLength);

                if (hitsubIndex > -1)
                {
                    ClickSubID = hitsubIndex;
                    ClickID = m_ConnectedObjScript[m_CenterObjIndex].m_ID;
                    m_TouchEventProcessor.ClearEvent();

                    return m_ConnectedObjScript[m_CenterObjIndex].ProcessClick(ClickSubID);
                }
            }
            else
            {
                // In AR mode, every detected object is tested with range 3000 and the nearest hit
                // wins. For example, if object 2 is hit at 50 and object 5 at 30, object 5 is
                // clicked.
                Ray tempRay = m_ARCam.ScreenPointToRay(ClickPos);


                foreach (int TrackIndex in m_DetectedIndexSet)
                {
                    hitsubIndex = m_ConnectedObjScript[TrackIndex].CheckClosetHit(tempRay, 3000.0f, ref tempHitLength);
                    
                    if (hitsubIndex > -1 && tempHitLength < MinHitLength)
                    {
                        MinHitLength = tempHitLength;
                        ClosetIndex = TrackIndex;
                        ClickSubID = hitsubIndex;
                    }
                }
                if (ClosetIndex > -1)
                {
                    ClickID = m_ConnectedObjScript[ClosetIndex].m_ID;
                    m_TouchEventProcessor.ClearEvent();
                    return m_ConnectedObjScript[ClosetIndex].ProcessClick(ClickSubID);
                }
            }
        }

        // With no click hit, drags orbit the center camera in the center view, or turn the
        // displayed model about Y in AR mode.
        if (m_CenterObjIndex >= 0)
        {
            if (m_CenterCamScript.ProcessTouchInputs(ref m_TouchEventProcessor.m_PointEvents))
            {
                m_TouchEventProcessor.ClearEvent();
            }
        }
        else
        {
            float fRotate = m_ARTouchProcessor.ProcessYRotate(ref m_TouchEventProcessor.m_PointEvents);
            int lastDispIndex = GetLastDispModel();
            if (lastDispIndex >= 0)
                m_ConnectedObjScript[lastDispIndex].RotateYAxi(fRotate);
        }

        

        RestorePanelEventPoints();
        m_TouchEventProcessor.ClearDeadPoint();

        return 0;
    }

    private void ReservePanelEventPoints()
    {
        foreach (KeyValuePair<int, MyTouchEvent.POINTER_EVENT_TYPE> key_value in m_PanelContainPoints)
        {
            // Indexes m_PointEvents directly, so every id the panel manager reports must still be
            // present there.
            if (m_TouchEventProcessor.m_PointEvents[key_value.Key].PointerEvent != MyTouchEvent.POINTER_EVENT_TYPE.PT_UP)
            {
                m_TouchEventProcessor.m_PointEvents[key_value.Key].PointerEvent = MyTouchEvent.POINTER_EVENT_TYPE.PT_UP;
            }
        }
    }

    private void RestorePanelEventPoints()
    {
        foreach (KeyValuePair<int, MyTouchEvent.POINTER_EVENT_TYPE> key_value in m_PanelContainPoints)
        {
            // Checks for the key before writing back the saved type, because the pointer may have
            // been removed from m_PointEvents during processing.
            if (m_TouchEventProcessor.m_PointEvents.ContainsKey(key_value.Key))
            {
                m_TouchEventProcessor.m_PointEvents[key_value.Key].PointerEvent = key_value.Value;
            }
        }
    }

    public void HideCenterCam()
    {
        m_CenterCam.gameObject.SetActive(false);
    }
    public void DisplayCenterCam()
    {
        m_CenterCam.gameObject.SetActive(true);
    }

    /// <summary>
    /// Pending tracking changes keyed by object index; a later call for the same index replaces the
    /// earlier value.
    /// </summary>
    private Dictionary<int, bool> m_ObjTrackModQueue = new Dictionary<int, bool>();
    /// <summary>
    /// Applies queued changes in a fixed order: all detections, then all losses, then the decision
    /// between AR mode and the center view. Running detections first means an object that is
    /// reacquired is handled before visibility is decided.
    /// </summary>
    public void ProcessModify()
    {
        if (m_StopProcess)
        {
            m_ObjTrackModQueue.Clear();
            return;
        }

        foreach (KeyValuePair<int, bool> key_value in m_ObjTrackModQueue)
        {
            if (key_value.Value)
            {
                m_DetectedIndexSet.Add(key_value.Key);
                m_ConnectedObjScript[key_value.Key].SetVisble(true);
                // If the centered object is tracked again, it goes back under the AR root and the
                // center camera turns off.
                if (key_value.Key == m_CenterObjIndex)
                {
                    m_CenterCam.gameObject.SetActive(false);
                    m_ConnectedObjScript[key_value.Key].ConnectToARRoot();
                    m_CenterCamScript.DisableEvent();
                    bNeedClearEvent = true;
                }
                if (m_ConnectedObjScript[key_value.Key].m_CenterScreen)
                {
                    m_LastDetectIndex = key_value.Key;
                }
            }
        }
        foreach (KeyValuePair<int, bool> key_value in m_ObjTrackModQueue)
        {
            if (!key_value.Value)
            {
                m_DetectedIndexSet.Remove(key_value.Key);
                // A lost object stays visible only if it is the last center-screen detection,
                // which keeps it as the center-view candidate.
                if (key_value.Key != m_LastDetectIndex || (!m_ConnectedObjScript[key_value.Key].m_CenterScreen))
                {
                    m_ConnectedObjScript[key_value.Key].SetVisble(false);
                }

                
            }
        }

        // Any tracked object ends the center view: the centered object is reattached, and hidden
        // if it is not tracked itself.
        if (m_DetectedIndexSet.Count > 0)
        {

            if (m_CenterObjIndex >= 0)
            {
                if (!m_DetectedIndexSet.Contains(m_CenterObjIndex))
                {
                    m_ConnectedObjScript[m_CenterObjIndex].ConnectToARRoot();
                    m_ConnectedObjScript[m_CenterObjIndex].SetVisble(false);
                }

                m_CenterCam.gameObject.SetActive(false);
                m_CenterCamScript.DisableEvent();
                bNeedClearEvent = true;
                m_CenterObjIndex = -1;

                SetWorldCenter(false);
                HideInteractiveButton();
            }

            if(m_LastDetectIndex >=0)
            {
                // Hides the last detected object when it is not tracked now, since AR objects are
                // on screen.
                if (!m_DetectedIndexSet.Contains(m_LastDetectIndex))
                {
                    m_ConnectedObjScript[m_LastDetectIndex].SetVisble(false);
                }
            }
        }
        else
        {
            if (m_LastDetectIndex >= 0)
            {
                // With nothing tracked and no center object yet, the last detected object is moved
                // under m_CenterObjRoot and the center camera is turned on.
                if (m_CenterObjIndex < 0)  //asign as center obj when last detected index exists and there's no other model is displayed on ar
                {
                    m_CenterCam.gameObject.SetActive(true);
                    m_CenterObjIndex = m_LastDetectIndex;

                    m_ConnectedObjScript[m_LastDetectIndex].ConnectToCenterObj(m_CenterObjRoot);
                    m_ConnectedObjScript[m_LastDetectIndex].SetVisble(true);

                    // The object supplies its own near, far, tilt, distance and view values; when
                    // GetCenterCamVars returns false, the camera falls back to its defaults.
                    if (!m_ConnectedObjScript[m_LastDetectIndex].GetCenterCamVars(ref m_CenterCamScript.m_Center_Near_Current, ref m_CenterCamScript.m_Center_Far_Current,
                    ref m_CenterCamScript.m_TiltLimit_Current, ref m_CenterCamScript.m_DistanceLimit_Current, ref m_CenterCamScript.m_DefaultViewVar_Current))
                    {
                        m_CenterCamScript.SetDefualtViewVars();
                    }

                    m_CenterCamScript.EnableEvent();
                    bNeedClearEvent = true;

                    SetWorldCenter(true);

                    // The UI receives the id of the object that was just centered.
                    _imageClick.objID = GetObjCaoZuoID();
                    m_arObjUI._dortavikObjID = _imageClick.objID;
                    m_arObjUI.DisPlayButton(m_arObjUI._dortavikObjID);
                }
            }
        }


        m_ObjTrackModQueue.Clear();
    }

    /// <summary>
    /// Prefers m_LastDetectIndex if it is tracked. Otherwise it returns the last index the HashSet
    /// yields, for example 3 from {1, 3} when 0 is not tracked. With nothing tracked, it returns
    /// m_LastDetectIndex, which may be -1.
    /// </summary>
    private int GetLastDispModel()
    {
        
        if (m_DetectedIndexSet.Count > 0)
        {
            if (m_DetectedIndexSet.Contains(m_LastDetectIndex))
                return m_LastDetectIndex;
            else
            {
                int lastIndex = -1;
                foreach (int index in m_DetectedIndexSet)
                    lastIndex = index;
                return lastIndex;
            }
        }
        return m_LastDetectIndex;

    }

    public void SetObjTrackModify(int index, bool bDetected)
    {
        // Locks the queue for writers. A detection and a loss for the same index before
        // ProcessModify runs leave only the loss.
        lock(m_ObjTrackModQueue)
        {
            if (m_ObjTrackModQueue.ContainsKey(index))
            {
                m_ObjTrackModQueue[index] = bDetected;
            }
            else
            {
                m_ObjTrackModQueue.Add(index, bDetected);
            }
        }
    }
    /// <summary>
    /// Closes the locale panel after a 0.3 second delay, reloads the info and commentary text, then
    /// replays the commentary.
    /// </summary>
    public void OnLocaleChange()
    {
        m_InfoPanelManager.HasLocaleContent(Singleton<Toolbox>.Instance.GetLocale());

        StartCoroutine(LateCloseLocalePanel());
        m_InfoPanelManager.ChangeLocale();
        m_CommentaryManager.ChangeLocale();
        m_CommentaryManager.ReplaySound(true);
    }
    public void ChangeLocale(int newLocale)
    {
        Singleton<Toolbox>.Instance.SetLocale(newLocale);
        OnLocaleChange();
    }
    public int OpenInfoPanel()
    {
        // Opens the panel if it is not set to auto-close or if it has content; otherwise it shows
        // a notice and returns 0.
        if(!m_InfoPanelManager.m_AutoClose || m_InfoPanelManager.HasContent())
            return m_PanelManager.ShowPanel(m_ARInfoPanelIndex, true);

        SetNotifyMsg("请扫描卡片！");
        return 0;
    }
    public int CloseInfoPanel()
    {
        return m_PanelManager.HidePanel(m_ARInfoPanelIndex);
    }
    public bool IsInfoPanelOpened()
    {
        // Only a result above 1 counts as opened.
        return m_PanelManager.IsPanelShow(m_ARInfoPanelIndex)>1;
    }
    public void AttachInfoPanel(ARObjInfoPanel panel)
    {
         m_InfoPanelManager.SetSource(panel);
        
    }
    public void DetachInfoPanel(ARObjInfoPanel panel)
    {
        // The panel closes only when UnsetSource returns true.
        if (m_InfoPanelManager.UnsetSource(panel))
        {
            CloseInfoPanel();
        }
    }
    public void AttachCommVoice(ARObjCommentaryClass voiceclass)
    {
        m_CommentaryManager.SetSoundSource(voiceclass);

        // Keeps global volume at zero when a new voice source arrives while muted.
        if (isMute)
        {
            AudioListener.volume = 0;
        }
    }
    public void DetachCommVoice(ARObjCommentaryClass voiceclass)
    {
        m_CommentaryManager.UnsetSoundSource(voiceclass);
    }
    public void ReplayCommVoice()
    {
        if(!m_CommentaryManager.ReplaySound(true))
        {
            SetNotifyMsg("请扫描卡片！");
        }
    }
    public void PlayIntroParticleEff(int index, GameObject rootObj)
    {
        m_IntroParticleManager.PlayParticleEff(index, rootObj);
    }
    public void RefreshCamSpeed()
    {
        m_CenterCamScript.SetSpeedVar(Singleton<Toolbox>.Instance.m_PanSpeed, Singleton<Toolbox>.Instance.m_TiltSpeed, Singleton<Toolbox>.Instance.m_DistSpeed);
        m_ARTouchProcessor.SetRotateSpeed(Singleton<Toolbox>.Instance.m_PanSpeed);
    }

    public int CloseLocalePanel()
    {
        return m_PanelManager.HidePanel(m_LocaleChangePanelIndex);
    }

    public void SetNotifyMsg(string Str)
    {
        m_NotifyManager.PutString(Str);
    }

    IEnumerator LateCloseLocalePanel()
    {
        yield return new WaitForSeconds(0.3f);
        CloseLocalePanel();
    }

    public void ChangeCamera()
    {
        // Tracking is restarted later only if it was active before, as StopTracking reports.
        bool trackingActive = StopTracking();

        // Stops the camera and de-initializes it
        CameraDevice.Instance.Stop();
        CameraDevice.Instance.Deinit();

        // Initialize the camera with the chosen
        // settings:
        if (Singleton<Toolbox>.Instance.m_bBackCamera)
        {
            // When the flag is true the front camera is opened, and the flag is flipped at the
            // end, so it tracks which camera is now in use.
            CameraDevice.Instance.Init(CameraDevice.CameraDirection.CAMERA_FRONT);
        }
        else
        {
            CameraDevice.Instance.Init(CameraDevice.CameraDirection.CAMERA_BACK);
        }

        // Starts the camera again:
        CameraDevice.Instance.Start();

        // Restart Image Tracker if needed:
        if (trackingActive)
            RestartTracking();

        if (Application.platform == RuntimePlatform.Android)
        {
            // Restart Vuforia
            GameObject.Find("ARCamera").GetComponent<VuforiaBehaviour>().enabled = false;
            GameObject.Find("ARCamera").GetComponent<VuforiaBehaviour>().enabled = true;
        }

        Singleton<Toolbox>.Instance.m_bBackCamera = !Singleton<Toolbox>.Instance.m_bBackCamera;
        StartCoroutine(SetCamFocusMode());
    }

    private bool RestartTracking()
    {
        bool result = false;

        ObjectTracker tracker = TrackerManager.Instance.GetTracker<ObjectTracker>();

        // Starts the tracker only if it exists and is idle, and returns Start's result; otherwise
        // it returns false.
        if (tracker != null && !tracker.IsActive)
        {
            result = tracker.Start();
        }

        return result;
    }

    private bool StopTracking()
    {
        bool result = false;

        ObjectTracker tracker = TrackerManager.Instance.GetTracker<ObjectTracker>();

        // Returns true only if it stopped a tracker that was running.
        if (tracker != null && tracker.IsActive)
        {
            tracker.Stop();
            result = true;
        }

        return result;
    }

    /// <summary>
    /// These three act only on the last detected object and do nothing while m_LastDetectIndex is
    /// -1.
    /// </summary>
    public void StopARAudio()
    {
        if (m_LastDetectIndex >= 0)
            m_ConnectedObjScript[m_LastDetectIndex].StopAudioAtInteract();
    }
    public void HideARObj()
    {
        if (m_LastDetectIndex >= 0)
            m_ConnectedObjScript[m_LastDetectIndex].HideARObj();
    }
    public void DisplayARObj()
    {
        if (m_LastDetectIndex >= 0)
            m_ConnectedObjScript[m_LastDetectIndex].DisplayARObj();
    }

    public int GetObjCaoZuoID()
    {
        if (m_LastDetectIndex >= 0)
            return m_ConnectedObjScript[m_LastDetectIndex].GetObjCaoZuoPanelID();
        // -1 means there is no last detected object.
        return -1;
    }

    private void HideInteractiveButton()
    {
        m_arObjUI.HideInteractBtn();
    }


    /// <summary>
    /// Global mute state shared by the two voice handlers and AttachCommVoice.
    /// </summary>
    private bool isMute = false;
    private void StopARVoive()
    {

        // ReplaySound(true) is also the test for a loaded commentary source; without one, only the
        // notice is shown.
        if (!m_CommentaryManager.ReplaySound(true))
        {
            SetNotifyMsg("请扫描卡片！");
        }
        else
        {
            if (!isMute)
            {
                // Stops the object's audio, sets volume to zero, and swaps the buttons: -200 moves
                // a button out of view and -18 shows it.
                StopARAudio();
                AudioListener.volume = 0;
                voiceButton.transform.localPosition = new Vector3(voiceButton.transform.localPosition.x, -200f, voiceButton.transform.localPosition.z);
                stopVoiceButton.transform.localPosition = new Vector3(stopVoiceButton.transform.localPosition.x, -18f, stopVoiceButton.transform.localPosition.z);
                isMute = true;
            }
        }   
    }
    private void ReplayARVoice()
    {

        // Does nothing unless muted. Otherwise it replays the commentary, restores volume to 1 and
        // swaps the buttons back.
        if (isMute)
        {
            ReplayCommVoice();
            AudioListener.volume = 1;
            voiceButton.transform.localPosition = new Vector3(voiceButton.transform.localPosition.x, -18.4f, voiceButton.transform.localPosition.z);
            stopVoiceButton.transform.localPosition = new Vector3(stopVoiceButton.transform.localPosition.x, -200f, stopVoiceButton.transform.localPosition.z);
            isMute = false;
        }
            
    }

 
}
