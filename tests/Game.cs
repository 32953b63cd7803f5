// Test helpers: the game started from the example host's scenes, keys tapped and held, PlayerPrefs in a temporary file.
using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public static class Game
{
	public static void Boot()
	{
		Host.Reset();
		string prefs = Path.Combine(Path.GetTempPath(), "game-tests-prefs.txt");
		File.Delete(prefs);
		Host.SetPlayerPrefsPath(prefs);
		Scenes.Register();
		Host.Load(Scenes.Boot);
		Host.Frames(120);
	}

	public static void Tap(string key, int after = 10)
	{
		Host.Press(key);
		Host.Frame();
		Host.Release(key);
		Host.Frames(after);
	}

	public static void Hold(string key, int frames)
	{
		Host.Press(key);
		Host.Frames(frames);
		Host.Release(key);
	}

	/// <summary>Boot, start, slot 1, one player: the world scene with input enabled.</summary>
	public static void StartWorld()
	{
		Boot();
		Tap("space");
		Tap("space");
		Tap("space", 500);
	}
}
