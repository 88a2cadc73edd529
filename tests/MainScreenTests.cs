// The main screen, its settings popup, the login sign and the achievements.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

public class MainScreenTests : GameTest
{
	/// <summary>
	/// Writing the token and name into PlayerPrefs makes the next boot start logged in as that
	/// name, with no server involved.
	/// </summary>
	internal static void LogIn(string name) { PlayerPrefs.SetString("loginToken", "tok"); PlayerPrefs.SetString("loginUsername", name); }
	/// <summary>
	/// The timeout is 10 s of game time, since wallClock is not set. Other test classes also reach
	/// levels through this method.
	/// </summary>
	internal static bool Reach(string level) { return Host.RunUntil(() => Application.loadedLevelName == level, 10f); }
	static SettingsPopup[] Popups() { return Find("UI Root").GetComponentsInChildren<SettingsPopup>(); }
	/// <summary>
	/// Single fails the test unless the click leaves exactly one settings popup.
	/// </summary>
	static SettingsPopup OpenSettings() { Click("UI Root/SettingsButton"); return Popups().Single(); }

	[Fact]
	public void ButtonsDropInAndOpenTheirScenes()
	{
		Host.Boot();
		Assert.True(Reach("MainScreen"));
		Host.RunFrames(2);
		Transform play = Find("UI Root/PlayButton").transform;
		Transform[] letters = "SALE".Select(c => Find("SalesHang/" + c).transform).ToArray();
		// Before its delay the button waits at a local y equal to the screen height, above the
		// view.
		Assert.Equal(Screen.height, play.localPosition.y, 1);	// above the screen, waiting for its delay
		Assert.All(letters, l => Assert.Equal(4.4f, l.position.y, 2));	// the letters wait at their hang points
		Host.RunSeconds(3f);
		// For a screen 720 high, the button settles at -360 + 250 = -110.
		Assert.Equal(-Screen.height / 2f + 250f, play.localPosition.y, 1);	// dropped to its anchored place
		Assert.All(letters, l => Assert.Equal(1.4f, l.position.y, 2));
		Assert.True(Logged("[audio] sfx_sign_drop"));
		// The base constructor deleted the data folder, so no avatar is saved yet.
		Click("UI Root/PlayButton");	// no avatar yet: make one first
		Assert.True(Reach("AvatarCustomization"));
		Directory.CreateDirectory(Registry.SAVE_PATH + "avatars");
		// A file with only a gender and a name is enough for the main screen to treat the avatar
		// as saved.
		File.WriteAllText(Registry.SAVE_PATH + "avatars/default.json", "{\"gender\": \"Male\", \"username\": \"Bea\"}");
		SceneLoader.instance.LoadMainScreen();
		Assert.True(Reach("MainScreen"));
		Host.RunSeconds(1f);
		Click("UI Root/AvatarButton");
		Assert.True(Reach("AvatarCustomization"));
		SceneLoader.instance.LoadMainScreen();
		Assert.True(Reach("MainScreen"));
		Host.RunSeconds(1f);
		Click("UI Root/PlayButton");	// a saved avatar goes to the store
		Assert.True(Reach("Store"));
	}

	[Fact]
	public void LoginSignLogsOutThenOpensSettingsOnce()
	{
		Registry.ResetScore();
		Registry.bestScore = 40;
		LogIn("anna");
		BootToMainScreen();
		UILabel sign = Find("UI Root/LoginSign/Label").GetComponent<UILabel>(), best = Find("UI Root/BestScore/Value").GetComponent<UILabel>();
		Assert.Equal(("anna", "40"), (sign.text, best.text));
		// While logged in, clicking the sign logs out and resets the sign to the login text and
		// the best score to 0, without opening a popup.
		Click("UI Root/LoginSign");
		Assert.False(UserDataSync.syncAgent.logged);
		Assert.Equal((LocalizationService.GetString("mainScreenLogin"), "0"), (sign.text, best.text));
		Assert.Empty(Popups());
		Click("UI Root/LoginSign");
		// Two more clicks must leave a single popup, so a click while the popup is open does not
		// add another.
		Click("UI Root/LoginSign");
		Assert.Single(Popups());
		Click("UI Root/SettingsPopup(Clone)/CloseButton");
		Assert.Empty(Popups());
		Click("UI Root/SettingsButton");	// closed, it can open again
		Assert.Single(Popups());
	}

	[Fact]
	public void SettingsStartFromSavedValuesAndChangesSurviveRestart()
	{
		(Registry.savedMusicVolume, Registry.savedSFXVolume, Registry.showTutorial, Registry.shortMessages, Registry.firstTutorialDone) = (0.3f, 0.6f, true, false, true);
		BootToMainScreen();
		SettingsPopup s = OpenSettings();
		Assert.Equal((0.3f, 0.6f, true, false), (s.musicSlider.value, s.sfxSlider.value, s.tutorialToggle.value, s.shortMessagesToggle.value));
		Func<int> sounds = () => Host.log.Count(l => l.StartsWith("[audio] sfx_select"));
		int before = sounds();
		Host.Click(s.tutorialToggle.gameObject);
		Host.Click(s.shortMessagesToggle.gameObject);
		Assert.Equal(before + 2, sounds());
		// Setting the value stands in for a drag and must update the Registry value at once.
		s.musicSlider.value = 0.8f;	// a drag on the slider
		s.sfxSlider.value = 0.1f;
		Assert.Equal((false, true, 0.8f, 0.1f), (Registry.showTutorial, Registry.shortMessages, Registry.savedMusicVolume, Registry.savedSFXVolume));
		Click("UI Root/SettingsPopup(Clone)/CloseButton");
		Assert.Empty(Popups());
		Host.Reset();	// a restart reads the saved prefs
		// The -1 default tells a missing key from a stored 0. showTutorial false reads as 0, and
		// shortMessages true reads as 1.
		Assert.Equal((0, 1, 0.8f, 0.1f), (PlayerPrefs.GetInt(Registry.PREF_SHOW_TUTORIAL, -1), PlayerPrefs.GetInt(Registry.PREF_SHORT_MESSAGES, -1),
			PlayerPrefs.GetFloat(Registry.PREF_MUSIC_VOLUME), PlayerPrefs.GetFloat(Registry.PREF_SFX_VOLUME)));
	}

	[Fact]
	public void CloseSavesWhenPrefsAreNotSavedLive()
	{
		// With live saving off, the toggle's change stays in memory until something saves the
		// prefs. The finally block turns live saving back on for the tests that follow.
		PlayerPrefs.liveSave = false;
		try {
			foreach (bool close in new[] { false, true }) {
				BootToMainScreen();
				bool was = Registry.shortMessages;
				Host.Click(OpenSettings().shortMessagesToggle.gameObject);
				if (close) Click("UI Root/SettingsPopup(Clone)/CloseButton");
				Host.Reset();	// the app ends
				// Without closing the popup nothing is stored, so the key reads -1. Closing stores
				// the flipped value, for example 1 when it was false.
				Assert.Equal(close ? (was ? 0 : 1) : -1, PlayerPrefs.GetInt(Registry.PREF_SHORT_MESSAGES, -1));
			}
		} finally { PlayerPrefs.liveSave = true; }
	}

	[Fact]
	public void TutorialToggleNeedsFirstTutorialAchievementsNeedLogin()
	{
		Registry.firstTutorialDone = false;
		bool show = Registry.showTutorial;
		BootToMainScreen();
		SettingsPopup s = OpenSettings();
		// Before the first tutorial the toggle leaves showTutorial unchanged. Without a login the
		// achievements button opens nothing.
		Host.Click(s.tutorialToggle.gameObject);
		Host.Click(s.achievementsListButton.gameObject);
		Assert.Equal(show, Registry.showTutorial);
		Assert.Null(Host.Find("AchievementsPopup(Clone)"));

		Registry.firstTutorialDone = true;
		LogIn("anna");
		BootToMainScreen();
		s = OpenSettings();
		Host.Click(s.tutorialToggle.gameObject);
		Assert.Equal(!show, Registry.showTutorial);
		Host.Click(s.achievementsListButton.gameObject);
		// The grid must hold one entry for every value of AchievementsV0 but one.
		Assert.Equal(Enum.GetValues(typeof(AchievementsV0)).Length - 1, Find("UI Root/SettingsPopup(Clone)/AchievementsPopup(Clone)/Grid").transform.childCount);
		Click("UI Root/SettingsPopup(Clone)/AchievementsPopup(Clone)/CloseButton");	// UIPopUpHandler
		Host.RunFrames(1);
		Assert.Null(Host.Find("AchievementsPopup(Clone)"));
		// Closing the achievements popup leaves the settings popup open.
		Assert.Single(Popups());
	}

	static Achievement[] Shown() { return Find("UI Root").GetComponentsInChildren<Achievement>(); }

	[Fact]
	public void AchievementShowsOnceOneAtATimeAfterItsDelay()
	{
		BootToMainScreen();
		UserDataSync a = UserDataSync.syncAgent;
		Assert.True(a.GrantAchievement(AchievementsV0.TimeToStudy));
		// Granting an achievement a second time returns false.
		Assert.False(a.GrantAchievement(AchievementsV0.TimeToStudy));
		Assert.True(a.GrantAchievement(AchievementsV0.CounterproductivePing));
		Stopwatch sw = Stopwatch.StartNew();
		Assert.True(Host.RunUntil(() => Shown().Length > 0, 5f, wallClock: true));
		// The first achievement must take more than 0.9 s of real time to appear.
		Assert.True(sw.Elapsed.TotalSeconds > 0.9, "shown before its delay");
		Assert.Equal(LocalizationService.GetString("achievementTimeToStudy"), Shown()[0].titleLabel.text);
		var seen = new HashSet<Achievement>();
		int most = 0;
		// seen collects each achievement shown and most records the largest number on screen at
		// one time. The wait ends once none remain.
		Assert.True(Host.RunUntil(() => { Achievement[] s = Shown(); seen.UnionWith(s); most = Math.Max(most, s.Length); return s.Length == 0; }, 20f));
		Assert.Equal((2, 1), (seen.Count, most));
		Assert.Equal(2, Host.log.Count(l => l.StartsWith("[audio] sfx_xbox_achieve")));
	}

	[Fact]
	public void NoAchievementDuringTutorial()
	{
		BootToMainScreen();
		SetTutorial(true);
		try {
			Assert.True(UserDataSync.syncAgent.GrantAchievement(AchievementsV0.BRB));	// reported, not kept
			// A condition that is always false turns RunUntil into a plain 1.5 s wait in real
			// time, and its result is ignored.
			Host.RunUntil(() => false, 1.5f, wallClock: true);
			Assert.Empty(Shown());
			Assert.False(UserDataSync.syncAgent.AchievementUnlocked(AchievementsV0.BRB));
		} finally { SetTutorial(false); }
	}
}
