// Stand-in for the Unity engine: keys, axes and virtual buttons as the host sets them, sampled once a frame.
using System.Collections.Generic;

namespace UnityEngine
{
	public enum KeyCode
	{
		/// <summary>
		/// A small subset of Unity's keys, and the numbers differ: Unity bases them on character
		/// codes.
		/// </summary>
		None, Escape, Return, Menu, UpArrow, DownArrow, LeftArrow, RightArrow, A, D, S, W, F5, Keypad5, Alpha0, Alpha1, Alpha2, Alpha3, Alpha9
	}

	public static class Input
	{
		// names held by the host, and those seen this frame and the frame before
		class States
		{
			public HashSet<string> held = new HashSet<string>(), now = new HashSet<string>(), before = new HashSet<string>();

			public void Set(string name, bool down)
			{
				if (down) held.Add(name); else held.Remove(name);
			}

			public void Next()
			{
				before = now;
				now = new HashSet<string>(held);
			}
		}

		static States keys = new States(), buttons = new States();
		static Dictionary<string, float> axes = new Dictionary<string, float>();

		// the engine's key name: "escape", "return", "up", "a", "f5", "[5]", "1"
		static string Name(KeyCode key)
		{
			string s = key.ToString();
			if (s.StartsWith("Alpha")) return s.Substring(5);
			if (s.StartsWith("Keypad")) return "[" + s.Substring(6) + "]";
			if (s.EndsWith("Arrow")) s = s.Substring(0, s.Length - 5);
			return s.ToLowerInvariant();
		}

		public static bool GetKey(string name) { return keys.now.Contains(name.ToLowerInvariant()); }
		public static bool GetKeyDown(string name) { name = name.ToLowerInvariant(); return keys.now.Contains(name) && !keys.before.Contains(name); }
		public static bool GetKey(KeyCode key) { return GetKey(Name(key)); }
		public static bool GetKeyDown(KeyCode key) { return GetKeyDown(Name(key)); }

		/// <summary>
		/// An axis never set gives 0, and GetAxisRaw equals GetAxis with no smoothing; Unity throws
		/// for an unknown axis.
		/// </summary>
		public static float GetAxis(string axisName) { return axes.TryGetValue(axisName, out float v) ? v : 0.0f; }
		public static float GetAxisRaw(string axisName) { return GetAxis(axisName); }
		public static bool GetButton(string buttonName) { return buttons.now.Contains(buttonName); }
		public static bool GetButtonDown(string buttonName) { return buttons.now.Contains(buttonName) && !buttons.before.Contains(buttonName); }

		internal static void HostSetKey(string keyName, bool down) { keys.Set(keyName.ToLowerInvariant(), down); }
		internal static void HostSetAxis(string axis, float value) { axes[axis] = value; }
		internal static void HostSetButton(string button, bool down) { buttons.Set(button, down); }

		internal static void HostNextFrame()
		{
			keys.Next();
			buttons.Next();
		}

		internal static void HostReset()
		{
			keys = new States();
			buttons = new States();
			axes.Clear();
		}
	}
}
