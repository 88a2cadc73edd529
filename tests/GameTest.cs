using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Base of every test: one data folder for the run (the game caches its save path), a fixed seed,
/// the game's levels registered, and a clean engine and clean saves before each test.
/// </summary>
public abstract class GameTest
{
	protected static readonly string DataPath = Path.Combine(Path.GetTempPath(), "game-tests-" + Guid.NewGuid().ToString("N"));

	static GameTest()
	{
		Environment.SetEnvironmentVariable("GAME_DATA_PATH", DataPath);
		Environment.SetEnvironmentVariable("GAME_SEED", "7");
		Host.echo = false;
		GameScenes.Register();
	}

	protected GameTest()
	{
		Host.Reset();
		if (Directory.Exists(DataPath))
			Directory.Delete(DataPath, true);
		Host.Reset();
		SetTutorial(false);	// a static of the game; a tutorial test may leave it on
	}

	protected static void SetTutorial(bool on) { typeof(DialogueSystem).GetProperty("tutorialEnabled").SetValue(null, on); }

	protected static int FreePort() { var l = new TcpListener(IPAddress.Loopback, 0); l.Start(); int p = ((IPEndPoint)l.LocalEndpoint).Port; l.Stop(); return p; }

	/// <summary>Starts the game as the player does and runs it until the main screen is up.</summary>
	protected static void BootToMainScreen()
	{
		Host.Boot();
		Assert.True(Host.RunUntil(() => Application.loadedLevelName == "MainScreen", 30f), "main screen not reached");
		Host.RunSeconds(0.5f);
	}

	protected static GameObject Find(string path)
	{
		GameObject go = Host.Find(path);
		Assert.True(go != null, "no object " + path);
		return go;
	}

	protected static void Click(string path) { Host.Click(Find(path)); }

	protected static bool Logged(string text) { return Host.log.Any(l => l.Contains(text)); }
}
