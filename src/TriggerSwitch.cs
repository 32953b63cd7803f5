/*
 * Toggles switchTriggered each time a Player-tagged collider enters.
 */
using UnityEngine;

public class TriggerSwitch : MonoBehaviour
{
	public bool switchTriggered = false;

	void OnTriggerEnter(Collider other)
	{
		if (other.CompareTag("Player"))
		{
			switchTriggered = !switchTriggered;
		}
	}
}
