/*
 * Holds the same inverted-axis stick reading and key bindings as the 2D component, with Keypad5
 * instead of F5 as the camera-reset default. It adds CopyTo, which pushes every setting except
 * doIgnore onto another instance of this type. The getters query Input.GetAxis afresh on each call
 * and negate the value when their invert flag is set.
 */
using UnityEngine;
using System;

public class UniversalControllerInput3D : MonoBehaviour {
	public bool doIgnore = false;
	public bool doUseAnalogAxis = false;


	[Header(@"Joystick1 left stick")]
	public bool bInvertAxisHorizontal_1 = false;
	public bool bInvertAxisVertical_1 = false;
	public String axisHorizontal_1 = "joystick 1 axis 1";
	public String axisVertical_1 = "joystick 1 axis 2";
	
	
	[Header(@"Joystick1 right stick")]
	public bool bInvertAxisHorizontal_2 = false;
	public bool bInvertAxisVertical_2 = false;
	public String axisHorizontal_2 = "joystick 1 axis 3";
	public String axisVertical_2 = "joystick 1 axis 4";
	
	[Header(@"Keyboard")]
	public KeyCode keyStart = KeyCode.Return;
	public KeyCode keyLeft = KeyCode.LeftArrow;
	public KeyCode keyRight = KeyCode.RightArrow;
	public KeyCode keyUp = KeyCode.UpArrow;
	public KeyCode keyDown = KeyCode.DownArrow;
	
	[Header(@"Buttons")]
	public KeyCode keyRun = KeyCode.A;
	public KeyCode keyJump = KeyCode.D;
	public KeyCode keyCrouch = KeyCode.S;
	public KeyCode keyAction = KeyCode.W;
	/// <summary>
	/// Differs from the F5 default of the other two controller components.
	/// </summary>
	public KeyCode keyResetCamera = KeyCode.Keypad5;
	


	public float GetAxisHorizontal_1 ()
	{
		// Example: with invert on, an axis reading of -0.25 gives 0.25.
		return (bInvertAxisHorizontal_1) ? -Input.GetAxis(axisHorizontal_1) : Input.GetAxis(axisHorizontal_1);
		
	}

	public float GetAxisVertical_1 ()
	{
		return (bInvertAxisVertical_1) ? -Input.GetAxis(axisVertical_1) : Input.GetAxis(axisVertical_1);
		
	}

	
	public float GetAxisHorizontal_2 ()
	{
		return (bInvertAxisHorizontal_2) ? -Input.GetAxis(axisHorizontal_2) : Input.GetAxis(axisHorizontal_2);
		
	}
	
	public float GetAxisVertical_2 ()
	{
		return (bInvertAxisVertical_2) ? -Input.GetAxis(axisVertical_2) : Input.GetAxis(axisVertical_2);
		
	}


	//----------------------------------------------------------------------------------------
	public Boolean CopyTo(ref UniversalControllerInput3D destination)
	{
		// Copies by plain assignment, and the axis name strings become shared references, which
		// causes no coupling because strings are immutable. A null destination throws
		// NullReferenceException on this first write. doIgnore is not copied, so the destination
		// keeps its own value.
		destination.doUseAnalogAxis = this.doUseAnalogAxis;

		destination.bInvertAxisHorizontal_1 = this.bInvertAxisHorizontal_1;
		destination.axisHorizontal_1 = this.axisHorizontal_1;
		destination.bInvertAxisVertical_1 = this.bInvertAxisVertical_1;
		destination.axisVertical_1 = this.axisVertical_1;

		destination.bInvertAxisHorizontal_2 = this.bInvertAxisHorizontal_2;
		destination.axisHorizontal_2 = this.axisHorizontal_2;
		destination.bInvertAxisVertical_2 = this.bInvertAxisVertical_2;
		destination.axisVertical_2 = this.axisVertical_2;

		// Key bindings copy as enum values, so later changes on either instance do not affect the
		// other.
		destination.keyStart = this.keyStart;
		destination.keyLeft = this.keyLeft;
		destination.keyRight = this.keyRight;
		destination.keyUp = this.keyUp;
		destination.keyDown = this.keyDown;
		
		destination.keyRun = this.keyRun;
		destination.keyJump = this.keyJump;
		destination.keyCrouch = this.keyCrouch;
		destination.keyAction = this.keyAction;
		destination.keyResetCamera = this.keyResetCamera;

		// Returns true in every case, and no path reports failure.
		return true;
	}
}
