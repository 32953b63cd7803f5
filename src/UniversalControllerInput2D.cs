/*
 * Offers the same stick reading and key bindings as the plain controller component, plus two
 * flags, doIgnore and doUseAnalogAxis, that its own methods never consult. Each getter reads its
 * named axis through Input.GetAxis and flips the sign when the matching invert flag is set.
 */
using UnityEngine;
using System;

public class UniversalControllerInput2D : MonoBehaviour {
	public bool doIgnore = false;
	public bool doUseAnalogAxis = false;

	[Header(@"Joystick1 left stick")]
	public bool bInvertAxisHorizontal_1 = false;
	public bool bInvertAxisVertical_1 = false;
	/// <summary>
	/// Axis names are read on every call, so renaming one in the Inspector takes effect on the next
	/// read.
	/// </summary>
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
	public KeyCode keyResetCamera = KeyCode.F5;

	public float GetAxisHorizontal_1 ()
	{
		return (bInvertAxisHorizontal_1) ? -Input.GetAxis(axisHorizontal_1) : Input.GetAxis(axisHorizontal_1);
		
	}
	
	public float GetAxisVertical_1 ()
	{
		return (bInvertAxisVertical_1) ? -Input.GetAxis(axisVertical_1) : Input.GetAxis(axisVertical_1);
		
	}
	
	
	public float GetAxisHorizontal_2 ()
	{
		// With the invert flag on, a right stick pushed fully one way at 1 returns -1.
		return (bInvertAxisHorizontal_2) ? -Input.GetAxis(axisHorizontal_2) : Input.GetAxis(axisHorizontal_2);
		
	}
	
	public float GetAxisVertical_2 ()
	{
		return (bInvertAxisVertical_2) ? -Input.GetAxis(axisVertical_2) : Input.GetAxis(axisVertical_2);
		
	}
	
	
}
