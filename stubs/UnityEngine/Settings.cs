// Stand-in for the Unity engine: player preferences in a small text file, application, screen, quality and cursor settings.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;

namespace UnityEngine
{
	public static class PlayerPrefs
	{
		static string path;
		static Dictionary<string, object> prefs;

		// read lazily: one "key<TAB>type<TAB>value" line a preference
		static Dictionary<string, object> Prefs
		{
			get
			{
				if (prefs == null)
				{
					prefs = new Dictionary<string, object>();
					if (File.Exists(FilePath))
					{
						foreach (string line in File.ReadAllLines(FilePath))
						{
							string[] p = line.Split('\t', 3);
							if (p.Length < 3) continue;
							prefs[p[0]] = p[1] == "int" ? int.Parse(p[2], CultureInfo.InvariantCulture)
								: p[1] == "float" ? float.Parse(p[2], CultureInfo.InvariantCulture) : (object)p[2];
						}
					}
				}
				return prefs;
			}
		}

		static string FilePath
		{
			get
			{
				return path ?? Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile),
					".config", "unity3d", Application.productName, "prefs.txt");
			}
		}

		public static int GetInt(string key, int defaultValue = 0) { return Prefs.TryGetValue(key, out object v) && v is int i ? i : defaultValue; }
		public static float GetFloat(string key, float defaultValue = 0.0f) { return Prefs.TryGetValue(key, out object v) && v is float f ? f : defaultValue; }
		public static string GetString(string key, string defaultValue = "") { return Prefs.TryGetValue(key, out object v) && v is string s ? s : defaultValue; }
		public static void SetInt(string key, int value) { Prefs[key] = value; }
		public static void SetFloat(string key, float value) { Prefs[key] = value; }
		public static void SetString(string key, string value) { Prefs[key] = value; }

		public static void Save()
		{
			List<string> lines = new List<string>();
			foreach (KeyValuePair<string, object> p in Prefs)
			{
				string type = p.Value is int ? "int" : p.Value is float ? "float" : "string";
				lines.Add(p.Key + "\t" + type + "\t" + Convert.ToString(p.Value, CultureInfo.InvariantCulture));
			}
			Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(FilePath)));
			File.WriteAllLines(FilePath, lines);
		}

		internal static void HostSetPath(string file)
		{
			path = file;
			prefs = null;
		}

		// forgets the values not saved; the file stays where the host put it
		internal static void HostReset() { prefs = null; }
	}

	public static class Application
	{
		public static string productName { get; internal set; } = "Game";
		public static string version { get; internal set; } = "1.0";

		internal static bool HostQuitRequested;

		public static void Quit() { HostQuitRequested = true; }

		internal static void HostReset() { HostQuitRequested = false; }
	}

	public static class Screen
	{
		public static int width { get; private set; }
		public static int height { get; private set; }
		public static bool fullScreen;

		static Screen() { HostReset(); }

		public static void SetResolution(int width, int height, bool fullscreen)
		{
			// Width and height change at once here; in the engine a resolution switch takes effect
			// only when the current frame ends.
			Screen.width = width;
			Screen.height = height;
			fullScreen = fullscreen;
		}

		internal static void HostReset() { SetResolution(1280, 720, false); }
	}

	public static class QualitySettings
	{
		static int level = 5;

		public static int GetQualityLevel() { return level; }

		// the engine's default project has six levels, 0 (lowest) to 5
		public static void SetQualityLevel(int index, bool applyExpensiveChanges = true) { level = Math.Clamp(index, 0, 5); }

		internal static void HostReset() { level = 5; }
	}

	public static class Cursor
	{
		public static bool visible = true;
	}
}
