using UnityEngine;

/// <summary>
/// A button: a tap (OnClick, sent by the UI) raises MouseClick with its event, unless locked.
/// </summary>
public class ClickSender : MonoBehaviour {
	public delegate void ClickHandler(ClickSenderEvent cse);
	public event ClickHandler MouseClick;
	
	public ClickSenderEvent click_sender_event = new ClickSenderEvent();
	public UILabel label;
	public UISprite colliding_sprite;
	public bool is_locked;
	
	public void SetLabel(string text) {
		label.text = text;
	}
	
	void OnClick() {
		if(is_locked || MouseClick == null) {
			return;
		}
		if(click_sender_event.clicked_game_object == null) {
			click_sender_event.clicked_game_object = gameObject;
		}
		MouseClick(click_sender_event);
	}
}
