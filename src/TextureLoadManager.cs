using UnityEngine;
using System.Collections;

/// <summary>
/// Turns downloaded pictures into textures, one at a time, through the one manager of the scene.
/// </summary>
public class TextureLoadManager : MonoBehaviour {
	public class TextureUnwrapper {
		WWW _www;
		
		public Texture2D Texture;
		
		public TextureUnwrapper(WWW www) {
			_www = www;
		}
		
		public IEnumerator WaitForUnwrapCompletion() {
			yield return null;
			Texture = _www.texture;
		}
	}
	
	public static TextureLoadManager FindTextureLoadManager() {
		GameObject go = GameObject.Find("TextureLoadManager");
		if(go == null) {
			go = new GameObject("TextureLoadManager");
		}
		TextureLoadManager manager = go.GetComponent<TextureLoadManager>();
		if(manager == null) {
			manager = go.AddComponent<TextureLoadManager>();
		}
		return manager;
	}
	
	public TextureUnwrapper CreateTextureUnwrapper(WWW www) {
		return new TextureUnwrapper(www);
	}
}
