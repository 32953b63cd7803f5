/*
 * Holds a continue number on an object; no behaviour of its own.
 */
using UnityEngine;

public class Continue : MonoBehaviour
{
	public int continueNumber = 0;
}
