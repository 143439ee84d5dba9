/*
 * A page in a PageStackManager stack that shows one of m_ShowTexs, chosen by an
 * InstructionPageIntent, with instant or curve-driven transitions. ShowPage and ClosePage switch
 * the CanvasGroup at once. StartFadeIn and StartFadeOut run coroutines that drive alpha along
 * m_MovingCurve over m_AnimTime seconds, and the page stays non-interactive until a fade in ends.
 * The close button pops the page from the stack found on caozuoButton.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using System;

public class PatternPage : PageBaseClass
{
    public Texture2D[] m_ShowTexs;

    public AnimationCurve m_MovingCurve;
    public float m_AnimTime = 0.4f;
    public RawImage m_ChildImgShow;
    public GameObject caozuoButton;
    public Button m_CloseButton;

    private CanvasGroup m_CanvasGroup;
    private PageStackManager m_ParentPageStack;

    public override int GetPageID()
    {
        return 4;
    }

    public override void OnInFocus()
    {
        GetComponent<CanvasGroup>().interactable = true;
    }

    public override void OnLostFocus()
    {
        GetComponent<CanvasGroup>().interactable = false;
    }

    public override void ShowPage()
    {
        GetComponent<CanvasGroup>().alpha = 1;
        GetComponent<CanvasGroup>().interactable = true;
        gameObject.SetActive(true);
        // m_ShowState comes from the base class; here 1 means shown and 0 hidden.
        m_ShowState = 1;
    }

    public override void ClosePage()
    {
        GetComponent<CanvasGroup>().alpha = 0;
        GetComponent<CanvasGroup>().interactable = false;
        gameObject.SetActive(false);
        m_ShowState = 0;
    }

    public override void StartFadeIn(System.Action endAction)
    {
        // The object is activated first because Unity cannot run coroutines on an inactive
        // GameObject.
        gameObject.SetActive(true);
        StartCoroutine(FadeinCoroutine(endAction));
        m_ShowState = 1;
    }

    public override void StartFadeOut(System.Action endAction)
    {
        StartCoroutine(FadeoutCoroutine(endAction));
        // m_ShowState drops to 0 at once, while the page stays visible until the fade out
        // finishes.
        m_ShowState = 0;
    }

    public override void SetIntent(System.Object obj)
    {
        // Intents of any other type are ignored and the current image is kept.
        InstructionPageIntent data = obj as InstructionPageIntent;
        if (data != null)
        {
            SetInnerImage(data.m_PatternID);
        }
    }

    void Awake()
    {
        m_CanvasGroup = GetComponent<CanvasGroup>();
        m_ParentPageStack = caozuoButton.GetComponent<PageStackManager>();
    }

    // Use this for initialization
    void Start ()
    {
        // Removing listeners first means CloseWindow is registered only once, even if listeners
        // were already attached.
        m_CloseButton.onClick.RemoveAllListeners();
        m_CloseButton.onClick.AddListener(CloseWindow);
    }

    void SetInnerImage(int index)
    {
        // An out-of-range index clears the texture instead of throwing.
        if( index >= 0 && index < m_ShowTexs.Length)
        {
            m_ChildImgShow.texture = m_ShowTexs[index];
        }
        else
        {
            m_ChildImgShow.texture = null;
        }
    }

    void CloseWindow()
    {
        if( m_ParentPageStack != null )
        {
            m_ParentPageStack.PopPage();
        }
    }

    IEnumerator FadeinCoroutine(Action afterAction)
    {
        float starttime = Time.time;
        float ratio = 0;
        float curvevalue = 0;
        m_CanvasGroup.interactable = false;
        while (Time.time < starttime + m_AnimTime)
        {
            // Example: with m_AnimTime 0.4, a frame 0.1 s in gives ratio 0.25, and alpha becomes
            // the curve's value at 0.25.
            ratio = (Time.time - starttime) / m_AnimTime;
            curvevalue = m_MovingCurve.Evaluate(ratio);
            m_CanvasGroup.alpha = curvevalue;
            yield return null;
        }
        ratio = 1;
        // The loop can end before ratio reaches 1, so alpha is set to its final value explicitly.
        m_CanvasGroup.alpha = 1;
        m_CanvasGroup.interactable = true;

        if (afterAction != null)
        {
            afterAction();
        }
    }

    IEnumerator FadeoutCoroutine(Action afterAction)
    {
        float starttime = Time.time;
        float ratio = 0;
        float curvevalue = 0;
        m_CanvasGroup.interactable = false;
        m_CanvasGroup.alpha = 1;
        while (Time.time < starttime + m_AnimTime)
        {
            ratio = (Time.time - starttime) / m_AnimTime;
            curvevalue = m_MovingCurve.Evaluate(ratio);
            m_CanvasGroup.alpha = 1 - curvevalue;
            yield return null;
        }
        m_CanvasGroup.alpha = 0;
        if (afterAction != null)
        {
            // The end action runs before the object is deactivated.
            afterAction();
        }
        gameObject.SetActive(false);
    }
}
