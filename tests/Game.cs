/*
 * A test class deriving from Game gets a constructor that wipes the static engine state and the
 * singletons' instances and starts a server on a free local port, and a Dispose that stops it and
 * fails the test on any logged error, with the log as the message. Parallel test runs are off
 * because this state is static. Tree gathers components of a type from an object and all its
 * descendants, depth first.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// A new game for each test: the engine, the singletons, the player's data folder and a server.
public abstract class Game : IDisposable {
	protected GameServer server;

	protected Game() {
		Engine.Reset();
		foreach(Type t in new Type[] { typeof(AppConfig), typeof(AppModel), typeof(PlayerModel), typeof(LevelModel), typeof(ChronoModel), typeof(TextUtil), typeof(FacebookController) }) {
			t.GetField("_instance", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, null);
		}
		Screen.width = 1024;
		Screen.height = 768;
		Application.persistentDataPath = Path.Combine(Path.GetTempPath(), "game-test-" + Guid.NewGuid().ToString("N"));
		server = MapScene.StartServer(FreePort());
	}

	public static int FreePort() {
		TcpListener l = new TcpListener(IPAddress.Loopback, 0);
		l.Start();
		int port = ((IPEndPoint)l.LocalEndpoint).Port;
		l.Stop();
		return port;
	}

	protected static UserVO Player(int max_level, int current_level, int stars) {
		UserVO p = PlayerModel.Instance.player;
		p.user_id = "player";
		p.max_level = max_level;
		p.current_level = current_level;
		p.lives = 5;
		// Only levels below max_level get stars: max_level 3 fills stars[0] and stars[1].
		for(int level = 1; level < max_level; level++) {
			p.stars[level - 1] = stars;
		}
		return p;
	}

	public void Dispose() {
		server.Stop();
		Assert.True(Debug.errorCount == 0, string.Join("\n", Debug.lines));
	}
}

public static class Tree {
	public static T[] GetComponentsInTree<T>(this GameObject go) where T : class {
		System.Collections.Generic.List<T> found = new System.Collections.Generic.List<T>(go.GetComponents<T>());
		for(int i = 0; i < go.transform.childCount; i++) {
			found.AddRange(go.transform.GetChild(i).gameObject.GetComponentsInTree<T>());
		}
		return found.ToArray();
	}
}
