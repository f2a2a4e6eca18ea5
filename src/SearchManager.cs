/*
 * Passes action to dialog.DoAction when NGUI sends this object OnClick.
 */
using UnityEngine;

public class SearchManager : MonoBehaviour {
	
	public SelectFriendsDialog dialog;
	public string action;
	
	void OnClick() {
		dialog.DoAction(action);
	}
}
