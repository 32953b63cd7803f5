/*
 * Persistent input holder that moves to the root and survives scene loads. It keeps flags and axes
 * set by touch controls. IsButtonDown forwards to InputDeviceManager.instance, which must exist
 * when it is called.
 */
using UnityEngine;

public class InputManager : MonoBehaviour
{
	public static InputManager instance = null;

	// set by touch controls
	public bool touchInputJump;
	public bool touchInputDownJump;
	public bool touchInputCrouch;
	public bool touchInputDownCrouch;
	public bool touchInputLeft;
	public bool touchInputRight;
	public bool touchInputUp;
	public bool touchInputDown;
	public float touchInputHorizontal;
	public float touchInputVertical;

	void Awake()
	{
		transform.parent = null;
		instance = this;
		DontDestroyOnLoad(gameObject);
	}

	// button pressed this frame on any input device
	public bool IsButtonDown(string id)
	{
		return InputDeviceManager.instance.GetButtonDown(id);
	}
}
