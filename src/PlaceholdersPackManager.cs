using UnityEngine;

/// <summary>
/// Holds the level slots of one pack.
/// </summary>
public class PlaceholdersPackManager : MonoBehaviour {
	public LevelPlaceholder[] levels;
}
