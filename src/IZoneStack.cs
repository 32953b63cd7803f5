/*
 * Tracks the zones of type T whose trigger colliders this object is inside, keeping them in entry
 * order. It picks currentZone as the newest (LAST) or oldest (FIRST) zone and calls ZoneUpdated
 * after every enter or exit of a collider carrying T.
 */
using System.Collections;
using UnityEngine;

public abstract class IZoneStack <T> : MonoBehaviour {

	public enum PRIORITY {
		FIRST,
		LAST
	}
	public PRIORITY priority = PRIORITY.LAST;
	public T currentZone = default(T);

	ArrayList aZones = new ArrayList();

	protected abstract void ZoneUpdated ();

	void OnTriggerEnter(Collider other) {
		if (!enabled)
			return;

		T zone = other.GetComponent<T>();
		if (zone == null)
			return;

		// Re-entering a zone already listed does not add it a second time.
		bool bZoneExists = false;
		for (int i = 0; i < aZones.Count; i++) {
			T zoneTemp = (T)aZones[i];
			if (zoneTemp.Equals(zone))
				bZoneExists = true;
		}
		if (!bZoneExists) 
			aZones.Add(zone);
		if (priority == PRIORITY.LAST) {
			// On re-entry under LAST the zone becomes current even though it keeps its earlier
			// list position.
			currentZone = zone;
		} else {
			currentZone = (T)aZones[0];
		}
		ZoneUpdated();
	}

	void OnTriggerExit(Collider other) {
		if (!enabled)
			return;

		T zone = other.GetComponent<T>();
		if (zone == null)
			return;
		
		for (int i = 0; i < aZones.Count; i++) {
			T zoneTemp = (T)aZones[i];
			if (zoneTemp.Equals(zone)) {
				aZones.RemoveAt(i);
				break;
			}
		}
		
		if (aZones.Count > 0) {
			if (priority == PRIORITY.LAST) {
				currentZone = (T)aZones[aZones.Count-1];
			} else {
				currentZone = (T)aZones[0];
			}
		} else {
			// With no zones left, currentZone reverts to T's default, which is null for reference
			// types.
			currentZone = default(T);

		}
		ZoneUpdated();
		}

	protected virtual void Awake() { }
}
