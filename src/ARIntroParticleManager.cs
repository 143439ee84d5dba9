using UnityEngine;
using System.Collections;

public class ARIntroParticleManager : MonoBehaviour
{
	public GameObject m_ParticlePrefab;
	
	private GameObject m_particleObjs;

	// Use this for initialization
	private void Start ()
	{
		StartCoroutine (InstantiateObjsAtStart ());
	}

	/// <summary>
	/// Makes one shared instance and disables it a frame later, so it runs its first-frame setup
	/// before hiding.
	/// </summary>
	private IEnumerator InstantiateObjsAtStart ()
	{
		m_particleObjs = GameObject.Instantiate (m_ParticlePrefab) as GameObject;
		m_particleObjs.transform.localPosition = Vector3.zero;
		m_particleObjs.transform.localRotation = Quaternion.identity;
		m_particleObjs.transform.localScale	= Vector3.one;
		yield return null;
		m_particleObjs.SetActive(false);
	}

	public void PlayParticleEff (int index ,GameObject rootObj)
	{
		// Only index 0 passes; any other index plays nothing.
		if (index <= 0 && index >= 0)
		{
			m_particleObjs.GetComponent<ARIntroParticleScript> ().StartParticle (rootObj);
		}
	}
}
