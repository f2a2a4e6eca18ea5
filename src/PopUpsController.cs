using UnityEngine;

/// <summary>
/// Opens the pop-up panels: each is a child object named by its id, activated and sent Show.
/// </summary>
public class PopUpsController : MonoBehaviour {
	public WaitingPanel waiting;
	public AudioSource Audio_Source;
	
	void Awake() {
		AppConfig.Instance.popupsController = this;
	}
	
	public void ShowPanel(string panel_id) {
		Transform panel = transform.Find(panel_id);
		if(panel == null) {
			Debug.LogWarning("[PopUpsController] no panel " + panel_id);
			return;
		}
		Debug.Log("[PopUpsController] show " + panel_id);
		NGUITools.SetActive(panel.gameObject, true);
		panel.gameObject.SendMessage("Show");
	}
	
	public void ShowPanel(ClickSenderEvent cse) {
		ShowPanel(cse.panel_id);
	}
}
