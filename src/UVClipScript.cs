/*
 * Copies m_UClip and m_VClip into x and y of the shader vector _UVClipValue every frame, leaving z
 * and w at 1.
 */
using UnityEngine;

public class UVClipScript : MonoBehaviour
{
	Renderer m_Renderer;

	int _UVClipValueID;

	public float m_UClip = 1.0f;
	public float m_VClip = 1.0f;

	Vector4 m_ClipVector = Vector4.one;

	void Start ()
	{
		m_Renderer = GetComponent<Renderer> ();

		// Caching the property ID avoids a string lookup each frame.
		_UVClipValueID = Shader.PropertyToID ("_UVClipValue");
	}
	
	void LateUpdate ()
	{
		m_ClipVector.x = m_UClip;
		m_ClipVector.y = m_VClip;
		m_Renderer.sharedMaterial.SetVector (_UVClipValueID, m_ClipVector);
	}
}
