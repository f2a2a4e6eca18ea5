using UnityEngine;

/// <summary>
/// The pop-ups of the level scene, which can also leave for the map or the promo.
/// </summary>
public class PopUpsControllerGame : PopUpsController {
	public void GoToMap() {
		Application.LoadLevel("Map");
	}
	
	public void GoToPromo() {
		Application.LoadLevel("Promo");
	}
}
