using UnityEngine;

/// <summary>
/// The level's deck of cards.
/// </summary>
public class Deck : MonoBehaviour {
	/// <summary>
	/// Adds the level's bonus cards (i_b_strength) to the deck, or takes them away, as they fly
	/// from the given point.
	/// </summary>
	public void IBAddRemoveCards(Vector3 from, bool add) {
		int cards = 0;
		foreach(int strength in LevelModel.Instance.level.i_b_strength) {
			cards += strength;
		}
		LevelModel.Instance.cardsLeftInDeck += add ? cards : -cards;
		Debug.Log("[Deck] " + (add ? "+" : "-") + cards + " cards from " + from + ", " + LevelModel.Instance.cardsLeftInDeck + " left");
	}
}
