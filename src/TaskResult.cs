using UnityEngine;

/// <summary>
/// One task row of the result screen: its text and a done or failed mark.
/// </summary>
public class TaskResult : MonoBehaviour {
	public UILabel description;
	public UISprite mark;
	
	public void Success(string text) {
		Show(text, "task_done");
	}
	
	public void Fail(string text) {
		Show(text, "task_failed");
	}
	
	void Show(string text, string mark_name) {
		description.text = text;
		mark.spriteName = mark_name;
	}
}
