/*
 * Builds and drives a scrollable level map: up to fifteen background slices are stacked
 * vertically, level buttons are placed in packs of thirteen from a bundled levels JSON, and friend
 * avatars, chests and area claims are added around them. Start shows a waiting overlay and starts
 * Init. Init starts CreateMapNew, sets the scale factors in FindPlaceHolders and starts
 * RefreshMap; CreateMapNew then waits until pack creation has produced a current-level placeholder
 * before it centres on it. Once mapInited is set, Update keeps only slices near the view loaded
 * and adds packs above or below as the view crosses slices. Chest rewards are thrown as tweened
 * coin and cash objects that pay the player when tapped or after a timeout, and AMF server calls
 * refresh lives and claim the next area.
 */
using UnityEngine;
using System;
using System.IO;
using System.Collections;
using System.Collections.Generic;
using Amf;

public class Intro : MonoBehaviour 
{
	public GameObject pop_ups_controller;
	public GameObject texture_container;
	public GameObject top_left_anchor;
	public GameObject hud;
	public GameObject btn_pf;
	public GameObject coin_pf;
	public GameObject cash_pf;
	public GameObject levelPlaceHolder_pf;
	public GameObject levelAvatar;
	public GameObject placeholdersPack_pf;
	public GameObject gate_pf;
	public GameObject chest_pf;
	public GameObject baloon_pf;
	
	public Transform levelsContainer;
	public Transform chestsContainer;
	public Transform gatesContainer;
	
	public int min_depth;
	public int max_depth;
	
	/// <summary>
	/// Collider on the texture container; CreateMapNew resizes it to the full map size.
	/// </summary>
	BoxCollider mapCollider;
	
	GameObject _btn;
	PopUpsController _pop_ups_controller_cs;
	/// <summary>
	/// Keyed by slice number from 1. A null value marks a slice whose load UpdateSlices attempted
	/// but which produced no widget, so it is not retried while it stays in range.
	/// </summary>
	Dictionary<int, UITexture> _map_backgrounds;
	/// <summary>
	/// Number of background slices, numbered 1 to this value.
	/// </summary>
	int _parts_quantity = 15;
	/// <summary>
	/// The attribute hides only map_tex_width; the height fields below stay visible in the
	/// Inspector.
	/// </summary>
	[HideInInspector]
	public float map_tex_width;
	public float map_tex_height;
	public float mapHeight;
	/// <summary>
	/// Sum of counted slice heights minus one unit per slice, matching the one-unit overlap between
	/// stacked slices.
	/// </summary>
	public float mapHeightReal;
	/// <summary>
	/// Sum of map_tex_height for each slice that had no image when it was counted.
	/// </summary>
	public float mapNotLoadedHeight;
	/// <summary>
	/// Y of slice 1's centre. It puts the first slice at the bottom of the collider, which is
	/// centred on zero.
	/// </summary>
	public float mapPositionCorrector;
	/// <summary>
	/// Ratio of map_tex_height to the fixed 944 used in FindPlaceHolders; it scales the container
	/// offset and the JSON coordinates.
	/// </summary>
	float placeHoldersMulty;
	
	Transform tr;
	
	/// <summary>
	/// Level number to placeholder, filled by CreatePackLevels and EnableNextLevel.
	/// </summary>
	Dictionary<int, LevelPlaceholder> _levels;
	/// <summary>
	/// Placeholders for friends on levels above the player's max level.
	/// </summary>
	Dictionary<int, LevelPlaceholder> _levelsFriends;
	Dictionary<string, Gate> _gates;
	Dictionary<string, Chest> _chests;
	
	LevelPlaceholder _current_level_placeholder;
	LevelPlaceholder _max_level_placeholder;
	
	/// <summary>
	/// Coin and cash objects thrown from a chest and not yet collected. Collection removes them
	/// from these lists, so each object pays once.
	/// </summary>
	List<GameObject> _coins_award = new List<GameObject>();
	List<GameObject> _cash_award = new List<GameObject>();
	float _min_scale = 0.5f;
	float _max_scale = 1.0f;
	
	float _touch_start_distance;
	float _start_scale;
	Vector3 _start_position;
	bool _double_touch;
	int _query_inventory_tries;
	int currentLevelNum;
	
	/// <summary>
	/// Slice number at the last UpdateSlices check, compared with the new one to detect scrolling
	/// up or down.
	/// </summary>
	int previousMapSlice;
	
	/// <summary>
	/// Highest and lowest pack numbers whose placeholders have been created or scheduled.
	/// </summary>
	int levelsAddedTop;
	int levelsAddedBottom;
	/// <summary>
	/// Scale from levels JSON coordinates to container space.
	/// </summary>
	float mapMulty;
	[HideInInspector]
	public bool mapInited;
	
	/// <summary>
	/// oldMapPosition, lastMapTest and mapTestDelta limit UpdateSlices to one check per half second
	/// of real time, and only after the map has moved.
	/// </summary>
	Vector3 oldMapPosition;
	float lastMapTest;
	/// <summary>
	/// Fixed offset, scaled by placeHoldersMulty. FindPlaceHolders moves the three containers down
	/// by it, and centring adds it back.
	/// </summary>
	float mapContainersCorrector = 7670;
	float mapTestDelta = 0.5f;
	
	RemoteManager _remote_manager;
	
	public bool saveLevelsPositions = false;
	
	/// <summary>
	/// Shows and fades the waiting overlay before Init runs, and subscribes to DataUpdate;
	/// OnDisable removes the handler.
	/// </summary>
	void Start() 
	{
		tr = transform;
		_levelsFriends = new Dictionary<int, LevelPlaceholder>();
		
		AppConfig.Instance.Console();
		_pop_ups_controller_cs = pop_ups_controller.GetComponent<PopUpsController>();
		NGUITools.SetActive(_pop_ups_controller_cs.waiting.gameObject, true);
		_pop_ups_controller_cs.waiting.isActive = true;
		_pop_ups_controller_cs.waiting.FadeOut(0.04f, 0.6f);
		
		StartCoroutine(Init());
		
		AppModel.Instance.DataUpdate += AppModelUpdated;
	}
	
	/// <summary>
	/// Waits one frame, then clamps both level numbers to at least 1, because packs and library
	/// lookups index by level minus one.
	/// </summary>
	IEnumerator Init() {
		yield return new WaitForEndOfFrame();
		
		_map_backgrounds = new Dictionary<int, UITexture>();
		mapCollider = texture_container.gameObject.GetComponent<BoxCollider>();
		
		if(PlayerModel.Instance.player.max_level < 1) {
			PlayerModel.Instance.player.max_level = 1;
		}
		
		if(PlayerModel.Instance.player.current_level < 1) {
			PlayerModel.Instance.player.current_level = 1;
		}
		
		// StartCoroutine runs CreateMapNew synchronously up to its first yield, so map_tex_height
		// is set before FindPlaceHolders reads it. CreateMapNew then waits in its loop for the
		// placeholders that RefreshMap creates.
		StartCoroutine(CreateMapNew());
		FindPlaceHolders();
		StartCoroutine(RefreshMap());
		
		Panels();
	}
	
	/// <summary>
	/// Drops the map's dictionaries; UpdateSlices skips slice loading while _map_backgrounds is
	/// null.
	/// </summary>
	public void Clean() {
		
		_levels = null;
		_levelsFriends = null;
		_gates = null;
		_chests = null;
		_map_backgrounds = null;
	}
	/// <summary>
	/// Shows at most one panel, in priority order: daily bonus, retry of the current level, login,
	/// then invite. The invite needs the current level listed in INVITE_DISPLAY, the "fb" user type
	/// and a non-empty friends list. show_fb_login is cleared whichever branch ran.
	/// </summary>
	public void Panels() {
		if(AppModel.Instance.is_bonus) {
			_pop_ups_controller_cs.ShowPanel("bonus_daily");
			AppModel.Instance.is_bonus = false;
		}else if(AppModel.Instance.try_again) {
			
			AppModel.Instance.try_again = false;
			StartLevel(LevelModel.Instance.current_level);
			
		}else if(AppModel.Instance.show_fb_login) {
			
			ClickSenderEvent cse = new ClickSenderEvent();
			cse.panel_id = "facebook_login";
			_pop_ups_controller_cs.ShowPanel(cse);
			
		}else if(AppConfig.Instance.INVITE_DISPLAY.ContainsKey(LevelModel.Instance.current_level) && AppModel.Instance.user_type == "fb" && PlayerModel.Instance.facebook_friends != null && PlayerModel.Instance.facebook_friends.Count > 0) {
			
			ClickSenderEvent cse = new ClickSenderEvent();
			cse.panel_id = "invite";
			cse.id = "invite";
			_pop_ups_controller_cs.ShowPanel(cse);
			
		}
		AppModel.Instance.show_fb_login = false;
	}
	
	public void AppModelUpdated(GameEventArgs gea) {
	
	}
	
	/// <summary>
	/// Staggers creation over frames. Placeholder packs start first in their own coroutine, then
	/// gates and chests each follow one frame later; chests use the mapMulty set by
	/// FindPlaceHolders.
	/// </summary>
	public IEnumerator RefreshMap() {
		yield return new WaitForEndOfFrame();
		StartCoroutine(CreateLevelPlaceholdersByPack());
		yield return new WaitForEndOfFrame();
		CreateGates();
		
		yield return new WaitForEndOfFrame();
		CreateChests();
	}
	
	/// <summary>
	/// Loads slice 1 to size the map, then waits for the current placeholder, shows the slice that
	/// contains it and centres the map on it.
	/// </summary>
	IEnumerator CreateMapNew() {
		string suffix = retinaProAtlasController.realDeviceName;
		
		Texture2D assetPic1 = Resources.Load("MapBackgrounds/" + suffix + "/map01", typeof(Texture2D)) as Texture2D;
		// Slice size comes from the first slice image, which always loads from Resources; later
		// slice positions step by this size.
		map_tex_width = assetPic1.width * AppConfig.Instance.pixelSize;
		map_tex_height = assetPic1.height * AppConfig.Instance.pixelSize;
		
		// At pixel size 0.5 the size grows by 1.5, and a map narrower than the screen is stretched
		// to 1.2 times the screen width. Example: 600 units wide on an 800-wide screen gives
		// corrector 800/600*1.2 = 1.6, so the width becomes 960.
		if(AppConfig.Instance.pixelSize == 0.5f) {
			map_tex_width *= 1.5f;
			map_tex_height *= 1.5f;
		}
		
		if(map_tex_width < AppConfig.Instance.screenWidth) {
			float corrector = AppConfig.Instance.screenWidth/map_tex_width;
			corrector *= 1.2f;
			map_tex_width *= corrector;
			map_tex_height *= corrector;
		}
		
		// Equals _parts_quantity times map_tex_width; the collider is given this full extent.
		mapHeight = ((_parts_quantity-1) * map_tex_width) + map_tex_width * 1;
		mapCollider.size = new Vector3(map_tex_width, mapHeight, 0);
		mapCollider.center = new Vector3(0, 0, 0);
		// Example: mapHeight 15000 and map_tex_height 1000 give -7000, so slice 1 centres at -7000
		// and slice 15 at 7000.
		mapPositionCorrector = -(mapHeight * 0.5f) + (map_tex_height * 0.5f);
		
		// Set by CreatePackLevels, or from _max_level_placeholder after the first pack; the map
		// cannot be centred before it exists.
		while(_current_level_placeholder == null) {
			yield return new WaitForEndOfFrame();
		}
		
		Vector3 placeHolderPosition = _current_level_placeholder.tr.localPosition;
		int selectedBackgroundNum = -1;
		
		// Finds the zero-based slice whose band contains the placeholder's y once the container
		// offset is put back. Each band is map_tex_height tall, centred on i*map_tex_height plus
		// mapPositionCorrector.
		for(int i=0; i<_parts_quantity; i++) {
			if(placeHolderPosition.y - mapContainersCorrector * placeHoldersMulty >= (map_tex_height * i) - (map_tex_height * 0.5f) + mapPositionCorrector && placeHolderPosition.y - mapContainersCorrector * placeHoldersMulty < (map_tex_height * i) + (map_tex_height * 0.5f) + mapPositionCorrector) {
				selectedBackgroundNum = i;
				break;
			}
		}
		
		// When no band matches, an error stat is sent and index 0 is used; the +1 then turns the
		// index into a slice number from 1.
		if(selectedBackgroundNum == -1) {
			AppModel.Instance.SendStats_error("map", "Cannot find background for current level placeholder [" + _current_level_placeholder.level_id + "]");
			selectedBackgroundNum = 0;
		}
		selectedBackgroundNum += 1;
		
		AddMapBackground(selectedBackgroundNum);
		previousMapSlice = selectedBackgroundNum;
		
		// Moves the map so the current placeholder lands at the origin: its position is negated,
		// plus the offset FindPlaceHolders gave the containers.
		Vector3 center_point = new Vector3(0, 0, 0);
		center_point.x = -placeHolderPosition.x;
		center_point.y = -placeHolderPosition.y;
		center_point.y += mapContainersCorrector * placeHoldersMulty;
		tr.localPosition = center_point;
		Debug.LogWarning("go to center_point = " + center_point);
		
		float currentBackgroundPosition = (previousMapSlice - 1) * map_tex_height + mapPositionCorrector;
		if(previousMapSlice > 1) {
			currentBackgroundPosition -= (previousMapSlice - 2);
		}
		
		int direction = 1;
		if(placeHolderPosition.y < currentBackgroundPosition) {
			direction = -1;
		}
		
		yield return new WaitForEndOfFrame();
		
		// Counts every other slice without creating widgets. Slices with an image add to
		// mapHeightReal and slices without one add to mapNotLoadedHeight; UpdateSlices later
		// creates the widgets near the view.
		for(int i=1; i<=_parts_quantity; i++) {
			if(i != selectedBackgroundNum) {
				if(GetMapBackgroundFake(i)) {
					AddMapBackgroundFake(i, false);
				} else {
					AddMapBackgroundFake(i, true);
				}
			}
		}
		
		// Only from here does Update start managing slices.
		mapInited = true;
	}
	
	void Update() {
		if(mapInited) {
			UpdateSlices();
		}
	}
	
	/// <summary>
	/// Slices more than two away from the current one are destroyed with their material. Slices
	/// within two are created if absent, so up to five stay loaded. addGlobalSize false leaves the
	/// height totals from CreateMapNew unchanged.
	/// </summary>
	public void UpdateSlices() {
		if(oldMapPosition != tr.localPosition && lastMapTest + mapTestDelta < Time.realtimeSinceStartup) {
			oldMapPosition = tr.localPosition;
			lastMapTest = Time.realtimeSinceStartup;
			
			int slice_from_zero = GetCurrentSlice();
			
			if(_map_backgrounds != null) {
				for(int i=1; i<=_parts_quantity; i++) {
					if(Mathf.Abs(slice_from_zero - i) > 2) {
						if(_map_backgrounds.ContainsKey(i)) {
							if(_map_backgrounds[i] != null) {
								// Each load makes a new material, and a new texture for a downloaded
								// slice; slice 1's texture is the shared Resources asset.
								if(i > 1) Destroy(_map_backgrounds[i].material.mainTexture);
								Destroy(_map_backgrounds[i].material);
								Destroy(_map_backgrounds[i].gameObject);
							}
							_map_backgrounds.Remove(i);
						}
					} else {
						if(!_map_backgrounds.ContainsKey(i)) {
							// The null entry goes in first, so a slice with no image file stays
							// marked and is not retried on every check. AddMapBackground replaces
							// it when it makes a widget.
							_map_backgrounds.Add(i, null);
							AddMapBackground(i, false);
						}
					}
				}
			}
			
			// Moving to a higher slice adds packs above the created range; moving to a lower slice
			// adds packs below it.
			if(previousMapSlice < slice_from_zero) {
				StartCoroutine(AddCreateLevelPlaceholdersByPack(1));
			} else if(previousMapSlice > slice_from_zero) {
				StartCoroutine(AddCreateLevelPlaceholdersByPack(-1));
			}
			
			previousMapSlice = slice_from_zero;
		}
		
	}
	
	/// <summary>
	/// Inverts the slice placement: with the map centred on slice k, y plus mapPositionCorrector is
	/// about -(k-1)*map_tex_height. Example: y 4000, corrector -7000 and map_tex_height 1000 give
	/// round(3000/1000) = 3, returned as slice 4.
	/// </summary>
	int GetCurrentSlice() {
		int slice_from_zero = Mathf.RoundToInt(Mathf.Abs(tr.localPosition.y + mapPositionCorrector) / map_tex_height);
		int slice = slice_from_zero + 1;
		return slice;
	}
	
	/// <summary>
	/// Reports whether a slice has an image. Slice 1 always does through Resources. Other slices do
	/// only if their downloaded file exists, using the same path rules as GetMapBackground,
	/// including the different file name for slice 12.
	/// </summary>
	bool GetMapBackgroundFake(int pic_id ) {
		if(pic_id == 1) {
			return true;
		}
		string suffix = retinaProAtlasController.realDeviceName;
		string picPath = Application.persistentDataPath;
		string path =  Path.Combine(picPath, "MapBackgrounds_2015_04");
		path = Path.Combine(path, suffix);
		// Numbers below 10 get a leading zero, so slice 3 maps to map03.jpg.
		if(pic_id < 10) {
			path = Path.Combine(path, "map0" + pic_id + ".jpg");
		}else{
			path = Path.Combine(path, "map" + pic_id + ".jpg");
		}
		
		if(pic_id == 12) {
			path = path.Replace("map12.jpg", "map12_.jpg");
		}
		
		if(File.Exists(path)) {
			return true;
		}
		return false;
	}
	
	/// <summary>
	/// Reads a downloaded slice image from persistent data; it returns null, with a warning, when
	/// the file is missing.
	/// </summary>
	Texture2D GetMapBackground(int pic_id) {
		string suffix = retinaProAtlasController.realDeviceName;
		string picPath = Application.persistentDataPath;
		string path =  Path.Combine(picPath, "MapBackgrounds_2015_04");
		path = Path.Combine(path, suffix);
		if(pic_id < 10) {
			path = Path.Combine(path, "map0" + pic_id + ".jpg");
		}else{
			path = Path.Combine(path, "map" + pic_id + ".jpg");
		}
		
		Texture2D texture = null;
		
		if(pic_id == 12) {
			path = path.Replace("map12.jpg", "map12_.jpg");
		}
		
		if(!File.Exists(path))
		{
			Debug.LogWarning("[Intro] [GetMapBackground] Error. Cannot load map background from persistent data by link [" + path + "]");
			
		}else{
			// The 256x256 size is only initial; LoadImage resizes the texture to the decoded
			// image.
			texture = new Texture2D(256,256, TextureFormat.DXT1, false);
			// The file is read and decoded here, so the texture is complete when it is returned.
			texture.LoadImage(File.ReadAllBytes(path));
		}
		
		return texture;
	}
	
	/// <summary>
	/// Updates the height totals for a slice without loading it. notLoaded zeroes the height, so
	/// map_tex_height goes to mapNotLoadedHeight. Otherwise the size is rescaled from map_tex_width
	/// and map_tex_height by the pixel-size rules below, and its height minus one goes to
	/// mapHeightReal.
	/// </summary>
	void AddMapBackgroundFake(int num, bool notLoaded = false) {
		
		float background_width = map_tex_width;
		float background_height = map_tex_height;
		
		background_width *= AppConfig.Instance.pixelSize;
		background_height *= AppConfig.Instance.pixelSize;
		
		if(AppConfig.Instance.pixelSize == 0.5f) {
			background_width *= 2;
			background_height *= 2;
		}
		
		
		if(background_width < AppConfig.Instance.screenWidth) {
			float corrector = AppConfig.Instance.screenWidth/background_width;
			corrector *= 1.2f;
			background_width *= corrector;
			background_height *= corrector;
		}
		
		if(notLoaded) {
			background_height = 0;
		}
		
		if(num == _parts_quantity) {
			if(background_height == 0) {
				mapNotLoadedHeight += map_tex_height;
			}
			
		} else {
			if(background_height == 0) {
				mapNotLoadedHeight += map_tex_height;
			}
		}
		
		
		if(background_height != 0) {
			mapHeightReal += background_height - 1;
		}
	}
	
	/// <summary>
	/// Creates the widget for one slice: slice 1 comes from Resources, the others from persistent
	/// data, and the size follows CreateMapNew's rules. With no texture the height stays 0 and no
	/// widget is made; with addGlobalSize set, map_tex_height is added to mapNotLoadedHeight.
	/// </summary>
	void AddMapBackground(int num, bool addGlobalSize = true) {
		
		Texture2D texture = null;
		if(num == 1) {
			texture = Resources.Load("MapBackgrounds/" + retinaProAtlasController.realDeviceName + "/map01", typeof(Texture2D)) as Texture2D;
		} else {
			texture = GetMapBackground(num);
		}
		
		float background_width = 0;
		float background_height = 0;
		
		if(texture != null) {
			background_width = texture.width * AppConfig.Instance.pixelSize;
			background_height = texture.height * AppConfig.Instance.pixelSize;
			
			if(AppConfig.Instance.pixelSize == 0.5f) {
				background_width *= 1.5f;
				background_height *= 1.5f;
			}
			
			if(background_width < AppConfig.Instance.screenWidth) {
				float corrector = AppConfig.Instance.screenWidth/background_width;
				corrector *= 1.2f;
				background_width *= corrector;
				background_height *= corrector;
			}
		}
		
		if(texture == null && num == _parts_quantity) {
			if(background_height == 0 && addGlobalSize) {
				mapNotLoadedHeight += map_tex_height;
			}
			
		} else {
			if(background_height == 0 && addGlobalSize) {
				mapNotLoadedHeight += map_tex_height;
			}
		}
		
		
		if(background_height != 0) {
			
			Vector3 background_pos = new Vector3(0, 0, 0);
			// Nominal centre of slice num, stepping by map_tex_height up from
			// mapPositionCorrector.
			background_pos.y = (num - 1) * map_tex_height + mapPositionCorrector;
			
			// The last slice is shifted so its bottom edge sits where a full-height slice's would,
			// whatever its own height. Example: map_tex_height 1000 and a 600-high last slice move
			// it down by 500 - 300 = 200.
			if(num == _parts_quantity) {
				background_pos.y = background_pos.y - (map_tex_height * 0.5f) + (background_height * 0.5f);
			}
			
			// From slice 3 on, each slice sits one more unit lower, so neighbouring slices overlap
			// by one unit; slice 5 moves down 3.
			if(num > 1) {
				background_pos.y -= (num-2);
			}
			
			// Each slice gets its own z, equal to its number.
			background_pos.z = num;
			
			UITexture background = NGUITools.AddWidget<UITexture>(texture_container);
			background.material = new Material(Shader.Find("Unlit/Transparent Colored"));
			background.material.mainTexture = texture;
			background.transform.localScale = new Vector3(background_width, background_height, 0);
			background.transform.localPosition = background_pos;
			// Replaces any existing entry, including the null marker left by UpdateSlices.
			if(_map_backgrounds.ContainsKey(num)) {
				_map_backgrounds.Remove(num);
			}
			
			_map_backgrounds.Add(num, background);
			
			if(addGlobalSize) {
				mapHeightReal += background_height - 1;
			}
		}
	}
	
	/// <summary>
	/// Derives the scale factors used for every placement from JSON coordinates. It then moves the
	/// level, gate and chest containers down by the scaled offset and by -1 on z. Example:
	/// map_tex_height 1888 gives placeHoldersMulty 2 and mapMulty 1.41.
	/// </summary>
	void FindPlaceHolders() {
		float levelsMapHeight = 944f;
		placeHoldersMulty = map_tex_height / levelsMapHeight;
		mapMulty = 0.705f * placeHoldersMulty;
		
		_levels = new Dictionary<int, LevelPlaceholder>();
		_gates = new Dictionary<string, Gate>();
		_chests = new Dictionary<string, Chest>();
		
		levelsContainer.localPosition += new Vector3(0, -mapContainersCorrector * placeHoldersMulty, -1);
		gatesContainer.localPosition += new Vector3(0, -mapContainersCorrector * placeHoldersMulty, -1);
		chestsContainer.localPosition += new Vector3(0, -mapContainersCorrector * placeHoldersMulty, -1);
	}
	
	/// <summary>
	/// Called after max_level has been raised. The level before it is restyled as normal, and the
	/// new max level gets a fresh placeholder at its JSON position, replacing any friend avatar
	/// placeholder for that number. Gates in _gates are then hidden.
	/// </summary>
	void EnableNextLevel() {
		TextAsset levelsAsset = Resources.Load("levels") as TextAsset;
		JSONObject levelsJSON = new JSONObject(levelsAsset.text);
		foreach(JSONObject j in levelsJSON["levels"].list) {
			int num = (int) j["num"].n;
			int area = num / 13;
			if(area * 13 != num) {
				area++;
			}
			
			if(num == (PlayerModel.Instance.player.max_level-1)) {
				// The finished level has no placeholder when its pack is not loaded.
				if(_levels.ContainsKey(num)) _levels[num].LookNormal();
				
			} else if(num == PlayerModel.Instance.player.max_level) {
				GameObject newLevel = NGUITools.AddChild(levelsContainer.gameObject, levelPlaceHolder_pf);
				Vector3 newPos = new Vector3(j["x"].n, j["y"].n, 0) * mapMulty;
				newPos.z = -1;
				newLevel.transform.localPosition = newPos;
				LevelPlaceholder lph = newLevel.GetComponent<LevelPlaceholder>();
				
				if(_levelsFriends.ContainsKey(num) && _levelsFriends[num].gameObject != null) {
					Destroy(_levelsFriends[num].gameObject);
				}
				
				_levels[num] = lph;
				lph.level_id = num;
				lph.ui_label.text = num.ToString();
				lph.MouseClick += StartLevel;
				lph.LookNew();
			}
		}
		
		if(_gates.Count > 0) {
			foreach(KeyValuePair<string, Gate> gate in _gates) {
				NGUITools.SetActive(gate.Value.gameObject, false);
			}
		}
	}
	
	/// <summary>
	/// Extends the created pack range in one direction, one pack every 0.1 s. The counters move to
	/// their final bound before the loop, so calls made while it runs return at the guards.
	/// Example: top 5 and max area 7 create packs 6 and 7 and leave top at 8; downward, bottom 4
	/// creates packs 3, 2 and 1 and leaves bottom at 0.
	/// </summary>
	IEnumerator AddCreateLevelPlaceholdersByPack(int direction) {
		
		// Ceiling division by 13. Level 27 gives 27/13 = 2; 2*13 = 26 differs from 27, so the area
		// is 3.
		int maxLevelNum = PlayerModel.Instance.player.max_level;
		int maxAreaNum = maxLevelNum / 13;
		if(maxAreaNum * 13 != maxLevelNum) {
			maxAreaNum++;
		}
		
		if(direction < 0 && levelsAddedBottom <= 1) {
			yield break;
		}
		
		if(direction > 0 && levelsAddedTop >= maxAreaNum) {
			yield break;
		}
		
		TextAsset levelsAsset = Resources.Load("levels") as TextAsset;
		JSONObject levelsJSON = new JSONObject(levelsAsset.text);
		
		int startAreaNum = 0;
		int endAreaNum = 0;
		if(direction < 0) {
			startAreaNum = levelsAddedBottom - 1;
			endAreaNum = 0;
			levelsAddedBottom = endAreaNum;
		} else {
			startAreaNum = levelsAddedTop + 1;
			endAreaNum = maxAreaNum + 1;
			levelsAddedTop = endAreaNum;
		}
		
		float startDelay = 0.1f;
		int workAreaNum = startAreaNum;
		
		while(workAreaNum != endAreaNum) {
			CreatePackLevels(workAreaNum, levelsJSON);
			
			
			yield return new WaitForSeconds(startDelay);
			workAreaNum = workAreaNum + direction;
		}
	}
	
	/// <summary>
	/// Creates the packs around the centred level, then friend avatars above the max level.
	/// </summary>
	IEnumerator CreateLevelPlaceholdersByPack() {
		TextAsset levelsAsset = Resources.Load("levels") as TextAsset;
		JSONObject levelsJSON = new JSONObject(levelsAsset.text);
		
		currentLevelNum = PlayerModel.Instance.player.current_level;
		// On the first map load the view centres on the max level instead of the last played one.
		// The flag is cleared so later loads use current_level.
		if(AppConfig.Instance.mapFirstLoad) {
			currentLevelNum = PlayerModel.Instance.player.max_level;
			AppConfig.Instance.mapFirstLoad = false;
		}
		
		int currentAreaNum = currentLevelNum / 13;
		if(currentAreaNum * 13 != currentLevelNum) {
			currentAreaNum++;
		}
		
		int maxLevelNum = PlayerModel.Instance.player.max_level;
		int maxAreaNum = maxLevelNum / 13;
		if(maxAreaNum * 13 != maxLevelNum) {
			maxAreaNum++;
		}
		
		// Creates up to four packs on each side of the current one, clamped to 1 and to the max
		// level's pack. Example: current level 60 is in pack 5, giving packs 1 to 9, or fewer if
		// the max level is in a lower pack.
		int startAreaNum = currentAreaNum - 4;
		int endAreaNum = currentAreaNum + 4;
		
		if(startAreaNum < 1) {
			startAreaNum = 1;
		}
		
		if(endAreaNum > maxAreaNum) {
			endAreaNum = maxAreaNum;
		}
		
		levelsAddedBottom = startAreaNum;
		levelsAddedTop = endAreaNum;
		
		int createdCounter = 0;
		float startDelay = 0.1f;
		int workAreaNum = endAreaNum;
		
		// Packs are created from the top down, one per frame.
		while(workAreaNum >= startAreaNum) {
			
			CreatePackLevels(workAreaNum, levelsJSON);
			
			// After the first pack, if the current level has not appeared yet, the highest
			// placeholder created stands in so CreateMapNew can centre on it.
			if(createdCounter == 0 && _current_level_placeholder == null) {
				_current_level_placeholder = _max_level_placeholder;
			}
			
			yield return new WaitForEndOfFrame();
			createdCounter++;
			workAreaNum--;
		}
		
		yield return new WaitForSeconds(1);
		
		// Each locked level above max_level that has a friend gets a disabled placeholder with the
		// friend's photo. The JSON list is zero-based, hence i-1, and only the first placeholder
		// per level is kept in _levelsFriends.
		for(int i=PlayerModel.Instance.player.max_level+1; i<=levelsJSON["levels"].list.Count; i++) {
			if(PlayerModel.Instance.friendsToLevels.ContainsKey(i)) {
				string imageURL = PlayerModel.Instance.friendsToLevels[i].photo_Path;
				GameObject levelAvatar = NGUITools.AddChild(levelsContainer.gameObject, levelPlaceHolder_pf);
				
				LevelPlaceholder lp = levelAvatar.GetComponent<LevelPlaceholder>();
				if(!_levelsFriends.ContainsKey(i)) {
					_levelsFriends[i] = lp;
				}
				
				JSONObject j = levelsJSON["levels"].list[i-1];
				Vector3 pos = new Vector3(j["x"].n, j["y"].n, 0) * mapMulty;
				pos.z = -1;
				lp.transform.parent = levelsContainer;
				lp.transform.localPosition = pos;
				lp.level_id = i;
				lp.ui_label.text = i.ToString();
				lp.LookDisabled();
				lp.ShowPhoto(imageURL, PlayerModel.Instance.friendsToLevels[i]);
			}
		}
		
		yield break;
	}
	
	/// <summary>
	/// Places the levels of pack workAreaNum, 13*n-12 to 13*n capped at max_level; pack 3 covers 27
	/// to 39. The pack prefab is spawned two screen widths to the right, and its placeholders are
	/// taken in order from its levels array and re-parented into levelsContainer.
	/// </summary>
	void CreatePackLevels(int workAreaNum, JSONObject levelsJSON) {
		int startarea = workAreaNum * 13 - 12;
		int endarea = workAreaNum * 13;
		
		if(endarea > PlayerModel.Instance.player.max_level)
			endarea = PlayerModel.Instance.player.max_level;
		
		GameObject newPlaceholderPack = NGUITools.AddChild(levelsContainer.gameObject, placeholdersPack_pf);
		newPlaceholderPack.transform.localPosition = new Vector3(Screen.width * 2, 0, 0);
		PlaceholdersPackManager ppm = newPlaceholderPack.GetComponent<PlaceholdersPackManager>();
		int j = 0;
		for(int i=startarea; i<=endarea; i++) {
			LevelPlaceholder lph = ppm.levels[j];
			lph.tr.parent = levelsContainer;
			
			// A level absent from the JSON keeps the prefab's position and only logs a warning.
			if(levelsJSON["levels"].list.Count > (i-1)) {
				JSONObject jsonLevel = levelsJSON["levels"].list[i-1];
				Vector3 newPos = new Vector3(jsonLevel["x"].n, jsonLevel["y"].n, 0) * mapMulty;
				newPos.z = -1;
				lph.tr.localPosition = newPos;
			}else{
				Debug.LogWarning("Level " + i + " is not in levels.txt file");
			}
			NGUITools.SetActive(lph.gameObject, true);
			
			_levels[i] = lph;
			lph.level_id = i;
			lph.ui_label.text = i.ToString();
			lph.MouseClick += StartLevel;
			
			// Stars are keyed by level minus one. The max level looks normal if it already has
			// stars and new otherwise. With has_advanced_level set and a level of at least 2, it
			// is hidden while ShowBaloon runs.
			if(i == PlayerModel.Instance.player.max_level) {
				if(PlayerModel.Instance.player.stars.ContainsKey(i-1)) {
					lph.ShowStars(PlayerModel.Instance.player.stars[i-1]);
					lph.LookNormal();
				} else {
					lph.LookNew();
					
					if(LevelModel.Instance.has_advanced_level && i >= 2) {
						
						NGUITools.SetActive(lph.gameObject, false);
						StartCoroutine(ShowBaloon(i));
					}
				}
			} else {
				if(PlayerModel.Instance.player.stars.ContainsKey(i-1)) {
					lph.ShowStars(PlayerModel.Instance.player.stars[i-1]);
				}
				lph.LookNormal();
			}
			
			// The centred level shows the player's photo and becomes the placeholder CreateMapNew
			// centres on; any other level shows a friend's photo if one is mapped to it.
			if(i == currentLevelNum) {
				string avaPath = PlayerModel.Instance.player.photo_Path;
				lph.ShowPhoto(avaPath, PlayerModel.Instance.player);
				_current_level_placeholder = lph;
			} else if(PlayerModel.Instance.friendsToLevels.ContainsKey(i)) {
				string avaPath = PlayerModel.Instance.friendsToLevels[i].photo_Path;
				lph.ShowPhoto(avaPath, PlayerModel.Instance.friendsToLevels[i]);
			}
			
			// Tracks the highest level placed so far, across packs.
			if(_max_level_placeholder == null) {
				_max_level_placeholder = lph;
			} else if(_max_level_placeholder.level_id < lph.level_id) {
				_max_level_placeholder = lph;
			}
			
			j++;
		}
	}
	
	/// <summary>
	/// Resets _gates, then looks for owned areas whose last level is the player's max level,
	/// completed with stars, while the next area is not owned; each match calls ClaimArea. Gate
	/// numbers in the JSON index areas_library from 1.
	/// </summary>
	void CreateGates() {
		if(PlayerModel.Instance.player.max_level < 1) {
			PlayerModel.Instance.player.max_level = 1;
		}
		
		_gates = new Dictionary<string, Gate>();
		TextAsset gatesAsset = Resources.Load("gates") as TextAsset;
		JSONObject gatesJSON = new JSONObject(gatesAsset.text);
		foreach(JSONObject j in gatesJSON["gates"].list) {
			int areaNum = (int)j["num"].n;
			
			AreaVO area = AppModel.Instance.areas_library[areaNum-1];
			
			if(area.owned) {
				Debug.Log("area " + area.name + " owned");
				AreaVO nextArea = null;
				if(AppModel.Instance.areas_library.Count > areaNum) {
					nextArea = AppModel.Instance.areas_library[areaNum];
				}
				
				bool gateSkipped = false;
				if(nextArea != null && nextArea.owned) {
					gateSkipped = true;
				} else {
					gateSkipped = false;
				}
				
				if(area.levels_library.Count > 0 && PlayerModel.Instance.player.max_level == area.levels_library[area.levels_library.Count-1].number && PlayerModel.Instance.player.stars.ContainsKey(PlayerModel.Instance.player.max_level-1) && PlayerModel.Instance.player.stars[PlayerModel.Instance.player.max_level-1] > 0 && !gateSkipped) {
					ClaimArea(null);
				}
			}
		}
	}
	
	/// <summary>
	/// Shows a chest for each JSON entry that has a treasure and an owned area, and opens it when
	/// overall stars reach its threshold.
	/// </summary>
	void CreateChests() {
		TextAsset chestsAsset = Resources.Load("chests") as TextAsset;
		JSONObject chestsJSON = new JSONObject(chestsAsset.text);
		
		foreach(JSONObject j in chestsJSON["chests"].list) {
			
			int num = (int) j["num"].n;
			
			if(num <= AppConfig.Instance.TREASURES.Count && AppModel.Instance.areas_library[num-1].owned) {
				GameObject newChest = NGUITools.AddChild(levelsContainer.gameObject, chest_pf);
				Vector3 newPos = new Vector3(j["x"].n, j["y"].n, 0) * mapMulty;
				newPos.z = -1;
				newChest.transform.localPosition = newPos;
				
				Chest c = newChest.GetComponent<Chest>();
				c.Description(AppConfig.Instance.TREASURES[num-1].stars);
				c.Unlock();
				if(PlayerModel.Instance.player.overall_stars >= AppConfig.Instance.TREASURES[num-1].stars) {
					c.Open();
				}
				
				// A pending treasure reward plays at the first chest whose threshold is within
				// three stars of the total; the flag is then cleared, so it plays once. Example:
				// threshold 30 matches 32 stars, but 34 stars would not.
				if(LevelModel.Instance.is_treasure_won) {
					TreasureVO tv = AppConfig.Instance.TREASURES[num-1];
					if(tv.stars - 3 <= PlayerModel.Instance.player.overall_stars && tv.stars + 3 >= PlayerModel.Instance.player.overall_stars) {
						StartCoroutine(ThrowTreasure(c, tv));
						LevelModel.Instance.is_treasure_won = false;
					}
				}
			}
		}
	}
	
	/// <summary>
	/// After a second, starts the balloon with the transforms of the max level and the level before
	/// it, both read from _levels, then clears the flag.
	/// </summary>
	IEnumerator ShowBaloon(int maxLevelNum) {
		yield return new WaitForSeconds(1.0f);
		
		GameObject baloon = NGUITools.AddChild(levelsContainer.gameObject, baloon_pf);
		
		BaloonManager bm = baloon.GetComponent<BaloonManager>();
		bm.StartBaloon(_levels[maxLevelNum].tr, _levels[maxLevelNum-1].tr);
		
		LevelModel.Instance.has_advanced_level = false;
	}
	
	/// <summary>
	/// Plays the chest sound, throws one coin object per 15 coins and one cash object per cash unit
	/// from the chest, then pans the map onto the chest.
	/// </summary>
	IEnumerator ThrowTreasure(Chest chest, TreasureVO treasure) {
		yield return new WaitForSeconds(1.0f);
		if(_pop_ups_controller_cs.Audio_Source) {
			_pop_ups_controller_cs.Audio_Source.PlayOneShot(AppConfig.Instance.GetClipByName("chest"));
		}
		
		Vector3 point = chest.transform.localPosition;
		
		float coins = treasure.coins / 15;
		for(int i = 0; i < coins; i++) {
			ThrowCoins(15, point, false);
		}
		
		float cash = treasure.cash;
		for(int i = 0; i < cash; i++) {
			// Cash is added under the map itself, so the point is moved out of the chest's container.
			ThrowCash(1, point + levelsContainer.localPosition, false);
		}
		
		Vector3 center_point = new Vector3(0, 0, 0);
		center_point.x = -chest.gameObject.transform.localPosition.x;
		center_point.y = -chest.gameObject.transform.localPosition.y;
		center_point.y += mapContainersCorrector * placeHoldersMulty;
		ZoomToPoint(center_point);
	}
	
	/// <summary>
	/// A coin is thrown in two 0.1 s hops. The first, set here, goes 40-60 right and 20-40 up; the
	/// second, set in OnThrowCoinFinished, goes down and right. OnThrowCoinOut then makes the coin
	/// collectable.
	/// </summary>
	void ThrowCoins(int coins, Vector3 point, bool spent = true) {
		GameObject newCoins = NGUITools.AddChild(levelsContainer.gameObject, coin_pf);
		_coins_award.Add(newCoins);
		
		newCoins.transform.localPosition = point;
		Vector3 pos = new Vector3(UnityEngine.Random.Range(point.x + 40.0f, point.x + 60.0f), UnityEngine.Random.Range(point.y + 20.0f, point.y + 40.0f), 0);
		
		TweenPosition tw = newCoins.GetComponent<TweenPosition>();
				
		if(tw != null) {
			tw.duration = 0.1f;
			tw.delay = 0;
			tw.method = UITweener.Method.EaseIn;
			tw.from = point;
			tw.to = pos;
			tw.onFinished += OnThrowCoinFinished;
			tw.Reset();
			tw.enabled = true;
		} else {
			OnThrowCoinFinished(null);
		}
	}
	
	/// <summary>
	/// Each stage removes its own handler before adding the next, so a tween's finish runs only the
	/// following stage.
	/// </summary>
	void OnThrowCoinFinished(UITweener tween) {
		TweenPosition tp = tween.gameObject.GetComponent<TweenPosition>();
		
		Vector3 point = tp.gameObject.transform.localPosition;
		
		Vector3 pos = new Vector3(UnityEngine.Random.Range(point.x + 40.0f, point.x + 60.0f), UnityEngine.Random.Range(point.y - 20.0f, point.y - 40.0f), 0);
		
		if(tp != null) {
			tween.onFinished -= OnThrowCoinFinished;
			tp.duration = 0.1f;
			tp.delay = 0;
			tp.method = UITweener.Method.EaseIn;
			tp.from = point;
			tp.to = pos;
			tp.onFinished += OnThrowCoinOut;
			tp.Reset();
			tp.enabled = true;
		} else {
			OnThrowCoinOut(null);
		}
	}
	
	/// <summary>
	/// Makes the landed coin tappable and schedules an automatic collect after five seconds. Each
	/// landing schedules one, so all coins are collected over time even if none is tapped; a timer
	/// call after a tap takes whichever coin is first in the list.
	/// </summary>
	void OnThrowCoinOut(UITweener tween) {
		if(tween != null) {
			tween.onFinished -= OnThrowCoinOut;
			
			ClickSender cs = tween.gameObject.GetComponent<ClickSender>();
			cs.click_sender_event = new ClickSenderEvent();
			cs.click_sender_event.clicked_game_object = tween.gameObject;
			cs.MouseClick += CollectCoins;
			
			Invoke("CollectCoinsInvoke", 5f);
		}
	}
	
	void CollectCoinsInvoke() {
		CollectCoins(null);
	}
	
	/// <summary>
	/// A tap collects the tapped coin, and the timer call (null) collects the oldest remaining one.
	/// The coin fades and flies half a screen left and up over one second, then pays out.
	/// </summary>
	void CollectCoins(ClickSenderEvent cse) {
		GameObject coin = null;
		if(cse != null) {
			// A coin already collected is no longer in the list, so a second tap pays nothing.
			if(_coins_award.Remove(cse.clicked_game_object)) coin = cse.clicked_game_object;
		} else if(_coins_award.Count > 0){
			coin = _coins_award[0];
			_coins_award.RemoveAt(0);
		}
		
		if(coin != null) {
			
			TweenPosition tw = coin.GetComponent<TweenPosition>();
			
			Vector3 currentPos = tw.gameObject.transform.localPosition;
			
			float xpos = currentPos.x - Screen.width * 0.5f * AppConfig.Instance.pixelSize;
			float ypos = currentPos.y + Screen.height * 0.5f * AppConfig.Instance.pixelSize;
			Vector3 newPos = new Vector3(xpos, ypos, 0);
			
			TweenAlpha.Begin(coin, 1.0f, 0);
			
			if(tw != null) {
				tw.duration = 1.0f;
				tw.method = UITweener.Method.EaseIn;
				tw.from = currentPos;
				tw.to = newPos;
				tw.onFinished += OnCollectCoinsFinish;
				tw.Reset();
				tw.enabled = true;
			} else {
				OnCollectCoinsFinish(null);
			}
		}
	}
	
	void OnCollectCoinsFinish(UITweener tween) {
		if(tween != null) {
			tween.onFinished -= OnCollectCoinsFinish;
			// This matches the 15 coins per object used in ThrowTreasure.
			PlayerModel.Instance.player.coins += 15;
			PlayerModel.Instance.Updated();
		}
	}
	
	/// <summary>
	/// Cash is parented to this map object rather than levelsContainer. It follows the same two-hop
	/// throw as coins and becomes collectable in OnThrowCashOut.
	/// </summary>
	void ThrowCash(int cash, Vector3 point, bool spent = true) {
		GameObject newCash = NGUITools.AddChild(gameObject, cash_pf);
		_cash_award.Add(newCash);
		newCash.transform.localPosition = point;
		Vector3 pos = new Vector3(UnityEngine.Random.Range(point.x + 40.0f, point.x + 60.0f), UnityEngine.Random.Range(point.y + 20.0f, point.y + 40.0f), 0);
		
		TweenPosition tw = newCash.GetComponent<TweenPosition>();
		
		if(tw != null) {
			tw.duration = 0.1f;
			tw.delay = 0;
			tw.method = UITweener.Method.EaseIn;
			tw.from = point;
			tw.to = pos;
			tw.onFinished += OnThrowCashIn;
			tw.Reset();
			tw.enabled = true;
		} else {
			OnThrowCashIn(null);
		}
	}
	
	void OnThrowCashIn(UITweener tween) {
		TweenPosition tp = tween.gameObject.GetComponent<TweenPosition>();
		
		Vector3 point = tp.gameObject.transform.localPosition;
		
		Vector3 pos = new Vector3(UnityEngine.Random.Range(point.x + 40.0f, point.x + 60.0f), UnityEngine.Random.Range(point.y - 20.0f, point.y - 40.0f), 0);
		
		if(tp != null) {
			tween.onFinished -= OnThrowCashIn;
			tp.duration = 0.1f;
			tp.delay = 0;
			tp.method = UITweener.Method.EaseIn;
			tp.from = point;
			tp.to = pos;
			tp.onFinished += OnThrowCashOut;
			tp.Reset();
			tp.enabled = true;
		} else {
			OnThrowCashOut(null);
		}
	}
	
	void OnThrowCashOut(UITweener tween) {
		if(tween != null) {
			tween.onFinished -= OnThrowCashOut;
			
			ClickSender cs = tween.gameObject.GetComponent<ClickSender>();
			cs.click_sender_event = new ClickSenderEvent();
			cs.click_sender_event.clicked_game_object = tween.gameObject;
			cs.MouseClick += CollectCash;
			
			Invoke("CollectCashInvoke", 5.1f);
		}
	}
	
	void CollectCashInvoke() {
		CollectCash(null);
	}
	
	/// <summary>
	/// Flies the cash to the HUD. The HUD's position minus this map's position gives the target in
	/// the cash's parent space, shifted left by a fifth of the HUD background's width and down 10
	/// units.
	/// </summary>
	void CollectCash(ClickSenderEvent cse) {
		GameObject cash = null;
		if(cse != null) {
			if(_cash_award.Remove(cse.clicked_game_object)) cash = cse.clicked_game_object;
		} else if(_cash_award.Count > 0) {
			cash = _cash_award[0];
			_cash_award.RemoveAt(0);
		}
		
		if(cash != null) {
			HUD hd = hud.GetComponent<HUD>();
			
			float xpos = hud.gameObject.transform.localPosition.x - this.gameObject.transform.localPosition.x - 0.8f * hd.bg.gameObject.transform.localScale.x/4;
			float ypos = hud.gameObject.transform.localPosition.y - this.gameObject.transform.localPosition.y - 10;
			Vector3 newPos = new Vector3(xpos, ypos, 0);
			
			TweenPosition tw = cash.GetComponent<TweenPosition>();
			
			Vector3 currentPos = tw.gameObject.transform.localPosition;
			
			TweenAlpha.Begin(cash, 1.0f, 0);
			
			if(tw != null) {
				tw.duration = 1.0f;
				tw.method = UITweener.Method.EaseIn;
				tw.from = currentPos;
				tw.to = newPos;
				tw.onFinished += OnCollectCashFinish;
				tw.Reset();
				tw.enabled = true;
			} else {
				OnCollectCashFinish(null);
			}
		}
	}
	
	/// <summary>
	/// Each cash object adds one unit.
	/// </summary>
	void OnCollectCashFinish(UITweener tween) {
		if(tween != null) {
			tween.onFinished -= OnCollectCashFinish;
			PlayerModel.Instance.player.cash++;
			PlayerModel.Instance.Updated();
		}
	}
	
	/// <summary>
	/// Moves the map to a local point, linearly over 0.4 s, with iTween; PlayerCanContinue is the
	/// completion callback.
	/// </summary>
	void ZoomToPoint(Vector3 point) {
		Hashtable ht = new Hashtable();
		ht.Add("position", point);
		ht.Add("islocal", true);
		ht.Add("time", 0.4f);
		ht.Add("easetype", iTween.EaseType.linear);
		ht.Add("oncomplete", "PlayerCanContinue");
		ht.Add("oncompletetarget", gameObject);
		
		iTween.MoveTo(gameObject, ht);
	}
	
	void PlayerCanContinue() {
		
	}
	
	/// <summary>
	/// The RemoteManager is configured once, on first use here or in ClaimArea, with AMF headers
	/// and the gateway URL.
	/// </summary>
	public void UpdateLivesFromServer() {
		if(_remote_manager == null) {
			_remote_manager = gameObject.GetComponent<RemoteManager>();
			_remote_manager.AddHeader("Content-Type", "application/x-amf");
			_remote_manager.AddHeader("Accept-Encoding", "gzip,deflate,sdch");
			_remote_manager.url = AppConfig.Instance.GATEWAY_URL;
		}
		
		Amf3Array parameters = new Amf3Array();
		
		AMFRequest amfrGetLives = new AMFRequest(AppConfig.Instance.LIVE_SERVICE, AppConfig.Instance.GET_LIVES_METHOD, parameters);
		amfrGetLives.successHandler += OnRefreshLivesSuccess;
		amfrGetLives.failHandler += OnRefreshLivesFail;
		_remote_manager.Call(amfrGetLives);
	}
	/// <summary>
	/// The server's lives value is fractional: the integer part is the lives count and the fraction
	/// is progress toward the next life. Example: 2.25 with an 1800 s refill time means 450 s have
	/// passed, so the next life comes 1350 s after current_time. A full set of lives clears the
	/// refill time.
	/// </summary>
	void OnRefreshLivesSuccess(object data) {
		if(data != null) {
			object amfResult = ((AMFResponse)data).body.Content;
			
			double player_lives = System.Math.Floor((double)Resolver.Resolve(amfResult,new string[]{"lives"}));
			
			// updating player lives 
			PlayerModel.Instance.player.lives = (int)player_lives;
			// Update player life_slots 
			PlayerModel.Instance.player.life_slots = (int) Resolver.Resolve(amfResult,new string[]{"lifeSlots"});
			// update the lifes refull time
			if(PlayerModel.Instance.player.lives < PlayerModel.Instance.player.life_slots) {
				// Calculate diferene from last refill
				double lifesTimeLeft = ((double)Resolver.Resolve(amfResult,new string[]{"lives"}) - (int)player_lives) * AppConfig.Instance.LIFE_REFILL_TIME;
				lifesTimeLeft = AppConfig.Instance.LIFE_REFILL_TIME - lifesTimeLeft;
				lifesTimeLeft = System.Math.Round(lifesTimeLeft);
				// apply diference to life refull time
				lifesTimeLeft = ChronoModel.Instance.current_time + lifesTimeLeft;
				
				ChronoModel.Instance.life_refill_time = (int)lifesTimeLeft;
				
			} else {
				ChronoModel.Instance.life_refill_time = 0;
			}
			// Update unlimited lifes with server Time
			int remainingTime;
			// If freeLives does not parse as an int, TryParse leaves 0.
			string remainingTimeObject =  Resolver.Resolve(amfResult,new string[]{"freeLives"}).ToString();
			int.TryParse(remainingTimeObject,out remainingTime);
			
			ChronoModel.Instance.SetUnlimitedLivesTime(remainingTime);
			
			// Updates the time of the chronoModel
			ChronoModel.Instance.InitTimer();
		}
		// Listeners are notified even when no data came back.
		PlayerModel.Instance.Updated();
	}
			
	void OnRefreshLivesFail(object data) {
		AppConfig.Instance.popupsController.ShowPanel("connection_problem");
	}
	
	void UnlockArea(ClickSenderEvent cse) {
		_pop_ups_controller_cs.ShowPanel("unlock_area");
	}
	
	/// <summary>
	/// Asks the server to claim the area at index level.area of areas_library, where level is the
	/// max level's entry. If there is no such area, a simple message is shown instead. The unlock
	/// sound plays before the reply arrives.
	/// </summary>
	void ClaimArea(ClickSenderEvent cse) {
		LevelVO level = AppModel.Instance.levels_library[PlayerModel.Instance.player.max_level-1];
		AreaVO area = null;
		if(AppModel.Instance.areas_library.Count > level.area) {
			area = AppModel.Instance.areas_library[level.area];
		} else {
			_pop_ups_controller_cs.ShowPanel("simple_message");
			return;
		}
		
		if(_remote_manager == null) {
			_remote_manager = gameObject.GetComponent<RemoteManager>();
			_remote_manager.AddHeader("Content-Type", "application/x-amf");
			_remote_manager.AddHeader("Accept-Encoding", "gzip,deflate,sdch");
			_remote_manager.url = AppConfig.Instance.GATEWAY_URL;
		}
		
		Amf3Array parameters = new Amf3Array();
		parameters.DenseArray.Add(area.number);
		
		AMFRequest amfrClaimArea = new AMFRequest(AppConfig.Instance.STORE_SERVICE, AppConfig.Instance.CLAIM_AREA_METHOD, parameters);
		
		if(_pop_ups_controller_cs.Audio_Source) {
			_pop_ups_controller_cs.Audio_Source.PlayOneShot(AppConfig.Instance.GetClipByName("locationUnlock"));
		}
		
		amfrClaimArea.successHandler += OnClaimAreaSuccess;
		amfrClaimArea.failHandler += OnClaimAreaFail;
		_remote_manager.Call(amfrClaimArea);
	}
	
	/// <summary>
	/// Appends only returned levels numbered above the last known one, so levels already in the
	/// library are not added twice. The area is then marked owned and max_level raised, which has
	/// to happen before EnableNextLevel places the new max level's placeholder.
	/// </summary>
	void OnClaimAreaSuccess(object data) {
		if(PlayerModel.Instance.player.max_level < 1) {
			PlayerModel.Instance.player.max_level = 1;
		}
		
		if(data != null)
		{
			object amfResult = ((AMFResponse)data).body.Content;
			Amf3Array levelsData = (Amf3Array) Resolver.Resolve(amfResult, new string[] { "nextAreaLevels" });
			int levels_count = levelsData.DenseArray.Count;
			LevelVO newLevel = null;
			LevelVO maxLevel = null;
			
			if(AppModel.Instance.levels_library.Count > 0) {
				maxLevel = AppModel.Instance.levels_library[AppModel.Instance.levels_library.Count-1];
			}
			
			for (int i = 0; i < levels_count; i++) {
				Amf3Object levelData = (Amf3Object) levelsData.DenseArray[i];
				newLevel = new LevelVO();
				newLevel.FillData(levelData);
				if(maxLevel == null || newLevel.number > maxLevel.number) {
					AppModel.Instance.levels_library.Add(newLevel);
				}
			}
		}
		
		LevelVO level = AppModel.Instance.levels_library[PlayerModel.Instance.player.max_level-1];
		AreaVO area = AppModel.Instance.areas_library[level.area];
		area.owned = true;
		PlayerModel.Instance.player.max_level ++;
		
		PlayerModel.Instance.Updated();
		EnableNextLevel();
		Panels();
	}
	
	void OnClaimAreaFail(object data) {
		AppConfig.Instance.popupsController.ShowPanel("connection_problem");
	}
	
	/// <summary>
	/// Ignored while _double_touch is set. It records the chosen level in the models and prepares
	/// the level's data when its mode is empty. It opens the pre-level panel if the player has
	/// lives or unlimited-lives time above -1, otherwise the life panel.
	/// </summary>
	void StartLevel(int level_id) {
		if(!_double_touch) {
			
			if(_pop_ups_controller_cs.Audio_Source) {
				_pop_ups_controller_cs.Audio_Source.PlayOneShot(AppConfig.Instance.GetClipByName("locationClick"));
			}
			
			LevelModel.Instance.current_level = level_id;
			LevelModel.Instance.level = AppModel.Instance.levels_library[level_id-1];
			PlayerModel.Instance.player.current_level = level_id;
			
			if(string.IsNullOrEmpty(LevelModel.Instance.level.mode)) {
				LevelModel.Instance.level.InitLevelData();
			}
			
			if(PlayerModel.Instance.player.lives > 0 || ChronoModel.Instance.unlimited_lifes_time > -1) {
				// The tablet panel is used for screen heights of 800 or more, or exactly 768.
				if(AppConfig.Instance.screenHeight >= 800.0f || AppConfig.Instance.screenHeight == 768.0f) {
					_pop_ups_controller_cs.ShowPanel("pre_level_puzzle_tablet");
				} else {
					_pop_ups_controller_cs.ShowPanel("pre_level_puzzle");
				}
			} else {
				_pop_ups_controller_cs.ShowPanel("life");
			}
		}
	}
	
	void OnDisable() {
		AppModel.Instance.DataUpdate -= AppModelUpdated;
	}
	
	/// <summary>
	/// Only stores the value in min_depth.
	/// </summary>
	public void SetDepth(int my_depth) {
		min_depth = my_depth;
	}
}
