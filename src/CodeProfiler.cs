/*
 * Times named sections in real time. Begin stores a start time and End stores the seconds since
 * the matching Begin. An End with no Begin is ignored, and reusing a name overwrites both values.
 */
using System.Collections.Generic;
using UnityEngine;

public class CodeProfiler : MonoBehaviour
{
	public static bool isAwake = false;

	static Dictionary<string, float> beginTimes = new Dictionary<string, float>();
	static Dictionary<string, float> sectionTimes = new Dictionary<string, float>();

	void Awake()
	{
		isAwake = true;
	}

	public static void Begin(string name)
	{
		beginTimes[name] = Time.realtimeSinceStartup;
	}

	public static void End(string name)
	{
		float beginTime;
		if (beginTimes.TryGetValue(name, out beginTime))
		{
			sectionTimes[name] = Time.realtimeSinceStartup - beginTime;
		}
	}
}
