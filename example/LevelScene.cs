/*
 * Assembles the level scene's UI in code and keeps a handle on each part that a run drives or
 * inspects. Build creates the root and wires every part to its children and to the parts it works
 * with. It hands the root to Engine.Load only after all fields are set, and BuildResult fills in
 * the result panel. Tutorial bubbles and streak texts are built once as separate prefabs, and
 * Tutorial and Streak clone them under the root on demand.
 */
using UnityEngine;

/// <summary>
/// The level scene as the editor holds it: the pop-ups with the result panel, the fairy, the
/// tutorial bubble, the friend helper, the deck, the undo button and the small widgets.
/// </summary>
public class LevelScene {
	public GameObject root;
	public PopUpsControllerGame pop_ups;
	public Result result;
	public FairyManager fairy;
	public GameObject tutorial_pf;
	public GameObject tutorial_main_target;
	public GameObject tutorial_target;
	public FerryFriendHelper helper;
	public Deck deck;
	public UndoBtn undo;
	public LoaderCapsuleManager loader;
	public SandglassManager sandglass;
	public TaskHint hint;
	public QuantityField quantity;
	public FlyingPoints points;
	public IBIcon ib_icon;
	public SelectFriendsDialog friends_dialog;
	public SearchManager select_all;
	public GameObject streak_pf;

	public static LevelScene Build() {
		LevelScene s = new LevelScene();
		s.root = Engine.Prefab("Level scene");

		// Each panel under the pop-ups object is named by its id and starts inactive, so it stays
		// out of the printout until shown; the two labels carry their id as text, so a shown panel
		// reads as that id.
		GameObject pop_ups_go = Editor.Child(s.root, "Pop ups panel");
		s.pop_ups = pop_ups_go.AddComponent<PopUpsControllerGame>();
		s.pop_ups.Audio_Source = pop_ups_go.AddComponent<AudioSource>();
		Editor.Add<UILabel>(pop_ups_go, "friendpassed", false).text = "friendpassed";
		Editor.Add<UILabel>(pop_ups_go, "invite", false).text = "invite";
		s.result = BuildResult(Editor.Add<Result>(pop_ups_go, "result", false));
		// This is set after BuildResult, which only builds the result's own children.
		s.result.pop_ups_controller_go = pop_ups_go;

		// The fairy starts inactive, and Program activates it on --fairy. Its level-complete
		// sprite and game-over manager sit directly under the root, not under the fairy, so they
		// print at the top level.
		s.fairy = Editor.Add<FairyManager>(s.root, "Fairy", false);
		GameObject fairy = s.fairy.gameObject;
		s.fairy.wingsLeft = Editor.Widget<UISprite>(fairy, "WingLeft", 40, 60);
		s.fairy.wingsRight = Editor.Widget<UISprite>(fairy, "WingRight", 40, 60);
		s.fairy.handLeft = Editor.Widget<UISprite>(fairy, "HandLeft", 10, 30);
		s.fairy.handRight = Editor.Widget<UISprite>(fairy, "HandRight", 10, 30);
		s.fairy.legLeft = Editor.Widget<UISprite>(fairy, "LegLeft", 10, 30);
		s.fairy.legRight = Editor.Widget<UISprite>(fairy, "LegRight", 10, 30);
		s.fairy.levelComplete = Editor.Widget<UISprite>(s.root, "LevelComplete", 300, 100, false).gameObject;
		s.fairy.gameOverManager = Editor.Add<GameOver>(s.root, "GameOver");
		// The game-over manager shares the pop-ups controller that holds the result panel.
		s.fairy.gameOverManager.pop_ups_controller = s.pop_ups;

		// The tutorial prefab is a separate object, not a child of root, so it appears in the
		// printout only through the clones that Tutorial adds.
		s.tutorial_pf = Engine.Prefab("Tutorial");
		TutorialView tutorial = s.tutorial_pf.AddComponent<TutorialView>();
		tutorial.bg_go = Editor.Widget<UISprite>(s.tutorial_pf, "Bg", 300, 120).gameObject;
		tutorial.arrow_go = Editor.Widget<UISprite>(s.tutorial_pf, "Arrow", 40, 60).gameObject;
		tutorial.arrow_2_go = Editor.Widget<UISprite>(s.tutorial_pf, "Arrow2", 40, 60, false).gameObject;
		tutorial.label_go = Editor.Add<UILabel>(s.tutorial_pf, "Label").gameObject;
		// Table and Card are fixed positions that the tutorial bubble is dressed against: the main
		// target at (0, -100) and the target at (120, 200).
		s.tutorial_main_target = Editor.Child(s.root, "Table");
		s.tutorial_main_target.transform.localPosition = new Vector3(0, -100, 0);
		s.tutorial_target = Editor.Child(s.root, "Card");
		s.tutorial_target.transform.localPosition = new Vector3(120, 200, 0);

		s.deck = Editor.Add<Deck>(s.root, "Deck");
		s.helper = Editor.Add<FerryFriendHelper>(s.root, "FriendHelper");
		s.helper.quantity = Editor.Add<UILabel>(s.helper.gameObject, "Quantity");
		s.helper.accept_btn_go = Editor.Button(s.helper.gameObject, "Accept").gameObject;
		s.helper.avatar = Editor.Widget<UITexture>(s.helper.gameObject, "Avatar", 50, 50);
		// Gives the avatar a material so a photo can be set on it; Print shows texture=WxH only
		// once that material has a main texture.
		s.helper.avatar.material = new Material(Shader.Find("Unlit/Transparent Colored"));
		s.helper.ferry = Editor.Widget<UISprite>(s.helper.gameObject, "Ferry", 1, 1).gameObject;
		// The helper works on the same deck that the scene exposes.
		s.helper.deck = s.deck;

		GameObject undo = Editor.Child(s.root, "Undo");
		// The undo object carries a ClickSender beside UndoBtn, so a tap sent to it reaches the
		// ClickSender's OnClick.
		undo.AddComponent<ClickSender>();
		s.undo = undo.AddComponent<UndoBtn>();
		s.undo.btn_go = Editor.Widget<UISprite>(undo, "Btn", 64, 64);
		s.undo.buy_icon_go = Editor.Widget<UISprite>(undo, "BuyIcon", 20, 20);

		s.loader = Editor.Add<LoaderCapsuleManager>(s.root, "Loader");
		s.loader.activeSprite = Editor.Widget<UISprite>(s.loader.gameObject, "Bar", 200, 20);
		s.loader.backgroundGO = Editor.Widget<UISprite>(s.loader.gameObject, "Capsule", 210, 24).gameObject;
		s.loader.counter = Editor.Add<UILabel>(s.loader.gameObject, "Counter");

		s.sandglass = Editor.Add<SandglassManager>(s.root, "Sandglass");
		s.sandglass.front = Editor.Widget<UISprite>(s.sandglass.gameObject, "Front", 30, 50);
		s.sandglass.back = Editor.Widget<UISprite>(s.sandglass.gameObject, "Back", 30, 50);
		s.sandglass.sand = Editor.Widget<UISprite>(s.sandglass.gameObject, "Sand", 24, 44);
		// The sand starts on its first sprite, which Print shows as sprite=sandglass_s1.
		s.sandglass.sand.spriteName = "sandglass_s1";

		s.hint = Editor.Add<TaskHint>(s.root, "TaskHint");
		s.hint.label_go = Editor.Add<UILabel>(s.hint.gameObject, "Label").gameObject;
		s.quantity = Editor.Add<QuantityField>(s.root, "Quantity");
		s.quantity.bg = Editor.Widget<UISprite>(s.quantity.gameObject, "Bg", 20, 20).gameObject;
		s.quantity.label = Editor.Add<UILabel>(s.quantity.gameObject, "Label").gameObject;
		s.points = Editor.Add<FlyingPoints>(s.root, "Points");
		s.points.label_go = Editor.Add<UILabel>(s.points.gameObject, "Label").gameObject;
		s.ib_icon = Editor.Add<IBIcon>(s.root, "IBIcon");
		s.ib_icon.ring = Editor.Widget<UISprite>(s.ib_icon.gameObject, "Ring", 40, 40);
		s.ib_icon.icon = Editor.Widget<UISprite>(s.ib_icon.gameObject, "Icon", 30, 30);

		s.friends_dialog = Editor.Add<SelectFriendsDialog>(s.root, "FriendsDialog");
		// The two buttons differ only by their action string. Program finds DeselectAll by name
		// through transform.Find, so that object name must stay as it is.
		s.select_all = Editor.Add<SearchManager>(s.friends_dialog.gameObject, "SelectAll");
		s.select_all.dialog = s.friends_dialog;
		s.select_all.action = "select_all";
		SearchManager deselect = Editor.Add<SearchManager>(s.friends_dialog.gameObject, "DeselectAll");
		deselect.dialog = s.friends_dialog;
		deselect.action = "deselect_all";

		// The streak prefab, like the tutorial, stays outside root and is cloned by Streak.
		StreakTextManager streak = Engine.Prefab("Streak").AddComponent<StreakTextManager>();
		streak.label = Editor.Add<UILabel>(streak.gameObject, "Label");
		s.streak_pf = streak.gameObject;

		// Load comes last, after every field above is assigned.
		Engine.Load(s.root);
		return s;
	}

	/// <summary>
	/// Fills a result panel with its title, three buttons, score and coin labels, three stars,
	/// character sprites and the blocks its content goes in, and returns the same result it was
	/// given.
	/// </summary>
	static Result BuildResult(Result r) {
		GameObject go = r.gameObject;
		r.label_go = Editor.Add<UILabel>(go, "Title");
		r.close_btn = Editor.Button(go, "Close").gameObject;
		r.play_btn = Editor.Button(go, "Play").gameObject;
		r.invite_all_btn = Editor.Button(go, "InviteAll").gameObject;
		r.score_value = Editor.Add<UILabel>(go, "Score");
		r.coins_value = Editor.Add<UILabel>(go, "Coins");
		r.star_1_go = Editor.Widget<UISprite>(go, "Star1", 40, 40).gameObject;
		r.star_2_go = Editor.Widget<UISprite>(go, "Star2", 40, 40).gameObject;
		r.star_3_go = Editor.Widget<UISprite>(go, "Star3", 40, 40).gameObject;
		r.photo = Editor.Widget<UISprite>(go, "Photo", 80, 80);
		r.characterBase = Editor.Widget<UISprite>(go, "CharacterBase", 100, 120);
		r.characterTop = Editor.Widget<UISprite>(go, "CharacterTop", 100, 60);
		r.resultsBlock = Editor.Child(go, "ResultsBlock");
		r.tasksBlock = Editor.Child(go, "TasksBlock");
		r.friends_list_go = Editor.Child(go, "FriendsList");
		// Builds four task rows, Task1 to Task4, each with a text label and a 20x20 mark, all
		// under TasksBlock.
		r.tasks = new TaskResult[4];
		for(int i = 0; i < r.tasks.Length; i++) {
			r.tasks[i] = Editor.Add<TaskResult>(r.tasksBlock, "Task" + (i + 1));
			r.tasks[i].description = Editor.Add<UILabel>(r.tasks[i].gameObject, "Text");
			r.tasks[i].mark = Editor.Widget<UISprite>(r.tasks[i].gameObject, "Mark", 20, 20);
		}
		return r;
	}

	// A tutorial bubble as the level makes it: dressed before its Start.
	public TutorialView Tutorial(string info, int tut_id) {
		// NGUITools.AddChild instantiates the prefab as a child of root; the clone is then given
		// the text, the tutorial id and the two fixed targets.
		TutorialView tutorial = NGUITools.AddChild(root, tutorial_pf).GetComponent<TutorialView>();
		tutorial.DressMe(info, tut_id, tutorial_main_target, tutorial_target);
		return tutorial;
	}

	// A streak text as the level makes it.
	public StreakTextManager Streak() {
		// Each call clones the prefab again, so repeated calls add repeated streak texts under
		// root.
		return NGUITools.AddChild(root, streak_pf).GetComponent<StreakTextManager>();
	}
}
