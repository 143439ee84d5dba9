/*
 * Creates one instance of the particle prefab at start, resets its local transform and deactivates
 * it one frame later. PlayParticleEff hands that instance to ARIntroParticleScript with a root
 * object for effect index 0, and does nothing for other indexes.
 */
using UnityEngine;
using System.Collections;

public class ARIntroParticleManager : MonoBehaviour
{
	public GameObject m_ParticlePrefab;
	
	private GameObject m_particleObj;

	// Use this for initialization
	private void Start ()
	{
		StartCoroutine (InstantiateObjsAtStart ());
	}

	private IEnumerator InstantiateObjsAtStart ()
	{
		m_particleObj = GameObject.Instantiate (m_ParticlePrefab);
		m_particleObj.transform.localPosition = Vector3.zero;
		m_particleObj.transform.localRotation = Quaternion.identity;
		m_particleObj.transform.localScale	= Vector3.one;
		yield return null;
		m_particleObj.SetActive(false);
	}

	public void PlayParticleEff (int index ,GameObject rootObj)
	{
		if (index == 0)
		{
			m_particleObj.GetComponent<ARIntroParticleScript> ().StartParticle (rootObj);
		}
	}
}
