using UnityEngine;

/// <summary>
/// A card of the level.
/// </summary>
public class Card : MonoBehaviour {
}
