/*
 * Turns a short tap on a map marker into a move order. A press and release under 0.2 s sends this
 * marker's Start position and _anchorID to the parent DPCMapManager and plays the move audio. It
 * then sets lockClick, which blocks further taps until the car arrives.
 */
using UnityEngine;

public class DPCAnchor : MonoBehaviour{
	private Transform m_transform;

	private DPCInteract _dpcInteract;
	private DPCMapManager _carCtrl;
	private Vector3 _selfPos;
	public int _anchorID;         //dpc地图数字序列
	private float begin,end;
	
	void Start () {
		m_transform = transform;
		_carCtrl = m_transform.parent.GetComponent<DPCMapManager>();
		_dpcInteract = m_transform.root.GetComponent<DPCInteract>();
		_selfPos = m_transform.position;
	}
	
	void OnMouseDown(){
		begin = Time.time;
	}
	
	void OnMouseUp(){
		end = Time.time;
		if(end - begin < 0.2f && !_carCtrl.lockClick ){
		   _carCtrl.ReceivePos(_selfPos,_anchorID);
			
			//播放声音
			_dpcInteract.PlayCarMoveAudio();
			
			_carCtrl.lockClick = true;
		}
	}
	
	
}
