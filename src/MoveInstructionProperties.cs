/*
 * Holds Inspector-set movement settings as public fields; the class has no behaviour of its own.
 */
using UnityEngine;

public class MoveInstructionProperties : MonoBehaviour {
	public bool absolute = false; // absolute or local to player
	public float speed = 5f;
	public float time = 1f;
	public bool doCorrectSide = true;
	public int minPlayer = 1;
	public bool skipGravity = true;
}
