// Stands in for the game's servers: the leaderboard/settings/challenges JSON service (query.php), the
// partner sign-in SOAP service (Login.svc, Login5), the file host (/data/) and the analytics collector
// (/collect). One loopback HTTP program; data from data.json, users, scores and hits kept in memory.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json.Nodes;
using System.Threading.Tasks;
using System.Xml.Linq;

static class Program
{
	class Fail : Exception { public string Code; public Fail(string code, string msg) : base(msg) { Code = code; } }
	record Score(string User, string Level, int Value, DateTime At);

	static JsonObject Data;
	static string DataDir;
	static readonly object Gate = new object();
	static readonly Dictionary<string, JsonObject> Users = new Dictionary<string, JsonObject>();
	static readonly List<Score> Scores = new List<Score>();
	static readonly List<string> Hits = new List<string>();
	static readonly Dictionary<string, string> Versions = new Dictionary<string, string> {
		["getGlobalSettings"] = "1.0", ["getDailyChallenges"] = "1.0", ["getWeeklyChallenges"] = "1.0",
		["getTimeStamp"] = "1.0", ["getUserCountryCode"] = "1.0", ["getFacebookFriendListCountryFlag"] = "1.0",
		["isRegistered"] = "2.0", ["register"] = "2.0", ["submitScore"] = "2.0", ["leaderboard"] = "2.0" };

	static void Main(string[] args)
	{
		int port = 8080;
		string dataFile = Path.Combine(AppContext.BaseDirectory, "data.json");
		for (int i = 0; i + 1 < args.Length; i++)
		{
			if (args[i] == "--port") port = int.Parse(args[i + 1]);
			if (args[i] == "--data") dataFile = args[i + 1];
		}
		Data = JsonNode.Parse(File.ReadAllText(dataFile)).AsObject();
		DataDir = Path.GetFullPath(Path.Combine(AppContext.BaseDirectory, "data"));
		foreach (JsonObject p in Data["players"].AsArray())
		{
			Users[(string)p["fb_userid"]] = p;
			foreach (var s in p["scores"].AsObject()) Scores.Add(new Score((string)p["fb_userid"], s.Key, (int)s.Value, DateTime.UtcNow));
		}
		if (port == 0)
		{
			var probe = new TcpListener(IPAddress.Loopback, 0);
			probe.Start(); port = ((IPEndPoint)probe.LocalEndpoint).Port; probe.Stop();
		}
		var listener = new HttpListener();
		listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
		listener.Start();
		Console.WriteLine("listening on http://127.0.0.1:" + port + "/");
		while (true)
		{
			var ctx = listener.GetContext();
			Task.Run(() => Handle(ctx));
		}
	}

	static void Handle(HttpListenerContext ctx)
	{
		var req = ctx.Request;
		string path = req.Url.AbsolutePath, body = new StreamReader(req.InputStream, Encoding.UTF8).ReadToEnd();
		int status = 200; string type = "application/json"; byte[] bytes;
		try
		{
			if (path == "/lrgleaderboard/query.php" && req.HttpMethod == "POST")
				bytes = Encoding.UTF8.GetBytes(Query(body).ToJsonString());
			else if (path == "/rl3/sso/Login.svc" && req.HttpMethod == "POST")
			{
				type = "text/xml; charset=utf-8";
				string xml = Login5(body, req.Headers["SOAPAction"], out bool fault);
				if (fault) status = 500;
				bytes = Encoding.UTF8.GetBytes(xml);
			}
			else if (path == "/collect/hits" && req.HttpMethod == "GET")
			{
				type = "application/x-ndjson";
				lock (Gate) bytes = Encoding.UTF8.GetBytes(string.Join("\n", Hits) + (Hits.Count > 0 ? "\n" : ""));
			}
			else if (path == "/collect" || path.StartsWith("/collect/"))
			{
				var lines = req.HttpMethod == "POST" ? body.Split('\n') : new[] { req.Url.Query.TrimStart('?') };
				lock (Gate) foreach (var line in lines.Where(l => l.Trim().Length > 0)) Hits.Add(Hit(line.Trim()).ToJsonString());
				type = "text/plain"; bytes = new byte[0];
			}
			else if (path.StartsWith("/data/") && req.HttpMethod == "GET")
			{
				string file = Path.GetFullPath(Path.Combine(DataDir, Uri.UnescapeDataString(path.Substring(6))));
				if (!file.StartsWith(DataDir + Path.DirectorySeparatorChar)) file = "";
				if (!File.Exists(file) && file.EndsWith(".png")) file = Path.Combine(DataDir, "blank.png");
				if (File.Exists(file)) { type = "image/png"; bytes = File.ReadAllBytes(file); }
				else { status = 404; type = "text/plain"; bytes = Encoding.UTF8.GetBytes("not found"); }
			}
			else { status = 404; type = "text/plain"; bytes = Encoding.UTF8.GetBytes("not found"); }
		}
		catch (Exception e) { status = 500; type = "text/plain"; bytes = Encoding.UTF8.GetBytes(e.Message); }
		ctx.Response.StatusCode = status;
		ctx.Response.ContentType = type;
		ctx.Response.ContentLength64 = bytes.Length;
		ctx.Response.OutputStream.Write(bytes, 0, bytes.Length);
		ctx.Response.Close();
	}

	// ---- the game's JSON queries: {version, action, params} -> {status, message, result}
	static JsonObject Query(string body)
	{
		try
		{
			JsonObject q;
			try { q = JsonNode.Parse(body).AsObject(); } catch (Exception) { throw new Fail("INVALID_PARAMETER", "Bad json format"); }
			string action = Str(q, "action");
			if (!Versions.TryGetValue(action, out var version)) throw new Fail("INVALID_ACTION", "Unknown action " + action);
			if (Str(q, "version") != version) throw new Fail("VERSION_MISMATCH", action + " expects version " + version);
			JsonNode result;
			lock (Gate) result = Run(action, q["params"]);
			return new JsonObject { ["status"] = "SUCCESS", ["message"] = "", ["result"] = result };
		}
		catch (Fail f) { return new JsonObject { ["status"] = f.Code, ["message"] = f.Message, ["result"] = null }; }
	}

	static JsonNode Run(string action, JsonNode p)
	{
		switch (action)
		{
			case "getGlobalSettings": return Versioned("globalSettings", p);
			case "getDailyChallenges": return Versioned("dailyChallenges", p);
			case "getWeeklyChallenges": return Versioned("weeklyChallenges", p);
			case "getTimeStamp": return DateTimeOffset.UtcNow.ToUnixTimeSeconds();
			case "isRegistered":
			{
				var u = User(Str(p, "fb_userid"));
				return new JsonObject { ["first_name"] = (string)u["first_name"], ["last_name"] = (string)u["last_name"] };
			}
			case "register":
			{
				string id = Str(p, "fb_userid");
				if (id.Length == 0) throw new Fail("INVALID_PARAMETER", "fb_userid is empty");
				var u = new JsonObject { ["fb_userid"] = id };
				foreach (var k in new[] { "first_name", "last_name", "username", "gender", "locale", "email" }) u[k] = Opt(p, k);
				Users[id] = u;
				return null;
			}
			case "submitScore":
			{
				string id = Str(p, "fb_userid"); User(id); Str(p, "gamecode");
				Scores.Add(new Score(id, Str(p, "level"), (int)Num(p, "score"), DateTime.UtcNow));
				return null;
			}
			case "leaderboard": return Leaderboard(p);
			case "getUserCountryCode": return Country(User(Str(p, "fb_userid")));
			case "getFacebookFriendListCountryFlag":
			{
				if (p is not JsonArray ids) throw new Fail("INVALID_PARAMETER", "params must be a list of fb_userid");
				var codes = new JsonArray();
				foreach (var id in ids) codes.Add(Users.TryGetValue((string)id ?? "", out var u) ? Country(u) : "alien");
				return codes;
			}
		}
		return null;
	}

	// A client whose cached version is current gets a null result and keeps its cache.
	static JsonNode Versioned(string key, JsonNode p)
	{
		Str(p, "gamecode");
		var set = Data[key];
		return (int)Num(p, "version") == (int)set["version"] ? null : set.DeepClone();
	}

	static JsonArray Leaderboard(JsonNode p)
	{
		string self = Str(p, "fb_userid"), level = Str(p, "level"), mode = Str(p, "mode");
		Str(p, "gamecode");
		int limit = (int)Num(p, "limit");
		IEnumerable<Score> scores = Scores.Where(s => s.Level == level);
		var now = DateTime.UtcNow;
		if (mode == "weekly") scores = scores.Where(s => s.At >= now.Date.AddDays(-(int)now.DayOfWeek));
		else if (mode == "facebook")
		{
			if (p["friends"] is not JsonArray friends) throw new Fail("INVALID_PARAMETER", "friends is missing");
			var allowed = new HashSet<string>(friends.Select(f => (string)f)) { self };
			scores = scores.Where(s => allowed.Contains(s.User));
		}
		else if (mode != "global" && mode != "alltime") throw new Fail("INVALID_PARAMETER", "Unknown mode " + mode);
		var best = scores.GroupBy(s => s.User).Select(g => g.OrderByDescending(s => s.Value).ThenBy(s => s.At).First())
			.OrderByDescending(s => s.Value).ThenBy(s => s.At).ToList();
		var list = new JsonArray();
		for (int i = 0; i < best.Count && (limit <= 0 || i < limit); i++)
		{
			Users.TryGetValue(best[i].User, out var u);
			string name = u == null ? "" : ((string)u["first_name"] + " " + (string)u["last_name"]).Trim();
			list.Add(new JsonObject { ["fb_userid"] = best[i].User, ["name"] = name, ["rank"] = i + 1, ["score"] = best[i].Value, ["country_code"] = u == null ? "alien" : Country(u) });
		}
		return list;
	}

	static JsonObject User(string id)
	{
		if (!Users.TryGetValue(id, out var u)) throw new Fail("USER_NOT_REGISTERED", "User " + id + " is not registered");
		return u;
	}

	// "ms_MY" -> "my"; a user without a country in the locale is an "alien" (shown without a flag).
	static string Country(JsonObject u)
	{
		string locale = (string)u["locale"] ?? "";
		int i = locale.IndexOf('_');
		return i < 0 || i == locale.Length - 1 ? "alien" : locale.Substring(i + 1).ToLowerInvariant();
	}

	static string Str(JsonNode p, string key)
	{
		if ((p as JsonObject)?[key] is JsonValue v && v.TryGetValue(out string s)) return s;
		throw new Fail("INVALID_PARAMETER", key + " is missing");
	}

	static string Opt(JsonNode p, string key) { return (p as JsonObject)?[key] is JsonValue v && v.TryGetValue(out string s) ? s : ""; }

	static double Num(JsonNode p, string key)
	{
		if ((p as JsonObject)?[key] is JsonValue v && v.TryGetValue(out double d)) return d;
		throw new Fail("INVALID_PARAMETER", key + " is missing");
	}

	// ---- analytics: one Measurement-Protocol-style hit (url-encoded fields) as a JSON object
	static JsonObject Hit(string fields)
	{
		var hit = new JsonObject();
		foreach (var pair in fields.Split('&').Where(x => x.Length > 0))
		{
			int eq = pair.IndexOf('=');
			string k = eq < 0 ? pair : pair.Substring(0, eq), v = eq < 0 ? "" : pair.Substring(eq + 1);
			hit[Uri.UnescapeDataString(k.Replace('+', ' '))] = Uri.UnescapeDataString(v.Replace('+', ' '));
		}
		return hit;
	}

	// ---- partner sign-in: SOAP 1.1 Login5
	static string Login5(string body, string soapAction, out bool fault)
	{
		var sso = Data["sso"];
		XNamespace s = "http://schemas.xmlsoap.org/soap/envelope/", ns = (string)sso["serviceNS"];
		fault = true;
		XElement call;
		try { call = XDocument.Parse(body).Descendants(ns + "Login5").FirstOrDefault(); } catch (Exception) { call = null; }
		if (call == null) return Envelope(s, new XElement(s + "Fault", new XElement("faultcode", "s:Client"), new XElement("faultstring", "Login5 request expected")));
		if ((soapAction ?? "").Trim('"') != (string)sso["soapAction"])
			return Envelope(s, new XElement(s + "Fault", new XElement("faultcode", "s:Client"), new XElement("faultstring", "Unknown SOAPAction " + soapAction)));
		fault = false;
		string Arg(string name) => call.Elements().FirstOrDefault(e => e.Name.LocalName == name)?.Value ?? "";
		string partnerPwd = (string)sso["partnerPassword"], user = Arg("Username"), enPass = Arg("Password");
		string message = null;
		if (Arg("PartnerID") != (string)sso["partnerId"]) message = "Invalid partner.";
		else if (Arg("Sig") != Sha256B64(user + enPass + Arg("SiteID") + Arg("Language") + partnerPwd)) message = "Invalid signature.";
		else
		{
			string plain = null;
			try
			{
				using var des = DES.Create();
				des.Key = Encoding.UTF8.GetBytes(Sha256B64(partnerPwd).Substring(0, 8));
				plain = Encoding.UTF8.GetString(des.DecryptEcb(Convert.FromBase64String(enPass), PaddingMode.PKCS7));
			}
			catch (Exception) { }
			bool ok = sso["accounts"].AsArray().Any(a => (string)a["username"] == user && (string)a["password"] == plain);
			if (!ok) message = "Invalid username or password.";
		}
		return Envelope(s, new XElement(ns + "Login5Response", new XElement(ns + "Login5Result",
			new XElement(ns + "Result", message == null ? "true" : "false"),
			new XElement(ns + "ResultUIMessage", message ?? ""))));
	}

	static string Envelope(XNamespace s, XElement content)
	{
		var doc = new XElement(s + "Envelope", new XAttribute(XNamespace.Xmlns + "s", s), new XElement(s + "Body", content));
		return doc.ToString(SaveOptions.DisableFormatting);
	}

	static string Sha256B64(string text) { return Convert.ToBase64String(SHA256.HashData(Encoding.UTF8.GetBytes(text))); }
}
