/*
 * Handles the car model once it has grown. While isChangeCar is set, one finger rotates it about
 * the world vertical axis and two fingers scale it. A short tap drives an Animator through open,
 * move, down and close, with delayed calls that show and hide DPCInteract's window.
 */
using UnityEngine;


public class DPCInteractAnim : MonoBehaviour {
	private Animator anim;
	private DPCInteract m_DPCInteract;
	private AnimatorStateInfo stateInfo;
	/// <summary>
	/// 判断开关弹框及弹框开关 开为false 关为true
	/// </summary>
	public bool isChangeAnim;
	
	public bool isChangeCar;    //改变大小及方向的开关
	private Touch oldTouch1;     //上次触摸点1(手指1)
	private Touch oldTouch2;
	private Touch newTouch1;   //当前点1
	private Touch newTouch2;
	private float oldDistance;
	private float newDistance;
	private float offset;
	private Vector2 deltaPos = Vector2.zero;
	
	void Start () {
		anim = transform.GetComponent<Animator>();
		m_DPCInteract = transform.parent.GetComponent<DPCInteract>();
	}
	
	private Vector3 scale = Vector3.zero;
	private Vector3 localScale = Vector3.zero;
	private float scaleFactor;
	private float begin,end;
	void Update () {
		if(isChangeCar){
			//判断触摸数量为单点触摸
	   if( Input.touchCount<=0)
	   {
	       return;
	   }
	    else if(Input.touchCount==1) // 单点触摸， 水平上下旋转
	   {
	       Touch oneTouch =Input.GetTouch(0);
           if(oneTouch.phase == TouchPhase.Moved)
	      {
	      //移动端航向角计算
		  deltaPos = oneTouch.deltaPosition;
	      // Turns one degree per pixel of horizontal drag.
	      transform.Rotate(Vector3.down * deltaPos.x, Space.World);
	       }
	       return;
	   }
	   
		newTouch1 = Input.GetTouch(0);
        newTouch2 = Input.GetTouch(1);

        // 如果第二点开始触碰，记录旧的触摸点
        if(newTouch2.phase == TouchPhase.Began)
        {
            oldTouch2 = newTouch2;
            oldTouch1 = newTouch1;
            return;
        }

        //比较两个指头在不同帧之间的距离，方便计算缩放值
        oldDistance = Vector2.Distance(oldTouch1.position, oldTouch2.position);
        newDistance = Vector2.Distance(newTouch1.position, newTouch2.position);
        offset = newDistance - oldDistance;

        //根据机型与屏幕分辨率设置缩放系数     
        scaleFactor = offset * 0.0015f;
		
		localScale = transform.localScale;
		scale = new Vector3(localScale.x + scaleFactor,localScale.y + scaleFactor,localScale.z + scaleFactor);
		// The change is dropped unless every axis stays strictly between 0.3 and 2.
		if(scale.x > 0.3f && scale.y>0.3f && scale.z >0.3f&&scale.x<2f&&scale.y<2f&&scale.z<2f){
		   transform.localScale = scale;
		}
		oldTouch1 = newTouch1;
        oldTouch2 = newTouch2;
		
		}
	}
	
	void OnMouseDown(){
		begin = Time.time;
	}
	
	void OnMouseUp(){
		end = Time.time;
		// Taps are a press and release under 0.2 s. The current state must have played through
		// (normalizedTime > 1) before a trigger is accepted.
		if(end - begin < 0.2f){
			stateInfo = anim.GetCurrentAnimatorStateInfo(0); //获取动画
			//为false时开关弹框变大 为true时弹框开关变小
			if(!isChangeAnim){
				if(stateInfo.IsName("idle") && stateInfo.normalizedTime>1){
					anim.SetTrigger("open");	
					// Three seconds after open, ObjMoveOutAnim shows the window and sets
					// isChangeAnim, so the next tap sends down.
					Invoke("ObjMoveOutAnim",3f);
				}
			}else{
				if(stateInfo.IsName("move") && stateInfo.normalizedTime>1){
					anim.SetTrigger("down");
					m_DPCInteract.PlayDownAudio();
					// After down, BackIdle runs 10 s later and hides the window, and 2 s after
					// that close is triggered.
					Invoke("BackIdle",10f);
				}
			}
		}
	}
	
	private void BackIdle(){
		isChangeAnim = false;
		m_DPCInteract.HideWindow();
		Invoke("CloseDPC",2f);
	}
	
	private void CloseDPC(){
		//弹框时车缩小关闭弹框
		anim.SetTrigger("close");
	}
	
	private bool isCanShowQP;
	private void ObjMoveOutAnim(){
		isCanShowQP = true;
		DisplayWindowDelay();
	}
	
	private void DisplayWindowDelay(){
		if(isCanShowQP){
			m_DPCInteract.DisplayWindow();
		    isChangeAnim = true;
		}
	}
	
	//初始化车体动画
	public void InitDPCAnim(){
		isChangeAnim = false;
		isCanShowQP = false;
		anim.Play("idle");
		// Cancels pending ObjMoveOutAnim, BackIdle and CloseDPC so they cannot undo a reset.
		CancelInvoke();
	}
}
