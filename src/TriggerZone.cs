/*
 * Counts Player-tagged colliders inside. zoneTriggered holds while at least one is in, and the
 * count never drops below zero.
 */
using UnityEngine;

public class TriggerZone : MonoBehaviour
{
	public bool zoneTriggered { get { return playerCount > 0; } }

	int playerCount = 0;

	void OnTriggerEnter(Collider other)
	{
		if (other.CompareTag("Player"))
		{
			playerCount++;
		}
	}

	void OnTriggerExit(Collider other)
	{
		if (other.CompareTag("Player"))
		{
			playerCount = Mathf.Max(playerCount - 1, 0);
		}
	}
}
