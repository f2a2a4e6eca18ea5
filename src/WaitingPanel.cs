using UnityEngine;
using System.Collections;

/// <summary>
/// The waiting panel over a scene that is loading: FadeOut fades it out and then hides it.
/// </summary>
public class WaitingPanel : MonoBehaviour {
	public bool isActive;
	
	public void FadeOut(float step, float delay) {
		StartCoroutine(Fade(step, delay));
	}
	
	IEnumerator Fade(float step, float delay) {
		yield return new WaitForSeconds(delay);
		UIPanel panel = GetComponent<UIPanel>();
		while(panel.alpha > 0) {
			panel.alpha = Mathf.Clamp01(panel.alpha - step);
			yield return null;
		}
		isActive = false;
		NGUITools.SetActive(gameObject, false);
	}
}
