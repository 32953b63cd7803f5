/*
 * Holds the last awoken instance and a touch-input flag.
 */
using UnityEngine;

public class TouchInput : MonoBehaviour
{
	public static TouchInput instance = null;

	public bool useTouchInput = false;

	void Awake()
	{
		instance = this;
	}
}
