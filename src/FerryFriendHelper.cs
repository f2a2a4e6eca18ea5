/*
 * Shows a friend-help popup at most once per level. It slides in, shows a randomly picked friend's
 * photo, and on the first button click gives the player cards through the deck; on the second
 * click it invites that friend and removes itself. Start picks the friend and starts the entry
 * tween, a 30-second TimeOut and two rescaling coroutines, and ShowUser passes the photo URL on to
 * LoadImage. TimeOut is the one exit path: it unhooks OnGetCard and destroys the popup, whether
 * the timer or the second click reaches it.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class FerryFriendHelper : MonoBehaviour {
	public UILabel quantity;
	public GameObject accept_btn_go;
	public UITexture avatar;
	public GameObject ferry;
	
	private string _imageURL ;	
	private UserVO _friend;

	/// <summary>
	/// False until the first click has granted the cards; OnGetCard uses it to switch from granting
	/// to inviting.
	/// </summary>
	private bool _cards_get = false;
	private int  _cards_qty;
	private float avatarSize = 50;
	
	/// <summary>
	/// Set from outside; OnGetCard calls it on the first click without checking it, so it has to be
	/// assigned before then.
	/// </summary>
	[HideInInspector]
	public Deck 	deck;
	
	
	
	// Use this for initialization
	void Start () {
		_cards_qty = 2;
		
		ClickSender accept_btn = accept_btn_go.GetComponent<ClickSender>();
		
		accept_btn.SetLabel(TextUtil.Instance.GetText("btn_suggested_receive"));
		accept_btn.MouseClick += OnGetCard;
		quantity.text = "+" + _cards_qty;
		
		ferry.transform.localScale = new Vector3(0.5f,0.5f,0.5f);
		
		// The LevelModel flag limits this to once per level, and at least one random friend is
		// needed; otherwise the popup destroys itself at once.
		if (LevelModel.Instance.has_friend_helped==false && PlayerModel.Instance.random_friends.Count > 0)
		{
			LevelModel.Instance.has_friend_helped = true;
			// Starts low at (-380,-290) times dialogsMulty and tweens for 1 second up to y = 180
			// times dialogsMulty, keeping x.
			transform.localPosition = new Vector3(-380*AppConfig.Instance.dialogsMulty, -290*AppConfig.Instance.dialogsMulty, -20);
			
			Vector3 move_to = gameObject.transform.localPosition;
			move_to.y = 180*AppConfig.Instance.dialogsMulty;
			TweenPosition.Begin(gameObject, 1.0f, move_to);
			int roll = 0;
			foreach (KeyValuePair<string, UserVO> pair in PlayerModel.Instance.random_friends )
			{
				// Integer Range(0,100) gives 0..99, so roll > 70 passes for 71..99, 29 chances in
				// 100, and the player's own entry is skipped. If no entry passes, _friend stays
				// null, no photo loads and the second click sends no invite.
				roll = UnityEngine.Random.Range(0, 100);
				if (pair.Value.user_id != PlayerModel.Instance.player.user_id && roll > 70)
				{
					_friend = pair.Value;
					break;
				}
			}
				
			ShowUser();
			
			// Removes the popup after 30 seconds unless the second click cancels this first.
			Invoke("TimeOut", 30f);
			
			// Avatar and ferry scales are applied again at the end of the first and of the second
			// frame, overriding any change made to them in between.
			StartCoroutine(ReinitAvatar());
			StartCoroutine(ReinitAvatar2());
			
		}
		else
		{
			accept_btn.MouseClick -= OnGetCard;
			
			Destroy(this.gameObject);
			Destroy(this);
		}
		
		
    }
	
	IEnumerator ReinitAvatar() {
		
		yield return new WaitForEndOfFrame();
		
		avatar.transform.localScale = new Vector3(avatarSize, avatarSize, 0) * AppConfig.Instance.dialogsMulty;
		ferry.transform.localScale = new Vector3(0.5f,0.5f,0.5f);
		
    }
	
	IEnumerator ReinitAvatar2() {
		
		yield return new WaitForEndOfFrame();
		
		yield return new WaitForEndOfFrame();
		avatar.transform.localScale = new Vector3(avatarSize, avatarSize, 0) * AppConfig.Instance.dialogsMulty;
		ferry.transform.localScale = new Vector3(0.5f,0.5f,0.5f);
		
    }
	
	private void TimeOut()
	{
		ClickSender accept_btn = accept_btn_go.GetComponent<ClickSender>();
		accept_btn.MouseClick -= OnGetCard;
		
		Destroy(this.gameObject);
		Destroy(this);
	}
	
	private void OnGetCard(ClickSenderEvent cse) {
		if (_cards_get == false)
		{
			_cards_get = true;
			ClickSender accept_btn = accept_btn_go.GetComponent<ClickSender>();
			accept_btn.SetLabel(TextUtil.Instance.GetText("btn_suggested_send_back"));
			// First click stores _cards_qty (2) as the only entry of the level's i_b_strength
			// array and asks the deck to add cards from a point offset (60,-35) times dialogsMulty
			// from the popup.
			LevelModel.Instance.level.i_b_strength = new int[1];
			LevelModel.Instance.level.i_b_strength[0] = _cards_qty;
			deck.IBAddRemoveCards(gameObject.transform.localPosition + new Vector3(60,-35,0)*AppConfig.Instance.dialogsMulty, true);
		}
		else
		{
			if (_friend != null)
				FacebookController.Instance.InviteGivenFriend( _friend.user_id );
			// Cancels the pending 30-second TimeOut before calling it directly.
			CancelInvoke();
			TimeOut();
		}
		
	}
	
	public void ShowUser() {
		
		if(_friend != null && _friend.photo_Path != null) _imageURL = _friend.photo_Path;
		avatar.transform.localScale = new Vector3(avatarSize, avatarSize, 0) * AppConfig.Instance.dialogsMulty;
		StartCoroutine(LoadImage());
	}
	
	private IEnumerator LoadImage() {
        // With no URL, because there is no friend or no photo path, the coroutine only yields
        // once.
        if (!string.IsNullOrEmpty(_imageURL)) {
            WWW loadingImage = new WWW(_imageURL);
 
            if ( loadingImage != null ) {
                yield return loadingImage;
                if ( loadingImage.error == null )
				{
					TextureLoadManager textureLoadManager = TextureLoadManager.FindTextureLoadManager();
					TextureLoadManager.TextureUnwrapper textureUnwrapper = textureLoadManager.CreateTextureUnwrapper(loadingImage);
					
					yield return StartCoroutine(textureUnwrapper.WaitForUnwrapCompletion());
					// A texture of 10 pixels or less on either side is not used, and the avatar
					// keeps its current one.
					if (textureUnwrapper.Texture.width>10 && textureUnwrapper.Texture.height>10)
					{
	                	avatar.material.mainTexture = textureUnwrapper.Texture;
						avatar.transform.localScale = new Vector3(avatarSize, avatarSize, 0) * AppConfig.Instance.dialogsMulty;
					}
				}
				loadingImage.Dispose();
				loadingImage = null;
            }
        }
        yield return 0;
    }
	
}
