using UnityEngine;

public class Movable : MonoBehaviour {
	// Use this for initialization
	void Start () {
		
	}
	
	// Update is called once per frame
	void Update () {
		
	}

    // LateUpdate is called after all Update functions have been called
    void LateUpdate()
    {

    }
}
