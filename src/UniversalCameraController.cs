/*
 * Keeps the camera at a fixed direction and distance from a look point. That point eases toward
 * the average position of the registered characters, or toward one temporary character when that
 * is enabled. Each LateUpdate moves the zoom toward its target, updates the target, eases the look
 * point and then places and aims the camera. Init gathers child colliders tagged Border, which
 * DisableBordersTime switches off for a while.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class UniversalCameraController : MonoBehaviour
{
	#region public
	public Vector3 offset = new Vector3 (0.0f, 0.5f, -1.0f);	// direction from the looked at point to the camera
	public float distance = 20.0f;
	public float followSpeed = 5.0f;
	public float zoomSpeed = 100.0f;
	public float currentZoomDistanceOffset = 0.0f;
	public float desiredZoomDistanceOffset = 0.0f;
	public GameObject tmpCharacter = null;
	public bool useTmpCharacter = false;
	#endregion

	#region private
	private List<GameObject> aCharacters = new List<GameObject> ();
	private List<Collider> aBorders = new List<Collider> ();
	private Vector3 target = Vector3.zero;
	private Vector3 lookPosition = Vector3.zero;
	#endregion

	#region public methods
	public void Init ()
	{
		aBorders.Clear ();
		Collider[] aColliders = GetComponentsInChildren<Collider> (true);
		for (int i = 0; i < aColliders.Length; i++)
		{
			if (aColliders [i].CompareTag ("Border"))
			{
				aBorders.Add (aColliders [i]);
			}
		}
		// Snaps the look point onto the target with no easing.
		ReinitPosition ();
	}

	public void Release ()
	{
		aCharacters.Clear ();
	}

	public void AddCharacter (GameObject character, bool reinitPosition = false)
	{
		// Adding the same character twice leaves one entry.
		if (!aCharacters.Contains (character))
		{
			aCharacters.Add (character);
		}
		if (reinitPosition)
		{
			ReinitPosition ();
		}
	}

	public void RemoveCharacter (GameObject character)
	{
		aCharacters.Remove (character);
	}

	public void ReinitPosition ()
	{
		UpdateTarget ();
		lookPosition = target;
		UpdateTransform ();
	}

	public void SetZoom (bool relative, float zoomDistance, float time)
	{
		desiredZoomDistanceOffset = relative ? desiredZoomDistanceOffset + zoomDistance : zoomDistance;
		// The speed covers the gap in the given time: going from 0 to 10 over 2 s gives 5 per
		// second. Time 0 gives float.MaxValue, so the zoom jumps on the next LateUpdate.
		zoomSpeed = time > 0.0f ? Mathf.Abs (desiredZoomDistanceOffset - currentZoomDistanceOffset) / time : float.MaxValue;
	}

	public void DisableBordersTime (float time)
	{
		// Stopping the earlier timer by name makes a new call restart the delay. StopCoroutine by
		// name only works on coroutines started by name.
		StopCoroutine ("EnableBordersDelayed");
		EnableBorders (false);
		StartCoroutine ("EnableBordersDelayed", time);
	}
	#endregion

	#region private methods
	void LateUpdate ()
	{
		currentZoomDistanceOffset = Mathf.MoveTowards (currentZoomDistanceOffset, desiredZoomDistanceOffset, zoomSpeed * Time.deltaTime);
		UpdateTarget ();
		// The look point covers followSpeed × deltaTime of the gap each frame: 5 × 0.02 = 0.1.
		// Vector3.Lerp clamps anything above 1.
		lookPosition = Vector3.Lerp (lookPosition, target, followSpeed * Time.deltaTime);
		UpdateTransform ();
	}

	// the target stays where it was while there is nothing to look at
	void UpdateTarget ()
	{
		if (useTmpCharacter && tmpCharacter)
		{
			target = tmpCharacter.transform.position;
		}
		else if (aCharacters.Count > 0)
		{
			Vector3 sum = Vector3.zero;
			for (int i = 0; i < aCharacters.Count; i++)
			{
				sum += aCharacters [i].transform.position;
			}
			target = sum / aCharacters.Count;
		}
	}

	void UpdateTransform ()
	{
		// Only offset's direction counts. The default (0, 0.5, -1) at distance 20 puts the camera
		// about 8.9 up and 17.9 back.
		transform.position = lookPosition + offset.normalized * (distance + currentZoomDistanceOffset);
		transform.LookAt (lookPosition);
	}

	IEnumerator EnableBordersDelayed (float time)
	{
		// WaitForSeconds uses scaled time, so the borders stay off while the game is paused.
		yield return new WaitForSeconds (time);
		EnableBorders (true);
	}

	void EnableBorders (bool enable)
	{
		for (int i = 0; i < aBorders.Count; i++)
		{
			aBorders [i].enabled = enable;
		}
	}
	#endregion
}
