/*
 * Drives the car interaction. The map is shown first, and a tapped marker starts the car's move
 * and audio. 14.5 s later both map LineMeshAlpha components get isDisplay 2. 1.7 s after that the
 * static dpcEvent fires, the map is hidden and the car model grows in. Before the car grows, one
 * and two finger touches pan and zoom the camera passed to GetInteractCam; afterwards
 * DPCInteractAnim handles touch. Audio sources are used by index: 0 start, 1 car move, 2 open, 3
 * window, 4 down.
 */
using UnityEngine;


public class DPCInteract : MonoBehaviour {
	
	public delegate void ARToUIDelegate();
	public static event ARToUIDelegate dpcEvent; 
	
	
	private Camera _interactCam;
	
	private Transform m_transform;
	public GameObject _window;       //展示二维码对话框	
	public GameObject _maps;         //地图对象
	public GameObject _car;          //地盘车模型
	private int isChangeBig;         //判断车从发现到变大显示        变 大时：为1，不变时为0
	private float _Scal;
	private LineMeshAlpha _mapAlpha;         //地图物体交互效果
	private LineMeshAlpha _carAlpha;           //车图片交互效果
	private LineMeshAlpha _windowAlpha;     //展示二维码对话框交互视效
	private DPCMapManager _dpcMap;                //车走到每个节点的显示时间
	private DPCInteractAnim _dpcAnim;               //车模型动态效果
	public AudioSource[] _dpcAudios;            //播放音效
	
	void Start () {
		m_transform = transform;
		_windowAlpha = _window.transform.GetComponent<LineMeshAlpha>();
		_dpcMap = m_transform.FindChild("Map").GetComponent<DPCMapManager>();
		_dpcAnim = m_transform.FindChild("Car").GetComponent<DPCInteractAnim>();
		_mapAlpha = m_transform.FindChild("Map/maps").GetComponent<LineMeshAlpha>();
		_carAlpha = m_transform.FindChild("Map/carPic").GetComponent<LineMeshAlpha>();
	    	
		//初始时，播放开始的声音
		_dpcAudios[0].Play();
		Init();
	}
	
	
	private bool lockZoom;
	/// <summary>
	/// Resets for a restart. CancelInvoke drops any pending DisplayCar or DisplayCarDelay, so a
	/// half-run sequence cannot fire later.
	/// </summary>
	public void InitState(){
		//增加交互
		isChangeBig = 0;
		_Scal = 0;
		distance = 0;
		_mapAlpha.isDisplay = 0;
		_carAlpha.isDisplay = 0;
		_windowAlpha.AlphaZero();
		_dpcAnim.InitDPCAnim();
		Init();
		
		InitAudios();
		CancelInvoke();
		_dpcMap.InitMap();
		_dpcMap.InitCarPosition();
	}
	
	
	private void Init(){
		_window.SetActive(false);
		_maps.SetActive(true);
		_mapAlpha.isDisplay = 1;
		_carAlpha.isDisplay = 1;
		// The car starts at zero scale and stays hidden until Update grows it after
		// DisplayCarDelay.
		_car.transform.localScale = Vector3.zero;
		_dpcAnim.isChangeCar = false;
		lockZoom = false;
	}
	
	public void DisplayAnchor(){
		_dpcMap.DisplayAnchor();
	}
	
	private float distance,lastDist,curDist;
	private float maximumDistance = 0.75f;
	private float minimumDistance = 0f;
	private Touch touch;
	private Touch touch1,touch2;
	void Update () {
	  if(isChangeBig == 1){
		  // _Scal grows about 1 per second, so the car takes roughly 0.95 s to grow, then snaps to
		  // exactly one.
		  _Scal += Time.deltaTime;
		  _car.transform.localScale = new Vector3(_Scal,_Scal,_Scal);
		  if(_Scal > 0.95f){
			  _car.transform.localScale = Vector3.one;
			  isChangeBig = 0;
			  _Scal = 0;
			  _dpcAnim.isChangeCar = true;
			  //播放声响
              PlayOpenAudio();			  
		  }
	   }
		
		// Camera control runs only until DisplayCarDelay sets lockZoom.
		if(!lockZoom && _interactCam!=null){
			//单指拖动
		  if(Input.touchCount == 1){
			  if (Input.GetTouch(0).phase == TouchPhase.Moved){
				   touch = Input.GetTouch(0);
				   Vector2 delta = touch.deltaPosition;
			       // Moves the camera against the finger, 0.1 units per pixel per second, then
			       // clamps x and y to [-1, 1].
			       _interactCam.transform.Translate(-delta * Time.deltaTime * 0.1f);
				   _interactCam.transform.position = new Vector3(Mathf.Clamp(_interactCam.transform.position.x,-1f,1f),Mathf.Clamp(_interactCam.transform.position.y,-1f,1f),_interactCam.transform.position.z);   
		     }
		   }
		        
		       //两指双缩放
			  if(Input.touchCount > 1){
				   if (Input.GetTouch(0).phase == TouchPhase.Moved || Input.GetTouch(1).phase == TouchPhase.Moved)
			       {
			            touch1 = Input.GetTouch(0);
			            touch2 = Input.GetTouch(1);
						
			            //计算新旧两个touch间的距离
			            curDist = Vector2.Distance(touch1.position, touch2.position);
						
			            //比较上一张图和现在的图的距离，大于时为放大，小于时为缩小
			            if (curDist > lastDist){
			                // The zoom step is the distance between the two fingers' frame deltas
			                // times 0.01; moves of (10,0) and (-10,0) pixels give 20 and a step of
			                // 0.2.
			                distance += Vector2.Distance(touch1.deltaPosition, touch2.deltaPosition)*0.01f;
			            }
						else{
			                distance -= Vector2.Distance(touch1.deltaPosition, touch2.deltaPosition)*0.01f;
			            }
						
			            lastDist = curDist;
			        }
				}
			  // distance stays in [0, 0.75] and is written to the camera's z every frame, even
			  // with no touch.
			  if (distance <= minimumDistance){
			     distance = minimumDistance;
			  }
			  if(distance >= maximumDistance){
			     distance = maximumDistance;
			  }
			  _interactCam.transform.position = new Vector3(_interactCam.transform.position.x,_interactCam.transform.position.y,distance);
		    }
	   }
	
	//获取交互相机
	public void GetInteractCam(Camera _cam){
		_interactCam = _cam;
	}
	
	
	private void DisplayCar(){
		_mapAlpha.isDisplay = 2;
		_carAlpha.isDisplay = 2;
		
		Invoke("DisplayCarDelay",1.7f);
	}
	
	//地图消失后，地盘车变大
	void DisplayCarDelay(){
		if(dpcEvent != null){
			dpcEvent();
		}
		_dpcMap.CarBackToPos();
		
		_maps.SetActive(false);
		isChangeBig = 1;
		lockZoom = true;
		// Needs GetInteractCam to have been called; the camera is reset so the grown car is seen
		// from a fixed view.
		_interactCam.transform.position = Vector3.zero;
		_interactCam.fieldOfView = 60f;
	}
	
	
	
	//点击车模型之后 呼叫弹框Window从无到有
	public void DisplayWindow(){
		_window.SetActive(true);
		_windowAlpha.isDisplay = 1;
		
		PlayWindowAudio();
	}
	//播放Window音效
	private void PlayWindowAudio(){
		_dpcAudios[2].Stop();
		_dpcAudios[3].Play();
	}
	
	//元件点击之后 Window要从有到无
	public void HideWindow(){
		_windowAlpha.isDisplay = 2;
	}
	
	
	
	//播放字幕滚动完毕之后，播放地盘发动出发声音
	public void PlayCarMoveAudio(){
		_dpcAudios[0].Stop();
		_dpcAudios[1].Play();
		
		Invoke("DisplayCar",14.5f);
	}
	
	//地图搬到之后，播放地盘变大声音
	private void PlayOpenAudio(){
		_dpcAudios[1].Stop();
		_dpcAudios[2].Play();
	}
	
	public void PlayDownAudio(){
		_dpcAudios[3].Stop();
		_dpcAudios[4].Play();
	}
	
	//初始化声音
	private void InitAudios(){
		// Assumes at least five audio sources.
		for(int i = 0; i < 5; i++){
			_dpcAudios[i].Stop();
		}
	}
}
