// The start: registers the scenes, loads "splash" and runs the frame loop in real time (30 frames a
// second), reading the player's commands one a line from stdin (see README.md).
using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.Threading;
using UnityEngine;

static class Program
{
	const float Frame = 1f / 30;

	static int Main(string[] args)
	{
		string server = "http://127.0.0.1:8080/";
		float settle = 4f;
		for (int i = 0; i + 1 < args.Length; i++)
		{
			if (args[i] == "--server") server = args[++i];
			else if (args[i] == "--settle") settle = float.Parse(args[++i], System.Globalization.CultureInfo.InvariantCulture);
		}
		Scenes.Register(server);
		Application.LoadLevel("splash");

		var lines = new BlockingCollection<string>();
		new Thread(() =>
		{
			string l;
			while ((l = Console.In.ReadLine()) != null) lines.Add(l);
			lines.CompleteAdding();
		}) { IsBackground = true }.Start();

		var clock = Stopwatch.StartNew();
		long frames = 0;
		int reported = 0;
		float holdUntil = 0f;
		while (true)
		{
			while (Time.unscaledTime >= holdUntil && lines.TryTake(out string line))
			{
				line = line.Trim();
				if (line == "" || line.StartsWith("#")) continue;
				Console.WriteLine("> " + line);
				string cmd = line.Split(' ')[0];
				if (cmd == "quit") { Application.Quit(); EngineLoop.Step(Frame); return 0; }
				if (cmd == "wait")
				{
					if (line.Length > 5 && float.TryParse(line.Substring(5), System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out float s)) holdUntil = Time.unscaledTime + s;
					else Console.WriteLine("usage: wait <seconds>");
					continue;
				}
				string reply = Player.Do(line);
				if (reply != null) Console.WriteLine(reply);
				// Taps and keys start slides and fades: the next command waits for them (not in a run, where timing is the player's).
				if ((cmd == "tap" || cmd == "key") && Application.loadedLevelName != "gameplay") holdUntil = Time.unscaledTime + settle;
			}
			if (lines.IsCompleted && Time.unscaledTime >= holdUntil) { Application.Quit(); EngineLoop.Step(Frame); return 0; }

			EngineLoop.Step(Frame);
			for (; reported < EngineLoop.Exceptions.Count; reported++)
			{
				var e = EngineLoop.Exceptions[reported];
				Console.WriteLine("! " + e.GetType().Name + ": " + e.Message + " " + (e.StackTrace ?? "").Split('\n')[0].Trim());
			}
			if (EngineLoop.QuitRequested) { Console.WriteLine("(the game quit)"); return 0; }

			long ahead = (long)(++frames * Frame * 1000) - clock.ElapsedMilliseconds;
			if (ahead > 0) Thread.Sleep((int)ahead);
		}
	}
}
