/*
 * Flies a balloon sprite from one level marker to another and then removes it. StartBaloon places
 * this object at the source, and then two coroutines run side by side. BaloonMorphing pulses the
 * balloon top's scale until the object is destroyed. StartAnimation fades the panel in and,
 * halfway through, starts the move chain. That chain goes from StartMoveToTop to MainMove to
 * FinishMove through iTween oncomplete callbacks, and then Finish fades and shrinks the object,
 * shows the target level and destroys it.
 */
using System.Collections;
using UnityEngine;

public class BaloonManager : MonoBehaviour {
	public UISprite baloonTop;
	public UISprite baloonShadow;
	public UIPanel panel;
	
	private Vector3 fromPosition;
	private Vector3 toPosition;

	private Vector3 baloonTopBaseSize;
	
	private GameObject toLevelGo;
	
	public void StartBaloon(Transform toLevel, Transform fromLevel) {
		panel.alpha = 0;
		
		baloonTop.MakePixelPerfect();
		baloonShadow.MakePixelPerfect();
		
		// The scale is read after MakePixelPerfect, so the morph offsets are added to the sprite's
		// native scale. Every morph step adds its offset to this stored value, so the pulse never
		// drifts.
		baloonTopBaseSize = baloonTop.transform.localScale;
		
		toPosition = toLevel.localPosition;
		toLevelGo = toLevel.gameObject;
		
		fromPosition = fromLevel.localPosition;
		// z is pinned to -5 here and again at the target in MainMove, so the flight keeps one
		// depth.
		fromPosition.z = -5;
		
        transform.localPosition = fromPosition;
		
		StartCoroutine(BaloonMorphing());
		StartCoroutine(StartAnimation());
	}
	
	IEnumerator StartAnimation() {
		for(int i = 1; i <= 10; i++) {
			yield return new WaitForEndOfFrame();
			panel.alpha = i / 10f;
			
			if(i == 5) {
				StartMoveToTop();
			}
		}
	}
	
	private void StartMoveToTop() {
		
		GameObject popups = GameObject.Find("Pop ups panel");
		PopUpsController popUpsController = popups.GetComponent<PopUpsController>();
		if(popUpsController.Audio_Source) popUpsController.Audio_Source.PlayOneShot(AppConfig.Instance.GetClipByName("baloon"));
		
		Hashtable info = new Hashtable();
		Vector3 addv = new Vector3(0, 30f, 0)*AppConfig.Instance.dialogsMulty;
		
		info.Add("position", addv);
		info.Add("isLocal", true);
		info.Add("time", 1.5f);
		// iTween calls the method by this name on oncompletetarget, so renaming MainMove or
		// FinishMove silently breaks the chain.
		info.Add("oncomplete", "MainMove");
		info.Add("oncompletetarget", gameObject);
		
		iTween.MoveTo(baloonTop.gameObject, info);
	}
	private void MainMove() {
		
		Hashtable info = new Hashtable();
		Vector3 new_position = toPosition;
		new_position.z = -5;
		info.Add("position", new_position);
		info.Add("isLocal", true);
		info.Add("speed", 40);
		info.Add("oncomplete", "FinishMove");
		info.Add("oncompletetarget", gameObject);
				
		iTween.MoveTo(gameObject, info);
	}
	
	private void FinishMove() {
		
		Hashtable info = new Hashtable();
		Vector3 addv = new Vector3(0, 20f, 0)*AppConfig.Instance.dialogsMulty;
		Vector3 new_position = Vector3.zero-addv;

		info.Add("position", new_position);
		info.Add("isLocal", true);
		info.Add("time", 0.7f);
				
		iTween.MoveTo(baloonTop.gameObject, info);
		
		StartCoroutine(Finish());
	}
	
	IEnumerator Finish() {
		yield return new WaitForSeconds(0.3f);
		
		// The fade takes eleven steps of two frames each. Alpha goes from 1.0 to 0 and scale drops
		// by 0.1 per step, and at i == 5 the target level is shown mid-fade.
		for(int i = 10; i >= 0; i--) {
			yield return new WaitForEndOfFrame();
			yield return new WaitForEndOfFrame();
			panel.alpha = i / 10f;
			transform.localScale -=new Vector3(0.1f, 0.1f, 0.1f);
			if(i == 5) {
                NGUITools.SetActive(toLevelGo, true);
			}
		}
		Destroy(gameObject);
	}
	
	IEnumerator BaloonMorphing() {
		while(true) {
			for(int i = 0; i < 10; i++) {
				yield return new WaitForEndOfFrame();
				// The offset grows with i. At i = 4 and dialogsMulty 1 the top is base + (-2, -4,
				// 0), and it squashes as far as (-5, -10) at i = 10 before relaxing again.
				baloonTop.transform.localScale = baloonTopBaseSize +new Vector3(-0.5f * i, -1f * i, 0)*AppConfig.Instance.dialogsMulty;
				yield return new WaitForEndOfFrame();
			}
			
			for(int i = 10; i >= 0; i--) {
				yield return new WaitForEndOfFrame();
				baloonTop.transform.localScale = baloonTopBaseSize + new Vector3(-0.5f * i, -1f * i, 0)*AppConfig.Instance.dialogsMulty;
				yield return new WaitForEndOfFrame();
			}
		}
	}
}
