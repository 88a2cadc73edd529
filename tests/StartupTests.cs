// Start-up loading (LoadingManager, RegistryLoader, Device.ParseData), scene changes (SceneLoader,
// LoadingAnim), analytics (GameAnalyticsManager).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

public class StartupTests : GameTest
{
	/// <summary>
	/// Loader messages are shown in upper case, so the expected texts go through the same
	/// conversion.
	/// </summary>
	static string Upper(string key) { return LocalizationService.GetString(key).ToUpper(); }

	[Fact]
	public void LoadingShowsEachLoaderThenOpensMainScreen()
	{
		Registry.devices = null; Registry.hairPrefabs = null; Registry.achievementGUI = null;	// statics outlive a test
		Host.Boot();
		UILabel label = Find("UI Root/LoadingLabel").GetComponent<UILabel>();
		var shown = new List<string>();
		// RegistryLoader reports a frame after Load: each message stays on the label for a frame
		while (Application.loadedLevelName == "Loading" && Time.frameCount < 100) {
			// Records the label only when its text changes, so each message is listed once; the
			// 100-frame limit ends a loading that never leaves.
			Host.Frame();
			if (label != null && shown.LastOrDefault() != label.text) shown.Add(label.text);
		}
		// The three loaders may report in any order, so both sides are sorted before comparing.
		Assert.Equal(new[] { "loaderAvatars", "loaderDevices", "loaderInterface" }.Select(Upper).OrderBy(s => s), shown.Take(3).OrderBy(s => s));
		// The completing message comes last and alone.
		Assert.Equal(new[] { Upper("loaderCompleting") }, shown.Skip(3));
		Assert.True(Logged("[scene] loaded MainScreen (1)"));
		Assert.Equal(5, Registry.devices.Length);
		foreach (Device d in Registry.devices) {
			Assert.NotEmpty(d.startingHint);
			// Every device gets five questions at each level.
			Assert.Equal((5, 5, 5), (d.questionAnswer_Easy.Count, d.questionAnswer_Medium.Count, d.questionAnswer_Hard.Count));
			Assert.Contains("\n", d.techSpecs);
			// [N] markers are all turned into line breaks.
			Assert.DoesNotContain("[N]", d.promoPoints + d.techSpecs);
		}
		// Counts of the loaded hair, glasses and eye assets.
		Assert.Equal((11, 6, 6), (Registry.hairPrefabs.Length, Registry.glassesPrefabs.Length, Registry.girlEyesStyles.Length));
		Assert.NotNull(Registry.achievementGUI);
		Assert.False(Logged("[error]"));
	}

	// writes lang/<language>/devices/<file>.json next to the shipped data for the test's length
	sealed class DataFile : IDisposable
	{
		readonly string path;
		public DataFile(string language, string file, string json)
		{
			// The file goes under Resources/lang/<language>/devices beside the test binary;
			// Dispose deletes only that file, leaving the folders.
			path = Path.Combine(AppContext.BaseDirectory, "Resources", "lang", language, "devices", file + ".json");
			Directory.CreateDirectory(Path.GetDirectoryName(path));
			File.WriteAllText(path, json);
		}
		public void Dispose() { File.Delete(path); }
	}

	static Device Parse(string model, string language)
	{
		// The earlier value is kept and put back in the finally, so one test's language does not
		// leak into the next.
		string was = Environment.GetEnvironmentVariable("GAME_LANGUAGE");
		Environment.SetEnvironmentVariable("GAME_LANGUAGE", language);
		try {
			Host.Reset();	// clears the resource cache
			// The object name and modelName both hold the spaced name; the data file is named
			// without the space.
			Device d = new GameObject(model).AddComponent<Device>();
			d.modelName = model;
			d.ParseData();
			return d;
		} finally { Environment.SetEnvironmentVariable("GAME_LANGUAGE", was); }
	}

	[Fact]
	public void ParseDataReadsLanguageFileElseItalianAndStripsComments()
	{
		// The English file has a whole comment line and a comment after a value, both to be
		// stripped before parsing; "medium" is an empty list and gives a count of 0.
		using (new DataFile("English", "ZetaOne", "// a comment line\n{\"hint\": [\"english\"], // after a value\n\"easy\": [[\"q\", \"a\"]], \"medium\": [], \"hard\": [[\"h\"]],\n"
				+ "\"promoPoints\": \"a[N]b\", \"techSpecs\": \"x[T]y\"}"))
		using (new DataFile("Italian", "ZetaOne", "{\"hint\": [\"italiano\"], \"easy\": [[\"e\"]]}")) {
			Device d = Parse("Zeta One", "English");
			Assert.Equal(("english", "q|a", 0, "h"), (d.startingHint.Single(), string.Join("|", d.questionAnswer_Easy[0]), d.questionAnswer_Medium.Count, d.questionAnswer_Hard[0][0]));
			// [N] becomes a line break and [T] a space.
			Assert.Equal(("a\nb", "x y"), (d.promoPoints, d.techSpecs));
			Assert.False(Logged("[error]") || Logged("[warning]"));

			d = Parse("Zeta One", "German");	// no German data: Italian; its missing "medium" stops the parse
			Assert.Equal(("italiano", "e"), (d.startingHint.Single(), d.questionAnswer_Easy[0][0]));
			Assert.Null(d.questionAnswer_Medium);
			// The stopped parse is reported as an error naming the model.
			Assert.True(Logged("[error] Unable to read device data for [Zeta One]"));
		}
		// A model with no data file in any language only logs the same error.
		Parse("Nowhere", "English");
		Assert.True(Logged("[error] Unable to read device data for [Nowhere]"));
	}

	[Fact]
	public void SceneLoaderSwitchesBehindOverlayAndDropsRequestsDuringLoad()
	{
		BootToMainScreen();
		SceneLoader first = SceneLoader.instance;
		// The click starts the load at once, and the overlay is already shown.
		Click("UI Root/AvatarButton");
		Assert.True(Application.isLoadingLevel);
		GameObject overlay = Find("[LoadingAnim]/Overlay");
		Assert.True(overlay.activeSelf);
		first.LoadStore();	// dropped: a load is running
		Assert.True(Host.RunUntil(() => Application.loadedLevelName == "AvatarCustomization", 5f));
		Host.RunFrames(5);
		Assert.Equal("AvatarCustomization", Application.loadedLevelName);
		// Once the new scene is in and a few frames pass, the overlay is hidden again.
		Assert.False(overlay.activeSelf);
		// the scene's own SceneLoader met the persistent one and destroyed itself
		Assert.Same(first, SceneLoader.instance);
		// Only one object tagged SceneLoader remains after the scene change.
		Assert.Single(GameObject.FindGameObjectsWithTag("SceneLoader"));
		first.LoadMainScreen();
		Assert.True(Host.RunUntil(() => Application.loadedLevelName == "MainScreen", 5f));
		// Going back to the main screen still leaves one.
		Assert.Single(GameObject.FindGameObjectsWithTag("SceneLoader"));
	}

	[Fact]
	public void AnalyticsQueuedUntilNextSceneLoadNamelessDropped()
	{
		BootToMainScreen();
		GameAnalyticsManager ga = GameAnalyticsManager.instance;
		// One event with a value, one without a name, one without a value.
		ga.LogEvent(new AnalyticsEvent { name = "Test:Valued", value = 3f });
		ga.LogEvent(new AnalyticsEvent { name = "", value = 1f });
		ga.LogEvent(new AnalyticsEvent { name = "Test:Plain" });
		Host.RunFrames(10);
		Func<string[]> sent = () => Host.log.Where(l => l.StartsWith("[analytics]")).ToArray();
		// Ten frames on the same scene send nothing.
		Assert.Empty(sent());
		Click("UI Root/AvatarButton");
		Assert.True(Host.RunUntil(() => Application.loadedLevelName == "AvatarCustomization", 5f));
		// On the next scene load the two named events go out in order, the value printed only
		// where set; the nameless one is never sent.
		Assert.Equal(new[] { "[analytics] Test:Valued 3", "[analytics] Test:Plain" }, sent());
		SceneLoader.instance.LoadMainScreen();	// the queue was emptied: nothing is sent twice
		Assert.True(Host.RunUntil(() => Application.loadedLevelName == "MainScreen", 5f));
		Assert.Equal(2, sent().Length);
	}
}
