/*
 * Checks the level scene's result pop-up for a win, a loss, a blitz level and the close button.
 * Each test goes through Finished, which fills LevelModel with a finished level and opens the
 * result panel. The asserts read the panel's widgets, the stats lines in Debug.lines, and the
 * scene or panel a tap leads to.
 */
using System.IO;
using UnityEngine;
using Xunit;

// The result screen, run through the level scene's pop-ups.
public class ResultTests : Game {
	/// <summary>
	/// After a win the player's first argument is one above number. The level comes from
	/// levels_library at index number - 1, with fixed values: score 12345, 120 gold, 42 s and 7
	/// cards left. One Step runs before the result panel is shown.
	/// </summary>
	static LevelScene Finished(int number, bool won, params int[] done) {
		UserVO p = Player(won ? number + 1 : number, number, 2);
		LevelModel lm = LevelModel.Instance;
		lm.current_level = number;
		lm.level = AppModel.Instance.levels_library[number - 1];
		// The level is initialised before its tasks are read in the loop below.
		lm.level.InitLevelData();
		lm.won = won;
		lm.score = 12345;
		lm.gold_won = 120;
		lm.totalLevelTimeLeft = 42;
		lm.cardsLeftInDeck = 7;
		foreach(int task in lm.level.tasks) {
			// IndexOf gives -1 for a task not in done, so that task counts as failed; with no done
			// arguments every task fails.
			lm.tasks_results[task] = System.Array.IndexOf(done, task) >= 0;
		}
		if(won) {
			// A win records three stars on the level, at index number - 1.
			p.stars[number - 1] = 3;
		}
		LevelScene scene = LevelScene.Build();
		Engine.Step();
		scene.pop_ups.ShowPanel("result");
		return scene;
	}

	[Fact]
	public void AWinShowsTitleStarsScoreCoinsAndTasks() {
		AppModel.Instance.user_type = "fb";
		LevelScene scene = Finished(4, true, 3, 6);
		Result r = scene.result;
		// The panel starts half a screen to the right and has slid to 0 by 2.5 s. In between, the
		// stars grow in turn, so at 0.5 s the first is larger than the third.
		Assert.Equal(Screen.width * 0.5f, r.transform.localPosition.x);
		Engine.Run(0.5f);
		Assert.True(r.star_1_go.transform.localScale.x > r.star_3_go.transform.localScale.x);
		Engine.Run(2);

		Assert.Equal(0, r.transform.localPosition.x);
		Assert.Equal("Level 4", r.label_go.text);
		Assert.Equal(40, r.star_3_go.transform.localScale.x, 1);
		// 12345 is shown with a group separator.
		Assert.Equal("12,345", r.score_value.text);
		Assert.Equal("120", r.coins_value.text);
		// For an fb user the play button reads Share. Tapping it posts complete_level with the
		// score and 3 stars, then loads the map.
		Assert.Equal("Share", r.play_btn.GetComponent<ClickSender>().label.text);
		Assert.Equal("Leave at most 4 cards", r.tasks[0].description.text);
		Assert.Equal("task_done", r.tasks[1].mark.spriteName);
		Assert.Equal("Score 1400 points", r.tasks[1].description.text);
		Assert.False(r.tasks[2].gameObject.activeSelf);
		Assert.Contains("[stats] post_stars_num three_stars 4", Debug.lines);
		Assert.Contains("[stats] post_bubble_delta 7 0 4 three_stars", Debug.lines);

		Editor.Tap(r.play_btn.transform);
		Assert.Equal("complete_level 4 score 12345 stars 3", FacebookController.Instance.requests[0]);
		Assert.Equal("Map", Application.loadedLevelName);
	}

	[Fact]
	public void ALossReportsTheFirstFailedTaskByItsTypeAndContinueTriesAgain() {
		LevelScene scene = Finished(3, false);
		Engine.Run(1);
		// With no tasks done, no coins are shown and the first task is marked failed. Continue
		// sets try_again.
		Assert.Equal("0", scene.result.coins_value.text);
		Assert.Equal("task_failed", scene.result.tasks[0].mark.spriteName);
		Assert.Contains("[stats] post_cages_fail 0 3", Debug.lines);
		Assert.Contains("[stats] post_level_fail no_time 3", Debug.lines);
		Editor.Tap(scene.result.play_btn.transform);
		Assert.True(AppModel.Instance.try_again);
	}

	[Fact]
	public void ABlitzLevelShowsScoreAndTimeLeftInOneRow() {
		LevelScene scene = Finished(7, true, 6);
		Engine.Run(1);
		// A blitz level fills the task_blitz text with score 12345 and 42 seconds, in one row.
		Assert.Equal("Scored 12345 points with 42 seconds left", scene.result.tasks[0].description.text);
		Assert.False(scene.result.tasks[1].gameObject.activeSelf);
		Editor.Tap(scene.result.play_btn.transform);
		// With user_type not set to fb here, play asks for the Facebook login and sends no
		// request.
		Assert.True(AppModel.Instance.show_fb_login);
		Assert.Empty(FacebookController.Instance.requests);
	}

	[Fact]
	public void ClosingGoesToThePassedFriendThePromoOrTheMap() {
		UserVO friend = new UserVO();
		friend.max_level = 5;
		PlayerModel.Instance.friends["friend"] = friend;
		LevelModel.Instance.has_advanced_level = true;
		// A friend on level 5 plus has_advanced_level makes close open friendpassed for that
		// friend.
		LevelScene scene = Finished(5, true, 4);
		Engine.Run(1);
		Editor.Tap(scene.result.close_btn.transform);
		Assert.True(scene.pop_ups.transform.Find("friendpassed").gameObject.activeSelf);
		Assert.Same(friend, scene.result.passedFriend);

		LevelModel.Instance.has_advanced_level = false;
		// With levels_tries at 10, close loads the promo and resets the counter to 0. The next
		// close then goes to the map.
		PlayerPrefs.SetInt("levels_tries", 10);
		scene.pop_ups.ShowPanel("result");
		Editor.Tap(scene.result.close_btn.transform);
		Assert.Equal("Promo", Application.loadedLevelName);
		Assert.Equal(0, PlayerPrefs.GetInt("levels_tries"));

		scene.pop_ups.ShowPanel("result");
		Editor.Tap(scene.result.close_btn.transform);
		Assert.Equal("Map", Application.loadedLevelName);

		scene.pop_ups.ShowPanel("result");
		Editor.Tap(scene.result.invite_all_btn.transform);
		Assert.True(scene.pop_ups.transform.Find("invite").gameObject.activeSelf);
	}

	[Fact]
	public void AWonLevelsMissingSliceIsDownloadedWhereTheMapFindsIt() {
		// Winning level 26 downloads map03.jpg into the hd folder. The map built next for max
		// level 27 starts at slice 3 and logs nothing about map03, so it used the stored file.
		Finished(26, true, 1);
		Engine.Run(1);
		string dir = Path.Combine(Application.persistentDataPath, "MapBackgrounds_2015_04", "hd");
		Assert.True(File.Exists(Path.Combine(dir, "map03.jpg")));

		Engine.Reset();
		PlayerModel.Instance.player.max_level = 27;
		MapScene map = MapScene.Build();
		Engine.Run(3);
		Assert.Equal(3, map.intro.texture_container.transform.GetChild(0).localPosition.z);
		Assert.DoesNotContain(Debug.lines, l => l.Contains("map03"));
	}
}
