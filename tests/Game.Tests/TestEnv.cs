using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using UnityEngine;

// A fresh engine with its own PlayerPrefs file, and stubs/Server on a free loopback port.
public static class TestEnv
{
	static StandInServer sServer;

	public static void Fresh()
	{
		Environment.SetEnvironmentVariable("GAME_PLAYERPREFS", Path.Combine(Path.GetTempPath(), "prefs-" + Guid.NewGuid() + ".json"));
		EngineLoop.Reset();
		NewProcess();
	}

	// Quitting writes the prefs as Unity does; the reset reads them back from the file.
	public static void Restart()
	{
		Application.Quit();
		EngineLoop.Reset();
		NewProcess();
	}

	// A new process: the game's plain (non-engine) singletons start over.
	static void NewProcess()
	{
		foreach (var t in typeof(GlobalSettings).Assembly.GetTypes())
		{
			if (t.IsValueType || t.ContainsGenericParameters || typeof(UnityEngine.Object).IsAssignableFrom(t)) continue;
			foreach (var f in t.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic))
				if (f.FieldType == t && !f.IsInitOnly && !f.IsLiteral) f.SetValue(null, null);
		}
	}

	// The shared server (started once); its base URL ends with '/'.
	public static string ServerUrl
	{
		get { return (sServer ??= new StandInServer(null)).Url; }
	}

	// Steps the loop until the condition holds or the game time runs out.
	public static bool RunUntil(Func<bool> done, float seconds = 10f)
	{
		for (float t = 0; t < seconds; t += 1f / 30)
		{
			if (done()) return true;
			EngineLoop.Step(1f / 30);
			if (Time.timeScale == 0) System.Threading.Thread.Sleep(1);
		}
		return done();
	}
}

// stubs/Server as a child process; dataFile (optional) replaces its data.json.
public sealed class StandInServer : IDisposable
{
	readonly Process mProcess;
	public readonly string Url;

	public StandInServer(string dataFile)
	{
		var dll = Path.Combine(AppContext.BaseDirectory, "Server.dll");
		var psi = new ProcessStartInfo("dotnet") { RedirectStandardOutput = true, UseShellExecute = false };
		psi.ArgumentList.Add(dll);
		psi.ArgumentList.Add("--port");
		psi.ArgumentList.Add("0");
		if (dataFile != null) { psi.ArgumentList.Add("--data"); psi.ArgumentList.Add(dataFile); }
		mProcess = Process.Start(psi);
		AppDomain.CurrentDomain.ProcessExit += (s, e) => Dispose();
		string line;
		while ((line = mProcess.StandardOutput.ReadLine()) != null && !line.StartsWith("listening on ")) { }
		if (line == null) throw new InvalidOperationException("stubs/Server did not start");
		Url = line.Substring("listening on ".Length).Trim();
	}

	public void Dispose()
	{
		try { if (!mProcess.HasExited) mProcess.Kill(); } catch (InvalidOperationException) { }
	}
}
