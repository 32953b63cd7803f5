/*
 * Wraps one character's UniversalController3D. Awake caches the controller, and most public
 * methods forward to it, so without one an error is logged and those calls fail. It also shows or
 * hides the character and loads scripted moves from a respawn point's children. When the character
 * enters a trigger, it reports the collision to LevelManager by the other object's tag.
 */
using UnityEngine;
using System.Collections;

public class Player : MonoBehaviour
{
	#region private
	private UniversalController3D controller = null;
	private int playerIndex = 0;
	private bool characterEnabled = true;
	private float timeIgnoreTriggerZonesEnd = 0.0f;
	#endregion

	#region public methods
	public void Initialize ()
	{
		controller = GetComponent<UniversalController3D> ();
		if (controller == null)
		{
			Debug.Log ("ERROR: Player: Initialize(): no UniversalController3D found! GameObject: " + this);
		}
	}

	public void SetPlayerIndex (int index)
	{
		playerIndex = index;
		// Also sets the controller's input index, so player n reads input n.
		controller.SetInputIndex (index);
	}

	public int GetPlayerIndex ()
	{
		return playerIndex;
	}

	/// <summary>
	/// Hides every renderer below the character and switches off the controller and its pushable.
	/// The flag also stops trigger reports in OnTriggerEnter.
	/// </summary>
	public void EnableCharacter (bool enable)
	{
		Renderer[] aRenderers = GetComponentsInChildren<Renderer> ();
		for (int i = 0; i < aRenderers.Length; i++)
		{
			aRenderers [i].enabled = enable;
		}
		characterEnabled = enable;
		controller.enabled = enable;
		controller.pushable.enabled = enable;
	}

	public void EnableInput (bool enable)
	{
		controller.EnableInput (enable);
	}

	public void IgnoreTriggerZones (float time)
	{
		// The window is in game time: called at Time.time 10 with 2, triggers are ignored until
		// 12.
		timeIgnoreTriggerZonesEnd = Time.time + time;
	}

	public void TriggerMovement (float time, Vector3 inputDirection, Vector3 internalVelocity, float jumpingSpeed, UniversalController3D.TRIGGER_BUTTON buttonRun, UniversalController3D.TRIGGER_BUTTON buttonCrouch)
	{
		controller.TriggerMovement (time, inputDirection, internalVelocity, jumpingSpeed, buttonRun, buttonCrouch);
	}

	public void StartLosingHeart (float time)
	{
		controller.TriggerLosingHeart (time);
	}

	public void StartDying ()
	{
		controller.TriggerDying ();
	}

	public void StartCheering ()
	{
		controller.TriggerCheering ();
	}

	public void StartJumpingForced ()
	{
		controller.TriggerJumping ();
	}

	public void StartFreezing ()
	{
		controller.TriggerFreezing ();
	}

	public void StartRespawn (Vector3 position)
	{
		controller.TriggerRespawn (position);
	}

	public void StartTeleportationAndMoveInstructions (Transform respawn, int numberOfPlayers)
	{
		controller.TriggerRespawn (respawn.position);
		controller.aMoveInstructions.Clear ();

		// Each child with MoveInstructionProperties and minPlayer no greater than numberOfPlayers
		// becomes one instruction, in child order.
		foreach (Transform child in respawn)
		{
			MoveInstructionProperties properties = child.GetComponent<MoveInstructionProperties> ();
			if (properties == null || properties.minPlayer > numberOfPlayers)
			{
				continue;
			}

			UniversalController3D.CMoveInstruction moveInstruction = new UniversalController3D.CMoveInstruction ();
			moveInstruction.time = properties.time;
			moveInstruction.speed = properties.speed;
			moveInstruction.doCorrectSide = properties.doCorrectSide;
			moveInstruction.absolute = properties.absolute;
			moveInstruction.skipGravity = properties.skipGravity;
			if (properties.absolute)
			{
				moveInstruction.direction = child.forward;
				moveInstruction.side = child.right;
			}
			else
			{
				// child.forward is already a world direction; this rotates it again by the
				// character's own rotation.
				moveInstruction.direction = transform.TransformDirection (child.forward);
				moveInstruction.side = transform.TransformDirection (child.right);
			}
			moveInstruction.idealSide = child.position;
			controller.aMoveInstructions.Add (moveInstruction);
		}

		// Restarts the list from step 0 at time 0 and puts the controller in the SCRIPTED state.
		controller.currentMoveInstructionStep = 0;
		controller.currentMoveInstructionTime = 0.0f;
		controller.moveInstructionsStarted = true;
		controller.moveInstructionsFinished = false;
		controller.movementState = UniversalController3D.MOVEMENTSTATE.SCRIPTED;
	}
	#endregion

	#region private methods
	void Awake ()
	{
		Initialize ();
	}

	void OnTriggerEnter (Collider other)
	{
		// a hidden character and one ignoring trigger zones hands nothing on
		if (!characterEnabled || Time.time < timeIgnoreTriggerZonesEnd || other.CompareTag ("Untagged") || !LevelManager.instance)
		{
			return;
		}

		// A tag such as "Coin" calls CollisionCoin with the collider and player index.
		// DontRequireReceiver lets tags that have no handler pass silently.
		LevelManager.instance.SendMessage ("Collision" + other.tag, new LevelManager.SCollisionParameters { other = other, index = playerIndex }, SendMessageOptions.DontRequireReceiver);
	}
	#endregion
}
