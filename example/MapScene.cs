/*
 * Builds the map scene in code, points the game's settings at a local GameServer, and gives a run
 * ways to query and move the map. StartServer has to run before any slice download or gateway
 * call, because it rewrites both URLs in AppConfig. Build creates the pop-ups with one inactive
 * label per id in panels, the HUD, and the Map object, whose Intro is wired to its containers and
 * to the prefabs it instantiates; then it loads the root. Shown, Level and ScrollTo read or move
 * that built scene.
 */
using UnityEngine;

/// <summary>
/// The map scene as the editor holds it: Intro on the map with its containers, the HUD, the pop-ups
/// with a panel for each id the map opens, and the prefabs Intro instantiates.
/// </summary>
public class MapScene {
	/// <summary>
	/// Every id here becomes an inactive child of the pop-ups object, named by that id, which is
	/// what Shown looks up.
	/// </summary>
	public static readonly string[] panels = {
		"bonus_daily", "facebook_login", "invite", "pre_level_puzzle_tablet", "pre_level_puzzle", "life",
		"connection_problem", "simple_message", "unlock_area"
	};

	public GameObject root;
	public Intro intro;
	public PopUpsController pop_ups;

	// Points the game's settings at the server stand-in and starts it.
	public static GameServer StartServer(int port) {
		GameServer server = new GameServer(port);
		// The server is given the path of the first slice image under Resources.
		server.slicePath = System.IO.Path.Combine(Resources.root, "MapBackgrounds", retinaProAtlasController.realDeviceName, "map01.png");
		server.Start();
		// Both URLs are rebuilt from server.url, so the gateway calls and AppModel's slice
		// downloads go to this server; call this before DownloadSlices.
		AppConfig.Instance.GATEWAY_URL = server.url + "gateway";
		AppConfig.Instance.MAP_BACKGROUNDS_URL = server.url + "MapBackgrounds_2015_04/";
		return server;
	}

	public static MapScene Build() {
		MapScene scene = new MapScene();
		scene.root = Engine.Prefab("Map scene");

		GameObject pop_ups_go = Editor.Child(scene.root, "Pop ups panel");
		scene.pop_ups = pop_ups_go.AddComponent<PopUpsController>();
		scene.pop_ups.Audio_Source = pop_ups_go.AddComponent<AudioSource>();
		scene.pop_ups.waiting = Editor.Add<WaitingPanel>(pop_ups_go, "waiting", false);
		// The waiting panel gets its own UIPanel, so Print reports its alpha from the panel rather
		// than from a widget.
		scene.pop_ups.waiting.gameObject.AddComponent<UIPanel>();
		foreach(string id in panels) {
			Editor.Add<UILabel>(pop_ups_go, id, false).text = id;
		}

		HUD hud = Editor.Add<HUD>(scene.root, "HUD");
		hud.transform.localPosition = new Vector3(-300, 350, 0);
		hud.bg = Editor.Widget<UISprite>(hud.gameObject, "bg", 240, 60);

		GameObject map = Editor.Child(scene.root, "Map");
		scene.intro = map.AddComponent<Intro>();
		map.AddComponent<RemoteManager>();
		Intro intro = scene.intro;
		intro.pop_ups_controller = pop_ups_go;
		intro.hud = hud.gameObject;
		// The anchor hangs off the root rather than the map, so it stays put when ScrollTo moves
		// the map.
		intro.top_left_anchor = Editor.Child(scene.root, "top_left_anchor");
		intro.texture_container = Editor.Child(map, "Textures");
		intro.texture_container.AddComponent<BoxCollider>();
		intro.levelsContainer = Editor.Child(map, "Levels").transform;
		intro.chestsContainer = Editor.Child(map, "Chests").transform;
		intro.gatesContainer = Editor.Child(map, "Gates").transform;

		intro.levelPlaceHolder_pf = Placeholder(Engine.Prefab("Level")).gameObject;
		GameObject pack = Engine.Prefab("Pack");
		PlaceholdersPackManager ppm = pack.AddComponent<PlaceholdersPackManager>();
		// Thirteen placeholders per pack, matching the 13 levels of an area in AppModel.
		ppm.levels = new LevelPlaceholder[13];
		for(int i = 0; i < 13; i++) {
			ppm.levels[i] = Placeholder(Editor.Child(pack, "Level"));
		}
		intro.placeholdersPack_pf = pack;

		Chest chest = Engine.Prefab("Chest").AddComponent<Chest>();
		chest.chest_sprite = chest.gameObject.AddComponent<UISprite>();
		chest.chest_sprite.spriteName = "chest_closed";
		chest.description = Editor.Add<UILabel>(chest.gameObject, "Stars");
		chest.lock_go = Editor.Widget<UISprite>(chest.gameObject, "Lock", 30, 30).gameObject;
		intro.chest_pf = chest.gameObject;
		intro.coin_pf = Award("Coin");
		intro.cash_pf = Award("Cash");
		intro.gate_pf = Engine.Prefab("Gate");
		intro.gate_pf.AddComponent<Gate>();
		// The ClickSender sits on a child named Button inside the prefab, and btn_pf is that
		// child, not the prefab root.
		intro.btn_pf = Editor.Button(Engine.Prefab("Button"), "Button").gameObject;

		BaloonManager baloon = Engine.Prefab("Baloon").AddComponent<BaloonManager>();
		baloon.panel = baloon.gameObject.AddComponent<UIPanel>();
		baloon.baloonTop = Editor.Widget<UISprite>(baloon.gameObject, "Top", 60, 80);
		baloon.baloonShadow = Editor.Widget<UISprite>(baloon.gameObject, "Shadow", 40, 10);
		intro.baloon_pf = baloon.gameObject;

		Engine.Load(scene.root);
		return scene;
	}

	/// <summary>
	/// Dresses an object as a level placeholder: a 60x60 background, a number label, three 16x16
	/// stars and a 40x40 photo, with the stars and photo hidden.
	/// </summary>
	static LevelPlaceholder Placeholder(GameObject go) {
		LevelPlaceholder lp = go.AddComponent<LevelPlaceholder>();
		lp.bg = Editor.Widget<UISprite>(go, "Bg", 60, 60);
		lp.ui_label = Editor.Add<UILabel>(go, "Number");
		lp.stars = new GameObject[3];
		for(int i = 0; i < 3; i++) {
			lp.stars[i] = Editor.Widget<UISprite>(go, "Star" + (i + 1), 16, 16, false).gameObject;
		}
		lp.photo = Editor.Widget<UITexture>(go, "Photo", 40, 40, false);
		return lp;
	}

	static GameObject Award(string name) {
		GameObject go = Engine.Prefab(name);
		// The sprite is named by the lowercased prefab name, so Coin gives coin and Cash gives
		// cash; the tween starts disabled.
		go.AddComponent<UISprite>().spriteName = name.ToLowerInvariant();
		go.AddComponent<TweenPosition>().enabled = false;
		go.AddComponent<ClickSender>();
		return go;
	}

	public bool Shown(string panel_id) {
		// panel_id must name a child of the pop-ups object, either one of panels or waiting; for
		// any other name Find yields null.
		return pop_ups.transform.Find(panel_id).gameObject.activeSelf;
	}

	public LevelPlaceholder Level(int number) {
		// Scans the levels container in child order and returns the first active placeholder with
		// that level_id. Inactive children and children without a placeholder are skipped, and no
		// match returns null.
		for(int i = 0; i < intro.levelsContainer.childCount; i++) {
			LevelPlaceholder lp = intro.levelsContainer.GetChild(i).gameObject.GetComponent<LevelPlaceholder>();
			if(lp != null && lp.level_id == number && lp.gameObject.activeSelf) {
				return lp;
			}
		}
		return null;
	}

	// Drags the map so that the given background slice is in view.
	public void ScrollTo(int slice) {
		Vector3 p = intro.transform.localPosition;
		// Only y changes. Slice 1 gives -mapPositionCorrector, and each later slice lowers the map
		// by one map_tex_height, so slice 3 gives -2 * map_tex_height - mapPositionCorrector.
		p.y = -(slice - 1) * intro.map_tex_height - intro.mapPositionCorrector;
		intro.transform.localPosition = p;
	}
}
