using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Per-locale voice clips. m_AudioLocale[i] names the locale of m_CommAudios[i], and unmatched
/// extra entries are ignored.
/// </summary>
public class ARObjCommentaryClass : MonoBehaviour 
{
	[HideInInspector] public int m_ID;
	public AudioSource[] m_CommAudios;
	public int[] m_AudioLocale;
	
	private Dictionary<int, int> m_AudioLocaleMapping = new Dictionary<int, int>();
	private int m_CurrentPlaySourceIndex = -1;
	private float m_AudioLength;
	private float m_LastTimePlay;

	// Use this for initialization
	private void Awake ()
	{
		m_AudioLocaleMapping.Clear();
		int validCount = m_CommAudios.Length >= m_AudioLocale.Length ? m_AudioLocale.Length : m_CommAudios.Length;
		for (int i = 0; i < validCount; ++i)
		{
			// A duplicate locale in m_AudioLocale throws here.
			m_AudioLocaleMapping.Add(m_AudioLocale[i], i);
		}
		m_AudioLength = 0.0f;
	}

	private void Start ()
	{
		m_AudioLength = 0.0f;
	}

	public bool StopVoice()
	{
		if (m_CurrentPlaySourceIndex >= 0)
		{
			m_CommAudios[m_CurrentPlaySourceIndex].Stop();
			m_CurrentPlaySourceIndex = -1;
			return true;
		}
		return false;
	}

	/// <summary>
	/// Returns 1 when it started playback, 0 when the same clip is still playing, and -1 when
	/// neither this locale nor the default has a clip. The fallback uses -1 as its own default, so
	/// it recurses at most once.
	/// </summary>
	public int PlayVoice(int localeID, bool bForceReplay, int defaultlocale)
	{
		// Do not have voice in this locale
		if (m_AudioLocaleMapping.ContainsKey(localeID) == false)
		{
			// Do not contain default locale voice, stop current voice and return -1
			// Contain default locale voice, call PlayVoice with default local
			if (m_AudioLocaleMapping.ContainsKey(defaultlocale) == false)
			{
				if (m_CurrentPlaySourceIndex >= 0)
				{
					m_CommAudios[m_CurrentPlaySourceIndex].Stop();
				}

				m_CurrentPlaySourceIndex = -1;
				return -1;
			}
			return PlayVoice(defaultlocale, bForceReplay, -1);
		}

		// Have voice in this locale
		int audioIndex = m_AudioLocaleMapping[localeID];
		// In playing
		float currentTime = Time.time;
		// Whether the clip is playing is judged by the recorded start time and clip length, not
		// the AudioSource state.
		if (m_CurrentPlaySourceIndex == audioIndex && currentTime < m_LastTimePlay + m_AudioLength && !bForceReplay)
		{
			return 0;
		}
		
		// In not playing or already played finished
		m_CurrentPlaySourceIndex = audioIndex;
		m_LastTimePlay = currentTime;
		m_AudioLength = m_CommAudios[m_CurrentPlaySourceIndex].clip.length;
		m_CommAudios[m_CurrentPlaySourceIndex].Play();
		return 1;
	}
	
	public void Init(int id)
	{
		m_ID = id;
	}

	public bool HasLocaleContent(int locale)
	{
		if (m_AudioLocaleMapping.ContainsKey(locale) == false)
		{
			return false;
		}
		return true;
	}
}
