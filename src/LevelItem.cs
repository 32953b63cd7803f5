/*
 * Holds a scene and name pair as inspector data, both empty by default.
 */
using UnityEngine;

public class LevelItem : MonoBehaviour
{
	public string scene = string.Empty;
	public string name = string.Empty;
	
}  
