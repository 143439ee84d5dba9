using UnityEngine;

/// <summary>
/// Fades its renderer's material. isDisplay 1 moves alpha toward 1, 2 toward 0, at m_FadeSpeed
/// per second; when it gets there isDisplay goes back to 0 (rest).
/// </summary>
public class LineMeshAlpha : MonoBehaviour
{
    public int isDisplay = 0;
    public float m_FadeSpeed = 1.0f;

    private Renderer m_Renderer;

    void Awake()
    {
        m_Renderer = GetComponent<Renderer>();
    }

    void Update()
    {
        if (isDisplay == 0)
        {
            return;
        }

        float target = isDisplay == 1 ? 1.0f : 0.0f;
        float step = isDisplay == 1 ? m_FadeSpeed * Time.deltaTime : -m_FadeSpeed * Time.deltaTime;
        Color color = m_Renderer.material.color;
        color.a = Mathf.Clamp(color.a + step, 0.0f, 1.0f);
        m_Renderer.material.color = color;
        if (color.a == target)
        {
            isDisplay = 0;
        }
    }

    public void AlphaZero()
    {
        Color color = m_Renderer.material.color;
        color.a = 0.0f;
        m_Renderer.material.color = color;
    }
}
