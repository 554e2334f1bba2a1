using System;
using System.Reflection;
using UnityEngine;
using Xunit;

// The host's way in for the menu tests: a fresh start with the host's scenes registered against a
// server, and the player's taps as the host does them (then the slides they start).
static class MenuHost
{
	public static void Fresh(string server = null)
	{
		TestEnv.Fresh();
		Reset(server);
	}

	// A new run of the program on the same PlayerPrefs file.
	public static void Restart(string server = null)
	{
		TestEnv.Restart();
		Reset(server);
	}

	static void Reset(string server)
	{
		typeof(LoadingScreen).GetProperty("PreviousLevel").SetValue(null, null);
		Scenes.Register(server ?? TestEnv.ServerUrl);
	}

	public static void Load(string scene, float seconds = 1f)
	{
		Application.LoadLevel(scene);
		Run(seconds);
	}

	public static void Run(float seconds)
	{
		EngineLoop.Run(seconds);
		Assert.Empty(EngineLoop.Exceptions);
	}

	public static void Tap(string type, string method, string arg = null, float settle = 4f)
	{
		Assert.Null(Player.Tap(type, method, arg));
		Run(settle);
	}

	// Steps in real time until the condition holds (for the network).
	public static void Until(Func<bool> done)
	{
		Assert.True(GameScene.Until(done), "timed out");
		Assert.Empty(EngineLoop.Exceptions);
	}

	public static string Screen() { return Player.Show(); }

	public static T Find<T>() where T : UnityEngine.Object { return UnityEngine.Object.FindObjectOfType<T>(); }
}
