// Stands in for the push (GCM), Fingerprint and Google Play expansion-file (GooglePlayDownloader) SDKs.
using System;
using System.IO;
using UnityEngine;

public class GCM
{
	public static void Initialize() { }

	public static void Register(string senderId)
	{
		Debug.Log("GCM register: " + senderId);
	}
}

public class Fingerprint
{
	public static void Initialize() { }

	public static void login() { }

	public static void showHubButton(bool show) { }
}

/// <summary>The expansion folder is GAME_OBB_DIR (default: a folder under the temp directory); fetching puts the main file there.</summary>
public class GooglePlayDownloader
{
	const string MAIN_OBB = "main.obb";

	public static string GetExpansionFilePath()
	{
		return Environment.GetEnvironmentVariable("GAME_OBB_DIR") ?? Path.Combine(Path.GetTempPath(), "game-obb");
	}

	public static string GetMainOBBPath(string expansionFilePath)
	{
		string path = Path.Combine(expansionFilePath, MAIN_OBB);
		return File.Exists(path) ? path : null;
	}

	public static void FetchOBB()
	{
		string dir = GetExpansionFilePath();
		Directory.CreateDirectory(dir);
		File.WriteAllBytes(Path.Combine(dir, MAIN_OBB), new byte[0]);
	}
}
