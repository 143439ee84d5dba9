/*
 * Keeps at most one commentary sound active and routes play, stop and replay requests to it. It
 * uses the locale read from the Toolbox singleton at Start and refreshed by ChangeLocale. Sounds
 * are compared by m_ID, so a different instance with the same ID counts as the same source.
 */
using UnityEngine;

public class CommentaryManager : MonoBehaviour {

    public int m_DefaultLocale = 0;

    private ARObjCommentaryClass m_CurrentCommSound = null;
    private int m_CurrentLocale = 0;

	// Use this for initialization
	void Start () {
        m_CurrentLocale = Singleton<Toolbox>.Instance.GetLocale();
	}
	
    /// <summary>
    /// Null stops and clears the current sound, returning true only if one existed. The same ID
    /// replays without forcing and returns false. A different sound stops the old one, then starts
    /// with forcing and returns true.
    /// </summary>
    public bool SetSoundSource(ARObjCommentaryClass commsound)
    {
        if (commsound == null)
        {
            if (m_CurrentCommSound != null)
            {
                m_CurrentCommSound.StopVoice();
                m_CurrentCommSound = null;
                return true;
            }
            return false;
        }
        
        if(m_CurrentCommSound!=null)
        {
            if (m_CurrentCommSound.m_ID == commsound.m_ID)
            {
                m_CurrentCommSound.PlayVoice(m_CurrentLocale,false,m_DefaultLocale);
                return false;
            }
            m_CurrentCommSound.StopVoice();
        }

        m_CurrentCommSound = commsound;
        m_CurrentCommSound.PlayVoice(m_CurrentLocale,true,m_DefaultLocale);
        return true;
    }

    /// <summary>
    /// Clears only when the IDs match; commsound must be non-null whenever a sound is current,
    /// since its m_ID is read.
    /// </summary>
    public bool UnsetSoundSource(ARObjCommentaryClass commsound)
    {
        if(m_CurrentCommSound!=null)
        {
            if (m_CurrentCommSound.m_ID == commsound.m_ID)
            {
                m_CurrentCommSound.StopVoice();
                m_CurrentCommSound = null;
                return true;
            }
        }
        return false;
    }

    public bool ReplaySound(bool bForceReplay)
    {
        if (m_CurrentCommSound != null)
        {
            m_CurrentCommSound.PlayVoice(m_CurrentLocale, bForceReplay,m_DefaultLocale);
            return true;
        }
        return false;
    }

    /// <summary>
    /// Stops the voice on a locale change but keeps the sound as current, so a later ReplaySound
    /// plays it in the new locale.
    /// </summary>
    public void ChangeLocale()
    {

        int locale = Singleton<Toolbox>.Instance.GetLocale();
        if (m_CurrentLocale != locale)
        {
            m_CurrentLocale = locale;
            if (m_CurrentCommSound != null)
            {
                m_CurrentCommSound.StopVoice();
            }
        }
    }

    /// <summary>
    /// Returns -1 with no current sound, 1 if it has content for the locale, and 0 otherwise.
    /// </summary>
    public int HasLocaleContent(int locale)
    {
        if (m_CurrentCommSound == null)
        {
            return -1;
        }

        if (m_CurrentCommSound.HasLocaleContent(locale))
        {
            return 1;
        }
        return 0;
    }
}
