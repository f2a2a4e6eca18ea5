/*
 * Drives the map scene through its opening, scrolling, level taps, start-up panels, treasure and
 * balloon sequences. Each test sets the player and the shared singletons (AppModel, LevelModel,
 * Program's friends and slices) before MapScene.Build, so the scene opens on that state. Time then
 * moves with Engine.Step and Engine.Run before the asserts on levels, slices and models. Later
 * state changes are picked up through explicit calls such as intro.Panels or ScrollTo.
 */
using System.IO;
using UnityEngine;
using Xunit;

// The map's jobs, run through Intro as the map scene joins it.
public class MapTests : Game {
	[Fact]
	public void OpeningShowsTheLevelsAroundTheCurrentOneAndCentresOnIt() {
		UserVO p = Player(5, 5, 2);
		p.photo_Path = Program.PhotoUrl;
		p.overall_stars = 20;
		Program.AddMapFriend(3);
		Program.AddMapFriend(104);
		MapScene scene = MapScene.Build();
		// After a single step the waiting pop-up is still up; it is expected to be gone only after
		// three more seconds.
		Engine.Step();
		Assert.True(scene.pop_ups.waiting.gameObject.activeSelf);
		Engine.Run(3);

		Assert.False(scene.pop_ups.waiting.gameObject.activeSelf);
		// Levels below the current one use level_normal, and the current level 5 uses level_new
		// with its number as label. Level 6 lies past the player's reach and is not built. Photos
		// show on level 3 (the friend) and level 5 (the player, whose photo_Path was set), but not
		// on level 4.
		Assert.True(scene.Level(2).stars[1].activeSelf);
		Assert.False(scene.Level(2).stars[2].activeSelf);
		Assert.Equal("level_normal", scene.Level(4).bg.spriteName);
		Assert.Equal("level_new", scene.Level(5).bg.spriteName);
		Assert.Equal("5", scene.Level(5).ui_label.text);
		Assert.True(scene.Level(5).photo.gameObject.activeSelf);
		Assert.Equal(50, scene.Level(3).photo.material.mainTexture.width);
		Assert.False(scene.Level(4).photo.gameObject.activeSelf);
		Assert.Null(scene.Level(6));
		// Friends ahead of the player, up to the last level of the data, get disabled placeholders.
		Assert.Equal("level_disabled", scene.Level(104).bg.spriteName);
		Assert.True(scene.Level(104).photo.gameObject.activeSelf);
		// Tapping a disabled placeholder must not open the pre-level panel.
		Editor.Tap(scene.Level(104));
		Assert.False(scene.Shown("pre_level_puzzle_tablet"));

		Vector3 centre = scene.intro.transform.localPosition;
		// The intro is shifted by minus level 5's x, which puts the current level in the centre
		// (compared to 2 decimal places).
		Assert.Equal(-scene.Level(5).transform.localPosition.x, centre.x, 2);
		// A slice's number is kept in its local z, so the first slice here is slice 1.
		Assert.Equal(1, scene.intro.texture_container.transform.GetChild(0).localPosition.z);
		Assert.DoesNotContain(Debug.lines, l => l.Contains("Cannot find background"));

		// With overall_stars at 20 the first chest reads "20", is open and has no lock.
		Chest chest = scene.intro.levelsContainer.gameObject.GetComponentsInTree<Chest>()[0];
		Assert.Equal("20", chest.description.text);
		Assert.Equal("chest_open", chest.chest_sprite.spriteName);
		Assert.False(chest.lock_go.activeSelf);
	}

	[Fact]
	public void ScrollingLoadsNearSlicesDropsFarOnesAndAddsLevelPacks() {
		Player(100, 100, 1);
		Program.DownloadSlices(100);
		MapScene scene = MapScene.Build();
		Engine.Run(3);
		// Around level 100 only near levels are built: 40 is, 30 is not.
		Assert.Null(scene.Level(30));
		Assert.NotNull(scene.Level(40));
		Assert.Equal("chest_closed", scene.intro.levelsContainer.gameObject.GetComponentsInTree<Chest>()[0].chest_sprite.spriteName);

		// The slice numbered 8 is captured with its material and texture so the test can check,
		// after scrolling, that they were destroyed; Unity's == reports destroyed objects as null.
		UITexture far = System.Array.Find(scene.intro.texture_container.GetComponentsInTree<UITexture>(), t => t.transform.localPosition.z == 8);
		Material material = far.material;
		Texture2D texture = material.mainTexture;

		scene.ScrollTo(1);
		Engine.Run(2);
		// A dropped slice takes its material and texture with it.
		Assert.True(material == null && texture == null);
		Assert.NotNull(scene.Level(1));
		Assert.NotNull(scene.Level(30));
		float[] slices = SliceNumbers(scene);
		// After moving to level 1, only slices 1 to 3 are left, and far slices such as 8 have been
		// dropped.
		Assert.Equal(new float[] { 1, 2, 3 }, slices);
	}

	/// <summary>
	/// Collects every slice's number from the z of its local position and sorts ascending, so the
	/// order of the tree doesn't matter; duplicates stay in.
	/// </summary>
	static float[] SliceNumbers(MapScene scene) {
		System.Collections.Generic.List<float> found = new System.Collections.Generic.List<float>();
		foreach(UITexture t in scene.intro.texture_container.GetComponentsInTree<UITexture>()) {
			found.Add(t.transform.localPosition.z);
		}
		found.Sort();
		return found.ToArray();
	}

	[Theory]
	[InlineData(768, 5, "pre_level_puzzle_tablet")]
	[InlineData(640, 5, "pre_level_puzzle")]
	[InlineData(768, 0, "life")]
	public void TappingALevelStartsIt(int screen_height, int lives, string panel) {
		// A height of 768 gives the tablet panel and 640 the phone one; with 0 lives the life
		// panel opens instead. In every case level 7 is loaded as a blitz level with the single
		// task 6.
		Screen.height = screen_height;
		Player(9, 9, 3).lives = lives;
		MapScene scene = MapScene.Build();
		Engine.Run(3);
		Editor.Tap(scene.Level(7));
		Assert.True(scene.Shown(panel));
		Assert.Equal(7, LevelModel.Instance.current_level);
		Assert.Equal(7, LevelModel.Instance.level.number);
		Assert.Equal("blitz", LevelModel.Instance.level.mode);
		Assert.Equal(new int[] { 6 }, LevelModel.Instance.level.tasks.ToArray());
	}

	[Fact]
	public void StartUpPanelsOpenInTurnAndTheLoginFlagIsCleared() {
		Player(5, 5, 1);
		AppModel.Instance.is_bonus = true;
		AppModel.Instance.show_fb_login = true;
		MapScene scene = MapScene.Build();
		// After one second only the daily bonus is up, yet the login flag is already cleared, so
		// the login panel waits for a later Panels call.
		Engine.Run(1);
		Assert.True(scene.Shown("bonus_daily"));
		Assert.False(scene.Shown("facebook_login"));
		Assert.False(AppModel.Instance.show_fb_login);

		AppModel.Instance.show_fb_login = true;
		scene.intro.Panels();
		Assert.True(scene.Shown("facebook_login"));

		// A fb user with a friend on level 2, below current level 5, gets the invite panel.
		AppModel.Instance.user_type = "fb";
		LevelModel.Instance.current_level = 5;
		Program.AddMapFriend(2);
		scene.intro.Panels();
		Assert.True(scene.Shown("invite"));

		// try_again reopens the pre-level panel for current level 4 and loads that level.
		AppModel.Instance.try_again = true;
		LevelModel.Instance.current_level = 4;
		scene.intro.Panels();
		Assert.True(scene.Shown("pre_level_puzzle_tablet"));
		Assert.Equal(4, LevelModel.Instance.level.number);
	}

	[Fact]
	public void AWonTreasureIsThrownAndCollected() {
		UserVO p = Player(14, 14, 1);
		p.overall_stars = 22;
		AppModel.Instance.areas_library[1].owned = true;
		LevelModel.Instance.is_treasure_won = true;
		MapScene scene = MapScene.Build();
		Engine.Run(2);
		ClickSender[] coins = scene.intro.levelsContainer.gameObject.GetComponentsInTree<ClickSender>();
		// A won treasure scatters six coins beside two chests.
		Assert.Equal(6, coins.Length);
		Chest[] chests = scene.intro.levelsContainer.gameObject.GetComponentsInTree<Chest>();
		Assert.Equal(2, chests.Length);
		// Cash lands beside the chest, as the coins do.
		ClickSender cash = System.Array.Find(scene.intro.gameObject.GetComponentsInTree<ClickSender>(), cs => cs.name == "Cash");
		Vector3 at = chests[0].transform.localPosition + scene.intro.levelsContainer.localPosition;
		Assert.InRange(cash.transform.localPosition.y - at.y, -50, 50);
		// One coin and the cash are tapped: after 1.5 s that gives 15 coins and 1 cash.
		Editor.Tap(coins[0]);
		Editor.Tap(cash);
		Engine.Run(1.5f);
		Assert.Equal(15, p.coins);
		Assert.Equal(1, p.cash);
		// A coin or cash tapped again after it was collected pays nothing more.
		Editor.Tap(coins[0]);
		Editor.Tap(cash);
		Engine.Run(1.1f);
		Assert.Equal(15, p.coins);
		Assert.Equal(1, p.cash);

		// The untapped coins are collected on their own: six coins at 15 each make 90. The map
		// then centres on the first chest.
		Engine.Run(5);
		Assert.Equal(90, p.coins);
		Assert.Equal(2, p.cash);
		Assert.Equal(-chests[0].transform.localPosition.x, scene.intro.transform.localPosition.x, 2);
	}

	[Fact]
	public void ANewlyOpenedLevelShowsWhenTheBalloonLands() {
		Player(14, 14, 1);
		LevelModel.Instance.has_advanced_level = true;
		MapScene scene = MapScene.Build();
		Engine.Run(3);
		// While the balloon is flying, level 14 is not yet built and the advance flag is already
		// cleared. After 15 s the level is there and the balloon is gone.
		Assert.Null(scene.Level(14));
		Assert.NotNull(GameObject.Find("Baloon"));
		Assert.False(LevelModel.Instance.has_advanced_level);

		Engine.Run(15);
		Assert.NotNull(scene.Level(14));
		Assert.Null(GameObject.Find("Baloon"));
	}
}
