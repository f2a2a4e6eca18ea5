using UnityEngine;
using System.Collections;

/// <summary>
/// A level on the map: its number, look, stars and the photo of who is on it. A tap raises
/// MouseClick with the level number, unless it looks disabled.
/// </summary>
public class LevelPlaceholder : MonoBehaviour {
	public delegate void LevelClickHandler(int level_id);
	public event LevelClickHandler MouseClick;
	
	public Transform tr;
	public int level_id;
	public UILabel ui_label;
	public UISprite bg;
	public GameObject[] stars;
	public UITexture photo;
	
	bool _disabled;
	
	void Awake() {
		tr = transform;
	}
	
	public void LookNormal() {
		Look("level_normal", false);
	}
	
	public void LookNew() {
		Look("level_new", false);
	}
	
	public void LookDisabled() {
		Look("level_disabled", true);
	}
	
	void Look(string sprite_name, bool disabled) {
		bg.spriteName = sprite_name;
		_disabled = disabled;
	}
	
	public void ShowStars(int n) {
		for(int i = 0; i < stars.Length; i++) {
			NGUITools.SetActive(stars[i], i < n);
		}
	}
	
	public void ShowPhoto(string url, UserVO user) {
		if(!string.IsNullOrEmpty(url)) {
			StartCoroutine(LoadPhoto(url));
		}
	}
	
	IEnumerator LoadPhoto(string url) {
		WWW www = new WWW(url);
		yield return www;
		if(www.error == null) {
			photo.material = new Material(Shader.Find("Unlit/Transparent Colored"));
			photo.material.mainTexture = www.texture;
			NGUITools.SetActive(photo.gameObject, true);
		} else {
			Debug.LogWarning("[LevelPlaceholder] photo " + url + ": " + www.error);
		}
		www.Dispose();
	}
	
	void OnClick() {
		if(!_disabled && MouseClick != null) {
			MouseClick(level_id);
		}
	}
}
