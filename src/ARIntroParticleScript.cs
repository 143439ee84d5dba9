/*
 * Runs a timed one-shot effect. StartParticle activates the object, parents it at 1/16 scale under
 * the given root and starts a coroutine that plays the audio at 0.1 s and deactivates the object
 * at m_deadTime. m_state is 1 while a run is in progress.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class ARIntroParticleScript : MonoBehaviour
{
	/// <summary>
	/// Total lifetime in seconds from StartParticle; with 1.3 the audio starts at 0.1 s and the
	/// object hides at 0.1 + 1.2 = 1.3 s.
	/// </summary>
	public float m_deadTime = 1.3f;

	private AudioSource m_audioSource;
	private int m_state;
	
	void Awake ()
	{
		m_audioSource = GetComponent<AudioSource> ();
		m_state = 0;
	}

	public void StartParticle (GameObject rootObj)
	{
		if (m_state == 1)
		{
			StopCoroutine (PlayAudioDelayed ());
			m_state = 0;
			// Deactivating the object stops its coroutines, so a restart begins with a fresh
			// timer.
			gameObject.SetActive (false);
		}
		
		gameObject.SetActive (true);
		gameObject.transform.SetParent (rootObj.transform);
		gameObject.transform.localPosition = Vector3.zero;
		gameObject.transform.localRotation = Quaternion.identity;
		gameObject.transform.localScale	= Vector3.one / 16.0f;

		m_state = 1;
		StartCoroutine (PlayAudioDelayed ());
	}

	IEnumerator PlayAudioDelayed ()
	{
		yield return new WaitForSeconds (0.1f);
		m_audioSource.Play ();

		yield return new WaitForSeconds (m_deadTime - 0.1f);
		gameObject.SetActive (false);
		m_state = 0;
	}
}
