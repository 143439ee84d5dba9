using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// The scene manager on the AR manager object. Once the data set has loaded it makes the dummies
/// (ARObjManager.Init) and lets them watch their cards; then every frame it applies the tracking
/// changes and hands the touches on. A click whose action is SwitchScene loads that scene.
/// </summary>
public class ARSceneManager : MonoBehaviour
{
    private ARObjManager m_ObjManager;
    private bool m_bInited = false;

    void Awake()
    {
        m_ObjManager = this.GetComponent<ARObjManager>();
    }

    void Update()
    {
        if (!m_bInited)
        {
            if (!Singleton<Toolbox>.Instance.m_bDatasetLoadFinish)
                return;
            // Init holds every dummy it makes, so they are released once here.
            m_ObjManager.Init();
            m_ObjManager.ReactiveAllObjs();
            m_bInited = true;
        }

        m_ObjManager.ProcessModify();
        int clickID = -1;
        int sceneIndex = m_ObjManager.ProcessTouches(Input.touches, ref clickID);
        if (sceneIndex > 0)
            SceneManager.LoadScene(sceneIndex);
    }
}
