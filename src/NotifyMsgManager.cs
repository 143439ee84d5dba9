using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Shows a notice in the Text on this object for m_ShowTime seconds, then clears it. A new notice
/// replaces the old one and restarts the time.
/// </summary>
public class NotifyMsgManager : MonoBehaviour
{
    public float m_ShowTime = 2.0f;

    private Text m_Text;
    private float m_HideTime;
    private bool m_bShow = false;

    void Awake()
    {
        m_Text = GetComponent<Text>();
    }

    public void PutString(string str)
    {
        m_Text.text = str;
        m_HideTime = Time.time + m_ShowTime;
        m_bShow = true;
    }

    void Update()
    {
        if (m_bShow && Time.time >= m_HideTime)
        {
            m_Text.text = "";
            m_bShow = false;
        }
    }
}
