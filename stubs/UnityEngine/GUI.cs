// Stand-in for the Unity engine: immediate-mode GUI calls draw nothing; labels are recorded for the host.
using System.Collections.Generic;

namespace UnityEngine
{
	public static class GUI
	{
		public static Color color = new Color(1, 1, 1, 1);
		public static int depth;

		internal static List<string> HostLabels = new List<string>();

		public static void DrawTexture(Rect position, Texture image) { }

		internal static void HostBeginFrame() { HostLabels.Clear(); }

		internal static void HostReset()
		{
			HostLabels.Clear();
			color = new Color(1, 1, 1, 1);
			depth = 0;
		}
	}

	public static class GUILayout
	{
		public static void BeginArea(Rect screenRect) { }
		public static void EndArea() { }
		public static void BeginHorizontal() { }
		public static void EndHorizontal() { }
		public static void Space(float pixels) { }
		public static void FlexibleSpace() { }
		/// <summary>
		/// Records the text for the host instead of drawing it as Unity does.
		/// </summary>
		public static void Label(string text, GUIStyle style) { GUI.HostLabels.Add(text); }
	}
}
