/*
 * Plays an idle clip on a legacy Animation component and, on request, cross-fades into one of
 * several trigger clips, then back to idle near the clip's end. Init must run first, since it
 * looks up the Animation and event component on m_AnimObj. If a trigger clip is already playing,
 * StartPlayTriggerAnim sets m_bAbort and queues FadeToTriggerAnim, so the running
 * TriggerAnimWatcher hands over when it exits. The watcher owns the return to idle and clears the
 * playing flag and index.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class ARObjAnimClass : MonoBehaviour
{
    private bool m_bTriggeredAnimPlaying = false;
    private Animation m_Anim;
    public GameObject m_AnimObj;

    public string m_IdleAnimName = "idle";
    public string[] m_TriggerAnimNames;
    /// <summary>
    /// Optional per-clip durations. They are used only when the array matches m_TriggerAnimNames in
    /// length and the entry exceeds 0.1 s; otherwise the clip's own length applies.
    /// </summary>
    public float[] m_TriggerAnimTimeOverride;
    private ObjAnimEventClass m_AnimEventClass;

    public float m_FadeOutTime = 0.3f;
    private float m_StartTime;
    private float m_TriggerAnimLength;
    private float m_TriggerAnimOffset;

    /// <summary>
    /// Index into m_TriggerAnimNames of the clip in progress, or -1 for idle.
    /// </summary>
    private int m_CurrentAniIndex = -1;

    private Action m_InterruptAction;
    private bool m_bAbort = false;

	// Use this for initialization
	private void Start ()
	{
	}

    public bool IsTriggerAnimPlay ()
    {
        return m_bTriggeredAnimPlaying;
    }

    public int GetCurrentAniState ()
    {
        return m_CurrentAniIndex;
    }

    public void Init ()
    {
        if (m_AnimObj != null)
        {
            m_Anim = m_AnimObj.GetComponent<Animation>();

            m_AnimEventClass = m_AnimObj.GetComponent<ObjAnimEventClass>();
        }

        m_bTriggeredAnimPlaying = false;
        m_bAbort = false;
    }

    public void PlayIdleAnim ()
    {
        m_CurrentAniIndex = -1;

        if (m_AnimObj == null || m_Anim == null)
        {
            return;
        }

        if (string.IsNullOrEmpty(m_IdleAnimName) == false)
        {
            m_Anim.Play(m_IdleAnimName);
        }
    }

    /// <summary>
    /// Ignores out-of-range indexes and a request for the index already in progress until the
    /// watcher resets it to -1.
    /// </summary>
    public void StartPlayTriggerAnim (int index)
    {
        if (m_AnimObj == null || m_Anim == null)
        {
            return;
        }

        if (index < 0 || index >= m_TriggerAnimNames.Length)
        {
            return;
        }

        if (m_CurrentAniIndex == index)
        {
            return;
        }

        m_CurrentAniIndex = index;

        m_TriggerAnimOffset = 0.0f;
        if (m_bTriggeredAnimPlaying)
        {
            m_bAbort = true;
            m_InterruptAction = FadeToTriggerAnim;
        }
        else
        {
            FadeToTriggerAnim();
        }
    }

    public void Reset()
    {
        m_bTriggeredAnimPlaying = false;
        m_bAbort = false;
    }

    public void OnTrackLost ()
    {
        if (m_AnimEventClass != null)
        {
            m_AnimEventClass.OnInvisable ();
        }
    }

    public void Resume()
    {
        if (m_CurrentAniIndex == -1)
        {
            PlayIdleAnim();
        }
    }

    /// <summary>
    /// Starts the cross-fade to idle m_FadeOutTime before the end, e.g. length 2.0 and fade 0.3
    /// fade at 1.7 s. If the loop ended before that point, it snaps to idle. On abort it runs the
    /// queued clip instead of clearing state.
    /// </summary>
    private IEnumerator TriggerAnimWatcher ()
    {
        bool bFade = false;

        while (Time.time < m_StartTime + m_TriggerAnimLength && m_bAbort == false)
        {
            if (bFade == false && Time.time >= m_StartTime + m_TriggerAnimLength - m_FadeOutTime)
            {
                bFade = true;
                m_Anim.CrossFade(m_IdleAnimName, m_FadeOutTime);
            }
            yield return null;
        }

        if (bFade == false && m_bAbort == false)
        {
            m_Anim.Play(m_IdleAnimName);
            bFade = true;
        }

        if (m_InterruptAction != null && m_bAbort == true)
        {
            m_InterruptAction ();
        }
        else
        {
            m_bTriggeredAnimPlaying = false;
            m_CurrentAniIndex = -1;
        }
    }

    /// <summary>
    /// Matches the clip by AnimationState name, sets its normalized time to m_TriggerAnimOffset and
    /// takes its length. If no state matches, m_TriggerAnimLength keeps its previous value.
    /// </summary>
    void FadeToTriggerAnim()
    {
        m_bAbort = false;
        m_bTriggeredAnimPlaying = true;
        m_StartTime = Time.time;
        foreach(AnimationState anim in m_Anim)
        {
            if(anim.name.Equals(m_TriggerAnimNames[m_CurrentAniIndex]))
            {
                anim.normalizedTime = m_TriggerAnimOffset;
                m_TriggerAnimLength = anim.length;
                break;
            }
        }

        if (m_TriggerAnimTimeOverride != null && m_TriggerAnimTimeOverride.Length == m_TriggerAnimNames.Length)
        {
            if (m_TriggerAnimTimeOverride[m_CurrentAniIndex] > 0.1f)
            {
                m_TriggerAnimLength = m_TriggerAnimTimeOverride[m_CurrentAniIndex];
            }
        }
        m_Anim.CrossFade(m_TriggerAnimNames[m_CurrentAniIndex], m_FadeOutTime);
        StartCoroutine(TriggerAnimWatcher());
    }
}
