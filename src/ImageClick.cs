/*
 * Opens help pages through the PageStackManager on the same object, choosing the page from a model
 * ID and the isChangePic flag. A tap on caozuoBtn opens the page for objID. ARObjUICtrl calls the
 * AutoShow methods so that each page also opens by itself the first time, which is tracked by
 * counters on the Toolbox singleton.
 */
using UnityEngine;
using UnityEngine.UI;
public class ImageClick : MonoBehaviour 
{
	public int objID;
	public Button caozuoBtn;
	private PageStackManager rootPageManager;
	public bool isChangePic; 
	void Start(){
		rootPageManager=transform.GetComponent<PageStackManager>();
		caozuoBtn.onClick.RemoveAllListeners();
		caozuoBtn.onClick.AddListener(Imageclick);
	}
	void Imageclick(){
		// An objID of zero or below means no model, so the tap is ignored.
		if(objID>0){
			SwitchObjCaoZuoPanel(objID);
		}
	}
	/// <summary>
	/// The page index is 2*(index-1), plus 1 when isChangePic is set; for example, ID 3 in
	/// interactive mode opens page 5.
	/// </summary>
	void SwitchObjCaoZuoPanel(int index){
		switch(index){
		case 1:
			if(!isChangePic){
				rootPageManager.OnSubImgClick(0);
			}else{
				rootPageManager.OnSubImgClick(1);
			}
			break;
		case 2:
			if(!isChangePic){
				rootPageManager.OnSubImgClick(2);
			}else{
				rootPageManager.OnSubImgClick(3);
			}
			break;
		case 3:
			if(!isChangePic){
				rootPageManager.OnSubImgClick(4);
			}else{
				rootPageManager.OnSubImgClick(5);
			}
			break;
		case 4:
			if(!isChangePic){
				rootPageManager.OnSubImgClick(6);
			}else{
				rootPageManager.OnSubImgClick(7);
			}
			break;
		}
	}
	/// <summary>
	/// Opens the view-mode page only while the Toolbox counter is below 1, then sets the counter to
	/// 1, so repeat calls do nothing. It relies on rootPageManager, which is assigned only in
	/// Start.
	/// </summary>
	public void AutoShowCaoZuoPanel(int index){
		switch(index){
		case 1:
			if(Singleton<Toolbox>.Instance.GetMissile1Title()<1){
				rootPageManager.OnSubImgClick(0);
				Singleton<Toolbox>.Instance.SetMissile1Title(1);
			}
			break;
		case 2:
			if(Singleton<Toolbox>.Instance.GetFYD1Title()<1){
				rootPageManager.OnSubImgClick(2);
				Singleton<Toolbox>.Instance.SetFYD1Title(1);
			}
			break;
		case 3:
			if(Singleton<Toolbox>.Instance.GetDPC1Title()<1){
				rootPageManager.OnSubImgClick(4);
				Singleton<Toolbox>.Instance.SetDPC1Title(1);
			}
			break;
		case 4:
			if(Singleton<Toolbox>.Instance.GetHJ1Title()<1){
				rootPageManager.OnSubImgClick(6);
				Singleton<Toolbox>.Instance.SetHJ1Title(1);
			}
			break;
		}
	}
	/// <summary>
	/// Same pattern for the interactive pages, using the second set of counters.
	/// </summary>
	public void AutoShowHuDongCaoZuoPanel(int index){
		switch(index){
		case 1:
			if(Singleton<Toolbox>.Instance.GetMissile2Title()<1){
				rootPageManager.OnSubImgClick(1);
				Singleton<Toolbox>.Instance.SetMissile2Title(1);
			}
			break;
		case 2:
			if(Singleton<Toolbox>.Instance.GetFYD2Title()<1){
				rootPageManager.OnSubImgClick(3);
				Singleton<Toolbox>.Instance.SetFYD2Title(1);
			}
			break;
		case 3:
			if(Singleton<Toolbox>.Instance.GetDPC2Title()<1){
				rootPageManager.OnSubImgClick(5);
				Singleton<Toolbox>.Instance.SetDPC2Title(1);
			}
			break;
		case 4:
			if(Singleton<Toolbox>.Instance.GetHJ2Title()<1){
				rootPageManager.OnSubImgClick(7);
				Singleton<Toolbox>.Instance.SetHJ2Title(1);
			}
			break;
		}
	}
}
