// Stand-in for the game's online server (it can't be had): answers UserDataSync's calls on loopback, users in memory.
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.RegularExpressions;
using System.Threading;
using System.Web;

namespace GameBackend {
	/// <summary>
	/// Runs an HTTP server on loopback from Start until Dispose. A background thread takes one
	/// request at a time, and Handle reduces each URL to its lowercased last path segment and
	/// merges the query and the form body into one field set. The panel and avatar PNG pages get
	/// the blank image. Other pages go to Reply while it holds a lock on the in-memory user list;
	/// the reply text also picks the content type, and an unknown page gets 404. Users are found by
	/// a random token, setscore keeps the highest score, setachievement ORs in bits, and
	/// leaderboards rank users by score, highest first.
	/// </summary>
	public static class Backend {
		// Serves http://127.0.0.1:port/ (and localhost) until disposed; log gets one line per request.
		public static IDisposable Start(int port, Action<string> log = null) {
			return new Server(port, log);
		}

		class User {
			public string name, email, token = Guid.NewGuid().ToString("N"), fbID = "";
			public int score, achievements;
		}

		class Server : IDisposable {
			static readonly JsonSerializerOptions json = new JsonSerializerOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };
			readonly HttpListener listener = new HttpListener();
			readonly List<User> users = new List<User>();
			readonly Action<string> log;

			public Server(int port, Action<string> log) {
				this.log = log;
				listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
				listener.Prefixes.Add("http://localhost:" + port + "/");
				listener.Start();
				new Thread(Loop) { IsBackground = true, Name = "GameBackend" }.Start();
			}

			public void Dispose() {
				listener.Close();
				lock (users) users.Clear();
			}

			void Loop() {
				while (true) {
					HttpListenerContext c;
					try { c = listener.GetContext(); } catch { return; }
					try { Handle(c); } catch (Exception e) { if (log != null) log("request failed: " + e.Message); }
				}
			}

			void Handle(HttpListenerContext c) {
				var rq = c.Request;
				string page = rq.Url.AbsolutePath.Substring(rq.Url.AbsolutePath.LastIndexOf('/') + 1).ToLowerInvariant();
				string body = new StreamReader(rq.InputStream, Encoding.UTF8).ReadToEnd();
				var f = HttpUtility.ParseQueryString(rq.Url.Query.TrimStart('?') + "&" + body);
				byte[] data;
				string type = "text/plain; charset=utf-8", text = null;
				if (Regex.IsMatch(page, "^(panel[abc]|avatar[0-9]+)[.]png$")) {	// the ad panels and the players' pictures
					data = Png.Blank;
					type = "image/png";
				} else {
					lock (users) text = Reply(page, f, rq.Url.Authority);
					if (text == null && page == "")	// the connection check's page
						text = "game server stand-in: ok\n";
					else if (text == null) {
						c.Response.StatusCode = 404;
						text = "not found\n";
					} else if (text.StartsWith("{") || text.StartsWith("["))
						type = "application/json; charset=utf-8";
					data = Encoding.UTF8.GetBytes(text);
				}
				c.Response.ContentType = type;
				c.Response.ContentLength64 = data.Length;
				c.Response.OutputStream.Write(data);
				c.Response.Close();
				if (log != null)
					log(rq.HttpMethod + " " + rq.Url.PathAndQuery + (body.Length > 0 ? " [" + body + "]" : "") + " -> "
						+ (text == null ? type + " " + data.Length + " bytes" : text.Trim().Length > 120 ? text.Substring(0, 120) + "..." : text.Trim()));
			}

			// null: not an API page
			string Reply(string page, NameValueCollection f, string host) {
				User u = Find(x => x.token == f["token"]);
				string name = f["username"], email = f["email"], fbID = f["fbID"];
				string refused;
				int n;
				switch (page) {
				case "registration.php":
					if ((refused = Refusal(name, email)) != null)
						return "error: " + refused.Substring(4);
					users.Add(u = new User { name = name, email = email });
					return Account(u, host);
				case "fb_registration.php":
					if (string.IsNullOrEmpty(fbID))
						return "400|fbID is required";
					if (Find(x => x.fbID == fbID && x != u) != null)
						return "409|this social account is linked to another user";
					if (u == null) {	// no valid token: a new account, else the social id is linked to the token's user
						if ((refused = Refusal(name, email)) != null)
							return refused;
						users.Add(u = new User { name = name, email = email });
					}
					u.fbID = fbID;
					return Account(u, host);
				case "login.php":
					u = string.IsNullOrEmpty(fbID) ? Find(x => Same(x.name, email) || Same(x.email, email)) : Find(x => x.fbID == fbID);
					return u == null ? "error: user not found" : Account(u, host);
				case "unlink.php":
					if (u == null)
						return "error: user not found";
					u.fbID = "";
					return "ok";
				case "getscore.php":
				case "getachievement.php":
					return u == null ? "utente non trovato" : (page == "getscore.php" ? u.score : u.achievements).ToString();
				case "setscore.php":
					if (u == null)
						return "utente non trovato";
					if (!int.TryParse(f["score"], out n))
						return "punteggio non valido";
					return (u.score = Math.Max(u.score, n)).ToString();
				case "setachievement.php":
					if (u == null)
						return "utente non trovato";
					if (!int.TryParse(f["achievement"], out n))
						return "obiettivo non valido";
					return (u.achievements |= n).ToString();
				case "leaderboard.php":
				case "fb_leaderboard.php":
					if (u == null)
						return "utente non trovato";
					int pos = 0;
					return JsonSerializer.Serialize(users.Where(x => page == "leaderboard.php" || x.fbID != "").OrderByDescending(x => x.score)
						.Select(x => new Dictionary<string, object> { { "position", ++pos }, { "username", x.name }, { "score", x.score },
							{ "img", x.fbID == "" ? "" : Picture(x, host) }, { "id_fb", x.fbID } }).ToList(), json);
				}
				return null;
			}

			// why no account can be made with this name and email, as "<status>|<reason>"; null: it can
			string Refusal(string name, string email) {
				if (string.IsNullOrEmpty(name) || string.IsNullOrEmpty(email))
					return "400|username and email are required";
				if (Find(x => Same(x.name, name)) != null)
					return "409|username already taken";
				if (Find(x => Same(x.email, email)) != null)
					return "409|email already registered";
				return null;
			}

			User Find(Predicate<User> match) {
				return users.Find(match);
			}

			static bool Same(string a, string b) {
				return !string.IsNullOrEmpty(b) && string.Equals(a, b, StringComparison.OrdinalIgnoreCase);
			}

			string Picture(User u, string host) {
				return "http://" + host + "/avatar" + (users.IndexOf(u) + 1) + ".png";
			}

			string Account(User u, string host) {
				var d = new Dictionary<string, object> { { "username", u.name }, { "token", u.token } };
				if (u.fbID != "") {
					d["id_fb"] = u.fbID;
					d["img"] = Picture(u, host);
				}
				return JsonSerializer.Serialize(d, json);
			}
		}
	}
}
