using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// The game's texts, read from Resources/texts. Values go into the text's numbered places {0},
/// {1}...; an unknown key gives the key back.
/// </summary>
public class TextUtil {
	static TextUtil _instance;
	
	Dictionary<string, string> _texts = new Dictionary<string, string>();
	
	public static TextUtil Instance {
		get {
			if(_instance == null) {
				_instance = new TextUtil();
			}
			return _instance;
		}
	}
	
	TextUtil() {
		JSONObject texts = new JSONObject((Resources.Load("texts") as TextAsset).text);
		for(int i = 0; i < texts.keys.Count; i++) {
			_texts[texts.keys[i]] = texts.list[i].str;
		}
	}
	
	public string GetText(string key) {
		return GetText(key, new string[0]);
	}
	
	public string GetText(string key, string[] values) {
		string text;
		if(!_texts.TryGetValue(key, out text)) {
			return key;
		}
		for(int i = 0; i < values.Length; i++) {
			text = text.Replace("{" + i + "}", values[i]);
		}
		return text;
	}
}
