using UnityEngine;

/// <summary>
/// On the missile model: plays its clip when the model is hit, and keeps the centre camera once
/// the model is put under the centre view.
/// </summary>
public class MissileAnimCtrl : MonoBehaviour
{
    public string m_AnimName = "fire";
    [HideInInspector]
    public Camera m_CenterCam;

    /// <summary>
    /// A hit while the clip plays does not restart it.
    /// </summary>
    public void PlayAnim()
    {
        Animation anim = gameObject.GetComponentsInChildren<Animation>(true)[0];
        if (!anim.IsPlaying(m_AnimName))
        {
            anim.Play(m_AnimName);
        }
    }

    public void FindCenterCam()
    {
        m_CenterCam = FindObjectOfType<CenterCamScript>().GetComponent<Camera>();
    }
}
