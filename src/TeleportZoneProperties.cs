using UnityEngine;

public class TeleportZoneProperties : MonoBehaviour
{
	public GameObject exitDoor; // has a child "Respawn" with children "1", "2", ... one a player
	public float delay = 0.0f;
	public float disableCameraBordersTime = 0.0f;
}
