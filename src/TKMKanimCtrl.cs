/*
 * Toggles an open and closed animation on animObj using four clip names: clip 0 plays on Start,
 * clip 1 leads into clip 2 after aimTime1, and clip 3 returns to clip 0 after aimTime2.
 */
using UnityEngine;
using System.Collections;

public class TKMKanimCtrl : MonoBehaviour {

	public GameObject animObj;
	Animation anim;
	public string[] animName;
	bool isOpen;
	public float aimTime1;
	public float aimTime2;
	void Start () {
		if(animObj!=null){
			anim=animObj.GetComponent<Animation>();
			if(!string.IsNullOrEmpty(animName[0])){
				anim.Play(animName[0]);
			}
		}
	}
	/// <summary>
	/// isOpen flips only when the delayed coroutine ends, so it follows the clip that is playing
	/// after the transition.
	/// </summary>
	public void PlayOpenAnim(){
		if(!isOpen){
			if(anim.IsPlaying(animName[0])){
				anim.CrossFade(animName[1]);
				StartCoroutine(ShowLiZi());
			}
		}else{
			if(isOpen && anim.IsPlaying(animName[2])){
				anim.CrossFade(animName[3]);
				StartCoroutine(ShowIdle());
			}
		}
	}
	public void PlayBackAnim(){
		if(isOpen){
			anim.CrossFade(animName[3]);
			StartCoroutine(ShowIdle());
		}
	}
	IEnumerator ShowIdle(){
		yield return new WaitForSeconds(aimTime2);
		anim.CrossFade(animName[0]);
		isOpen=false;
	}
	IEnumerator ShowLiZi(){
		yield return new WaitForSeconds(aimTime1);
		anim.CrossFade(animName[2]);
		isOpen=true;
	}
}
