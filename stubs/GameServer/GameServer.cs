// Stand-in for the game's online server (the real server can't be had here): a plain HttpListener on
// 127.0.0.1 serving the routes the game's requests call (ServerAPI and the *Request classes). Accounts,
// sessions, profiles and progress live in memory. Every answer is {"success":..,"error":..,"data":..}.
// Routes whose answer the game reads check "success" (HTTP 200); routes whose answer it does not read
// (checkauth, levelsession, auth/google) refuse with HTTP 401, which the game's WWWRequest counts as a failure.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;
using System.Threading;

public static class GameServer
{
	class Account
	{
		public string PasswordHash;
		public Dictionary<string, string> Profile = new Dictionary<string, string>();
		public List<int> CompletedRegions = new List<int>();
		public List<string> LevelSessions = new List<string>();
	}

	static readonly string[] ProfileFields = { "Email", "Name", "Company", "Gender", "Location" };
	static readonly Dictionary<string, Account> accounts = new Dictionary<string, Account>();
	static readonly Dictionary<string, Account> sessions = new Dictionary<string, Account>();
	static int lastSessionId;

	public static void Main(string[] args)
	{
		Serve(Listen(args.Length > 0 ? int.Parse(args[0]) : 5080));
	}

	/// <summary>Serves on a background thread of this process (the tests' way).</summary>
	public static void Start(int port)
	{
		HttpListener listener = Listen(port);
		new Thread(() => Serve(listener)) { IsBackground = true }.Start();
	}

	/// <summary>The level sessions stored for an account (the tests read them).</summary>
	public static int LevelSessionCount(string email)
	{
		return accounts[email].LevelSessions.Count;
	}

	static HttpListener Listen(int port)
	{
		HttpListener listener = new HttpListener();
		listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
		listener.Start();
		Console.WriteLine("listening on http://127.0.0.1:" + port);
		return listener;
	}

	static void Serve(HttpListener listener)
	{
		while (true) {
			HttpListenerContext context = listener.GetContext();
			try {
				Handle(context);
			} catch (Exception ex) {
				Console.WriteLine("error: " + ex.Message);
				try {
					Reply(context, 500, false, "Server error", null);
				} catch (Exception) {
				}
			}
		}
	}

	static void Handle(HttpListenerContext context)
	{
		HttpListenerRequest request = context.Request;
		string body = new StreamReader(request.InputStream, Encoding.UTF8).ReadToEnd();
		Account account = SignedIn(request);
		string route = request.HttpMethod + " " + request.Url.AbsolutePath;
		Console.WriteLine(route);

		switch (route) {
		case "POST /api/register": {
			Dictionary<string, string> form = Form(body);
			string email = Get(form, "email"), password = Get(form, "password");
			if (email == "" || password == "") {
				Reply(context, 200, false, "Email and password are required", null);
			} else if (accounts.ContainsKey(email)) {
				Reply(context, 200, false, "Email is already registered", null);
			} else {
				Account created = new Account { PasswordHash = Hash(password) };
				foreach (string field in ProfileFields) {
					created.Profile[field] = "";
				}
				created.Profile["Email"] = email;
				accounts[email] = created;
				Reply(context, 200, true, null, null);
			}
			return;
		}
		case "POST /auth/app": {
			Dictionary<string, string> form = Form(body);
			Account found;
			if (!accounts.TryGetValue(Get(form, "email"), out found) || found.PasswordHash == null
				|| found.PasswordHash != Hash(Get(form, "password"))) {
				Reply(context, 200, false, "Wrong email or password", null);
			} else {
				StartSession(context, found);
				Reply(context, 200, true, null, null);
			}
			return;
		}
		case "POST /auth/google": {
			// The game-services stand-in's id token is "idtoken-<userId>"; that user's account is made on first use.
			string code = Get(Form(body), "code");
			if (!code.StartsWith("idtoken-") || code.Length == "idtoken-".Length) {
				Reply(context, 401, false, "Invalid token", null);
				return;
			}
			string key = "google:" + code.Substring("idtoken-".Length);
			Account found;
			if (!accounts.TryGetValue(key, out found)) {
				found = new Account();
				foreach (string field in ProfileFields) {
					found.Profile[field] = "";
				}
				accounts[key] = found;
			}
			StartSession(context, found);
			Reply(context, 200, true, null, null);
			return;
		}
		case "POST /resetpassword": {
			if (accounts.ContainsKey(Get(Form(body), "email"))) {
				Reply(context, 200, true, null, null);
			} else {
				Reply(context, 200, false, "No account with that email", null);
			}
			return;
		}
		case "GET /checkauth":
			if (account == null) {
				Reply(context, 401, false, "Not signed in", null);
			} else {
				Reply(context, 200, true, null, null);
			}
			return;
		}

		bool known = route == "POST /api/saveprofile" || route == "POST /api/levelsession"
			|| route == "GET /api/loadsavedgame" || route == "GET /api/beginsession";
		if (!known) {
			Reply(context, 404, false, "Not found", null);
			return;
		}
		if (account == null) {
			// levelsession's answer is not read by the game, so its refusal has to be an HTTP failure.
			Reply(context, route == "POST /api/levelsession" ? 401 : 200, false, "Not signed in", null);
			return;
		}

		switch (route) {
		case "POST /api/saveprofile": {
			JsonElement profile;
			if (!TryParse(body, out profile) || profile.ValueKind != JsonValueKind.Object) {
				Reply(context, 200, false, "Bad profile", null);
				return;
			}
			foreach (string field in ProfileFields) {
				JsonElement value;
				account.Profile[field] = profile.TryGetProperty(field, out value) ? Text(value) : "";
			}
			Reply(context, 200, true, null, null);
			return;
		}
		case "POST /api/levelsession": {
			JsonElement root, list;
			if (!TryParse(body, out root) || root.ValueKind != JsonValueKind.Object
				|| !root.TryGetProperty("LevelSessions", out list) || list.ValueKind != JsonValueKind.Array) {
				Reply(context, 400, false, "Bad level sessions", null);
				return;
			}
			foreach (JsonElement session in list.EnumerateArray()) {
				account.LevelSessions.Add(session.GetRawText());
				JsonElement passed, levelId;
				int id;
				if (session.TryGetProperty("Passed", out passed) && Text(passed).ToLowerInvariant() == "true"
					&& session.TryGetProperty("LevelId", out levelId) && int.TryParse(Text(levelId), out id)
					&& !account.CompletedRegions.Contains(id)) {
					account.CompletedRegions.Add(id);
				}
			}
			Reply(context, 200, true, null, null);
			return;
		}
		case "GET /api/loadsavedgame":
			Reply(context, 200, true, null, new Dictionary<string, object> {
				{ "Profile", account.Profile },
				{ "CompletedRegions", account.CompletedRegions }
			});
			return;
		case "GET /api/beginsession":
			Reply(context, 200, true, null, new Dictionary<string, object> { { "SessionId", ++lastSessionId } });
			return;
		}
	}

	static void StartSession(HttpListenerContext context, Account account)
	{
		string token = Convert.ToHexString(RandomNumberGenerator.GetBytes(16)).ToLowerInvariant();
		sessions[token] = account;
		context.Response.Headers["Set-Cookie"] = "session=" + token + "; Path=/; HttpOnly";
	}

	// The game's CookieJar sends back every part of Set-Cookie as a cookie ("session=..; Path=/; HttpOnly="),
	// so the header is read by hand and only "session" counts.
	static Account SignedIn(HttpListenerRequest request)
	{
		string header = request.Headers["Cookie"] ?? "";
		foreach (string part in header.Split(';')) {
			string[] bits = part.Trim().Split('=', 2);
			Account account;
			if (bits.Length == 2 && bits[0] == "session" && sessions.TryGetValue(bits[1], out account)) {
				return account;
			}
		}
		return null;
	}

	static Dictionary<string, string> Form(string body)
	{
		Dictionary<string, string> form = new Dictionary<string, string>();
		foreach (string pair in body.Split('&', StringSplitOptions.RemoveEmptyEntries)) {
			string[] bits = pair.Split('=', 2);
			form[WebUtility.UrlDecode(bits[0])] = bits.Length == 2 ? WebUtility.UrlDecode(bits[1]) : "";
		}
		return form;
	}

	static string Get(Dictionary<string, string> form, string key)
	{
		string value;
		return form.TryGetValue(key, out value) ? value : "";
	}

	static bool TryParse(string body, out JsonElement root)
	{
		try {
			root = JsonDocument.Parse(body).RootElement;
			return true;
		} catch (JsonException) {
			root = default(JsonElement);
			return false;
		}
	}

	// The game's JSON writer may write numbers and bools quoted ("3", "True") or bare (3, true): both read the same.
	static string Text(JsonElement value)
	{
		switch (value.ValueKind) {
		case JsonValueKind.String: return value.GetString();
		case JsonValueKind.Null: return "";
		default: return value.GetRawText();
		}
	}

	static string Hash(string password)
	{
		return Convert.ToHexString(SHA256.HashData(Encoding.UTF8.GetBytes(password)));
	}

	static void Reply(HttpListenerContext context, int status, bool success, string error, object data)
	{
		byte[] bytes = JsonSerializer.SerializeToUtf8Bytes(new Dictionary<string, object> {
			{ "success", success }, { "error", error }, { "data", data }
		});
		context.Response.StatusCode = status;
		context.Response.ContentType = "application/json";
		context.Response.ContentLength64 = bytes.Length;
		context.Response.OutputStream.Write(bytes, 0, bytes.Length);
		context.Response.Close();
	}
}
