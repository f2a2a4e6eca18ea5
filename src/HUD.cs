using UnityEngine;

/// <summary>
/// The map's heads-up display; coins and cash fly to its background.
/// </summary>
public class HUD : MonoBehaviour {
	public UISprite bg;
}
