using UnityEngine;
using UnityEngine.UI;
using System.Collections;

/// <summary>
/// Slides the movie panel in and out on local y and starts or stops the intro movie; isHide is true
/// while the panel is shown.
/// </summary>
public class MoviePageCtrl : MonoBehaviour
{

    private bool isHide = false;
    private RectTransform uiBG;

    public Button _closeBtn;

    private ARObjUICtrl _objUI;
    public IntroMoviePage_M _introMoviePage;

    private float beginPosX = 720f;
    private float endPoxX = 0;

    public float m_AnimTime = 0.4f;
    public AnimationCurve m_FadeCurve;

    // Use this for initialization
    void Start()
    {
        uiBG = GetComponent<RectTransform>();
        _closeBtn.onClick.RemoveAllListeners();
        _closeBtn.onClick.AddListener(CloseMoviePage);

        // Needs a parent carrying ARObjUICtrl; MoviePageBack dereferences it without a check.
        _objUI = transform.parent.GetComponent<ARObjUICtrl>();
    }

    private void CloseMoviePage()
    {
        // Only closes while the panel is shown, so a second tap during the slide-out does nothing.
        if (isHide)
        {
            if (_introMoviePage != null)
            {
                _introMoviePage.StopMovie();
            }
            MoviePageBack();
        }
    }

    public void MoviePageHandler()
    {
        // Guard prevents starting the movie and the slide-in twice.
        if (!isHide)
        {
            isHide = true;
            StartCoroutine(FadeInUIBG());
            _introMoviePage.StartPlayMovie();
        }
    }

    public void MoviePageBack()
    {
        _objUI.ResumeARObjs();
        StartCoroutine(FadeOutUIBG());
        // isHide is cleared before the slide-out finishes, so MoviePageHandler can start a
        // slide-in that runs alongside it.
        isHide = false;
    }

    IEnumerator FadeInUIBG()
    {
        float starttime = Time.time;
        float ratio = 0;
        float curvevalue = 0f;

        while ((Time.time - starttime) < m_AnimTime)
        {
            ratio = (Time.time - starttime) / m_AnimTime;
            curvevalue = m_FadeCurve.Evaluate(ratio);

            Vector3 tempVector = uiBG.localPosition;
            // Moves y from beginPosX (curve 0) to endPoxX (curve 1); with 720 and 0 a curve value
            // of 0.5 gives 360.
            tempVector.y = endPoxX - (1 - curvevalue) * (endPoxX - beginPosX);
            uiBG.localPosition = tempVector;
            yield return null;
        }

        // Snap to the exact end because the loop exits on time and may stop short of curve 1.
        uiBG.localPosition = new Vector3(uiBG.localPosition.x, endPoxX, uiBG.localPosition.z);
    }

    IEnumerator FadeOutUIBG()
    {
        float starttime = Time.time;
        float ratio = 0;
        float curvevalue = 0;

        while ((Time.time - starttime) < m_AnimTime)
        {
            ratio = (Time.time - starttime) / m_AnimTime;
            curvevalue = m_FadeCurve.Evaluate(ratio);

            Vector3 tempVector = uiBG.localPosition;
            tempVector.y = beginPosX - (1 - curvevalue) * (beginPosX - endPoxX);
            uiBG.localPosition = tempVector;
            yield return null;
        }

        uiBG.localPosition = new Vector3(uiBG.localPosition.x, beginPosX, uiBG.localPosition.z);
    }

}
