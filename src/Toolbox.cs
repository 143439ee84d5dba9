/*
 * Holds app-wide settings on a Toolbox singleton. Awake fills in defaults for input, the intro
 * movie, the camera and the screen aspect. Pairs of Set/Get methods store integers in PlayerPrefs
 * under fixed keys. Each setter saves at once, and each getter re-reads PlayerPrefs and caches the
 * value in its field, so those fields hold only the last value read, not the last value set.
 */
using UnityEngine;
public class Toolbox : Singleton<Toolbox>
{
    /// <summary>
    /// Protected, so code outside the class hierarchy cannot create another instance with new.
    /// </summary>
    protected Toolbox()
    {
    }
    public bool m_bUseTouch;
    public bool m_bLoadFinish;
    public int m_PlayIntroMovieState = 1;
    public float m_PanSpeed;
    public float m_TiltSpeed;
    public float m_DistSpeed;
    public bool m_bBackCamera;
    public float m_AspRatio;
    public bool m_bDatasetLoadFinish;

    private int m_CurrentLocale;

    /// <summary>
    /// Runs when Unity wakes the object and overwrites any values serialized into the public fields
    /// with these defaults.
    /// </summary>
    void Awake()
    {
        m_bLoadFinish = false;
        m_bUseTouch = true;
        m_CurrentLocale = 0;
        m_PlayIntroMovieState = 1;
        m_bBackCamera = true;
        // m_AspRatio is always the long side over the short side, so it is at least 1 in either
        // orientation: a 1080x1920 screen gives 1920/1080, about 1.78, and so does 1920x1080.
        if (Screen.width < Screen.height)
        {
            m_AspRatio = System.Convert.ToSingle(Screen.height) / System.Convert.ToSingle(Screen.width);
        }
        else
        {
            m_AspRatio = System.Convert.ToSingle(Screen.width) / System.Convert.ToSingle(Screen.height);
        }
    }

    int m_dd1;
    int m_dd2;
    int m_dpc1;
    int m_dpc2;
    int m_fyd1;
    int m_fyd2;
    int m_hj1;
    int m_hj2;

    public void SetMissile1Title(int index)
    {
        PlayerPrefs.SetInt("Missile1", index);
        PlayerPrefs.Save();
    }

    /// <summary>
    /// PlayerPrefs.GetInt returns 0 for a key that was never set, so this getter and every other
    /// one here yields 0 until its setter has run.
    /// </summary>
    public int GetMissile1Title()
    {
        m_dd1 = PlayerPrefs.GetInt("Missile1");
        return m_dd1;
    }

    public void SetMissile2Title(int index)
    {
        PlayerPrefs.SetInt("Missile2", index);
        PlayerPrefs.Save();
    }

    public int GetMissile2Title()
    {
        m_dd2 = PlayerPrefs.GetInt("Missile2");
        return m_dd2;
    }

    public void SetDPC1Title(int index)
    {
        PlayerPrefs.SetInt("DPC1", index);
        PlayerPrefs.Save();
    }

    public int GetDPC1Title()
    {
        m_dpc1 = PlayerPrefs.GetInt("DPC1");
        return m_dpc1;
    }

    public void SetDPC2Title(int index)
    {
        PlayerPrefs.SetInt("DPC2", index);
        PlayerPrefs.Save();
    }

    public int GetDPC2Title()
    {
        m_dpc2 = PlayerPrefs.GetInt("DPC2");
        return m_dpc2;
    }

    public void SetFYD1Title(int index)
    {
        PlayerPrefs.SetInt("FYD1", index);
        PlayerPrefs.Save();
    }
    public int GetFYD1Title()
    {
        m_fyd1 = PlayerPrefs.GetInt("FYD1");
        return m_fyd1;
    }

    public void SetFYD2Title(int index)
    {
        PlayerPrefs.SetInt("FYD2", index);
        PlayerPrefs.Save();
    }
    public int GetFYD2Title()
    {
        m_fyd2 = PlayerPrefs.GetInt("FYD2");
        return m_fyd2;
    }

    public void SetHJ1Title(int index)
    {
        PlayerPrefs.SetInt("HJ1", index);
        PlayerPrefs.Save();
    }

    public int GetHJ1Title()
    {
        m_hj1 = PlayerPrefs.GetInt("HJ1");
        return m_hj1;
    }

    public void SetHJ2Title(int index)
    {
        PlayerPrefs.SetInt("HJ2", index);
        PlayerPrefs.Save();
    }

    public int GetHJ2Title()
    {
        m_hj2 = PlayerPrefs.GetInt("HJ2");
        return m_hj2;
    }

    /// <summary>
    /// Saves the locale at once; the read-back below then refreshes m_CurrentLocale from storage
    /// rather than from the argument.
    /// </summary>
    public void SetLocale(int locale)
    {
        PlayerPrefs.SetInt("Locale", locale);
        PlayerPrefs.Save();
        // There is a bug where static class lose their state after system goes into sleep mode
        // need to get it back
        m_CurrentLocale = PlayerPrefs.GetInt("Locale");
    }

    public int GetLocale()
    {
        m_CurrentLocale = PlayerPrefs.GetInt("Locale");
        return m_CurrentLocale;
    }
}
