/*
 * Drives the UI that switches a scanned AR model between view and interactive mode. The change
 * button calls ChangeModel, which uses isClick to enter or leave the mode for the current model.
 * Entering goes through InteractModel, which hides the AR object, slides uiBG out and activates
 * gyroCam; leaving goes through ViewModel, which reverses that. Each model also adds its own
 * controls and asks ARObjCloneManager to clone its interactive copy on the first entry and to
 * re-show it on later entries. DPCInteract and HuoJianInteract call back through static events
 * that are subscribed in Start and removed in OnDestroy.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
/// <summary>
/// Switches each scanned model between view and interactive mode. _dortavikObjID picks the model: 1
/// missile, 2 vacuum chamber, 3 DPC, 4 rocket.
/// </summary>
public class ARObjUICtrl : MonoBehaviour {
	/// <summary>
	/// Joystick behaviour on the child named Joystack; it is enabled only in missile interactive
	/// mode.
	/// </summary>
	private JoystackCc _joyStack;
	public GameObject ArManagerObj;
	public RectTransform joyStack,dpcImage;
	public Button changeButton,caozuoButton,openInfoButton,tkmkMovieButton,huojianFireButton,_btn1,_btn2,_btn3,_btn4;
	public RectTransform uiBG,MoviePanel;
	public Animator HJ_handsImage;
	private Text text;
	private GyroCtrl m_GyroCtrl;
	public Camera gyroCam;
	public AnimationCurve m_FadeCurve;
	public ARObjCloneManager _cloneManager;
	private ImageClick _imageClick;
	private ARObjManager _arobjmanager;
	private MoviePageCtrl _moviePageCtrl;
	public int _dortavikObjID;
	/// <summary>
	/// True while in interactive mode, and it picks the branch in ChangeModel.
	/// </summary>
	bool isClick;
	/// <summary>
	/// Set and cleared together with isClick, but it is read only by HideInteractBtn.
	/// </summary>
	bool _interactState;
	/// <summary>
	/// Each flag is set on a model's first clone, so later entries re-show the existing copy
	/// instead of cloning again; nothing in this class clears them after Start.
	/// </summary>
	bool isCloneBomber;
	bool isCloneTKMK,isCloneDPC,isCloneHuoJian;
	/// <summary>
	/// Gates HuoJianFire so that one shot is fired per arming by DisplayHuoJianBtn or
	/// HuoJian_Interact.
	/// </summary>
	bool isCanFire;
	public float m_AnimTime=0.4f;
	/// <summary>
	/// Labels for changeButton: it shows the mode it would switch to, so InteractModel sets
	/// _viewModel and ViewModel sets _interactModel.
	/// </summary>
	readonly string _viewModel="观看模式";
	readonly string _interactModel="互动模式";
	/// <summary>
	/// Local positions for the four TKMK step buttons: hidePos parks a button and displayPos shows
	/// it.
	/// </summary>
	Vector3 hidePos=new Vector3(0,-90f,0);
	Vector3 displayPos=new Vector3(0,65f,0);
	/// <summary>
	/// The components of this field are used as Y positions, not as a vector: y (-305) is the shown
	/// height and x (-600) and z (-450) are off-screen heights.
	/// </summary>
	Vector3 _btnPos=new Vector3(-600f,-305f,-450f);
	/// <summary>
	/// The X positions uiBG slides between: FadeOutUIBG ends at endPosX and FadeInUIBG ends at
	/// beginPosX.
	/// </summary>
	float endPosX=30f,beginPosX=-124.5f;
	/// <summary>
	/// Caches component lookups and wires the button handlers; clearing runtime listeners first
	/// means each button calls the one handler added here. FindChild expects children named Text
	/// and Joystack.
	/// </summary>
	void Awake(){
		_btn1.onClick.RemoveAllListeners();
		_btn1.onClick.AddListener(TKMK_Vacuum);
		_btn2.onClick.RemoveAllListeners();
		_btn2.onClick.AddListener(TKMK_Cool);
		_btn3.onClick.RemoveAllListeners();
		_btn3.onClick.AddListener(TKMK_Heating);
		_btn4.onClick.RemoveAllListeners();
		_btn4.onClick.AddListener(TKMK_Discharge);
		changeButton.onClick.RemoveAllListeners();
		changeButton.onClick.AddListener(ChangeModel);
		huojianFireButton.onClick.RemoveAllListeners();
		huojianFireButton.onClick.AddListener(HuoJianFire);
		tkmkMovieButton.onClick.RemoveAllListeners();
		tkmkMovieButton.onClick.AddListener(PlayMovie);
		m_GyroCtrl=gyroCam.GetComponent<GyroCtrl>();
		_imageClick=caozuoButton.GetComponent<ImageClick>();
		_arobjmanager=ArManagerObj.GetComponent<ARObjManager>();
		text=changeButton.transform.FindChild("Text").GetComponent<Text>();
		_moviePageCtrl=MoviePanel.transform.GetComponent<MoviePageCtrl>();
		_joyStack=joyStack.transform.FindChild("Joystack").GetComponent<JoystackCc>();
	}
	/// <summary>
	/// Starts in view mode: nothing is cloned, the joystick and gyro control are off, and gyroCam
	/// is reset to a 60 degree perspective camera and deactivated.
	/// </summary>
	void Start () {
		isCloneTKMK=false;
		isCloneDPC=false;
		isCloneHuoJian=false;
		isCloneBomber=false;
		_joyStack.enabled=false;
		if(gyroCam!=null){
			gyroCam.orthographic=false;
			gyroCam.fieldOfView=60f;
			m_GyroCtrl.enabled=false;
			gyroCam.transform.localRotation=Quaternion.identity;
		}
		if(_imageClick!=null){
			_imageClick.isChangePic=false;
		}
		gyroCam.gameObject.SetActive(false);
		HJ_handsImage.enabled=false;
		// The static events would keep calling this object after it is gone, which is why
		// OnDestroy removes these same handlers.
		DPCInteract.dpcEvent+=HideDPCImage;
		HuoJianInteract.huojianEvent+=DisplayHuoJianBtn;
	}
	void OnDestroy(){
		DPCInteract.dpcEvent-=HideDPCImage;
		HuoJianInteract.huojianEvent-=DisplayHuoJianBtn;
	}
	/// <summary>
	/// The TKMK steps cycle Vacuum, Cool, Heating, Discharge and back to Vacuum; each hides its own
	/// button and shows the next one 4 seconds later. TKMKViewModel cancels any pending show.
	/// </summary>
	void TKMK_Vacuum(){
		_cloneManager.TKMKVacuum();
		_btn1.transform.localPosition=hidePos;
		Invoke("DisplayBtn2",4f);
	}
	void DisplayBtn2(){
		_btn2.transform.localPosition=displayPos;
	}
	void TKMK_Cool(){
		_cloneManager.TKMK_Cool();
		_btn2.transform.localPosition=hidePos;
		Invoke("DisplayBtn3",4f);
	}
	void DisplayBtn3(){
		_btn3.transform.localPosition=displayPos;
	}
	void TKMK_Heating(){
		_cloneManager.TKMK_Hot();
		_btn3.transform.localPosition=hidePos;
		Invoke("DisplayBtn4",4f);
	}
	void DisplayBtn4(){
		_btn4.transform.localPosition=displayPos;
	}
	void TKMK_Discharge(){
		_cloneManager.TKMK_Discharge();
		_btn4.transform.localPosition=hidePos;
		Invoke("DisplayBtn1",4f);
	}
	void DisplayBtn1(){
		_btn1.transform.localPosition=displayPos;
	}
	/// <summary>
	/// Hides every AR object before opening the movie page.
	/// </summary>
	void PlayMovie(){
		_arobjmanager.HodeAllObjs();
		_moviePageCtrl.MoviePageHandler();
	}
	void HideHuoJianBtn(){
		HJ_handsImage.enabled=false;
		// Only y changes; _btnPos.x (-600) puts the fire button off-screen.
		huojianFireButton.transform.localPosition=new Vector3(huojianFireButton.transform.localPosition.x,_btnPos.x,huojianFireButton.transform.localPosition.z);
	}
	/// <summary>
	/// Also runs from HuoJianInteract.huojianEvent, which re-arms the fire button after a shot.
	/// </summary>
	void DisplayHuoJianBtn(){
		HJ_handsImage.enabled=true;
		isCanFire=true;
		huojianFireButton.transform.localPosition=new Vector3(huojianFireButton.transform.localPosition.x,_btnPos.y,huojianFireButton.transform.localPosition.z);
	}
	void HuoJianFire(){
		// Disarming right after the shot makes further presses do nothing until the button is
		// re-armed.
		if(isCanFire){
			_cloneManager.FireHuoJian();
			HideHuoJianBtn();
			isCanFire=false;
		}
	}
	/// <summary>
	/// Shows the change button at the visible height (-305), labels it for interactive mode, and
	/// lets ImageClick open the model's view-mode help page if it has not opened before.
	/// </summary>
	public void DisPlayButton(int objID){
		changeButton.transform.localPosition=new Vector3(changeButton.transform.localPosition.x,_btnPos.y,changeButton.transform.localPosition.z);
		text.text=_interactModel;
		_imageClick.AutoShowCaoZuoPanel(objID);
	}
	void ChangeModel(){
		// IDs outside 1 to 4 fall through and do nothing.
		switch(_dortavikObjID){
		case 1:
			if(!isClick){
				MissileInteractiveMode();
			}else{
				MissileViewMode();
			}
			break;
		case 2:
			if(!isClick){
				TKMKInteractModel();
			}else{
				TKMKViewModel();
			}
			break;
		case 3:
			if(!isClick){
				DPC_Interact();
			}else{
				DPCViewModel();
			}
			break;
		case 4:
			if(!isClick){
				HuoJian_Interact();
			}else{
				HuoJianView();
			}
			break;
		}
	}
	public void ResumeARObjs(){
		_arobjmanager.ReactiveAllObjs();
	}
	void StopVoice(){
		_arobjmanager.StopARAudio();
		_arobjmanager.HideARObj();
	}
	public void HideInteractBtn(){
		// _btnPos.z (-450) moves the change button off-screen. When in interactive mode, view mode
		// is restored 0.1 s later through Invoke.
		changeButton.transform.localPosition=new Vector3(changeButton.transform.localPosition.x,_btnPos.z,changeButton.transform.localPosition.z);
		if(_interactState){
			Invoke("ScanInInteractModel",0.1f);
		}
	}
	void ScanInInteractModel(){
		_interactState=false;
		switch(_dortavikObjID){
		case 1:
			MissileViewMode();
			break;
		case 2:
			TKMKViewModel();
			break;
		case 3:
			DPCViewModel();
			break;
		case 4:
			HuoJianView();
			break;
		}
	}
	/// <summary>
	/// Turns on gyro control and the joystick (raised to y -210) and clones targets on every entry;
	/// the bomber is cloned once and re-shown on later entries.
	/// </summary>
	void MissileInteractiveMode(){
		InteractModel();
		m_GyroCtrl.enabled=true;
		joyStack.localPosition=new Vector3(joyStack.transform.localPosition.x,-210f,joyStack.transform.localPosition.z);
		_joyStack.enabled=true;
		_cloneManager.CloneTarget();
		if(!isCloneBomber){
			_cloneManager.CloneMissile();
			isCloneBomber=true;
		}else{
			_cloneManager.DisplayBomber();
		}
	}
	/// <summary>
	/// Reverses MissileInteractiveMode: the joystick drops to y -510 and the targets are destroyed.
	/// </summary>
	void MissileViewMode(){
		_joyStack.enabled=false;
		joyStack.localPosition=new Vector3(joyStack.transform.localPosition.x,-510f,joyStack.transform.localPosition.z);
		if(_cloneManager!=null){
			_cloneManager.DestoryTargets();
			_cloneManager.HideBomber();
			m_GyroCtrl.enabled=false;
		}
		ViewModel();
	}
	/// <summary>
	/// Shows the movie button and the first step button, and switches gyroCam to orthographic with
	/// size 0.35; TKMKViewModel sets it back to perspective.
	/// </summary>
	void TKMKInteractModel(){
		tkmkMovieButton.transform.localPosition=new Vector3(tkmkMovieButton.transform.localPosition.x,_btnPos.y,tkmkMovieButton.transform.localPosition.z);
		_btn1.transform.localPosition=displayPos;
		InteractModel();
		gyroCam.orthographic=true;
		gyroCam.orthographicSize=0.35f;
		if(!isCloneTKMK){
			_cloneManager.CloneTKMK();
			isCloneTKMK=true;
		}else{
			_cloneManager.DisplayTKMK();
		}
	}
	void TKMKViewModel(){
		// Stops any pending DisplayBtnN so that no step button comes back after leaving; all four
		// are then parked at hidePos.
		CancelInvoke();
		_cloneManager.DistoryTKMK();
		gyroCam.orthographic=false;
		ViewModel();
		_btn1.transform.localPosition=hidePos;
		_btn2.transform.localPosition=hidePos;
		_btn3.transform.localPosition=hidePos;
		_btn4.transform.localPosition=hidePos;
		tkmkMovieButton.transform.localPosition=new Vector3(tkmkMovieButton.transform.localPosition.x,_btnPos.z,tkmkMovieButton.transform.localPosition.z);
	}
	/// <summary>
	/// Dpc image x of 250 hides it and -170 shows it; this method also runs from
	/// DPCInteract.dpcEvent.
	/// </summary>
	public void HideDPCImage(){
		dpcImage.localPosition=new Vector3(250f,dpcImage.localPosition.y,dpcImage.localPosition.z);
	}
	void DPC_Interact(){
		InteractModel();
		dpcImage.localPosition=new Vector3(-170f,dpcImage.localPosition.y,dpcImage.localPosition.z);
		if(!isCloneDPC){
			_cloneManager.CloneDPC();
			isCloneDPC=true;
		}else{
			_cloneManager.DisplayDPC();
		}
	}
	void DPCViewModel(){
		dpcImage.localPosition=new Vector3(250f,dpcImage.localPosition.y,dpcImage.localPosition.z);
		_cloneManager.DistoryDPC();
		ViewModel();
	}
	void HuoJian_Interact(){
		InteractModel();
		DisplayHuoJianBtn();
		isCanFire=true;
		m_GyroCtrl.enabled=true;
		// Narrows gyroCam to a 7 degree field of view, which ViewModel restores to 60.
		gyroCam.fieldOfView=7f;
		if(!isCloneHuoJian){
			_cloneManager.CloneHuoJian();
			isCloneHuoJian=true;
		}else{
			_cloneManager.DisplayHuoJian();
		}
	}	
	void HuoJianView(){
		isCanFire=false;
		HideHuoJianBtn();
		m_GyroCtrl.enabled=false;
		_cloneManager.HideHuoJian();
		ViewModel();
	}
	/// <summary>
	/// Shared exit path for every model: it resets and deactivates gyroCam, shows the center camera
	/// and AR object, and clears isClick so that the next ChangeModel enters interactive mode.
	/// </summary>
	void ViewModel(){
		text.text=_interactModel;
		StartCoroutine(FadeInUIBG());
		gyroCam.fieldOfView=60f;
		gyroCam.transform.position=Vector3.zero;
		gyroCam.transform.rotation=Quaternion.identity;
		gyroCam.gameObject.SetActive(false);
		_arobjmanager.DisplayCenterCam();
		openInfoButton.transform.localPosition=new Vector3(openInfoButton.transform.localPosition.x,60f,0);
		isClick=false;
		_interactState=false;
		_imageClick.isChangePic=false;
		_arobjmanager.DisplayARObj();
	}
	void InteractModel(){
		// StopVoice runs first, so ARObjManager stops audio and hides the AR object before the
		// model's copy is cloned or shown. Setting isChangePic makes ImageClick pick the
		// interactive help pages.
		StopVoice();
		text.text=_viewModel;
		StartCoroutine(FadeOutUIBG());
		gyroCam.gameObject.SetActive(true);
		_arobjmanager.HideCenterCam();
		openInfoButton.transform.localPosition=new Vector3(openInfoButton.transform.localPosition.x,-500f,0);
		_imageClick.AutoShowHuDongCaoZuoPanel(_dortavikObjID);
		isClick=true;
		_interactState=true;
		_imageClick.isChangePic=true;
		_arobjmanager.CloseInfoPanel();
		
	}
	IEnumerator FadeInUIBG(){
		// Progress uses elapsed Time.time, so the slide lasts m_AnimTime at any frame rate.
		float starttime=Time.time;
		float ratio=0;
		float curvevalue=0;
		while(Time.time-starttime<m_AnimTime){
			ratio=(Time.time-starttime)/m_AnimTime;
			curvevalue=m_FadeCurve.Evaluate(ratio);
			
			Vector3 tempVector=uiBG.localPosition;
			// At curve 0, x equals endPosX (30); at curve 1, x equals beginPosX (-124.5). The last
			// line snaps to beginPosX in case the final frame stops short.
			tempVector.x=beginPosX-(1-curvevalue)*(beginPosX-endPosX);
			uiBG.localPosition=tempVector;
			
			yield return null;
		}
		uiBG.localPosition=new Vector3(beginPosX,uiBG.localPosition.y,uiBG.localPosition.z);
	}
	IEnumerator FadeOutUIBG(){
		float starttime=Time.time;
		float ratio=0;
		float curvevalue=0;
		while(Time.time-starttime<m_AnimTime){
			// Example with m_AnimTime 0.4: at 0.2 s the ratio is 0.5; if the curve gives 0.5
			// there, x = 30 - 0.5 * 154.5 = -47.25.
			ratio=(Time.time-starttime)/m_AnimTime;
			curvevalue=m_FadeCurve.Evaluate(ratio);
			Vector3 tempVector=uiBG.localPosition;
			// This mirrors FadeInUIBG and ends exactly at endPosX (30).
			tempVector.x=endPosX-(1-curvevalue)*(endPosX-beginPosX);
			uiBG.localPosition=tempVector;
			
			yield return null;
		}
		uiBG.localPosition=new Vector3(endPosX,uiBG.localPosition.y,uiBG.localPosition.z);
	}
}
