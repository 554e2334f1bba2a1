/*
 * Tests the splash scene: a first-run language choice that is remembered across restarts, and an
 * update gate when the server's minimum version is raised to 9.0.
 */
using System;
using System.IO;
using System.Text.Json.Nodes;
using UnityEngine;
using Xunit;

// Job 1: the splash scene as the host builds it.
public class SplashTests : GameTest
{
	[Fact]
	public void FirstRun_ChoosesLanguageOnce_ThenSponsorsAndMenu()
	{
		// Fresh prefs, so the language picker appears.
		MenuHost.Fresh();
		MenuHost.Load("splash");
		Assert.Contains("\"Bahasa Melayu\"", MenuHost.Screen());
		MenuHost.Tap("SplashScreen", "onLanguageSelectMalay", settle: 2f);
		Assert.Equal("id", LanguageManager.Instance.language);
		Assert.Contains("\"mempersembahkan\"", MenuHost.Screen());
		// Twelve seconds of game time carry the sponsor screens through to the main menu.
		MenuHost.Run(12);
		Assert.Equal("main_menu", Application.loadedLevelName);
		Assert.Contains("[play offline button_id]", MenuHost.Screen());

		// Restart keeps the prefs file, so the saved language skips the picker.
		MenuHost.Restart();
		MenuHost.Load("splash");
		string screen = MenuHost.Screen();
		Assert.DoesNotContain("Bahasa Melayu", screen);
		Assert.Contains("\"mempersembahkan\"", screen);
	}

	[Fact]
	public void UpdateGate_StopsAtTheUpdateView_WhenTheServerWantsANewerVersion()
	{
		var data = JsonNode.Parse(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "data.json")));
		data["globalSettings"]["MinPlayableVersion"] = "9.0";
		string file = Path.Combine(Path.GetTempPath(), "server-" + Guid.NewGuid() + ".json");
		File.WriteAllText(file, data.ToJsonString());
		using var server = new StandInServer(file);
		MenuHost.Fresh(server.Url);
		MenuHost.Load("splash");
		// Waits for the server's settings before the language tap, so the gate sees the raised
		// version.
		MenuHost.Until(() => GlobalSettings.instance.minPlayableVersion != null);
		MenuHost.Tap("SplashScreen", "onLanguageSelectEnglish");
		Assert.Contains("A new version (9.0) is out", MenuHost.Screen());
		MenuHost.Run(15);
		// After fifteen seconds the game has still not left the splash, so the gate held.
		Assert.Equal("splash", Application.loadedLevelName);
		MenuHost.Tap("SplashScreen", "onUpdateClicked");
		Assert.Equal(MenuHost.Find<SplashScreen>().mUpdateURL, EngineLoop.LastOpenedURL);
	}
}
