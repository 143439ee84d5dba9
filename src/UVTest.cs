/*
 * Each frame advances m_UClip by _speed per second and writes (m_UClip, m_VClip, 1, 1) to
 * _UVClipValue on the shared material. It wraps to 0 after 0.98, so the reveal repeats.
 */
using UnityEngine;

public class UVTest : MonoBehaviour {
	public float m_UClip;
	public float m_VClip = 1.0f;
	Renderer m_Renderer;
	int _UVClipValueID;
	private Vector4 m_ClipVector = Vector4.one;
	public float _speed;
	void Start () {
		m_Renderer = GetComponent<Renderer>();
		_UVClipValueID = Shader.PropertyToID("_UVClipValue");
	}
	
	void LateUpdate () {
		if(m_UClip>1){
			return;
		}
		m_UClip += Time.deltaTime  * _speed;
		m_ClipVector.x = m_UClip;
		m_ClipVector.y = m_VClip;
		m_Renderer.sharedMaterial.SetVector(_UVClipValueID, m_ClipVector);
		
		if(m_UClip > 0.98f){
			m_UClip = 0;
		}
	}
}
