/*
 * Plays the visual effects for the four TKMK steps on a model. Each public step method sets flags
 * that Update turns into per-frame colour or light animation. The first three steps also show a
 * title panel, and every step schedules StopTwinkle after 4 seconds to return all effects to rest.
 * InitTKMK does the same reset at once and also cancels any pending StopTwinkle.
 */
using UnityEngine;

public class TKMKInteract : MonoBehaviour
{
	private Light _light02,_light;
	public Transform[] m_TitlePanels;
	public Transform m_Lizi2;
	bool isEle,isRotate;
	public Transform neizhenkong,xianquan,neibu;
	Renderer neibuRender,xianquanRender,zhenkongRender;
	float lerp;
	int tkmkState;
	bool isSmall,ischange;
	private int _speed=1000;
	Color zhenkong1=new Color(0f,0.75f,0.75f);
	Color zhenkong2=new Color(0f,0.3f,0.3f);
	private float curve=4f,curveSpeed=15f;
	private float _smallCurve=0.5f;
	void Start () {
		xianquanRender=xianquan.GetComponent<Renderer>();
		zhenkongRender=neizhenkong.GetComponent<Renderer>();
		neibuRender=neibu.GetComponent<Renderer>();
		_light02=transform.FindChild("light02").GetComponent<Light>();
		_light=transform.FindChild("light").GetComponent<Light>();
		_light02.intensity=0f;
		_light.intensity=0f;
		InitTitlePanels();
		neibu.gameObject.SetActive(false);
	}
	/// <summary>
	/// Needs at least three entries in m_TitlePanels.
	/// </summary>
	void InitTitlePanels(){
		for(int i=0;i<3;i++){
			m_TitlePanels[i].gameObject.SetActive(false);
		}
	}
	void Update () {
		// PingPong goes from 0 to 1 and back every 2 seconds; it drives all three colour blends.
		lerp=Mathf.PingPong(Time.time,1);
		if(isRotate){
			m_Lizi2.transform.Rotate(Vector3.up,Time.deltaTime*_speed);
			// _smallCurve bounces between about 0.5 and 2.5 at 15 units per second, reversing once
			// it passes a bound.
			if(!isSmall){
				_smallCurve+=Time.deltaTime*curveSpeed;
				_light02.intensity=_smallCurve;
				if(_smallCurve>2.5f){
					isSmall=true;
				}
			}else{
				_smallCurve-=Time.deltaTime*curveSpeed;
				_light02.intensity=_smallCurve;
				if(_smallCurve<0.5f){
					isSmall=false;
				}
			}
		}
		if(isEle){
			if(!ischange){
				// Same bounce between 4 and 8; one rise takes about 4/15 = 0.27 s.
				curve+=Time.deltaTime*curveSpeed;
				_light.intensity=curve;
				if(curve>8f){
					ischange=true;
				}
			}else{
				curve-=Time.deltaTime*curveSpeed;
				_light.intensity=curve;
				if(curve<4f){
					ischange=false;
				}
			}
		}
		if(tkmkState==1){
			// sharedMaterial changes the material used by every renderer that shares it, so
			// StopTwinkle and InitTKMK set it back to zhenkong1.
			zhenkongRender.sharedMaterial.color=Color.Lerp(zhenkong1,zhenkong2,lerp);
		}
		if(tkmkState==2){
			xianquanRender.material.color=Color.Lerp(Color.red,Color.magenta,lerp);
		}
		if(tkmkState==3){
			neibuRender.material.color=Color.Lerp(Color.red,Color.yellow,lerp);
		}
	}

	public void TKMK_Vacuum(){
		tkmkState=1;
		m_TitlePanels[0].gameObject.SetActive(true);
		Invoke("StopTwinkle",4f);
	}

	public void TKMK_Cooling(){
		tkmkState=2;
		m_TitlePanels[1].gameObject.SetActive(true);
		Invoke("StopTwinkle",4f);
	}

	public void TKMK_Heating(){
		neibu.gameObject.SetActive(true);
		m_TitlePanels[2].gameObject.SetActive(true);
		tkmkState=3;
		Invoke("StopTwinkle",4f);
	}

	/// <summary>
	/// Sets no state and shows no title panel; it only starts the spin and both light bounces.
	/// </summary>
	public void TKMK_Discharge(){
		isRotate=true;
		isEle=true;
		Invoke("StopTwinkle",4f);
	}

	void StopTwinkle(){
		isRotate=false;
		isEle=false;
		_light02.intensity=0f;
		_light.intensity=0f;
		tkmkState=0;
		neibu.gameObject.SetActive(false);
		zhenkongRender.sharedMaterial.color=zhenkong1;
		xianquanRender.material.color=Color.red;
		InitTitlePanels();
	}
	public void InitTKMK(){
		isEle=false;
		isRotate=false;
		_light02.intensity=0f;
		_light.intensity=0f;
		tkmkState=0;
		zhenkongRender.sharedMaterial.color=zhenkong1;
		xianquanRender.material.color=Color.red;
		InitTitlePanels();
		CancelInvoke();
		neibu.gameObject.SetActive(false);
	}
}
