/*
 * Forwards the configured level event to the LevelManager singleton when a Player-tagged collider
 * enters this trigger. If no manager exists at Start, the component disables itself.
 */
using UnityEngine;

public class LevelEventTrigger : MonoBehaviour 
{
    public LevelManager.LEVELEVENT eGameEvent;

    LevelManager levelManager;

    void Start()
    {
        levelManager = LevelManager.instance;
        if (!levelManager)
        {
            Debug.Log("ERROR: LevelEventTrigger: Start(): no LevelManager found!");
            this.enabled = false;
        }
    }

    void OnTriggerEnter(Collider collider)
    {
        if (enabled && collider.CompareTag("Player"))
        {
            levelManager.EventTriggered(eGameEvent, collider);
        }
    }

}  
