/*
 * Shows the info page of the currently selected ARObjInfoPanel inside a UI panel that slides or
 * fades in and out, and lets one touch scroll that page vertically. Start sizes a render texture
 * to the panel image and fills it with a blank page through m_CombineMat. After that, SetSource,
 * ChangeLocale, RefreshPage and RollingPage have the current source render its page into that
 * texture and its title into the title image. OpenPanel and ClosePanel run fade coroutines guarded
 * by m_bShow and m_bInTransit. An instant open or close requested mid-transition cancels the
 * coroutine and is queued in m_AfterAction, which runs once the coroutine has set its end state.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;

public class ARInfoPanelManager : MutexPanelBase
{
    /// <summary>
    /// Passed to GetRollPos with the current locale on every render; this class uses it for nothing
    /// else.
    /// </summary>
    public int m_DefaultLocale;
    public Vector2 m_DisOfBtnAndPanel = new Vector2 (0.0f, 0.0f);

    public int m_MutexGroup;
    public Texture2D m_FrameTex;
    public Texture2D m_InnerMask;
    public Texture2D m_BlankTex;
    /// <summary>
    /// Page parameters sent to m_CombineMat as _PageProperties; CreateBlankPage zeroes z before its
    /// blit, and GetRollPage receives the field by reference and may change it.
    /// </summary>
    public Vector4 m_Properties;
    public Material m_CombineMat;

    public bool m_AutoClose;
    public GameObject m_InfoBg;
    public Image m_InfoTitleImg;
    public Button m_MoveBtn;

    public float m_FadeTime;
    public float m_FadeTimeFirst;
    public AnimationCurve m_FadeCurveFirst;
    public AnimationCurve m_MovingCurve;
    /// <summary>
    /// 0 slides from m_HidePos to m_MiddlePos over m_FadeTimeFirst, then to m_ShowPos over
    /// m_FadeTime. Otherwise phase one fades alpha and phase two slides. ClosePanelInstant_Core and
    /// the fade-out end only zero alpha when the value is exactly 1.
    /// </summary>
    public int m_AnimType = 0;
    public Vector2 m_MiddlePos;
    /// <summary>
    /// Captured in Awake: the panel's authored position for type 0, or m_MiddlePos for the other
    /// type.
    /// </summary>
    private Vector2 m_HidePos;
    public Vector2 m_ShowPos;
    private Texture2D m_InfoTitleTex;
    /// <summary>
    /// Owned by this component: it is destroyed before Start recreates it and again in OnDestroy.
    /// </summary>
    private RenderTexture m_RT;
    /// <summary>
    /// Local rect of m_ImgPanel; its size sets the render texture resolution, and its height turns
    /// drag pixels into page-offset units.
    /// </summary>
    private Rect m_RTRect;

    public RawImage m_ImgPanel;
    /// <summary>
    /// Screen rectangle of the panel at its shown position, built in GetTouchRect and used to test
    /// every touch position.
    /// </summary>
    private Rect m_TouchRect = new Rect();
    /// <summary>
    /// Dictionary key of the touch that is scrolling the page, or -1 when no touch is tracked.
    /// </summary>
    private int m_PointID = -1;
    /// <summary>
    /// Last position of the tracked touch; each scroll step measures its delta from here.
    /// </summary>
    private Vector2 m_PointPos;
    private float m_StartTime;
    /// <summary>
    /// Holds the target state: a fade-in sets it true at its start and a fade-out sets it false at
    /// its start, before either has finished.
    /// </summary>
    private bool m_bShow = false;
    /// <summary>
    /// True only while a fade coroutine is running; the open and close calls and the touch handlers
    /// all branch on it.
    /// </summary>
    private bool m_bInTransit = false;
    private int m_CurrentLocale = -1;
    /// <summary>
    /// Instant open or close queued during a transition; the coroutine calls it once and then
    /// clears it.
    /// </summary>
    private Action m_AfterAction;
    /// <summary>
    /// Makes the running fade loop exit early; the two _Core methods clear it again.
    /// </summary>
    private bool m_bCancelCoroutine;
    private ARObjInfoPanel m_CurrentPanel;
    /// <summary>
    /// Accumulated vertical scroll in panel heights. It is passed by reference to GetRollPos, which
    /// may adjust it, and is reset to 0 on a new source, a locale change and after a fade-out.
    /// </summary>
    private float m_PageOffset;

    /// <summary>
    /// Records the hidden position before anything moves the panel. For the fading type it also
    /// zeroes alpha and moves the panel to m_MiddlePos, so m_HidePos equals m_MiddlePos there.
    /// </summary>
    private void Awake ()
    {
        Vector3 panelPos;
        if (m_AnimType == 0)
        {
            panelPos = m_InfoBg.GetComponent<RectTransform>().localPosition;
            m_HidePos = new Vector2(panelPos.x, panelPos.y);
        }
        else
        {
            m_InfoBg.GetComponent<CanvasGroup>().alpha = 0.0f;
            panelPos = m_InfoBg.GetComponent<RectTransform>().localPosition;
            panelPos.x = m_MiddlePos.x;
            panelPos.y = m_MiddlePos.y;
            m_InfoBg.GetComponent<RectTransform>().localPosition = panelPos;
            m_HidePos = new Vector2(panelPos.x, panelPos.y);
        }
    }

    private void Start ()
    {
        // Frame and inner mask are bound once here; only the page textures change on later
        // renders.
        m_CombineMat.SetTexture("_FrameTex", m_FrameTex);
        m_CombineMat.SetTexture("_InnerTex", m_InnerMask);

        // Must come before the render texture is made, because it fills m_RTRect, whose size the
        // texture takes.
        GetTouchRect();

        if (m_RT != null)
        {
            DestroyImmediate(m_RT);
            m_RT = null;
        }

        // Size is truncated and no depth buffer is requested, e.g. an image rect of 512.7 x 300.2
        // gives a 512 x 300 texture.
        m_RT = new RenderTexture( Mathf.FloorToInt(m_RTRect.width),
                                  Mathf.FloorToInt(m_RTRect.height),
                                  0,
                                  RenderTextureFormat.ARGB32);
        CreateBlankPage();
        CreateBlankTitle();
        // The RawImage shows m_RT directly, so later blits into m_RT update the panel without
        // reassigning the texture.
        m_ImgPanel.texture = m_RT;

        // GetTouchRect moved the panel to the show position, so the panel is put back at the
        // hidden position here.
        ClosePanelInstant_Core();
        // Stored so that ChangeLocale re-renders only when the locale differs from this value.
        m_CurrentLocale = Toolbox.Instance.GetLocale();
    }

    void OnDestroy ()
    {
        if (m_RT != null)
        {
            DestroyImmediate(m_RT);
            m_RT = null;
        }
    }

    /// <summary>
    /// Puts the blank texture in both page slots with m_Properties.z cleared, then blits through
    /// the combine material, so m_RT shows an empty page with frame and mask applied. The cleared z
    /// stays in the field.
    /// </summary>
    private void CreateBlankPage()
    {
        m_CombineMat.SetTexture("_PageTex1", m_BlankTex);
        m_CombineMat.SetTexture("_PageTex2", m_BlankTex);
        m_Properties.z = 0.0f;
        m_CombineMat.SetVector("_PageProperties", m_Properties);

        Graphics.Blit(m_BlankTex, m_RT, m_CombineMat);
    }

    /// <summary>
    /// Builds a new sprite covering the whole blank texture, pivot centred, on each call.
    /// </summary>
    private void CreateBlankTitle()
    {
        m_InfoTitleImg.sprite = Sprite.Create(m_BlankTex,
            new Rect(0.0f, 0.0f, m_BlankTex.width, m_BlankTex.height), new Vector2(0.5f, 0.5f));
    }

    public override int GetMutexGroup()
    {
        return m_MutexGroup;
    }

    /// <summary>
    /// Renders the current page, snaps the panel to the shown position at full alpha and drops any
    /// tracked touch. It clears both flags so later calls see a settled, shown panel.
    /// </summary>
    private void OpenPanelInstant_Core ()
    {
        RefreshPage();
        m_InfoBg.GetComponent<RectTransform>().localPosition = new Vector3(m_ShowPos.x, m_ShowPos.y, 0.0f);
        m_InfoBg.GetComponent<CanvasGroup>().alpha = 1.0f;
        ResetPoint();
        m_bInTransit = false;
        m_bShow = true;
        m_bCancelCoroutine = false;
    }

    /// <summary>
    /// In a transition the running coroutine is told to stop, and this open runs after the
    /// coroutine's own end state, overriding it. When settled, it only acts if the panel is hidden.
    /// </summary>
    public override void OpenPanelInstant ()
    {
        if (m_bInTransit)
        {
            m_bCancelCoroutine = true;
            m_AfterAction = OpenPanelInstant_Core;
        }
        else
        {
            if (m_bShow == false)
            {
                OpenPanelInstant_Core();
            }
        }
    }

    /// <summary>
    /// Returns false only when hidden with a transition running (a fade-out). When already shown,
    /// including during a fade-in, it returns true and starts nothing.
    /// </summary>
    public override bool OpenPanel ()
    {
        if (m_bShow == false)
        {
            if (m_bInTransit == true)
            {
                return false;
            }

            RefreshPage();
            StartCoroutine(FadeinCoroutine());
        }
        return true;
    }

    /// <summary>
    /// Type 0 hides by position alone; the fading type also needs alpha 0 because its hidden
    /// position is m_MiddlePos, inside the visible area.
    /// </summary>
    private void ClosePanelInstant_Core()
    {
        RectTransform rectTrans = m_InfoBg.GetComponent<RectTransform>();
        rectTrans.localPosition = new Vector3(m_HidePos.x, m_HidePos.y, 0.0f);
        if (m_AnimType == 1)
        {
            rectTrans.GetComponent<CanvasGroup>().alpha = 0.0f;
        }
        m_bInTransit = false;
        m_bShow = false;
        m_bCancelCoroutine = false;
    }

    /// <summary>
    /// Mirror of OpenPanelInstant: queued behind a running transition, otherwise acting only when
    /// the panel is shown.
    /// </summary>
    public override void ClosePanelInstant ()
    {
        if (m_bInTransit)
        {
            m_bCancelCoroutine = true;
            m_AfterAction = ClosePanelInstant_Core;
        }
        else
        {
            if (m_bShow == true)
            {
                ClosePanelInstant_Core();
            }
        }
    }

    /// <summary>
    /// Returns false only when shown with a transition running (a fade-in). It starts a fade-out
    /// only from the settled shown state.
    /// </summary>
    public override bool ClosePanel ()
    {
        if (m_bShow == true)
        {
            if(m_bInTransit == true)
            {
                return false;
            }

            StartCoroutine(FadeoutCoroutine());
        }
        return true;
    }

    /// <summary>
    /// Re-renders page and title only when the locale changed, and scrolls back to the top. With no
    /// source, m_CurrentLocale is left unchanged, so the next call compares against the old value
    /// again.
    /// </summary>
    public void ChangeLocale()
    {
        int locale = Toolbox.Instance.GetLocale();
        if (locale == m_CurrentLocale)
        {
            return;
        }

        m_PageOffset = 0.0f;
        if (m_CurrentPanel != null)
        {
            m_CurrentLocale = locale;
            int pagePos = m_CurrentPanel.GetRollPos(m_CurrentLocale, ref m_PageOffset, m_DefaultLocale);
            m_CurrentPanel.GetRollPage(pagePos, m_PageOffset, ref m_RT, ref m_CombineMat, m_BlankTex, ref m_Properties, ref m_InfoTitleTex);
            m_CurrentPanel.GetRollTitle(pagePos, m_BlankTex, m_InfoTitleTex, ref m_InfoTitleImg);
        }
    }

    /// <summary>
    /// Null clears the source, draws the blank page unless m_AutoClose is set, and returns false. A
    /// panel with the current m_ID returns true without re-rendering, which keeps the scroll
    /// offset. Any other panel starts at offset 0 in the stored m_CurrentLocale, which is not
    /// re-read here.
    /// </summary>
    public bool SetSource(ARObjInfoPanel panel)
    {
        if (panel == null)
        {
            m_PageOffset = 0.0f;
            m_CurrentPanel = null;

            if (m_AutoClose == false)
            {
                RefreshPage();
            }
			return false;
        }
        else
        {
            if (m_CurrentPanel != null)
            {
                if (m_CurrentPanel.m_ID == panel.m_ID)
                {
                    return true;
                }
            }

            m_PageOffset = 0.0f;
            m_CurrentPanel = panel;
            int pagePos = m_CurrentPanel.GetRollPos(m_CurrentLocale, ref m_PageOffset, m_DefaultLocale);
            m_CurrentPanel.GetRollPage(pagePos, m_PageOffset, ref m_RT, ref m_CombineMat, m_BlankTex, ref m_Properties, ref m_InfoTitleTex);
            m_CurrentPanel.GetRollTitle(pagePos, m_BlankTex, m_InfoTitleTex, ref m_InfoTitleImg);
			return true;
        }
    }

    /// <summary>
    /// Clears the source only when the given panel matches the current one by m_ID; the argument's
    /// m_ID is read, so it must not be null while a source is set.
    /// </summary>
    public bool UnsetSource(ARObjInfoPanel panel)
    {
        if (m_CurrentPanel != null && m_CurrentPanel.m_ID == panel.m_ID)
        {
            SetSource (null);
            return true;
        }
        return false;
    }

    /// <summary>
    /// Re-reads the locale and renders page and title at the current m_PageOffset, or the blank
    /// page and title when there is no source.
    /// </summary>
    private void RefreshPage ()
    {
        if (m_CurrentPanel != null)
        {
            m_CurrentLocale = Toolbox.Instance.GetLocale();
            int pagePos = m_CurrentPanel.GetRollPos(m_CurrentLocale, ref m_PageOffset, m_DefaultLocale);
            m_CurrentPanel.GetRollPage(pagePos, m_PageOffset, ref m_RT, ref m_CombineMat, m_BlankTex, ref m_Properties, ref m_InfoTitleTex);
            m_CurrentPanel.GetRollTitle(pagePos, m_BlankTex, m_InfoTitleTex, ref m_InfoTitleImg);
        }
        else
        {
            CreateBlankPage();
            CreateBlankTitle();
        }
    }

    /// <summary>
    /// Same as RefreshPage for the page only; the title is left alone while dragging.
    /// </summary>
    private void RefreshRolling ()
    {
        if (m_CurrentPanel != null)
        {
            m_CurrentLocale = Toolbox.Instance.GetLocale();
            int pagePos = m_CurrentPanel.GetRollPos(m_CurrentLocale, ref m_PageOffset, m_DefaultLocale);
            m_CurrentPanel.GetRollPage(pagePos, m_PageOffset, ref m_RT, ref m_CombineMat, m_BlankTex, ref m_Properties, ref m_InfoTitleTex);
        }
    }

    /// <summary>
    /// Linear interpolation: ratio 0 gives start and 1 gives end, and curve values outside 0..1
    /// extrapolate, e.g. start 10, end 20, ratio 1.2 gives 22.
    /// </summary>
    private float ComputeValue (float start, float end, float ratio)
    {
        return start + ratio * (end - start);
    }

    /// <summary>
    /// Runs two phases, m_FadeTimeFirst then m_FadeTime, each driven by its own curve with a ratio
    /// going 0 to 1. A zero-length phase is skipped by the time tests, so it is never divided by.
    /// The loop also ends on cancellation, and the end state below is applied either way.
    /// </summary>
    private IEnumerator FadeinCoroutine ()
    {
        m_bShow = true;
        m_bInTransit = true;

        RectTransform recttran = m_InfoBg.GetComponent<RectTransform>();
        m_StartTime = Time.time;
        float ratio = 0.0f;
        float curvevalue = 0.0f;
        while (Time.time < m_StartTime + m_FadeTime + m_FadeTimeFirst && m_bCancelCoroutine == false)
        {
            if (m_AnimType == 0)
            {
                if (Time.time < m_StartTime + m_FadeTimeFirst)
                {
                    ratio = (Time.time - m_StartTime) / m_FadeTimeFirst;
                    curvevalue = m_FadeCurveFirst.Evaluate(ratio);
                    recttran.localPosition = new Vector3(ComputeValue(m_HidePos.x, m_MiddlePos.x, curvevalue),
                                                         ComputeValue(m_HidePos.y, m_MiddlePos.y, curvevalue),
                                                         0.0f);
                }
                else
                {
                    // E.g. m_FadeTimeFirst 0.2 and m_FadeTime 0.5: at 0.45 s after start, ratio =
                    // (0.45 - 0.2) / 0.5 = 0.5 of the moving curve.
                    ratio = (Time.time - m_StartTime - m_FadeTimeFirst) / m_FadeTime;
                    curvevalue = m_MovingCurve.Evaluate(ratio);
                    recttran.localPosition = new Vector3(ComputeValue(m_MiddlePos.x, m_ShowPos.x, curvevalue),
                                                         ComputeValue(m_MiddlePos.y, m_ShowPos.y, curvevalue),
                                                         0.0f);
                }
            }
            else
            {
                if (Time.time < m_StartTime + m_FadeTimeFirst)
                {
                    ratio = (Time.time - m_StartTime) / m_FadeTimeFirst;
                    curvevalue = m_FadeCurveFirst.Evaluate(ratio);
                    recttran.GetComponent<CanvasGroup>().alpha = curvevalue;
                }
                else
                {
                    // Forces full alpha in phase two, since phase one's last frame may have left
                    // it below 1.
                    recttran.GetComponent<CanvasGroup>().alpha = 1.0f;
                    ratio = (Time.time - m_StartTime - m_FadeTimeFirst) / m_FadeTime;
                    curvevalue = m_MovingCurve.Evaluate(ratio);
                    recttran.localPosition = new Vector3(ComputeValue(m_HidePos.x, m_ShowPos.x, curvevalue),
                                                         ComputeValue(m_HidePos.y, m_ShowPos.y, curvevalue),
                                                         0.0f);
                }
            }
            // Waits one frame per step.
            yield return 0;
        }

        ratio = 1.0f;
        // Snaps exactly to the shown state, even after a cancel; a queued m_AfterAction below may
        // then replace it, e.g. a queued close sends the panel straight back to hidden.
        recttran.localPosition = new Vector3(m_ShowPos.x, m_ShowPos.y, 0.0f);
        recttran.GetComponent<CanvasGroup>().alpha = 1.0f;
        ResetPoint();
        m_bInTransit = false;

        if (m_AfterAction != null)
        {
            m_AfterAction ();
            m_AfterAction = null;
        }
    }

    /// <summary>
    /// Plays the fade-in backwards: first m_FadeTime on the moving curve with ratio going 1 to 0,
    /// then m_FadeTimeFirst on the first curve. The tracked touch is dropped at once because
    /// touches are not processed during transit.
    /// </summary>
    private IEnumerator FadeoutCoroutine ()
    {
        m_bShow = false;
        m_bInTransit = true;

        ResetPoint();
        RectTransform recttran = m_InfoBg.GetComponent<RectTransform>();
        m_StartTime = Time.time;
        float ratio = 0.0f;
        float curvevalue = 0.0f;
        while (Time.time < m_StartTime + m_FadeTime + m_FadeTimeFirst && m_bCancelCoroutine == false)
        {
            if (m_AnimType == 0)
            {
                if (Time.time - m_StartTime > m_FadeTime)
                {
                    recttran.localPosition = new Vector3 (m_MiddlePos.x, m_MiddlePos.y, recttran.localPosition.z);
                    // E.g. m_FadeTime 0.5 and m_FadeTimeFirst 0.2: at 0.6 s, ratio = 1 - (0.6 -
                    // 0.5) / 0.2 = 0.5.
                    ratio = (Time.time - m_StartTime - m_FadeTime) / m_FadeTimeFirst;
                    ratio = 1.0f - ratio;
                    curvevalue = m_FadeCurveFirst.Evaluate(ratio);
                    recttran.localPosition = new Vector3(ComputeValue(m_HidePos.x, m_MiddlePos.x, curvevalue),
                                                         ComputeValue(m_HidePos.y, m_MiddlePos.y, curvevalue),
                                                         0.0f);
                }
                else
                {
                    ratio = (Time.time - m_StartTime) / m_FadeTime;
                    ratio = 1.0f - ratio;
                    curvevalue = m_MovingCurve.Evaluate(ratio);
                    recttran.localPosition = new Vector3(ComputeValue(m_MiddlePos.x, m_ShowPos.x, curvevalue),
                                                         ComputeValue(m_MiddlePos.y, m_ShowPos.y, curvevalue),
                                                         0.0f);
                }
            }
            else
            {
                if (Time.time - m_StartTime > m_FadeTime)
                {
                    // The fading type returns to its hidden position before fading alpha out in
                    // place.
                    recttran.localPosition = new Vector3 (m_HidePos.x, m_HidePos.y, recttran.localPosition.z);
                    ratio = (Time.time - m_StartTime - m_FadeTime) / m_FadeTimeFirst;
                    ratio = 1.0f - ratio;
                    curvevalue = m_FadeCurveFirst.Evaluate(ratio);
                    recttran.GetComponent<CanvasGroup>().alpha = curvevalue;
                }
                else
                {
                    ratio = (Time.time - m_StartTime) / m_FadeTime;
                    ratio = 1.0f - ratio;
                    curvevalue = m_MovingCurve.Evaluate(ratio);
                    recttran.localPosition = new Vector3(ComputeValue(m_HidePos.x, m_ShowPos.x, curvevalue),
                                                         ComputeValue(m_HidePos.y, m_ShowPos.y, curvevalue),
                                                         0.0f);
                }
            }
            yield return 0;
        }

        ratio = 1.0f;
        // Keeps the current z, unlike ClosePanelInstant_Core, which sets z to 0.
        recttran.localPosition = new Vector3 (m_HidePos.x, m_HidePos.y, recttran.localPosition.z);
        if (m_AnimType == 1)
        {
            recttran.GetComponent<CanvasGroup>().alpha = 0.0f;
        }
        // Next open renders from the top, because RefreshPage uses this offset.
        m_PageOffset = 0.0f;
        m_bInTransit = false;

        if (m_AfterAction != null)
        {
            m_AfterAction ();
            m_AfterAction = null;
        }
    }
    /// <summary>
    /// After this, scrolling needs a fresh touch that is down or moving inside the panel rect.
    /// </summary>
    private void ResetPoint()
    {
        m_PointID = -1;
    }

    /// <summary>
    /// Returns -1 when the panel is fully hidden and idle. Otherwise it applies the same blocking
    /// as ProcessTouchEvent without scrolling.
    /// </summary>
    public override int CumulateBlockedTouchEvent(ref Dictionary<int, MyTouchEvent> pointEvents, ref Dictionary<int, MyTouchEvent.POINTER_EVENT_TYPE> exceptPoint)
    {
        if (m_bShow == false && m_bInTransit == false)
        {
            return -1;
        }

        return PostProcessEvents(ref pointEvents, ref exceptPoint);
    }

    /// <summary>
    /// Returns 0 when hidden and idle. Scrolling happens only when shown and settled, while
    /// blocking still applies during transitions.
    /// </summary>
    public override int ProcessTouchEvent(ref Dictionary<int, MyTouchEvent> pointEvents, ref Dictionary<int, MyTouchEvent.POINTER_EVENT_TYPE> exceptPoint)
    {
        if (m_bShow == false && m_bInTransit == false)
        {
            return 0;
        }

        if (m_bInTransit == false)
        {
            ProcessTouchEvent_Inner(ref pointEvents);
        }

        return PostProcessEvents(ref pointEvents, ref exceptPoint);
    }

    /// <summary>
    /// With m_InterruptTouch set it returns 1 and adds nothing. Otherwise, with m_BlockTouch set,
    /// each touch inside m_TouchRect is added to exceptPoint once, and an entry already there keeps
    /// its event type.
    /// </summary>
    private int PostProcessEvents (ref Dictionary<int, MyTouchEvent> pointEvents, ref Dictionary<int, MyTouchEvent.POINTER_EVENT_TYPE> exceptPoint)
    {
        if (m_InterruptTouch == true)
        {
            return 1;
        }

        if (m_BlockTouch == true)
        {
            foreach (KeyValuePair<int, MyTouchEvent> point in pointEvents)
            {
                if (m_TouchRect.Contains(point.Value.Position) && exceptPoint.ContainsKey(point.Key) == false)
                {
                    exceptPoint.Add(point.Key, point.Value.PointerEvent);
                }
            }
        }

        return 0;
    }

    /// <summary>
    /// Keeps one tracked touch. A move inside the rect scrolls, and another non-click, non-up event
    /// inside the rect only re-anchors. Leaving the rect, clicking, lifting or vanishing from the
    /// dictionary releases it.
    /// </summary>
    private void ProcessTouchEvent_Inner (ref Dictionary<int, MyTouchEvent> pointEvents)
    {
        if (m_PointID >= 0)
        {
            if (pointEvents.ContainsKey(m_PointID))
            {
                MyTouchEvent _point = pointEvents[m_PointID];
                if (m_TouchRect.Contains(_point.Position)
                  && _point.PointerEvent != MyTouchEvent.POINTER_EVENT_TYPE.PT_CLICK
                  && _point.PointerEvent != MyTouchEvent.POINTER_EVENT_TYPE.PT_UP)
                {
                    if (_point.PointerEvent == MyTouchEvent.POINTER_EVENT_TYPE.PT_MOVE)
                    {
                        RollingPage(_point.Position);
                    }
                    else
                    {
                        m_PointPos = _point.Position;
                    }
                }
                else
                {
                    m_PointID = -1;
                }
            }
            else
            {
                m_PointID = -1;
            }
        }

        // Runs in the same call after a release, so another touch can take over at once; the first
        // down or move inside the rect, in dictionary order, wins.
        if (m_PointID < 0)
        {
            foreach (KeyValuePair<int, MyTouchEvent> point in pointEvents)
            {
                if (m_TouchRect.Contains(point.Value.Position) && 
                   (point.Value.PointerEvent == MyTouchEvent.POINTER_EVENT_TYPE.PT_DOWN || point.Value.PointerEvent == MyTouchEvent.POINTER_EVENT_TYPE.PT_MOVE))
                {
                    m_PointID = point.Key;
                    m_PointPos = point.Value.Position;
                    break;
                }
            }
        }
    }

    void RollingPage (Vector2 pointerPos)
    {
        // Only vertical motion counts, normalised by panel height, e.g. a 20 px drag on a 400 px
        // panel adds 0.05.
        Vector2 offsetPos = pointerPos - m_PointPos;
        offsetPos.y = offsetPos.y / m_RTRect.height;
        // Steps of 0.001 or less (0.4 px at 400 px height) leave the anchor unchanged, so slow
        // drags add up until they pass the threshold.
        if (Mathf.Abs(offsetPos.y) > 0.001)
        {
            m_PointPos = pointerPos;
            m_PageOffset += offsetPos.y;
            RefreshRolling();
        }
    }

    private void GetTouchRect ()
    {
        // Puts the panel at the show position so touches are tested against the opened
        // panel.
        RectTransform panelRect = m_InfoBg.GetComponentInParent<RectTransform>();
        panelRect.localPosition = new Vector3(m_ShowPos.x, m_ShowPos.y, 0.0f);

        // Offsets are scaled by screen height over 720 on both axes, e.g. on a 2560 x 1440 screen
        // yscale is 2; anchorMin.x 0.5 with offsetMin.x -100 gives x = 1280 - 200 = 1080.
        float baseScreenHeight = 720f;
        float screenWidth = Screen.width;
        float screenHeight = Screen.height;
        float yscale = screenHeight / baseScreenHeight;

        float minAnchorX = m_InfoBg.GetComponent<RectTransform>().anchorMin.x * screenWidth;
        float minAnchorY = m_InfoBg.GetComponent<RectTransform>().anchorMin.y * screenHeight;
        float maxAnchorX = m_InfoBg.GetComponent<RectTransform>().anchorMax.x * screenWidth;
        float maxAnchorY = m_InfoBg.GetComponent<RectTransform>().anchorMax.y * screenHeight;
        m_TouchRect.x = minAnchorX + m_InfoBg.GetComponent<RectTransform>().offsetMin.x * yscale;
        m_TouchRect.y = minAnchorY - m_InfoBg.GetComponent<RectTransform>().offsetMax.y * yscale;
        m_TouchRect.height = (maxAnchorY - minAnchorY) + (m_InfoBg.GetComponent<RectTransform>().offsetMax.y - m_InfoBg.GetComponent<RectTransform>().offsetMin.y) * yscale;
        m_TouchRect.width = (maxAnchorX - minAnchorX) + (m_InfoBg.GetComponent<RectTransform>().offsetMax.x - m_InfoBg.GetComponent<RectTransform>().offsetMin.x) * yscale;

        // Mirrors y about the screen height, e.g. y 100 with height 200 on a 720 px screen becomes
        // 420.
        m_TouchRect.y = screenHeight - m_TouchRect.y - m_TouchRect.height;

        // Read after the move above; the panel image's local rect gives the render texture size
        // and the scroll scale.
        m_RTRect =m_ImgPanel.GetComponent<RectTransform>().rect;
    }

    public bool HasContent ()
    {
        if (m_CurrentPanel == null)
        {
            return false;
        }
        return true;
    }

    /// <summary>
    /// Returns -1 with no source, 1 when the source has content for the locale, 0 otherwise.
    /// </summary>
    public int HasLocaleContent(int locale)
    {
        if (m_CurrentPanel == null)
        {
            return -1;
        }
        if (m_CurrentPanel.HasLocaleContent(locale))
        {
            return 1;
        }
        return 0;
    }
}
