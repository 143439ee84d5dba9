using UnityEngine;

/// <summary>
/// While isUpdate is true, the interaction camera looks at the rocket (m_HuoJian) every frame;
/// while false it leaves the camera alone.
/// </summary>
public class HuoJianVisable : MonoBehaviour
{
    public Transform m_HuoJian;
    [HideInInspector]
    public bool isUpdate = false;

    private Camera m_InterCam;

    public void SetInterCam(Camera cam)
    {
        m_InterCam = cam;
    }

    void LateUpdate()
    {
        if (isUpdate)
        {
            m_InterCam.transform.LookAt(m_HuoJian.position, Vector3.up);
        }
    }
}
