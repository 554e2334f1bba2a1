// Stands in for the Facebook SDK's FB: a sign-in stand-in for one local user, with a Graph API answered from a local store.
using System;
using System.Collections.Generic;
using UnityEngine;

public delegate void InitDelegate();
public delegate void HideUnityDelegate(bool isUnityShown);
public delegate void FacebookDelegate(FBResult result);

public class FBResult
{
	public string Text;
	public string Error;

	public FBResult(string text, string error = null)
	{
		Text = text;
		Error = error;
	}
}

public class FBSettings
{
	/// <summary>GAME_FB_APP_ID, or a fixed local id.</summary>
	public static string AppId { get { return Environment.GetEnvironmentVariable("GAME_FB_APP_ID") ?? "100000000000000"; } }
}

/// <summary>
/// The user is GAME_FB_USER_ID / GAME_FB_USER_NAME (defaults below). The session, and what the user posted
/// (achievements, score), are kept in PlayerPrefs as a device and the Graph would keep them. Callbacks run at once;
/// an engine reset (EngineLoop.Reset) ends the process's state, so a later Init restores the session.
/// </summary>
public sealed class FB
{
	const string SESSION_KEY = "fb.standin.scope", GRAPH_KEY = "fb.standin.graph";
	static int sPostCount;

	static FB() { EngineLoop.OnReset += () => { IsLoggedIn = false; sPostCount = 0; }; }

	public static bool IsLoggedIn { get; private set; }
	public static string AppId { get { return FBSettings.AppId; } }
	public static string UserId { get { return IsLoggedIn ? localUserId : string.Empty; } }

	static string localUserId { get { return Environment.GetEnvironmentVariable("GAME_FB_USER_ID") ?? "100000000000001"; } }
	static string localUserName { get { return Environment.GetEnvironmentVariable("GAME_FB_USER_NAME") ?? "Local Player"; } }

	/// <summary>Restores the session saved by an earlier login.</summary>
	public static void Init(InitDelegate onInitComplete, HideUnityDelegate onHideUnity = null)
	{
		// Init only reads the saved login flag and calls back at once, ignoring onHideUnity; the
		// SDK's Init loads the SDK asynchronously.
		IsLoggedIn = PlayerPrefs.HasKey(SESSION_KEY);
		if (onInitComplete != null) onInitComplete();
	}

	public static void Login(string scope, FacebookDelegate callback)
	{
		// Every scope asked for is granted at once with no dialog, whereas the SDK shows the
		// Facebook login dialog, where the user may refuse.
		IsLoggedIn = true;
		PlayerPrefs.SetString(SESSION_KEY, scope ?? string.Empty);
		PlayerPrefs.Save();
		answer(callback, new Dictionary<string, object> { { "is_logged_in", true }, { "user_id", localUserId }, { "access_token", "standin-" + localUserId } });
	}

	public static void Logout()
	{
		IsLoggedIn = false;
		PlayerPrefs.DeleteKey(SESSION_KEY);
		PlayerPrefs.Save();
	}

	public static void API(string query, Facebook.HttpMethod method, FacebookDelegate callback, Dictionary<string, string> formData = null)
	{
		// Graph calls are answered from PlayerPrefs with no network request, and only for the
		// paths handled below; any other path gives an error result.
		string path = query.Split('?')[0].Trim('/');
		if (path.StartsWith(localUserId + "/") || path == localUserId) path = "me" + path.Substring(localUserId.Length);
		else if (path.StartsWith(AppId + "/")) path = "app" + path.Substring(AppId.Length);
		if (!IsLoggedIn) { fail(callback, "An active access token must be used to query information about the current user."); return; }

		var graph = loadGraph();
		var achievements = (List<object>)graph["achievements"];
		string key = method + " " + path;
		switch (key)
		{
			case "GET me":
				string name = localUserName;
				int space = name.IndexOf(' ');
				answer(callback, new Dictionary<string, object> {
					{ "id", localUserId }, { "name", name }, { "locale", "en_US" },
					{ "first_name", space < 0 ? name : name.Substring(0, space) },
					{ "last_name", space < 0 ? string.Empty : name.Substring(space + 1) } });
				return;
			case "GET me/permissions":
				var permissions = new List<object>();
				foreach (string p in PlayerPrefs.GetString(SESSION_KEY).Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries))
					permissions.Add(new Dictionary<string, object> { { "permission", p.Trim() }, { "status", "granted" } });
				answerData(callback, permissions);
				return;
			case "POST me/achievements":
			case "DELETE me/achievements":
				string url = formData != null && formData.ContainsKey("achievement") ? formData["achievement"] : null;
				if (string.IsNullOrEmpty(url)) { fail(callback, "(#100) Param achievement must be a valid URL"); return; }
				achievements.Remove(url);
				if (method == Facebook.HttpMethod.POST) achievements.Add(url);
				saveGraph(graph);
				answer(callback, new Dictionary<string, object> { { "success", true } });
				return;
			case "GET me/achievements":
			case "GET app/achievements":
				var list = new List<object>();
				for (int i = 0; i < achievements.Count; i++)
				{
					string a = (string)achievements[i];
					var achievement = new Dictionary<string, object> { { "id", a }, { "url", a }, { "type", "game.achievement" } };
					list.Add(key == "GET app/achievements" ? achievement : new Dictionary<string, object> {
						{ "id", localUserId + "_" + (i + 1) }, { "data", new Dictionary<string, object> { { "achievement", achievement } } } });
				}
				answerData(callback, list);
				return;
			case "POST me/scores":
				int score;
				if (formData == null || !formData.ContainsKey("score") || !int.TryParse(formData["score"], out score)) { fail(callback, "(#100) Param score must be an integer"); return; }
				graph["score"] = score;
				saveGraph(graph);
				answer(callback, new Dictionary<string, object> { { "success", true } });
				return;
			case "GET me/scores":
			case "GET app/scores":
				var scores = new List<object>();
				if (graph.ContainsKey("score"))
					scores.Add(new Dictionary<string, object> { { "score", graph["score"] },
						{ "user", new Dictionary<string, object> { { "id", localUserId }, { "name", localUserName } } } });
				answerData(callback, scores);
				return;
			case "GET me/friends":
				var friends = new List<object>();
				foreach (string id in (Environment.GetEnvironmentVariable("GAME_FB_FRIENDS") ?? "").Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries))
					friends.Add(new Dictionary<string, object> { { "id", id.Trim() }, { "installed", true } });
				answerData(callback, friends);
				return;
			case "GET me/apprequests":
				answerData(callback, new List<object>());
				return;
		}
		if (method == Facebook.HttpMethod.GET && path.StartsWith("me/likes/")) { answerData(callback, new List<object>()); return; }
		fail(callback, "Unsupported " + method + " request: " + query);
	}

	public static void Feed(string toId = "", string link = "", string linkName = "", string linkDescription = "", string picture = "", FacebookDelegate callback = null)
	{
		// Feed ignores all its arguments and answers with a new post id; the SDK opens the share
		// dialog.
		answer(callback, new Dictionary<string, object> { { "id", localUserId + "_" + (++sPostCount) } });
	}

	/// <summary>A request goes only to the ids given.</summary>
	public static void AppRequest(string message, string[] to, List<object> filters, string[] excludeIds, int? maxRecipients, string data, string title, FacebookDelegate callback)
	{
		// AppRequest shows no dialog and ignores the message, filters, excludeIds, maxRecipients,
		// data and title; the SDK opens the request dialog.
		answer(callback, new Dictionary<string, object> { { "request", (++sPostCount).ToString() }, { "to", new List<object>(to ?? new string[0]) } });
	}

	static Dictionary<string, object> loadGraph()
	{
		var graph = Facebook.MiniJSON.Json.Deserialize(PlayerPrefs.GetString(GRAPH_KEY)) as Dictionary<string, object>;
		if (graph == null) graph = new Dictionary<string, object>();
		if (!graph.ContainsKey("achievements")) graph["achievements"] = new List<object>();
		return graph;
	}

	static void saveGraph(Dictionary<string, object> graph)
	{
		PlayerPrefs.SetString(GRAPH_KEY, MiniJSON.jsonEncode(graph));
		PlayerPrefs.Save();
	}

	static void answerData(FacebookDelegate callback, List<object> data)
	{
		answer(callback, new Dictionary<string, object> { { "data", data } });
	}

	static void answer(FacebookDelegate callback, Dictionary<string, object> json)
	{
		// Callbacks run synchronously in this stub; in the SDK they come later, once the request
		// returns.
		if (callback != null) callback(new FBResult(MiniJSON.jsonEncode(json)));
	}

	static void fail(FacebookDelegate callback, string error)
	{
		if (callback != null) callback(new FBResult(MiniJSON.jsonEncode(new Dictionary<string, object> { { "error", new Dictionary<string, object> { { "message", error } } } }), error));
	}
}
