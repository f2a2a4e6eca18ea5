using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Picks friends out of the player's friends: select_all takes them all, deselect_all none.
/// </summary>
public class SelectFriendsDialog : MonoBehaviour {
	public HashSet<string> selected = new HashSet<string>();
	
	public void DoAction(string action) {
		if(action == "select_all") {
			selected = new HashSet<string>(PlayerModel.Instance.friends.Keys);
		} else if(action == "deselect_all") {
			selected.Clear();
		} else {
			Debug.LogWarning("[SelectFriendsDialog] unknown action " + action);
			return;
		}
		Debug.Log("[SelectFriendsDialog] " + action + ": " + selected.Count + " selected");
	}
}
