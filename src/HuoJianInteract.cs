/*
 * Starts and resets the launch sequence. FireHuoJianBegin runs the launch pad animation, calls
 * RouteManager node 1 and plays audio 0. Delayed calls then play audio 1 at 6.33 s, start the
 * smoke and route node 78 at 8.4 s, and fire the first stage at 8.9 s. At 36.9 s they enable
 * HuoJianVisable updates and start the first stage animation. InitHuoJianState and StayInSky
 * restore the saved rocket pose, and StayInSky also raises the static huojianEvent.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public class HuoJianInteract : MonoBehaviour{
	
	public delegate void ARToUIDelegate();
	public static event ARToUIDelegate huojianEvent;
	
	
	private bool isopen;
	private Animator HJ2Animator;
   
	
	private Transform m_HuoJian;
	private ParticleSystem m_smoke;
	private RouteManager _routeManager;
	
	private AnimatorStateInfo stateInfo2;

	public HuoJianVisable _huojianVisable;
	private Quaternion _huojianRotate = Quaternion.identity;
	private Vector3 _huojianLocalPos = Vector3.zero;
	
	private HuoJianAnimParticle m_HuoJianAnim;
	public HuoJianPanelCtrls m_HuoJianPanel;
	public AudioSource[] m_HuoJianAudios;
	
	public Transform m_Smoke,m_Rock,m_HuoJian2,m_HuoJian1,m_Route;
	// Use this for initialization
	void Start () {
		m_smoke = m_Smoke.GetComponent<ParticleSystem>();
		m_HuoJian = m_Rock;
		// Saves the starting pose so both reset paths can restore it.
		_huojianRotate = m_HuoJian.localRotation;
		_huojianLocalPos = m_HuoJian.localPosition;
		
		HJ2Animator = m_HuoJian2.GetComponent<Animator>();
		m_HuoJianAnim = m_HuoJian1.GetComponent<HuoJianAnimParticle>();
		_routeManager = m_Route.GetComponent<RouteManager>();
		
		m_smoke.Stop();
	}
	//主摄像头获取给showFactory内的交互相机
	public void InitCam(Camera _cam){
		if(_huojianVisable != null){
			_huojianVisable.SetInterCam(_cam);
		}
	}
	
	//获取锚点
	public void GetAnchor(Transform _trans){
		if(m_HuoJianPanel != null){
			m_HuoJianPanel.GetAnchor(_trans);
		}
	}
	
    //初始化火箭状态
	public void InitHuoJianState(){
		if(isopen){
		     // Closes the launch pad only if OpenJiaZiAnim left it marked open.
		     HJ2Animator.SetTrigger("close");
		     isopen = false;
		     
		}
		m_HuoJianAnim.InitState();
		_routeManager.StopWalk();
		
		InitAudios();
		// Cancels pending daoshu, OpenSmoke, HuoJianFlyDelay and TaoYiTa.
		CancelInvoke();
		_huojianVisable.isUpdate = false;
	    m_HuoJian.localPosition = _huojianLocalPos;
		m_HuoJian.localRotation = _huojianRotate;
	}
	
	//火箭界面开启初始化状态
	public void StayInSky(){
		m_HuoJianAnim.BeckToIdle();
		m_HuoJianAnim.HideWeiXing();
		m_HuoJian.localPosition = _huojianLocalPos;
		m_HuoJian.localRotation = _huojianRotate;
		_huojianVisable.isUpdate = false;
		if(huojianEvent!=null){
			huojianEvent();
		}
	}
	
	//火箭触发后开启动画流程
	public void FireHuoJianBegin(){
		if(HJ2Animator != null){
			StartCoroutine(OpenJiaZiAnim());
		}
		_routeManager.OnClickNode(1);
		m_HuoJianAudios[0].Play();
		Invoke("daoshu",6.33f);
		Invoke("OpenSmoke", 8.4f);
	}
	
	//点燃火箭播放语音
	private void daoshu(){
		m_HuoJianAudios[1].Play();
	}
	
	//开启烟雾
	private void OpenSmoke(){
		m_smoke.Play();
		_routeManager.OnClickNode(78);
		Invoke("HuoJianFlyDelay",0.5f);
	}
	
	//底盘火箭开始飞出并在最高点后台互动功能开启
	private void HuoJianFlyDelay(){
		m_HuoJianAudios[2].Play();
		m_HuoJianAnim.YiJiHuoJianFire();
		Invoke("TaoYiTa",28f);
	}
	//底盘火箭获取卫星信号
	private void TaoYiTa(){
		_huojianVisable.isUpdate = true;
		m_HuoJianAnim.PlayTaoYiAnim();
	}
	
	//开启火箭底板动画
	IEnumerator OpenJiaZiAnim(){
		stateInfo2 = HJ2Animator.GetCurrentAnimatorStateInfo(0);
		// Opens only after "idle" has played through. After 10 s the flag is set and the close
		// trigger follows at once. If the check fails, nothing is triggered.
		if(!isopen && stateInfo2.IsName("idle") && stateInfo2.normalizedTime > 1){
			HJ2Animator.SetTrigger("open");
			yield return new WaitForSeconds(10);
			isopen = true;
		}
		if(isopen){
			HJ2Animator.SetTrigger("close");
			isopen = false;
		}
	}
	
	//初始化声音
	private void InitAudios(){
		// Only the first three sources are used here.
		for(int i = 0; i < 3; i++){
			m_HuoJianAudios[i].Stop();
		}
	}
}
