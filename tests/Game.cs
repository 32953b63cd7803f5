// Test helpers: the game started from the example host's scenes, keys tapped and held, PlayerPrefs in a temporary file.
using System;
using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public static class Game
{
	public static readonly string PrefsFile = Path.Combine(Path.GetTempPath(), "game-tests-prefs-" + Environment.ProcessId + ".txt");

	/// <summary>The boot scene, with what a test adds to it before it wakes, run to the main menu.</summary>
	public static void Boot(Action add = null)
	{
		Host.Reset();
		File.Delete(PrefsFile);
		Host.SetPlayerPrefsPath(PrefsFile);
		Scenes.Register();
		Host.Build(() =>
		{
			Host.Load(Scenes.Boot);
			add?.Invoke();
		});
		Host.Frames(120);
	}

	public static GameObject Block(Vector3 position, Vector3 scale)
	{
		GameObject g = new GameObject("Block", typeof(BoxCollider));
		g.transform.position = position;
		g.transform.localScale = scale;
		return g;
	}

	public static string Logged(Action action)
	{
		TextWriter console = Console.Out;
		StringWriter log = new StringWriter();
		Console.SetOut(log);
		try { action(); }
		finally { Console.SetOut(console); }
		return log.ToString();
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
