using UnityEngine;

/// <summary>
/// The gate between two areas on the map.
/// </summary>
public class Gate : MonoBehaviour {
}
