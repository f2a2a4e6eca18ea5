using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// The game's settings and constants. GATEWAY_URL and MAP_BACKGROUNDS_URL are settings that point
/// at this machine unless the host sets them.
/// </summary>
public class AppConfig {
	public const string BOOST_UNDO = "boost_undo";
	
	static AppConfig _instance;
	
	public string GATEWAY_URL = "http://localhost:8090/gateway";
	// Folder the map's background slices are downloaded from, one mapNN.jpg a slice.
	public string MAP_BACKGROUNDS_URL = "http://localhost:8090/MapBackgrounds_2015_04/";
	public string LIVE_SERVICE = "LiveService";
	public string GET_LIVES_METHOD = "getLives";
	public string STORE_SERVICE = "StoreService";
	public string CLAIM_AREA_METHOD = "claimArea";
	public int LIFE_REFILL_TIME = 1800;
	public int PROMO_LEVELS_DELTA = 5;
	public Dictionary<int, bool> INVITE_DISPLAY = new Dictionary<int, bool>() { {5, true}, {10, true}, {20, true} };
	public List<TreasureVO> TREASURES = new List<TreasureVO>();
	
	public float pixelSize = 1;
	public float dialogsMulty = 1;
	public bool mapFirstLoad = true;
	public PopUpsController popupsController;
	
	public static AppConfig Instance {
		get {
			if(_instance == null) {
				_instance = new AppConfig();
			}
			return _instance;
		}
	}
	
	AppConfig() {
		// One treasure a chest, in area order.
		JSONObject chests = new JSONObject((Resources.Load("chests") as TextAsset).text);
		foreach(JSONObject j in chests["chests"].list) {
			TreasureVO tv = new TreasureVO();
			tv.stars = (int)j["stars"].n;
			tv.coins = (int)j["coins"].n;
			tv.cash = (int)j["cash"].n;
			TREASURES.Add(tv);
		}
	}
	
	public float screenWidth { get { return Screen.width; } }
	public float screenHeight { get { return Screen.height; } }
	
	public AudioClip GetClipByName(string clip_name) {
		return Resources.Load("Sounds/" + clip_name, typeof(AudioClip)) as AudioClip;
	}
	
	public void Console() {
		Debug.Log("[AppConfig] gateway " + GATEWAY_URL + ", map backgrounds " + MAP_BACKGROUNDS_URL + ", screen " + screenWidth + "x" + screenHeight + ", pixelSize " + pixelSize + ", dialogsMulty " + dialogsMulty);
	}
}
