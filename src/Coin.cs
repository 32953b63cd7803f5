/*
 * Marks an object as a coin; no behaviour of its own.
 */
using UnityEngine;

public class Coin : MonoBehaviour
{
}
