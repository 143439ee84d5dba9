/*
 * Steps the rocket through its stages by setting the Animator integer "fly" to values 1 to 6,
 * along with particle effects, audio clips and HuoJianPanelCtrls panel ids 0 to 7. HideTaoYi leads
 * 10 s later to fly 2, panel 1 and audio 1, then audio 2. ErJiHuoJianFire leads 8 s later to fly 3
 * and panel 2. HideJianTou leads 8 s later to fly 4 and panel 3, then 9 s on to fly 5 and panel 4,
 * then to panels 5, 6 and 7 after 9.5 s and two 12.2 s gaps. InitState cancels these chains and
 * returns to idle.
 */
using UnityEngine;

/// <summary>
/// Runs the rocket stages. Public steps are called from outside, and private steps are chained
/// through Invoke delays. Needs at least 9 HuoJianObjs, 7 m_WeinXingObjs, 6 m_fires, 4 m_smokes
/// and 9 audio sources.
/// </summary>
public class HuoJianAnimParticle : MonoBehaviour {
	public ParticleSystem[] m_fires;
	public ParticleSystem[] m_smokes;
	public Transform[] HuoJianObjs;       //火箭模型隐藏
	public Transform[] m_WeinXingObjs;    //隐藏火箭尾箭模型
	
	private int animIndex;                 //动画状态标记
	private Animator anim;
    public HuoJianPanelCtrls _huojianPanel;
    public AudioSource[] m_huoJianAudios;    //火箭音效
	
	// Use this for initialization
	void Start () {
		anim = transform.GetComponent<Animator>();
		InitParticle();
	}
	
	//初始化整个火箭动画及交互特效
	public void InitState(){
		InitParticle();
		CancelInvoke();
		InitHuoJianAudios();
		animIndex = 0;
		anim.Play("idle");
		// Writes 0 so the Animator does not keep the last stage's value.
		anim.SetInteger("fly", animIndex);
		for(int i = 0; i < 9; i++){
			HuoJianObjs[i].gameObject.SetActive(true);
		}
		_huojianPanel.InitPanels();
	}
	
	//隐藏火箭（静态空中）
	public void HideWeiXing(){
		for(int i = 0; i < 7; i++){
			m_WeinXingObjs[i].gameObject.SetActive(false);
		}
	}
	
	//初始化粒子特效状态
	private void InitParticle(){
		HideWeiXing();
		for(int i = 0; i < 6; i++){
			m_fires[i].Stop();
		}
		for(int i = 0; i < 4; i++){
			m_smokes[i].Stop();
		}
	}
	
	//底舱烟雾生成
	public void TaoYiSmoke(){
		for(int i = 0; i < 4; i++){
			m_smokes[i].Play();
		}
		TaoYiPanelCtrl();
	}
	
	//第一话板块教室
	private void TaoYiPanelCtrl(){
		_huojianPanel.ReceiveID(0);
	}
	
	//回到动画trigger 让动画回到升空静态状态
	public void BeckToIdle(){
		// The Animator receives 6 while the field goes back to 0, so the Animator keeps 6 until
		// another stage writes over it.
		animIndex = 6;
		anim.SetInteger("fly", animIndex);
		animIndex = 0;
		
		for(int i = 0; i < 9; i++){
			HuoJianObjs[i].gameObject.SetActive(true);
		}
	}
	
	//教室空白时刻底舱尾巴喷气火焰关闭
	public void HideTaoYi(){
		for(int i = 0; i < 4; i++){
			m_smokes[i].Stop();
		}
		HuoJianObjs[0].gameObject.SetActive(false);
		
		// The first stage's fall follows 10 s later.
		Invoke("YiJiHuoJianOutAinm",10f);
	}
	
	//火箭箭头喷气燃烧
	//弹框教室出现
	private void WeiXingOpen(){
		animIndex = 5;
		anim.SetInteger("fly", animIndex);
		WeiXingTitlePanelCtrl();
	}
	
	private void WeiXingTitlePanelCtrl(){
		_huojianPanel.ReceiveID(4);
		m_huoJianAudios[5].Play();
		Invoke("HideWeiXingPanel",9.5f);
	}
	
	private void HideWeiXingPanel(){
		_huojianPanel.ReceiveID(5);
		m_huoJianAudios[6].Play();
		Invoke("Display123TitlePanels",12.2f);
	}
	
	private void Display123TitlePanels(){
		_huojianPanel.ReceiveID(6);
		m_huoJianAudios[7].Play();
		Invoke("DisPlayOne",12.2f);
	}
	
	private void DisPlayOne(){
		m_huoJianAudios[8].Play();
		_huojianPanel.ReceiveID(7);
	}
	
	public void ErJiHuoJianFire(){
		m_fires[5].Play();
		Invoke("JianTouOpen",8f);
	}
	
	//火箭箭头箭头喷气燃烧
	//弹框箭头出现
	private void JianTouOpen(){
		for(int i = 0; i < 7; i++){
			m_WeinXingObjs[i].gameObject.SetActive(true);
		}
		animIndex = 3;
		anim.SetInteger("fly", animIndex);
		JianTouPanelCtrl();
	}
	
	private void JianTouPanelCtrl(){
		_huojianPanel.ReceiveID(2);
		m_huoJianAudios[3].Play();
	}
	
	private void ErJiHuoJianFireStop(){
		m_fires[5].Stop();
	}
	
	//尾箭火焰消失
	public void HideErJiHuoJian(){
		HuoJianObjs[8].gameObject.SetActive(false);
	}
	
	//阶段点火后播放火箭动画
	public void PlayTaoYiAnim(){
		animIndex = 1;
		anim.SetInteger("fly", animIndex);
		m_huoJianAudios[0].Play();
	}
	
	//二级火箭模型隐藏
	public void HideJianTou(){
		// Hides indices 6 and 7.
		for(int i = 0; i < 2; i++){
			HuoJianObjs[i + 6].gameObject.SetActive(false);
		}
		
		Invoke("ErJiHuoJianLeave",8f);
	}
	
	private void ErJiHuoJianLeave(){
		animIndex = 4;
		anim.SetInteger("fly", animIndex);
		ErJITitlePanelCtrl();
	}
	
	//弹框如一级相同板块的弹框
	private void ErJITitlePanelCtrl(){
		_huojianPanel.ReceiveID(3);
		m_huoJianAudios[4].Play();
		Invoke("WeiXingOpen",9f);
	}
	
	//底舱火箭底部关闭火焰燃烧
	private void YiJiHuoJianOutAinm(){
		animIndex = 2;
		anim.SetInteger("fly", animIndex);
		YiJiHuoJianFireStop();
		m_huoJianAudios[1].Play();
		Invoke("ErJiDianHuo",3.76f);
	}
	
	private void ErJiDianHuo(){
		m_huoJianAudios[2].Play();
	}
	
	//底舱火箭模型隐藏
	public void HideYiJiHuoJian(){
		// Hides indices 1 to 5; index 0 is hidden by HideTaoYi and index 8 by HideErJiHuoJian.
		for(int i = 0; i < 5; i++){
			HuoJianObjs[i+1].gameObject.SetActive(false);
		}
	}
	
	//底舱火箭火焰展示
	public void YiJiHuoJianFire(){
		// Fires 0 to 4 belong to the first stage; index 5 is used by ErJiHuoJianFire.
		for(int i = 0; i < 5; i++){
			m_fires[i].Play();
		}
	}
	
	private void YiJiHuoJianFireStop(){
		for(int i = 0; i < 5; i++){
			m_fires[i].Stop();
		}
		YiJiTitlePanelCtrl();
	}
	
	private void YiJiTitlePanelCtrl(){
		_huojianPanel.ReceiveID(1);
	}
	
	//初始化火箭声音
	private void InitHuoJianAudios(){
		// Stops all nine audio sources used by the stages.
		for(int i = 0; i < 9; i++){
		    m_huoJianAudios[i].Stop();
		}
	}
}
