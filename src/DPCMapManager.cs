/*
 * Holds the map's destination markers, their colliders and line effects, and moves the car toward
 * a chosen marker. ReceivePos sets the target and speed and shows that marker's line and collider.
 * Update moves the car; on arrival, InitMap hides everything and unlocks clicks.
 */
using UnityEngine;

public class DPCMapManager : MonoBehaviour {
	public Transform _car;                  //地盘车动画模型
	private Vector3 _mudidiPos,_carPos;     //_mudidiPos为地图节点标记的目的地    _carPos为元件初始化位置，与元件点击后缩小位置一样，方便计算距离
	private float _distance;               //目的地与初始地距离
	private bool isMove;                  //判断地盘车是否有运动的趋势
	private float _speed;                //车运动速度
	public Transform[] _anchorArr;       //地图标记节点
	public Transform[] _colliderArr;     //节点交互碰撞
	public UVTest[] _lineArr;          //线条交互
	/// <summary>
	/// All three arrays need at least this many entries.
	/// </summary>
	private int _count = 16;          //有多少个目的地
	public bool lockClick;            //锁住点击
	
	void Start () {
		_carPos = _car.position;
		InitMap();
		DisplayAnchor();
	}
	
	void Update () {
		//地盘车运动
		if(isMove){
			_car.position = Vector3.MoveTowards(_car.position,_mudidiPos,Time.deltaTime * _speed);
			if(Vector3.Distance(_car.position,_mudidiPos)<0.01f){
				isMove = false;
				lockClick = false;
				InitMap();
			}
		}
	}
	
	//当元件缩小后回到初始地点 重新摆放地盘车地图的位置
	public void CarBackToPos(){
		_car.position = _carPos;
	}
	
	/// <summary>
	/// 地盘车运动的具体方法以及粉笔显示的处理
	/// </summary>
	/// <param name="_position">目的地地址</param>
	/// <param name="_id">目的地序号id</param>
	public void ReceivePos(Vector3 _position,int _id){
		_mudidiPos = _position;
		_distance = Vector3.Distance(_car.position,_mudidiPos);       //车的位置与目的地位置距离
		// Speed is a quarter of the distance, so every trip lasts about 4 s; a distance of 2 gives
		// speed 0.5.
		_speed = _distance * 0.25f;                      //获得车站运动的速度		
		DisplayLineByID(_id);                            //目的地路线粉笔交互显示
		isMove = true;                                   //车开始运动
	}
	
	//粉笔交互线条的显示及车辆经过地点的处理
	private void DisplayLineByID(int id){
		for(int i = 0; i < _count; i++){
			// Marker ids are 1-based, so id 1 uses index 0. An id outside 1 to 16 shows no line
			// and leaves every collider off.
			if(i == id-1){
			   _lineArr[i].gameObject.SetActive(true);  //车辆经过的地点显示粉笔
			   // At 0.25 per second, the line's UVTest clip reaches 0.98 in about 3.9 s, close to
			   // the trip time.
			   _lineArr[i]._speed = 0.25f;			   //设置粉笔快慢
			}
		}
		
		for(int i = 0; i < _count; i++){
			if(i!=id-1){
			  _colliderArr[i].gameObject.SetActive(false);
			}else{
			  _colliderArr[i].gameObject.SetActive(true);
			}
		}
	}
	
	
	//初始化地图
	public void InitMap(){
		for(int i = 0; i < _count; i++){
			_anchorArr[i].localScale = Vector3.zero;
		}
		for(int i = 0; i < _count; i++){
			_colliderArr[i].gameObject.SetActive(false);
		}
		for(int i = 0; i < _count; i++){
			_lineArr[i].m_UClip = 0;
			_lineArr[i].gameObject.SetActive(false);
		}
		isMove = false;
		lockClick = false;
	}
	
	public void InitCarPosition(){
		_car.localPosition = new Vector3(-0.001f,-0.001f,0.05f);
	}
	
	//地盘车交互启动，展示目的地
	public void DisplayAnchor(){                   
		for(int i = 0; i < _count; i++){
			_anchorArr[i].localScale = new Vector3(0.2f,0.2f,0.2f);
		}
		for(int i = 0; i < _count; i++){
			_colliderArr[i].gameObject.SetActive(true);
		}
	}
	
}
