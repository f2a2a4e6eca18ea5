/*
 * Tests the level scene's small widgets: undo button, loader, sandglass, streak text, task hint,
 * labels, bonus icon and friend dialog. The constructor gives the player 2 cash and builds a
 * LevelScene; xUnit creates a new instance for each test, so every test gets a fresh scene.
 */
using UnityEngine;
using Xunit;

// The level scene's small widgets.
public class SmallWidgetTests : Game {
	LevelScene scene;

	public SmallWidgetTests() {
		Player(3, 3, 1).cash = 2;
		scene = LevelScene.Build();
	}

	[Fact]
	public void TheUndoButtonStartsLockedAndGreyAndGreysInBuyModeWhenCashIsShort() {
		UndoBtn undo = scene.undo;
		Engine.Step();
		// The undo button starts locked and grey; GrayMe(false) unlocks it and turns it white.
		Assert.True(undo.click_sender.is_locked);
		Assert.False(undo.buy_icon_go.enabled);
		Assert.Equal(Color.gray, undo.btn_go.color);

		undo.GrayMe(false);
		Engine.Step();
		Assert.False(undo.click_sender.is_locked);
		Assert.Equal(Color.white, undo.btn_go.color);

		// In buy mode with 2 cash the button turns grey. With 5 cash, regraying keeps it white
		// with the buy icon showing.
		undo.BuyMode(true);
		Engine.Step();
		Assert.True(undo.buy_icon_go.enabled);
		Assert.Equal(Color.gray, undo.btn_go.color);
		PlayerModel.Instance.player.cash = 5;
		undo.GrayMe(false);
		undo.GrayMe(true);
		Engine.Step();
		Assert.True(undo.buy_icon_go.enabled);
		Assert.Equal(Color.white, undo.btn_go.color);

		undo.Blink();
		Engine.Run(0.2f);
		// Blink peaks at 1.2 times 64, i.e. 76.8, at 0.2 s and is back to 64 by 0.5 s.
		Assert.Equal(64 * 1.2f, undo.btn_go.transform.localScale.x, 1);
		Engine.Run(0.3f);
		Assert.Equal(64, undo.btn_go.transform.localScale.x, 1);
	}

	[Fact]
	public void TheLoaderRunsFasterForALargerGapAndStopsAtAHundred() {
		LoaderCapsuleManager loader = scene.loader;
		Engine.Step();
		loader.currentScore = 50;
		Engine.Step();
		// The counter moves towards currentScore, faster for a larger gap: 12% after one step, 50%
		// within a second. A gap of 5 advances it to only 51% in one step.
		Assert.Equal("12%", loader.counter.text);
		Engine.Run(1);
		Assert.Equal("50%", loader.counter.text);
		loader.currentScore = 55;
		Engine.Step();
		Assert.Equal("51%", loader.counter.text);
		// A score of 150 is capped at 100% with a full fill.
		loader.currentScore = 150;
		Engine.Run(1);
		Assert.Equal("100%", loader.counter.text);
		Assert.Equal(1, loader.activeSprite.fillAmount);
	}

	[Fact]
	public void TheSandglassRunsItsFramesThenTurnsOver() {
		SandglassManager glass = scene.sandglass;
		Engine.Run(0.2f);
		// The sand frames advance every 0.1 s to s4. They then wrap to s1 with the sand at
		// rotation.z 1, a 180° turn about z.
		Assert.Equal("sandglass_s2", glass.sand.spriteName);
		Engine.Run(0.2f);
		Assert.Equal("sandglass_s4", glass.sand.spriteName);
		Engine.Run(0.1f);
		Assert.Equal("sandglass_s1", glass.sand.spriteName);
		Assert.Equal(1, glass.sand.transform.rotation.z, 2);
		Engine.Run(0.6f);
		// The glass itself turns, and by 1.5 s the sand is upright on new frames.
		Assert.NotEqual(0, glass.transform.rotation.z, 2);
		Engine.Run(0.4f);
		Assert.Equal(0, glass.sand.transform.rotation.z, 2);
		Assert.NotEqual("sandglass_s1", glass.sand.spriteName);

		// Hidden in the middle of a flip and shown again, it stands upright and runs on.
		Engine.Run(0.4f);
		Assert.Equal(1, glass.sand.transform.rotation.z, 2);
		glass.gameObject.SetActive(false);
		glass.gameObject.SetActive(true);
		// Turning the object off and on mid-flip makes it upright at once and restarts the frames,
		// reaching s3 after 0.25 s.
		Assert.Equal(0, glass.sand.transform.rotation.z, 2);
		Engine.Run(0.25f);
		Assert.Equal("sandglass_s3", glass.sand.spriteName);
	}

	[Fact]
	public void TheStreakTextDropsInWaitsGoesBackAndIsDestroyed() {
		StreakTextManager streak = scene.Streak();
		Engine.Step();
		Assert.Equal("Awesome streak!", streak.label.text);
		// The text drops from 768 to 307.2 (768 × 0.4) in 1 s, waits, and is destroyed between 3.5
		// s and 4 s; Unity's == reports the destroyed object as null.
		Assert.Equal(768, streak.transform.localPosition.y, 1);
		Engine.Run(1);
		Assert.Equal(768 * 0.4f, streak.transform.localPosition.y, 1);
		Engine.Run(2.5f);
		Assert.False(streak == null);
		Engine.Run(0.5f);
		Assert.True(streak == null);
	}

	[Fact]
	public void TheTaskHintSlidesInAndHidesAgain() {
		TaskHint hint = scene.hint;
		Engine.Run(0.1f);
		// The hint rests at -250, slides to 215 within 0.6 s and returns after 5 s. A second
		// TweenMe while it is shown sends it back early.
		Assert.Equal(-250, hint.transform.localPosition.x);
		hint.TweenMe();
		Engine.Run(0.6f);
		Assert.Equal(215, hint.transform.localPosition.x);
		Engine.Run(5);
		Assert.Equal(-250, hint.transform.localPosition.x);
		hint.TweenMe();
		Engine.Run(0.6f);
		hint.TweenMe();
		Engine.Run(0.6f);
		Assert.Equal(-250, hint.transform.localPosition.x);
	}

	[Fact]
	public void SmallLabelsShowTheirValues() {
		scene.points.DressMe("+250");
		Engine.Step();
		Assert.Equal("+250", scene.points.label_go.GetComponent<UILabel>().text);
		scene.points.DressMe("+300");
		// Once set, DressMe updates the label at once; ShowQuantity(0) hides the label.
		Assert.Equal("+300", scene.points.label_go.GetComponent<UILabel>().text);

		scene.quantity.ShowQuantity(3);
		Assert.Equal("3", scene.quantity.label.GetComponent<UILabel>().text);
		Assert.True(scene.quantity.bg.activeSelf);
		scene.quantity.ShowQuantity(0);
		Assert.False(scene.quantity.label.activeSelf);
	}

	[Fact]
	public void TheBonusIconPulsesBetweenFortyPercentAndFull() {
		float min = 1;
		float max = 0;
		// Samples the icon's alpha over 200 steps: its lowest value must be about 0.4 and its
		// highest exactly 1.
		for(int i = 0; i < 200; i++) {
			Engine.Step();
			min = System.Math.Min(min, scene.ib_icon.icon.alpha);
			max = System.Math.Max(max, scene.ib_icon.icon.alpha);
		}
		Assert.Equal(0.4f, min, 2);
		Assert.Equal(1, max);
	}

	[Fact]
	public void TheFriendDialogButtonsSelectAllOrNone() {
		PlayerModel.Instance.friends["a"] = new UserVO();
		PlayerModel.Instance.friends["b"] = new UserVO();
		Engine.Step();
		// Select all picks both friends; DeselectAll empties the selection.
		Editor.Tap(scene.select_all);
		Assert.Equal(2, scene.friends_dialog.selected.Count);
		Editor.Tap(scene.friends_dialog.transform.Find("DeselectAll"));
		Assert.Empty(scene.friends_dialog.selected);
	}
}
