using UnityEngine;

public class HUD : MonoBehaviour {
    // Use this for initialization
    void Start() {
        // nothing
    }

    // Update is called once per frame
    void Update() {
        // nothing
    }
}
