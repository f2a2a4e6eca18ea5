using UnityEngine;

/// <summary>
/// A treasure chest on the map: shows the stars it needs, unlocks with its area and opens once
/// the player has those stars.
/// </summary>
public class Chest : MonoBehaviour {
	public UILabel description;
	public UISprite chest_sprite;
	public GameObject lock_go;
	
	public void Description(int stars) {
		description.text = stars.ToString();
	}
	
	public void Unlock() {
		NGUITools.SetActive(lock_go, false);
	}
	
	public void Open() {
		chest_sprite.spriteName = "chest_open";
	}
}
