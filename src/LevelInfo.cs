/*
 * Holds a level's name, scene and coin and crystal requirements as inspector data.
 */
using UnityEngine;


public class LevelInfo : MonoBehaviour
{
	public int coinsRequired = 0;
	public int crystalsRequired = 0;

	public string scene = "Level";
	public string name = "My Level";
	
	void Start()
	{					
		this.enabled = false;
	}


}   
