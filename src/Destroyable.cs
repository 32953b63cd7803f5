/*
 * DestroyBlock removes the whole object, whatever both flags are.
 */
using UnityEngine;

public class Destroyable : MonoBehaviour
{
	public void DestroyBlock(bool byPlayer, bool visibly)
	{
		Destroy(gameObject);
	}
}
