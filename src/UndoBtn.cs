/*
 * Controls an undo button's look and lock state. GrayMe locks clicks and grays the sprite. BuyMode
 * shows a buy icon and grays the button when cash is below the undo item's price. Blink pulses the
 * button's scale.
 */
using UnityEngine;
using System.Collections;

public class UndoBtn : MonoBehaviour {
	
	public UISprite btn_go;
	public UISprite buy_icon_go;
	public ClickSender click_sender;
	
	private Vector3 base_scale;
	private bool _buy_mode;
	
	void Awake() {
		
		_buy_mode = false;
		
        buy_icon_go.enabled = false;
		
		click_sender = gameObject.GetComponent<ClickSender>();
		
        // The button starts locked and gray with the buy icon hidden, regardless of cash.
        GrayMe(true, true);
		
		StartCoroutine(Init());
	}
	
	IEnumerator Init() {
		yield return new WaitForEndOfFrame();
		btn_go.MakePixelPerfect();
		// base_scale stays zero until this runs a frame after Awake, and Blink scales from it.
		base_scale = btn_go.transform.localScale;
	}
	
	public void BuyMode() {
		buy_icon_go.enabled = true;
		buy_icon_go.MakePixelPerfect();
		var item = AppModel.Instance.items_library[AppConfig.BOOST_UNDO];
		if(PlayerModel.Instance.player.cash < item.price)
			TweenColor.Begin(btn_go.gameObject, 0.01f, Color.gray);
	}
	public void GrayMe(bool gray, bool first = false) {
        if(gray) {
			buy_icon_go.enabled = true;
			buy_icon_go.MakePixelPerfect();
			var item = AppModel.Instance.items_library[AppConfig.BOOST_UNDO];
			if(PlayerModel.Instance.player.cash < item.price)
				TweenColor.Begin(btn_go.gameObject, 0.01f, Color.gray);
			if(first) {
				buy_icon_go.enabled = false;
				TweenColor.Begin(btn_go.gameObject, 0.01f, Color.gray);
			}
		}
		else {
			// Unlocking shows the buy icon only if the last BuyMode(bool) call turned buy mode on;
			// the parameterless BuyMode does not record it.
			if(_buy_mode) {
				buy_icon_go.enabled = true;
			    buy_icon_go.MakePixelPerfect();
			}
			else
				buy_icon_go.enabled = false;
			TweenColor.Begin(btn_go.gameObject, 0.01f, Color.white);
		}
		click_sender.is_locked = gray;
	}
	
	public void BuyMode(bool buy_mode) {
		
		_buy_mode = buy_mode;
		
        if(buy_mode) {
			buy_icon_go.enabled = true;
			buy_icon_go.MakePixelPerfect();
			var item = AppModel.Instance.items_library[AppConfig.BOOST_UNDO];
			if(PlayerModel.Instance.player.cash < item.price)
				TweenColor.Begin(btn_go.gameObject, 0.01f, Color.gray);
		}
		else {
			buy_icon_go.enabled = false;
		}
	}
	
	public void Blink() {
		var ts = TweenScale.Begin(btn_go.gameObject, 0.2f, base_scale * 1.2f);
		ts.onFinished += ScaleBack;
	}
	
	private void ScaleBack(UITweener ui_tween) {
		// The handler unhooks itself so the next Blink does not add a second ScaleBack to the
		// reused tween.
		ui_tween.onFinished -= ScaleBack;
		
		TweenScale.Begin(btn_go.gameObject, 0.2f, base_scale);
	}
}
