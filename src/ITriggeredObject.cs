/*
 * Base for objects that react to up to three TriggerZone and three TriggerSwitch references. Each
 * frame it turns on when any assigned source reports triggered and turns off once none do. The
 * subclass hooks run only on those transitions, not every frame.
 */
using UnityEngine;

public abstract class ITriggeredObject : MonoBehaviour {

	public TriggerZone triggerZone_A;
	public TriggerZone triggerZone_B;
	public TriggerZone triggerZone_C;

	public TriggerSwitch triggerSwitch_A;
	public TriggerSwitch triggerSwitch_B;
	public TriggerSwitch triggerSwitch_C;

	bool triggerOn = false;

	protected abstract void OnTriggerOn ();

	protected abstract void OnTriggerOff ();

	void Start () 
	{
		// With no source assigned nothing could ever fire, so Update is switched off.
		if (!triggerZone_A && !triggerZone_B && !triggerZone_C && !triggerSwitch_A && !triggerSwitch_B && !triggerSwitch_C) {
			enabled = false;
		}		
	}

	void Update () 
	{
		if (!triggerOn) {
			if ((triggerZone_A && triggerZone_A.zoneTriggered) || 
				(triggerZone_B && triggerZone_B.zoneTriggered) || 
				(triggerZone_C && triggerZone_C.zoneTriggered) ||
				(triggerSwitch_A && triggerSwitch_A.switchTriggered) ||
				(triggerSwitch_B && triggerSwitch_B.switchTriggered) ||
				(triggerSwitch_C && triggerSwitch_C.switchTriggered)) {

				triggerOn = true;
				OnTriggerOn ();
			}
		}

		if (triggerOn) {
			// An unassigned source counts as off, so all six must be off or missing before
			// OnTriggerOff runs.
			if (!triggerZone_A || !triggerZone_A.zoneTriggered) {
				if (!triggerZone_B || !triggerZone_B.zoneTriggered) {
					if (!triggerZone_C || !triggerZone_C.zoneTriggered) {
						if (!triggerSwitch_A || !triggerSwitch_A.switchTriggered) {
							if (!triggerSwitch_B || !triggerSwitch_B.switchTriggered) {
								if (!triggerSwitch_C || !triggerSwitch_C.switchTriggered) {
									triggerOn = false;
									OnTriggerOff ();
								}
							}
						}
					}
				}
			}

		}

	}
}
