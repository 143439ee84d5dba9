using UnityEngine;
using UnityEngine.UI;
using System.Collections;

/// <summary>
/// Slides the movie panel in and out on local y and starts or stops the intro movie.
/// </summary>
public class MoviePageCtrl : MonoBehaviour
{

    private bool isShown = false;
    private RectTransform uiBG;

    public Button _closeBtn;

    private ARObjUICtrl _objUI;
    public IntroMoviePage_M _introMoviePage;

    private float beginPosY = 720f;
    private float endPosY = 0;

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
        if (isShown)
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
        if (!isShown)
        {
            isShown = true;
            StartCoroutine(FadeInUIBG());
            _introMoviePage.StartPlayMovie();
        }
    }

    public void MoviePageBack()
    {
        _objUI.ResumeARObjs();
        StartCoroutine(FadeOutUIBG());
        // isShown is cleared before the slide-out finishes, so MoviePageHandler can start a
        // slide-in that runs alongside it.
        isShown = false;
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
            // Moves y from beginPosY (curve 0) to endPosY (curve 1); with 720 and 0 a curve value
            // of 0.5 gives 360.
            tempVector.y = endPosY - (1 - curvevalue) * (endPosY - beginPosY);
            uiBG.localPosition = tempVector;
            yield return null;
        }

        // Snap to the exact end because the loop exits on time and may stop short of curve 1.
        uiBG.localPosition = new Vector3(uiBG.localPosition.x, endPosY, uiBG.localPosition.z);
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
            tempVector.y = beginPosY - (1 - curvevalue) * (beginPosY - endPosY);
            uiBG.localPosition = tempVector;
            yield return null;
        }

        uiBG.localPosition = new Vector3(uiBG.localPosition.x, beginPosY, uiBG.localPosition.z);
    }

}
