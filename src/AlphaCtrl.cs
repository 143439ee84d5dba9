/*
 * Fades a core object and then a shell object from transparent to opaque, then reveals the five
 * m_TKMKObjs one at a time. AlphaChange swaps both renderers onto the alpha materials, hides the
 * array and sets isChange to 1. FixedUpdate then raises the core's alpha, then the shell's, and
 * puts each original material back once it is opaque. Meanwhile Invoke chains DisplayObj1 to
 * DisplayObj5, showing the objects at 3, 4, 5, 6 and 7 seconds.
 */
using UnityEngine;


public class AlphaCtrl : MonoBehaviour {
    Color _coreColor;
    Color _shellColor;

    public Transform m_Core;
    public Transform m_Shell;
    public Transform[] m_TKMKObjs;

    Material m_CoreMat;
    Material m_ShellMat;
    
    public Material m_ShellAlpheMat;
    public Material m_CoreAlpheMat;

    int _arrLenght;
    float _time = 1f;
    /// <summary>
    /// Fade stage read by FixedUpdate: 1 fades the core, 2 fades the shell, 0 does nothing.
    /// </summary>
    public int isChange = 0;

    /// <summary>
    /// Stops AlphaChange from restarting while the reveal chain runs; only DisplayObj5 clears it.
    /// </summary>
    bool isChangeAlpha = false;

	// Use this for initialization
	void Start ()
    {
        _arrLenght = m_TKMKObjs.Length;
        // FixedUpdate puts these materials back after each fade, so Start must run before
        // AlphaChange swaps in the alpha materials.
        m_CoreMat = m_Core.GetComponent<Renderer>().sharedMaterial;
        m_ShellMat = m_Shell.GetComponent<Renderer>().sharedMaterial;
	}


    public void AlphaChange()
    {
        if (!isChangeAlpha)
        {
            Init();
            HideOtherObjs();
            isChange = 1;
            // Invoke finds methods by name, so renaming any DisplayObj method breaks the chain
            // without a compile error; the chain needs at least five entries in m_TKMKObjs.
            Invoke("DisplayObj1", 3f);
            isChangeAlpha = true;
        }
    }

    void DisplayObj1()
    {
        m_TKMKObjs[0].gameObject.SetActive(true);
        Invoke("DisplayObj2", _time);
    }

    void DisplayObj2()
    {
        m_TKMKObjs[1].gameObject.SetActive(true);
        Invoke("DisplayObj3", _time);
    }

    void DisplayObj3()
    {
        m_TKMKObjs[2].gameObject.SetActive(true);
        Invoke("DisplayObj4", _time);
    }

    void DisplayObj4()
    {
        m_TKMKObjs[3].gameObject.SetActive(true);
        Invoke("DisplayObj5", _time);
    }

     void DisplayObj5()
    {
        m_TKMKObjs[4].gameObject.SetActive(true);
        if (isChangeAlpha== true)
        {
            isChangeAlpha = false;
        }
    }


    void FixedUpdate()
    {
        if (isChange == 1)
        {
            // At 0.015 per fixed step, alpha passes 0.99 after about 67 steps, roughly 1.3 seconds
            // at the default 0.02 s fixed timestep.
            _coreColor.a += 0.015f;
            m_Core.GetComponent<Renderer>().sharedMaterial.color = _coreColor;
            if (_coreColor.a > 0.99f)
            {
                isChange = 2;
                m_Core.GetComponent<Renderer>().sharedMaterial = m_CoreMat;
            }
        }
        else if (isChange == 2)
        {
            _shellColor.a += 0.015f;
            m_Shell.GetComponent<Renderer>().sharedMaterial.color = _shellColor;
            if (_shellColor.a > 0.99f)
            {
                isChange = 0;
                m_Shell.GetComponent<Renderer>().sharedMaterial = m_ShellMat;
            }
        }
    }

    void Init()
    {
        // Colors are written to sharedMaterial, which changes the material asset itself, so every
        // renderer using m_CoreAlpheMat fades together.
        m_Core.GetComponent<Renderer>().sharedMaterial = m_CoreAlpheMat;
        _coreColor.r = 0.5f;
        _coreColor.g = 0.5f;
        _coreColor.b = 0.5f;
        _coreColor.a = 0.0f;
        m_Core.GetComponent<Renderer>().sharedMaterial.color = _coreColor;

        m_Shell.GetComponent<Renderer>().sharedMaterial = m_ShellAlpheMat;
        _shellColor.r = 0.5f;
        _shellColor.g = 0.5f;
        _shellColor.b = 0.5f;
        _shellColor.a = 0.0f;
        m_Shell.GetComponent<Renderer>().sharedMaterial.color = _shellColor;
    }

    void HideOtherObjs()
    {
        for (int i = 0; i < _arrLenght; i++)
        {
            m_TKMKObjs[i].gameObject.SetActive(false);
        }
    }

    void DisplayOtherObjs()
    {
        for (int i = 0; i < _arrLenght; i++)
        {
            m_TKMKObjs[i].gameObject.SetActive(true);
        }
    }
}
