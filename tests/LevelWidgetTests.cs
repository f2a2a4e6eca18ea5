/*
 * Each test sets up the player and level through Level, then advances simulated time with
 * Engine.Step and Engine.Run and checks positions, labels and which objects are active or
 * destroyed. Run adds to the time already passed, so a test's checks fall at the sums of its Run
 * calls.
 */
using UnityEngine;
using Xunit;

// The level scene's fairy, tutorial bubble, friend helper and widgets.
public class LevelWidgetTests : Game {
	LevelScene scene;

	/// <summary>
	/// levels_library is indexed from zero, so Level(3) takes its third entry; the one Step runs
	/// Start on the built scripts before the test acts.
	/// </summary>
	LevelScene Level(int number) {
		Player(number, number, 1).cash = 10;
		LevelModel.Instance.current_level = number;
		LevelModel.Instance.level = AppModel.Instance.levels_library[number - 1];
		LevelModel.Instance.level.InitLevelData();
		scene = LevelScene.Build();
		Engine.Step();
		return scene;
	}

	[Fact]
	public void TheFairyFlapsAndHopsToTheLevelCompletePopupThenTheResult() {
		Level(3).fairy.gameObject.SetActive(true);
		Vector3 wings = scene.fairy.wingsLeft.transform.localScale;
		Engine.Run(0.3f);
		Assert.NotEqual(wings, scene.fairy.wingsLeft.transform.localScale);
		// Times add up: the popup is checked 1.5 s after the fairy appears and the result at 4 s.
		Engine.Run(1.2f);
		Assert.True(scene.fairy.levelComplete.activeSelf);
		Assert.False(scene.result.gameObject.activeSelf);
		Engine.Run(2.5f);
		Assert.True(scene.result.gameObject.activeSelf);
	}

	[Fact]
	public void WithNoPopupTheFairyOnlyFlaps() {
		Level(3).fairy.noPopup = true;
		scene.fairy.gameObject.SetActive(true);
		Engine.Run(4);
		Assert.False(scene.fairy.levelComplete.activeSelf);
		Assert.False(scene.result.gameObject.activeSelf);
	}

	[Fact]
	public void TheTutorialBubbleShowsOnItsLevelsAndItsArrowBobs() {
		Screen.height = 600;
		TutorialView bubble = Level(4).Tutorial("Tap the table", 5);
		Engine.Step();
		Assert.Equal("Tap the table", bubble.label_go.GetComponent<UILabel>().text);
		// The arrow, 90 + 20 below the bubble, points at the table.
		Assert.Equal(-100 + 190 + 20, bubble.transform.localPosition.y, 1);
		Assert.Equal(120, bubble.transform.localPosition.x, 1);
		// A z component of 1 is sin(θ/2) = 1, a half turn about z: the arrow is turned 180
		// degrees.
		Assert.Equal(1, bubble.arrow_go.transform.localRotation.z, 2);
		float y = bubble.arrow_go.transform.localPosition.y;
		Engine.Run(1.5f);
		Assert.NotEqual(y, bubble.arrow_go.transform.localPosition.y);
		y = bubble.arrow_go.transform.localPosition.y;
		Engine.Run(0.5f);
		Assert.NotEqual(y, bubble.arrow_go.transform.localPosition.y);

		TutorialView two_arrows = scene.Tutorial("Deck", 3);
		Engine.Step();
		Assert.False(two_arrows.gameObject.activeSelf);
		TutorialView basic = scene.Tutorial("Card", 1);
		Engine.Step();
		Assert.False(basic.gameObject.activeSelf);
	}

	[Fact]
	public void TheFriendHelperGivesTwoCardsThenInvitesTheFriend() {
		UserVO friend = new UserVO();
		friend.user_id = "friend";
		friend.photo_Path = Program.PhotoUrl;
		PlayerModel.Instance.random_friends[friend.user_id] = friend;
		// Set before Level, so the first tap's rise from 5 to 7 matches the helper's "+2".
		LevelModel.Instance.cardsLeftInDeck = 5;
		Level(3);
		FerryFriendHelper helper = scene.helper;
		Engine.Run(1.5f);
		Assert.Equal(180, helper.transform.localPosition.y, 1);
		Assert.Equal("+2", helper.quantity.text);
		Assert.Equal(50, helper.avatar.material.mainTexture.width);

		Editor.Tap(helper.accept_btn_go.transform);
		Assert.Equal(7, LevelModel.Instance.cardsLeftInDeck);
		Assert.Equal("Send back", helper.accept_btn_go.GetComponent<ClickSender>().label.text);
		Editor.Tap(helper.accept_btn_go.transform);
		Assert.Equal("invite friend", FacebookController.Instance.requests[0]);
		// Destroys are applied at the end of a frame, so this Step is needed before a destroyed
		// helper compares equal to null.
		Engine.Step();
		Assert.True(helper == null);
	}

	[Fact]
	public void TheFriendHelperLeavesAfterThirtySecondsOrWithNoFriends() {
		Level(3);
		Assert.True(scene.helper == null);

		// Reset clears the scene, time and log but not the singletons, so the friend goes into the
		// same PlayerModel and time starts again from zero.
		Engine.Reset();
		PlayerModel.Instance.random_friends["friend"] = new UserVO();
		Level(3);
		Engine.Run(29);
		Assert.False(scene.helper == null);
		// 29 s leaves the helper; 1.1 s more takes the total past 30 s.
		Engine.Run(1.1f);
		Assert.True(scene.helper == null);
		Assert.True(LevelModel.Instance.has_friend_helped);
	}
}
