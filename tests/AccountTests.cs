// The online account (UserDataSync) against the server stand-in started on a free loopback port.
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text;
using UnityEngine;
using Xunit;

/// <summary>
/// xUnit builds a new instance for each test, so every test gets its own backend on a fresh port.
/// The constructor points the game at it through GAME_WWW_REDIRECT, and Dispose stops it and puts
/// the variable back to the value read before the redirect.
/// </summary>
public class AccountTests : GameTest, IDisposable
{
	/// <summary>
	/// The shared client sends raw form posts straight to the backend, outside the game's agent, so
	/// a test can change the account as another device would.
	/// </summary>
	static readonly HttpClient http = new HttpClient();
	/// <summary>
	/// before is read in the field initializer, which runs ahead of the constructor's Redirect, so
	/// it holds the value the test found. url ends in "/" so that page names can be appended to it.
	/// </summary>
	readonly string before = Environment.GetEnvironmentVariable("GAME_WWW_REDIRECT"), url;
	readonly IDisposable server;
	readonly System.Collections.Concurrent.ConcurrentQueue<string> requests = new System.Collections.Concurrent.ConcurrentQueue<string>();

	public AccountTests()
	{
		int port = FreePort();
		// The backend reports each request it receives as a string through requests.Enqueue.
		// SocialSignUpLoginUnlink searches these strings for the login form it expects.
		server = GameBackend.Backend.Start(port, requests.Enqueue);
		// The assignment inside the call both stores the base address for Post and redirects the
		// game to it.
		Redirect(url = "http://127.0.0.1:" + port + "/");
	}

	public void Dispose() { server.Dispose(); Redirect(before); }

	static void Redirect(string to) { Environment.SetEnvironmentVariable("GAME_WWW_REDIRECT", to); }
	/// <summary>
	/// The static syncAgent is read on every use rather than kept, so after Host.Reset the tests
	/// reach whatever agent is current then.
	/// </summary>
	static UserDataSync A { get { return UserDataSync.syncAgent; } }

	// starts a call and runs frames until its callback
	static T Call<T>(Action<Action<T>> start)
	{
		// The callback handed to start stores the value and sets done. RunUntil then runs frames
		// until done is set or 10 seconds of real time pass, and the test fails with "no callback"
		// if time runs out. For example, Call<int>(A.GetScore) returns the int the agent passes to
		// its callback.
		bool done = false;
		T result = default(T);
		start(r => { result = r; done = true; });
		Assert.True(Host.RunUntil(() => done, 10f, wallClock: true), "no callback");
		return result;
	}
	static bool SignUp(string name, string mail) { return Call<bool>(cb => A.SignUp(name, mail, (ok, _) => cb(ok))); }
	static bool FbSignUp(string name, string mail, string fbID) { return Call<bool>(cb => A.FbSignUp(name, mail, fbID, "t", (ok, _) => cb(ok))); }
	static bool FbLogin(string fbID) { return Call<bool>(cb => A.FbLogin(fbID, "t", "bob@example.com", (ok, _) => cb(ok))); }
	/// <summary>
	/// Sync's callback carries no value, so true is passed only to fit Call's type parameter.
	/// </summary>
	static void Sync() { Call<bool>(cb => A.Sync(() => cb(true))); }
	string Post(string page, string form)
	{
		var body = new StringContent(form, Encoding.UTF8, "application/x-www-form-urlencoded");
		// Both awaits block through .Result. The reply body is returned as text, and its status
		// code is not checked.
		return http.PostAsync(url + page, body).Result.Content.ReadAsStringAsync().Result;
	}

	[Fact]
	public void AccountSyncsWithServer()
	{
		Assert.True(SignUp("anna", "anna@example.com"));
		Assert.True(A.logged);
		Assert.True(A.GrantAchievement(AchievementsV0.TimeToStudy));
		A.score = 120;
		Sync();
		// The token the agent stored in PlayerPrefs at sign-up lets the raw posts act on the same
		// account.
		string token = "token=" + PlayerPrefs.GetString("loginToken");
		Assert.Equal("120", Post("getScore.php", token));
		// The server reports achievements as their integer flag value, and TimeToStudy alone reads
		// "2".
		Assert.Equal("2", Post("getAchievement.php", token));
		Post("setScore.php", token + "&score=900");	// progress made on another device
		Post("setAchievement.php", token + "&achievement=4");
		A.score = 150;
		Assert.Equal(900, Call<int>(A.SetScore));	// the server keeps the larger score
		Post("setScore.php", token + "&score=950");
		Assert.Equal(950, Call<int>(A.GetScore));
		var all = AchievementsV0.TimeToStudy | AchievementsV0.CounterproductivePing;
		// The test expects the stored 2 and the posted 4 to come back combined as TimeToStudy |
		// CounterproductivePing.
		Assert.Equal(all, Call<AchievementsV0>(A.GetAchievements));
		LeaderboardEntry top = Call<LeaderboardEntry[]>(A.Leaderboard).Single();
		Assert.Equal(("anna", 950, 1), (top.username, top.score, top.position));
		Sync();
		Assert.Equal(950, Registry.bestScore);
		string cache = Registry.SAVE_PATH + "cache.bin";
		// The first four bytes of the cache must not be 950 written as a plain Int32, so the score
		// is not stored raw at the start of the file.
		Assert.False(File.ReadAllBytes(cache).Take(4).SequenceEqual(BitConverter.GetBytes(950)));
		Host.Reset();	// next start: a fresh agent reads the prefs and the cache
		Assert.Equal(("anna", 950, all), (A.username, A.score, A.achievementsV0));
		A.LogOut();
		Assert.False(A.logged);
		Assert.Equal(0, A.score);
		// LogOut clears the score and deletes the cache file at once.
		Assert.False(File.Exists(cache));
		Application.Quit();	// quitting saves the prefs (LogOut's deletions are not saved at once)
		Host.Reset();
		Assert.False(A.logged);
	}

	[Fact]
	public void BadNameOrMailFailsWithoutRequest()
	{
		int replies = 0;
		// replies counts the callbacks. No frame runs before the count is checked, so each
		// rejection has to call back inside the call itself.
		Action<bool, bool> failed = (ok, _) => { Assert.False(ok); replies++; };
		A.SignUp("a!b-", "anna@example.com", failed);	// no 3 allowed characters in a row
		A.SignUp("anna", "anna.example.com", failed);
		A.Login("ab", failed);
		// FbSignUp's callback is adapted to failed's two-flag signature, with false passed as the
		// second flag.
		A.FbSignUp("bob", "bob@example", "fb1", "t", (ok, _) => failed(ok, false));
		Assert.Equal(4, replies);	// answered at once: no request was made
	}

	[Fact]
	public void ServerErrorsFail()
	{
		Assert.True(SignUp("anna", "anna@example.com"));
		// The name differs only in case, and the test expects the server to refuse it.
		Assert.False(SignUp("ANNA", "other@example.com"));	// name taken
		Assert.False(A.logged);
		Assert.False(Call<bool>(cb => A.Login("nobody", (ok, _) => cb(ok))));
		Assert.True(FbSignUp("bob", "bob@example.com", "fb1"));
		A.LogOut();
		string msg = null;
		Assert.False(Call<bool>(cb => A.FbSignUp("carl", "carl@example.com", "fb1", "t", (ok, m) => { msg = m; cb(ok); })));
		// A server refusal reaches the callback as a message that begins with three digits and a
		// "|".
		Assert.Matches(@"^\d{3}\|", msg);
		Assert.False(A.logged);
		Assert.True(SignUp("terry", "terry@example.com"));
		A.LogOut();
		Assert.True(Call<bool>(cb => A.Login("terry", (ok, _) => cb(ok))));	// "err" in a name is no error
		Assert.True(SignUp("nonno", "nonno@example.com"));
		// The four accounts are anna, bob, terry and nonno. The refused ANNA and carl were never
		// added.
		Assert.Equal(4, Call<LeaderboardEntry[]>(A.Leaderboard).Length);	// nor is "non"
	}

	[Fact]
	public void SocialSignUpLoginUnlink()
	{
		Assert.True(FbSignUp("bob", "bob@example.com", "fb42"));
		Assert.True(A.fb_logged);
		Assert.Equal("fb42", Call<LeaderboardEntry[]>(A.FacebookLeaderboard).Single().fb_id);
		A.LogOut();	// no user stored, as on a first launch
		Assert.True(FbLogin("fb42"));
		// The agent sends the mail and fbID as form fields, with "@" URL-encoded as %40.
		Assert.Contains(requests, r => r.StartsWith("POST /login.php [email=bob%40example.com&fbID=fb42"));
		Assert.Equal(("bob", "fb42"), (A.username, A.fbID));
		Assert.True(Call<bool>(cb => A.FbUnlink((ok, _) => cb(ok))));
		Assert.True(A.logged);
		Assert.False(A.fb_logged);
		Assert.Equal("", A.fbID);
		Assert.False(FbLogin("fb42"));	// unlinked on the server too
	}

	[Fact]
	public void NoServerNoConnection()
	{
		Assert.True(SignUp("anna", "anna@example.com"));
		Assert.True(Call<bool>(A.IsConnectionAvailable));
		// FreePort returns a port that was just released, so nothing answers there.
		Redirect("http://127.0.0.1:" + FreePort() + "/");	// nothing listens there
		Assert.False(Call<bool>(A.IsConnectionAvailable));
		Assert.False(Call<bool>(cb => A.Login("anna", (ok, _) => cb(ok))));
	}

	[Fact]
	public void EscapeOpensQuitPopupOnce()
	{
		BootToMainScreen();
		Assert.False(A.popupIsVisible);
		Host.KeyPress(KeyCode.Escape);
		Host.KeyPress(KeyCode.Escape);
		Transform ui = Find("UI Root").transform;
		// Two Escape presses must leave exactly one child of UI Root whose name starts with
		// QuitConfirmPopup.
		Assert.Equal(1, Enumerable.Range(0, ui.childCount).Count(i => ui.GetChild(i).name.StartsWith("QuitConfirmPopup")));
	}
}
