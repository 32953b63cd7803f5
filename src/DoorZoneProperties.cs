using UnityEngine;

public class DoorZoneProperties : MonoBehaviour
{
	public float time = 1.0f; // how long entering the door lasts
	public float speed = 5.0f; // speed of entering the door
}
