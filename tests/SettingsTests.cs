// Saved settings and statistics, kept by Registry in the game's encrypted PlayerPrefs.
using System;
using System.IO;
using System.Text;
using UnityEngine;
using Xunit;

public class SettingsTests : GameTest
{
	[Fact]
	public void ValuesRoundTripEncrypted()
	{
		var fresh = new System.Runtime.Loader.AssemblyLoadContext("fresh install", true);	// a first start: the game's statics new, no prefs saved
		// Reading showTutorial by reflection from that fresh copy gives its starting value, which
		// must be true.
		Assert.True((bool)fresh.LoadFromAssemblyPath(typeof(Registry).Assembly.Location).GetType("Registry").GetProperty("showTutorial").GetValue(null));
		// The context was made collectible, so it can be unloaded once read.
		fresh.Unload();
		var was = (Registry.savedMusicVolume, Registry.savedSFXVolume, Registry.showTutorial, Registry.shortMessages, Registry.totalGames, Registry.thievesStopped);
		// The new music volume always differs from the stored one: 0.5 if it was 0.25, else 0.25.
		float music = was.savedMusicVolume == 0.25f ? 0.5f : 0.25f;
		Registry.savedMusicVolume = music;
		Registry.savedSFXVolume = 0.75f;
		Registry.showTutorial = !was.showTutorial;
		Registry.shortMessages = !was.shortMessages;
		Registry.totalGames = was.totalGames + 1;
		Registry.thievesStopped = was.thievesStopped + 2;
		// All six values were set through Registry before this reload.
		Host.Reset();	// reloads the prefs file, as a restart does
		Assert.Equal(music, PlayerPrefs.GetFloat(Registry.PREF_MUSIC_VOLUME));
		Assert.Equal(0.75f, PlayerPrefs.GetFloat(Registry.PREF_SFX_VOLUME));
		// Booleans are stored as 0 or 1; the default -1 shows the key really exists.
		Assert.Equal(was.showTutorial ? 0 : 1, PlayerPrefs.GetInt(Registry.PREF_SHOW_TUTORIAL, -1));
		Assert.Equal(was.shortMessages ? 0 : 1, PlayerPrefs.GetInt(Registry.PREF_SHORT_MESSAGES, -1));
		Assert.Equal(was.totalGames + 1, PlayerPrefs.GetInt(Registry.PREF_TOT_GAMES));
		Assert.Equal(was.thievesStopped + 2, PlayerPrefs.GetInt(Registry.PREF_THIEF));
		// The raw prefs file is read straight from disk to look at what is stored.
		string raw = File.ReadAllText(Path.Combine(DataPath, "playerprefs.json"));
		// No key name appears in the file as plain text, since the names are stored encrypted as
		// well.
		foreach (string key in new[] { Registry.PREF_MUSIC_VOLUME, Registry.PREF_SFX_VOLUME, Registry.PREF_SHOW_TUTORIAL,
				Registry.PREF_SHORT_MESSAGES, Registry.PREF_TOT_GAMES, Registry.PREF_THIEF })
			Assert.DoesNotContain(key, raw);
		(Registry.savedMusicVolume, Registry.savedSFXVolume, Registry.showTutorial, Registry.shortMessages, Registry.totalGames, Registry.thievesStopped) = was;
	}

	[Fact]
	public void BestScoreOnlyGrowsAndResets()
	{
		Registry.ResetScore();
		Registry.bestScore = 50;
		// A lower score leaves the best at 50.
		Registry.bestScore = 20;
		Assert.Equal(50, Registry.bestScore);
		Assert.Equal(50, PlayerPrefs.GetInt(Registry.PREF_SCORE_BEST));
		Registry.ResetScore();
		Assert.Equal(0, Registry.bestScore);
		// ResetScore deletes the key instead of storing 0.
		Assert.False(PlayerPrefs.HasKey(Registry.PREF_SCORE_BEST));
	}

	[Fact]
	public void SavePathIsCreatedWhenMissing()
	{
		string dir = DataPath + "/data/";
		// The directory does not exist before SAVE_PATH is read; reading it creates it.
		Assert.False(Directory.Exists(dir));
		Assert.Equal(dir, Registry.SAVE_PATH);
		Assert.True(Directory.Exists(dir));
	}

	[Fact]
	public void UndecryptableValueGivesDefault()
	{
		// Base64 of plain text, not made by Encryption, so decrypting it cannot succeed.
		string plain = Convert.ToBase64String(Encoding.UTF8.GetBytes("stored-without-encryption"));
		foreach (string key in new[] { Registry.PREF_MUSIC_VOLUME, Registry.PREF_TOT_GAMES, "name" })
			UnityEngine.PlayerPrefs.SetString(Encryption.EncryptText(key), plain);
		// Each read falls back to its given default, for float, int and string alike.
		Assert.Equal(0.5f, PlayerPrefs.GetFloat(Registry.PREF_MUSIC_VOLUME, 0.5f));
		Assert.Equal(7, PlayerPrefs.GetInt(Registry.PREF_TOT_GAMES, 7));
		Assert.Equal("none", PlayerPrefs.GetString("name", "none"));
	}
}
