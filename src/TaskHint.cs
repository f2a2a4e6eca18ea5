/*
 * Slides a hint label in and out along x. It starts hidden at -250, scaled by dialogsMulty. Each
 * TweenMe call alternates between a move to 215 and a move back, and a move in schedules UntweenMe
 * to hide it again after 5 seconds.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class TaskHint : MonoBehaviour {
	
	public GameObject label_go;
	
	/// <summary>
	/// May be set by SetLabel before Start; Start applies it again.
	/// </summary>
	private string _hint_label ;
	
	private float _hidden_x = -250f;
	private float _visible_x = 215f;
	/// <summary>
	/// 1 means the next TweenMe shows the hint, -1 means it hides it.
	/// </summary>
	private int _direction = 1;
	
	// Use this for initialization
	void Start () {
		SetLabel(_hint_label);
		StartCoroutine(InitPosition());
	}
	
	private IEnumerator InitPosition() {
		yield return new WaitForEndOfFrame();
		Vector3 pos = gameObject.transform.localPosition;
		pos.x = _hidden_x*AppConfig.Instance.dialogsMulty;
		gameObject.transform.localPosition = pos;
	}
	
	public void SetLabel(string hint_label)
	{
		_hint_label = hint_label;
		UILabel label = label_go.GetComponent<UILabel>();
		label.text = _hint_label;
	}
	
	public void TweenMe()
	{
		// Drops any pending auto-hide, so an earlier 5-second timer cannot hide a hint shown
		// again.
		CancelInvoke();
		
		Vector3 move_to = gameObject.transform.localPosition;
		
		if (_direction > 0)
		{
			move_to.x = _visible_x*AppConfig.Instance.dialogsMulty;
			Invoke("UntweenMe", 5);
		}
		else
		{
			move_to.x = _hidden_x*AppConfig.Instance.dialogsMulty;
		}
		
		TweenPosition.Begin(gameObject, 0.5f, move_to);
		_direction = -_direction;
	}
	
	public void UntweenMe(){
		// Hides only while shown; if the hint is already hidden, the timer does nothing.
		if (_direction < 0){
			TweenMe();
		}
	}

}
