/*
 * Runs the map or the level scene from the command line and prints its state. Main reads --key
 * options into a shared dictionary, sets the screen size and a data folder, and calls Map or
 * Level. Those seed the singleton models from the options, start a GameServer, build the scene,
 * advance it with Engine.Run between scripted taps and calls, stop the server and return the
 * printed tree. Main then prints the tree, the player, lives and level state and every logged
 * line, and returns 1 when any error was logged.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using UnityEngine;

/// <summary>
/// The start: does the engine's part for the map or the level scene. Options set the player's state
/// and what the run taps; the printout is what the scene shows, the state the game keeps and the
/// lines it logged. See README.md for the options.
/// </summary>
public static class Program {
	/// <summary>
	/// Main fills this once, and Get, Int, Float and Has read it; a repeated key keeps its last
	/// value.
	/// </summary>
	static Dictionary<string, string> options = new Dictionary<string, string>();

	/// <summary>
	/// A file URL to photo.png beside the program, used for every user photo set here.
	/// </summary>
	public static string PhotoUrl { get { return "file://" + Path.Combine(AppContext.BaseDirectory, "photo.png"); } }

	public static int Main(string[] args) {
		// Options start after args[0], which picks the scene. A --key followed by a non-option
		// takes that word as its value; otherwise the value is empty. For level --won --level 4,
		// won is empty and level is 4. A value starting with a single dash, such as -5, is still
		// taken.
		for(int i = 1; i < args.Length; i++) {
			if(args[i].StartsWith("--")) {
				options[args[i].Substring(2)] = i + 1 < args.Length && !args[i + 1].StartsWith("--") ? args[++i] : "";
			}
		}
		// The default 1024x768 splits into width 1024 and height 768; the value needs a number on
		// each side of an x.
		string[] screen = Get("screen", "1024x768").Split('x');
		Screen.width = int.Parse(screen[0]);
		Screen.height = int.Parse(screen[1]);
		// Without --data each run gets a new empty folder under the temp path, named with a fresh
		// GUID, so no downloaded slices or saved data carry over between runs.
		Application.persistentDataPath = Get("data", Path.Combine(Path.GetTempPath(), "map-data-" + Guid.NewGuid().ToString("N")));
		// Only a first argument of exactly level runs the level scene; anything else, or no
		// argument, runs the map.
		string root = args.Length > 0 && args[0] == "level" ? Level() : Map();
		Console.Write(root);
		UserVO p = PlayerModel.Instance.player;
		Console.WriteLine("player: max_level " + p.max_level + ", current_level " + p.current_level + ", lives " + p.lives + "/" + p.life_slots + ", coins " + p.coins + ", cash " + p.cash);
		// Prints the seconds left until the next life, or 0 when no refill is scheduled.
		Console.WriteLine("lives: refill in " + (ChronoModel.Instance.life_refill_time == 0 ? 0 : ChronoModel.Instance.life_refill_time - ChronoModel.Instance.current_time) + " s, unlimited until " + ChronoModel.Instance.unlimited_lifes_time);
		Console.WriteLine("level: " + LevelModel.Instance.current_level + ", cards in deck " + LevelModel.Instance.cardsLeftInDeck + ", try_again " + AppModel.Instance.try_again + ", show_fb_login " + AppModel.Instance.show_fb_login);
		Console.WriteLine("scene loaded: " + (Application.loadedLevelName ?? "none"));
		foreach(string line in Debug.lines) {
			Console.WriteLine("log: " + line);
		}
		return Debug.errorCount > 0 ? 1 : 0;
	}

	static string Get(string key, string fallback) {
		string v;
		return options.TryGetValue(key, out v) ? v : fallback;
	}

	/// <summary>
	/// A key given without a value yields an empty string, which int.Parse rejects, so numeric
	/// options need a value; Float parses with the invariant culture, so 0.5 reads the same under
	/// any locale.
	/// </summary>
	static int Int(string key, int fallback) { return int.Parse(Get(key, fallback.ToString())); }
	static float Float(string key, float fallback) { return float.Parse(Get(key, fallback.ToString(CultureInfo.InvariantCulture)), CultureInfo.InvariantCulture); }
	static bool Has(string key) { return options.ContainsKey(key); }

	static UserVO Friend(string id, int level) {
		UserVO friend = new UserVO();
		friend.user_id = id;
		friend.max_level = level;
		friend.current_level = level;
		friend.photo_Path = PhotoUrl;
		return friend;
	}

	// A friend on the map: among the player's friends, invitable and shown at the level.
	public static void AddMapFriend(int level) {
		UserVO friend = Friend("friend" + level, level);
		PlayerModel.Instance.friends[friend.user_id] = friend;
		PlayerModel.Instance.facebook_friends.Add(friend);
		// The friend is keyed by id and by level, so when two friends share a level,
		// friendsToLevels keeps the later one.
		PlayerModel.Instance.friendsToLevels[friend.max_level] = friend;
	}

	// The slices of the areas reached, as the player's earlier wins downloaded them.
	public static void DownloadSlices(int max_level) {
		// Makes one call per area reached. For max_level 30 it visits levels 1, 14 and 27, which
		// are areas 1 to 3, and each call also fetches the next area, so slices 2 to 4 are
		// downloaded.
		for(int level = 1; level <= max_level; level += 13) {
			AppModel.Instance.GetLevelBackgroundIfNeeded(level);
		}
	}

	static string Map() {
		UserVO p = PlayerModel.Instance.player;
		p.user_id = "player";
		p.photo_Path = PhotoUrl;
		p.max_level = Int("max-level", 5);
		p.current_level = Int("current-level", p.max_level);
		p.lives = Int("lives", 5);
		p.life_slots = 5;
		for(int level = 1; level < p.max_level; level++) {
			// Every level below max_level gets --stars (default 2); the max level gets stars only
			// with --stars-on-max.
			p.stars[level - 1] = Int("stars", 2);
		}
		if(Has("stars-on-max")) {
			p.stars[p.max_level - 1] = Int("stars-on-max", 1);
		}
		// The default total is the number of star entries times the per-level stars.
		p.overall_stars = Int("overall-stars", p.stars.Count * Int("stars", 2));
		// By default the areas reached are owned: (max_level + 12) / 13 gives 1 for max level 5
		// and 2 for max level 14.
		for(int area = 1; area <= Int("owned", (p.max_level + 12) / 13); area++) {
			AppModel.Instance.areas_library[area - 1].owned = true;
		}
		// --friends takes a comma list of levels, such as 3,7; empty entries are dropped.
		foreach(string level in Get("friends", "").Split(',', StringSplitOptions.RemoveEmptyEntries)) {
			AddMapFriend(int.Parse(level));
		}
		AppModel.Instance.user_type = Has("fb") ? "fb" : "guest";
		AppModel.Instance.is_bonus = Has("bonus");
		AppModel.Instance.try_again = Has("try-again");
		AppModel.Instance.show_fb_login = Has("fb-login");
		LevelModel.Instance.current_level = p.current_level;
		LevelModel.Instance.is_treasure_won = Has("treasure");
		LevelModel.Instance.has_advanced_level = Has("advanced");
		AppConfig.Instance.mapFirstLoad = !Has("back");
		// A value of 0 or less leaves unlimited lives off at -1.
		ChronoModel.Instance.SetUnlimitedLivesTime(Int("unlimited", 0));

		GameServer server = MapScene.StartServer(Int("port", 8090));
		server.lives = double.Parse(Get("server-lives", "5.0"), CultureInfo.InvariantCulture);
		server.lifeSlots = Int("server-slots", 5);
		server.freeLives = Int("server-free", 0);
		// Slices are fetched after StartServer has set the backgrounds URL and before the scene is
		// built.
		if(!Has("no-slices")) {
			DownloadSlices(p.max_level);
		}
		MapScene scene = MapScene.Build();
		Engine.Run(Float("seconds", 3));
		// Stopping first means --refresh-lives asks a server that no longer answers.
		if(Has("stop-server")) {
			server.Stop();
		}
		if(Has("refresh-lives")) {
			scene.intro.UpdateLivesFromServer();
			Engine.Run(0.5f);
		}
		if(Has("tap")) {
			Editor.Tap(scene.Level(Int("tap", 1)));
			Engine.Run(0.5f);
		}
		if(Has("scroll")) {
			scene.ScrollTo(Int("scroll", 1));
			Engine.Run(2);
		}
		if(Has("fetch")) {
			RemoteManagerSimple web = scene.intro.gameObject.AddComponent<RemoteManagerSimple>();
			web.url = Get("fetch", "");
			if(Has("post")) {
				web.form = new WWWForm();
				string[] field = Get("post", "").Split('=');
				// --post takes key=value, and the value must contain an equals sign; only the text
				// between the first and second equals signs is posted.
				web.form.AddField(field[0], field[1]);
			}
			web.SuccessHandler += text => Console.WriteLine("fetched: " + text);
			web.FailHandler += error => Console.WriteLine("fetch failed: " + error);
			web.Call();
			Engine.Run(0.2f);
		}
		// --then adds extra run time after all actions; the server stops only afterwards, so late
		// requests still reach it.
		Engine.Run(Float("then", 0));
		server.Stop();
		return Editor.Print(scene.root);
	}

	static string Level() {
		UserVO p = PlayerModel.Instance.player;
		LevelModel lm = LevelModel.Instance;
		int number = Int("level", 3);
		p.user_id = "player";
		p.current_level = number;
		// A win moves max_level one past the played level unless --max-level is given;
		// has_advanced_level then checks that.
		p.max_level = Int("max-level", Has("won") ? number + 1 : number);
		p.cash = Int("cash", 10);
		lm.current_level = number;
		// Level numbers start at 1 while the library index starts at 0.
		lm.level = AppModel.Instance.levels_library[number - 1];
		lm.level.InitLevelData();
		lm.won = Has("won");
		lm.has_advanced_level = lm.won && p.max_level > number;
		lm.score = Int("score", 12345);
		lm.gold_won = Int("gold", 120);
		lm.totalLevelTimeLeft = Float("time-left", 42);
		lm.cardsLeftInDeck = Int("cards-left", 7);
		lm.active_goal_cards = 3;
		if(Has("stars") || lm.won) {
			p.stars[number - 1] = Int("stars", 3);
		}
		// On a win the default marks every task done. Otherwise the empty default splits into a
		// single empty entry that matches no task. --done takes a comma list of task ids.
		List<string> done = new List<string>(Get("done", lm.won ? string.Join(",", lm.level.tasks) : "").Split(','));
		foreach(int task in lm.level.tasks) {
			lm.tasks_results[task] = done.Contains(task.ToString());
		}
		AppModel.Instance.user_type = Has("fb") ? "fb" : "guest";
		if(Has("passed-friend")) {
			// friend1 sits one level below the player's max level.
			PlayerModel.Instance.friends["friend1"] = Friend("friend1", p.max_level - 1);
		}
		if(Has("helper")) {
			PlayerModel.Instance.random_friends["friend2"] = Friend("friend2", number);
		}
		if(Has("tries")) {
			PlayerPrefs.SetInt("levels_tries", Int("tries", 0));
		}
		// The level run also starts the server, so requests the scene makes get an answer.
		GameServer server = MapScene.StartServer(Int("port", 8090));

		LevelScene scene = LevelScene.Build();
		Engine.Run(0.5f);
		if(Has("fairy")) {
			scene.fairy.noPopup = Has("no-popup");
			NGUITools.SetActive(scene.fairy.gameObject, true);
			Engine.Run(4);
		}
		if(Has("result")) {
			scene.pop_ups.ShowPanel("result");
			Engine.Run(2);
		}
		if(Has("click")) {
			// continue taps Play, invite taps InviteAll, and any other value taps Close.
			Editor.Tap(Get("click", "") == "continue" ? scene.result.play_btn.transform : (Get("click", "") == "invite" ? scene.result.invite_all_btn.transform : scene.result.close_btn.transform));
			Engine.Run(0.5f);
		}
		if(Has("tutorial")) {
			scene.Tutorial(Get("tutorial-text", "Tap the card"), Int("tutorial", 1));
			Engine.Run(1);
		}
		// Taps the helper's accept button --tap-helper times, with half a second between taps.
		for(int i = 0; i < Int("tap-helper", 0); i++) {
			Editor.Tap(scene.helper.accept_btn_go.transform);
			Engine.Run(0.5f);
		}
		// Only buy, unlock and blink act; any other value leaves the undo button as built.
		if(Get("undo", "") == "buy") {
			scene.undo.BuyMode(true);
		} else if(Get("undo", "") == "unlock") {
			scene.undo.GrayMe(false);
		} else if(Get("undo", "") == "blink") {
			scene.undo.Blink();
		}
		if(Has("loader")) {
			scene.loader.currentScore = Int("loader", 0);
		}
		if(Has("streak")) {
			scene.Streak();
		}
		if(Has("hint")) {
			scene.hint.SetLabel(Get("hint", ""));
			scene.hint.TweenMe();
		}
		if(Has("quantity")) {
			scene.quantity.ShowQuantity(Int("quantity", 0));
		}
		if(Has("points")) {
			scene.points.DressMe(Get("points", ""));
		}
		if(Has("select")) {
			// all taps SelectAll; any other value taps the DeselectAll child found by name.
			Editor.Tap(Get("select", "") == "all" ? scene.select_all.transform : scene.friends_dialog.transform.Find("DeselectAll"));
		}
		Engine.Run(Float("seconds", 1));
		server.Stop();
		return Editor.Print(scene.root);
	}
}
