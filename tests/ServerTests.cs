/*
 * Runs lives refreshes and area claims against the shared server object, whose fields set what it
 * answers. Also checks RemoteManagerSimple's GET, POST and failure paths, plus a caller with only
 * a success handler.
 */
using System;
using UnityEngine;
using Xunit;

// Lives and area claims through the server stand-in, and the simple web call.
public class ServerTests : Game {
	[Fact]
	public void RefreshingLivesTakesTheServersLivesSlotsAndRefillTime() {
		Player(5, 5, 1);
		server.lives = 2.25;
		server.lifeSlots = 5;
		server.freeLives = 0;
		int updates = 0;
		// Counts PlayerUpdate events; one refresh must raise exactly one.
		PlayerModel.Instance.PlayerUpdate += gea => updates++;
		MapScene scene = MapScene.Build();
		Engine.Run(3);
		scene.intro.UpdateLivesFromServer();
		Engine.Run(0.2f);

		// 2.25 server lives come back as 2 whole lives. The refill time lands 1345 to 1350 s
		// ahead, and the range allows for the time the test itself takes. With no free lives, the
		// unlimited time is -1.
		Assert.Equal(2, PlayerModel.Instance.player.lives);
		Assert.Equal(5, PlayerModel.Instance.player.life_slots);
		int now = (int)DateTimeOffset.UtcNow.ToUnixTimeSeconds();
		Assert.InRange(ChronoModel.Instance.life_refill_time - now, 1345, 1350);
		Assert.Equal(-1, ChronoModel.Instance.unlimited_lifes_time);
		Assert.Equal(1, updates);

		// Full lives clear the refill time, and 600 free lives set the unlimited time about 600 s
		// ahead.
		server.lives = 5.0;
		server.freeLives = 600;
		scene.intro.UpdateLivesFromServer();
		Engine.Run(0.2f);
		Assert.Equal(0, ChronoModel.Instance.life_refill_time);
		Assert.InRange(ChronoModel.Instance.unlimited_lifes_time - now, 595, 605);
	}

	[Fact]
	public void APlayerOnTheLastLevelOfAnAreaWithAStarClaimsTheNext() {
		// A star on level 13 (index 12) claims area index 1 but not index 2. That raises max_level
		// to 14, which belongs to area 2, while the library stays at 104 levels.
		UserVO p = Player(13, 13, 1);
		p.stars[12] = 1;
		MapScene scene = MapScene.Build();
		Engine.Run(3);

		Assert.True(AppModel.Instance.areas_library[1].owned);
		Assert.False(AppModel.Instance.areas_library[2].owned);
		Assert.Equal(14, p.max_level);
		Assert.Equal(104, AppModel.Instance.levels_library.Count);
		Assert.Equal("level_normal", scene.Level(13).bg.spriteName);
		Assert.Equal("level_new", scene.Level(14).bg.spriteName);
		Editor.Tap(scene.Level(14));
		Assert.Equal(2, LevelModel.Instance.level.area);
	}

	[Fact]
	public void AClaimFarAboveTheShownLevelsOpensTheNextLevel() {
		// With areas 0 to 5 owned and a star on level 78, area 6 is claimed and level 79 opens as
		// new; level 78 itself is not built.
		UserVO p = Player(78, 13, 1);
		AppConfig.Instance.mapFirstLoad = false;
		p.stars[77] = 1;
		for(int area = 0; area < 6; area++) {
			AppModel.Instance.areas_library[area].owned = true;
		}
		MapScene scene = MapScene.Build();
		Engine.Run(3);

		Assert.Null(scene.Level(78));
		Assert.True(AppModel.Instance.areas_library[6].owned);
		Assert.Equal(79, p.max_level);
		Assert.Equal("level_new", scene.Level(79).bg.spriteName);
	}

	[Fact]
	public void FailedCallsAndAMissingAreaOpenTheirPanels() {
		// A claim past the last area shows simple_message, not connection_problem. Once the server
		// is stopped, a lives refresh shows connection_problem.
		UserVO p = Player(104, 104, 1);
		p.stars[103] = 1;
		AppModel.Instance.areas_library[7].owned = true;
		MapScene scene = MapScene.Build();
		Engine.Run(3);
		Assert.True(scene.Shown("simple_message"));
		Assert.False(scene.Shown("connection_problem"));

		server.Stop();
		scene.intro.UpdateLivesFromServer();
		Engine.Run(0.2f);
		Assert.True(scene.Shown("connection_problem"));
	}

	[Fact]
	public void TheSimpleWebCallGetsPostsAndFails() {
		GameObject go = new GameObject("web");
		RemoteManagerSimple web = go.AddComponent<RemoteManagerSimple>();
		string answer = null;
		web.SuccessHandler += text => answer = "ok " + text;
		web.FailHandler += error => answer = "failed " + error;

		web.url = server.url + "page";
		web.Call();
		Engine.Step();
		// The answer echoes method and path; the empty body leaves a trailing space.
		Assert.Equal("ok GET /page ", answer);

		// Setting a form turns the call into a POST that carries its fields.
		web.form = new WWWForm();
		web.form.AddField("level", "7");
		web.Call();
		Engine.Step();
		Assert.Equal("ok POST /page level=7", answer);

		// FreePort gives a port nobody listens on, so the call fails.
		web.url = "http://127.0.0.1:" + FreePort() + "/";
		web.Call();
		Engine.Step();
		Assert.StartsWith("failed ", answer);

		// A caller that listens to one outcome only gets nothing on the other.
		RemoteManagerSimple quiet = go.AddComponent<RemoteManagerSimple>();
		quiet.SuccessHandler += text => answer = "ok " + text;
		quiet.url = web.url;
		quiet.Call();
		Engine.Step();
		Assert.Equal(0, Debug.errorCount);
	}
}
