// The example host: starts the game on the Unity stand-in, runs frames and feeds keys read from standard input.
// Each input line is "<keys joined by +, or -> <frames>" (frames the last word, key names may hold a space); the keys are held for those frames, then released.
using System;
using System.Globalization;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public static class Program
{
	public static void Main()
	{
		Scenes.Register();
		Host.Load(Scenes.Boot);

		string line;
		while (!Host.QuitRequested && (line = Console.ReadLine()) != null)
		{
			string[] parts = line.Split('#')[0].Split(' ', StringSplitOptions.RemoveEmptyEntries);
			if (parts.Length < 2) continue;
			string held = string.Join(" ", parts, 0, parts.Length - 1);
			string[] keys = held == "-" ? new string[0] : held.Split('+');
			foreach (string key in keys) Host.Press(key);
			Host.Frames(int.Parse(parts[parts.Length - 1]));
			foreach (string key in keys) Host.Release(key);
			Console.WriteLine(Status());
		}
		PlayerPrefs.Save();
	}

	public static string Status()
	{
		GameManager gm = GameManager.instance;
		LevelManager lm = LevelManager.instance;
		string screen = ((MenuActions.MENUSCREEN)MenuManager.instance.currentScreen).ToString();
		string hud = string.Join(" ", Host.Labels.Where(l => l.Length > 0).Select(l => l.Trim()));
		string message = lm && lm.messageText.enabled ? lm.messageText.text : "";
		string buttons = MenuManager.instance.isOpen ? string.Join(" / ", MenuManager.instance.aButtons.Select(b => b.GetComponentInChildren<Text>().text)) : "";
		string players = string.Join(" ", GameObject.FindGameObjectsWithTag("Player").Select(p => string.Format(CultureInfo.InvariantCulture,
			"({0:0.0},{1:0.0},{2:0.0})", p.transform.position.x, p.transform.position.y, p.transform.position.z)));
		return string.Format(">> frame {0} | {1} | menu {2} [{10}] | scene {3} | hud [{4}] | message [{5}] | lives {6} | score {7} | coins {8} | players {9}",
			Time.frameCount, gm.GameStatus, screen, SceneManager.GetActiveScene().name, hud, message,
			gm.Lives, gm.TotalScore, gm.TotalCoins, players, buttons);
	}
}
