/*
 * Marks where players appear. World, level and continue indices choose it, and optional movement
 * settings match Player.TriggerMovement's parameters.
 */
using UnityEngine;

public class StartPosition : MonoBehaviour
{
	// -1 = any
	public int worldIndex = -1;
	public int levelIndex = -1;
	public int continueIndex = -1;

	public bool triggerMovement = false;
	public float movementTime;
	public float inputForce;
	public float internalSpeed;
	public float jumpingSpeed;
	public UniversalController3D.TRIGGER_BUTTON buttonRun = UniversalController3D.TRIGGER_BUTTON.UNDEFINED;
	public UniversalController3D.TRIGGER_BUTTON buttonCrouch = UniversalController3D.TRIGGER_BUTTON.UNDEFINED;
}
