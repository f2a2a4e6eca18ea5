// Stand-in for the social network's SDK controller (sign-in and requests, not rebuilt): each
// request is recorded and logged; nothing is sent anywhere.
using System.Collections.Generic;
using UnityEngine;

public class FacebookController {
	static FacebookController _instance;

	public List<string> requests = new List<string>();

	public static FacebookController Instance {
		get {
			if(_instance == null) {
				_instance = new FacebookController();
			}
			return _instance;
		}
	}

	public void InviteGivenFriend(string user_id) {
		Record("invite " + user_id);
	}

	public void DoCompleteLevelCall(int level, int score, int stars) {
		Record("complete_level " + level + " score " + score + " stars " + stars);
	}

	void Record(string request) {
		requests.Add(request);
		Debug.Log("[facebook] " + request);
	}
}
