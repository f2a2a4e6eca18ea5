using UnityEngine;

/// <summary>
/// What a click carries: the panel to open, an id and the object clicked.
/// </summary>
[System.Serializable]
public class ClickSenderEvent {
	public string panel_id;
	public string id;
	public GameObject clicked_game_object;
}
