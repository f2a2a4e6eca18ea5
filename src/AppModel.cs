using UnityEngine;
using System.IO;
using System.Collections.Generic;

/// <summary>
/// The game's data: areas, levels and items read from Resources when the model is made, the
/// start-up flags, the stats events and the download of the map's background slices.
/// </summary>
public class AppModel {
	public delegate void DataUpdateHandler(GameEventArgs gea);
	public event DataUpdateHandler DataUpdate;
	
	static AppModel _instance;
	
	public bool is_bonus;
	public bool try_again;
	public bool show_fb_login;
	public string user_type = "guest";
	public List<LevelVO> levels_library = new List<LevelVO>();
	public List<AreaVO> areas_library = new List<AreaVO>();
	public Dictionary<string, ItemVO> items_library = new Dictionary<string, ItemVO>();
	
	public static AppModel Instance {
		get {
			if(_instance == null) {
				_instance = new AppModel();
			}
			return _instance;
		}
	}
	
	AppModel() {
		foreach(JSONObject j in Load("areas")["areas"].list) {
			AreaVO area = new AreaVO();
			area.number = (int)j["num"].n;
			area.name = j["name"].str;
			area.owned = j["owned"].b;
			areas_library.Add(area);
		}
		foreach(JSONObject j in Load("levels")["levels"].list) {
			LevelVO level = new LevelVO();
			level.number = (int)j["num"].n;
			// 13 levels an area: level 13 is in area 1 and level 14 in area 2.
			level.area = (level.number + 12) / 13;
			levels_library.Add(level);
			areas_library[level.area - 1].levels_library.Add(level);
		}
		foreach(JSONObject j in Load("items")["items"].list) {
			ItemVO item = new ItemVO();
			item.id = j["id"].str;
			item.price = (int)j["price"].n;
			items_library[item.id] = item;
		}
	}
	
	static JSONObject Load(string name) {
		return new JSONObject((Resources.Load(name) as TextAsset).text);
	}
	
	public void SendStats_error(string category, string message) {
		SendStats("error", category, message);
	}
	
	public void SendStats_post_stars_num(string stars, int level) {
		SendStats("post_stars_num", stars, level);
	}
	
	public void SendStats_post_bubble_delta(int cards_left, int buyer, int level, string stars) {
		SendStats("post_bubble_delta", cards_left, buyer, level, stars);
	}
	
	public void SendStats_post_cages_fail(int goal_cards, int level) {
		SendStats("post_cages_fail", goal_cards, level);
	}
	
	public void SendStats_post_level_fail(string reason, int level) {
		SendStats("post_level_fail", reason, level);
	}
	
	// Hands the event to the analytics service; here it is logged.
	void SendStats(string event_name, params object[] values) {
		Debug.Log("[stats] " + event_name + " " + string.Join(" ", values));
	}
	
	/// <summary>
	/// Downloads the background slice of the level's area, and of the next area, into the folder
	/// Intro reads them from, when they are not there yet. Slice n shows area n; slice 1 ships in
	/// Resources.
	/// </summary>
	public void GetLevelBackgroundIfNeeded(int level) {
		int area = (level + 12) / 13;
		string dir = Path.Combine(Application.persistentDataPath, "MapBackgrounds_2015_04", retinaProAtlasController.realDeviceName);
		for(int slice = area; slice <= area + 1 && slice <= 15; slice++) {
			string file = (slice < 10 ? "map0" : "map") + slice + (slice == 12 ? "_.jpg" : ".jpg");
			if(slice < 2 || File.Exists(Path.Combine(dir, file))) {
				continue;
			}
			WWW www = new WWW(AppConfig.Instance.MAP_BACKGROUNDS_URL + retinaProAtlasController.realDeviceName + "/" + file);
			if(www.error != null) {
				SendStats_error("map", "Cannot download background [" + file + "]: " + www.error);
				continue;
			}
			Directory.CreateDirectory(dir);
			File.WriteAllBytes(Path.Combine(dir, file), www.bytes);
			Debug.Log("[AppModel] downloaded background " + file);
		}
	}
}
