/*
 * Shows a streak text that drops in from the top of the screen, waits, then moves back up and
 * destroys itself. Start runs the drop; HideIt runs the return, and its oncomplete calls Done.
 */
using UnityEngine;
using System.Collections;

public class StreakTextManager : MonoBehaviour {

	public UILabel label;
	
	private Vector3 startPosition;
	
	// Use this for initialization
	void Start () {
		label.text = TextUtil.Instance.GetText("awesome_streak");
		label.MakePixelPerfect();
		
		// Starts at the top edge, with the screen height converted by pixelSize, and at scale 2.
		startPosition = new Vector3(0, Screen.height * AppConfig.Instance.pixelSize , -10);
		
		transform.localPosition = startPosition;
		transform.localScale = new Vector3(2, 2, 1);
		
		Hashtable configArgs = new Hashtable();
		
		// Drops by 0.6 screen heights in 0.5 seconds.
		configArgs.Add("position", startPosition - new Vector3(0, Screen.height * 0.6f * AppConfig.Instance.pixelSize, 0));
		configArgs.Add("time", 0.5f);
		configArgs.Add("easetype",iTween.EaseType.easeInOutCirc);
		configArgs.Add("islocal",true);
		configArgs.Add("oncomplete","HideIt");
		configArgs.Add("oncompletetarget",gameObject);
		iTween.MoveTo(gameObject, configArgs);
		// HideIt runs both from the first tween's oncomplete and from ShakeIt after 0.5 seconds.
		StartCoroutine(ShakeIt());
	}
	
	private IEnumerator ShakeIt(){
		
		yield return new WaitForSeconds(0.5f);
		HideIt();
	}
	
	private void HideIt(){
		Hashtable configArgs = new Hashtable();
		configArgs.Add("position", startPosition);
		configArgs.Add("time", 0.5f);
		// Returns after 2.8 seconds, taking 0.5 seconds, before Done.
		configArgs.Add("delay", 0.8f + 2);
		configArgs.Add("easetype",iTween.EaseType.easeInOutCirc);
		configArgs.Add("islocal",true);
		configArgs.Add("oncomplete","Done");
		configArgs.Add("oncompletetarget",gameObject);
		iTween.MoveTo(gameObject, configArgs);
	}
	
	void Done(){
		Destroy(gameObject);
	}
	
}
