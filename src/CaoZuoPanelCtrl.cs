/*
 * Toggles a panel's visibility from a button by fading its CanvasGroup alpha along m_FadeCurve, in
 * over m_FadeTime seconds on one click and out on the next. isDisplay records which fade the next
 * click starts.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;


public class CaoZuoPanelCtrl : MonoBehaviour {
	
	public Button caozuoButton;
	private bool isDisplay;
	
	public AnimationCurve m_FadeCurve;
    // making necessary typed references
    CanvasGroup m_CanvasGroup;
    // display parameters
    public float m_DisplayTime = 2.0f;
	public float m_FadeTime = 1.0f;
	//	INIT
	void Start(){
		caozuoButton.onClick.RemoveAllListeners();
		caozuoButton.onClick.AddListener(OpenCaoZuoPanel);
		
		// Needs a CanvasGroup on the same object; alpha 0 makes the panel start invisible.
		m_CanvasGroup = GetComponent<CanvasGroup>();
		m_CanvasGroup.alpha = 0.0f;
	}
	
	void OpenCaoZuoPanel(){
		if(!isDisplay){
			StartCoroutine(DisplayIn());
			isDisplay = true;
		}else{
			StartCoroutine(HideOut());
			isDisplay = false;
		}
	}
	
	
	
	IEnumerator DisplayIn()
    {
        float starttime = Time.time;
        float ratio = 0.0f;
        float curvevalue = 0.0f;
        while (Time.time - starttime < m_FadeTime)
        {
            // ratio is the elapsed fraction of m_FadeTime; with m_FadeTime 1 and 0.25 s elapsed it
            // is 0.25.
            ratio = (Time.time - starttime) / m_FadeTime;
            curvevalue = m_FadeCurve.Evaluate(ratio);
            // The curve should run from 0 to 1 over ratio 0..1.
            m_CanvasGroup.alpha = curvevalue;
            yield return null;
        }
        // The loop exits before ratio reaches 1, so the end value is set explicitly.
        m_CanvasGroup.alpha = 1.0f;
    }
	
	
	IEnumerator HideOut()
    {
        float starttime = Time.time;
        float ratio = 0.0f;
        float curvevalue = 0.0f;
        while (Time.time - starttime < m_FadeTime)
        {
            ratio = (Time.time - starttime) / m_FadeTime;
            curvevalue = m_FadeCurve.Evaluate(ratio);
            // The same curve that fades in here fades out.
            m_CanvasGroup.alpha = 1 - curvevalue;
            yield return null;
        }
        m_CanvasGroup.alpha = 0.0f;
    }
	
	
	
}
