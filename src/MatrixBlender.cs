/*
 * Animates the attached camera's projection matrix toward a target over time by blending all
 * sixteen matrix entries with a smoothstep-eased, frame-by-frame coroutine. Each start call stops
 * every running blend and begins from the camera's current matrix, and isBlending stays true until
 * a blend reaches its target.
 */
using UnityEngine;
using System.Collections;

[RequireComponent(typeof(Camera))]
public class MatrixBlender : MonoBehaviour {
	
	public bool isBlending = false;

	/// <summary>
	/// Mathf.Lerp clamps time to the range 0 to 1, so values outside it return from or to.
	/// </summary>
	static public Matrix4x4 MatrixLerp(Matrix4x4 from , Matrix4x4 to , float time) 
	{
		Matrix4x4 ret = new Matrix4x4();
		for (int i = 0; i < 16; i++)
			ret[i] = Mathf.Lerp(from[i], to[i], time);

		return ret;
	}
	
	private IEnumerator LerpFromTo(Matrix4x4 src, Matrix4x4 dest, float duration)
	{
		isBlending = true;
		float startTime = Time.time;
		while (Time.time - startTime < duration)
		{
			GetComponent<Camera>().projectionMatrix = MatrixLerp(src, dest, Mathf.SmoothStep(0f, 1f, (Time.time - startTime) / duration));
			// Waits one frame per step, then sets dest exactly so that timing rounding leaves no
			// residue.
			yield return 1;
		}
		GetComponent<Camera>().projectionMatrix = dest;
		isBlending = false;
	}

	public Coroutine BlendToMatrix(Matrix4x4 targetMatrix, float duration)
	{
		StopAllCoroutines();
		return StartCoroutine(LerpFromTo(GetComponent<Camera>().projectionMatrix, targetMatrix, duration));
	}

	public Coroutine InterruptAndBlendToMatrix(Matrix4x4 targetMatrix, float duration)
	{
		StopAllCoroutines();

		//ATTN: snap camera's velocity; we're interrupting the blend,
		//so his velocity should be governed by the current state of the projection matrix.
		GetComponent<Camera>().projectionMatrix = MatrixLerp(GetComponent<Camera>().projectionMatrix, targetMatrix, Mathf.SmoothStep(0f, 1f, 0.8f));

		return StartCoroutine(LerpFromTo(GetComponent<Camera>().projectionMatrix, targetMatrix, duration * 0.2f));
	}
}
