using UnityEngine;

/// <summary>
/// Ends the level: Finish shows the result panel.
/// </summary>
public class GameOver : MonoBehaviour {
	public PopUpsControllerGame pop_ups_controller;
	
	public void Finish() {
		pop_ups_controller.ShowPanel("result");
	}
}
