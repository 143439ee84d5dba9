/*
 * Pulses the object's x and y scale, growing at speed units per second until x reaches bigX, then
 * shrinking until x reaches smallX, and repeating; z keeps its starting value.
 */
using UnityEngine;

public class AnchorCtrl : MonoBehaviour {
	public float speed;
	public float bigX;
	public float smallX;
	
	
	Vector3 scale = Vector3.zero;
	
	bool ischange;
	
	// Use this for initialization
	void Start () {
		scale = transform.localScale;
	}
	
	// Update is called once per frame
	void Update () {
		// ischange false means growing. The ratio tests assume bigX and smallX are positive.
		if(!ischange){
			scale.x += Time.deltaTime * speed;
			scale.y += Time.deltaTime * speed;
			transform.localScale = scale;
			
			if(transform.localScale.x / bigX >= 1){
				ischange = true;
			}
		}
		else{
			scale.x -= Time.deltaTime * speed;
			scale.y -= Time.deltaTime * speed;
			transform.localScale = scale;
			
			if(transform.localScale.x / smallX <= 1){
				ischange = false;
			}
		}
	}
}
