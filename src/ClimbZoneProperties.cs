/*
 * Data for a climb zone: allowed directions and a speed factor.
 */
using UnityEngine;

public class ClimbZoneProperties : MonoBehaviour
{
	public enum CLIMBZONE_TYPE
	{
		VERTICAL,
		HORIZONTAL,
		BOTH
	}

	public CLIMBZONE_TYPE type = CLIMBZONE_TYPE.BOTH;
	public float speedFactor = 1.0f;
}
