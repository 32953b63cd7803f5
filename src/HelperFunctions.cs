using System.Collections;
using UnityEngine;

public static class HelperFunctions
{
	// waits in real time, also while the game is paused (timeScale 0)
	public static IEnumerator WaitForRealSeconds(float time)
	{
		float endTime = Time.realtimeSinceStartup + time;
		while (Time.realtimeSinceStartup < endTime)
		{
			yield return null;
		}
	}
}
