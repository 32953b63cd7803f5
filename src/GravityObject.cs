/*
 * Keeps an object's current gravity frame (power plus right, up and forward axes) and updates it
 * from the gravity zones whose triggers it overlaps. Entering a zone makes it active; leaving one
 * falls back to the first zone still in the list, or to the GravityZone defaults when none remain.
 * Static zones are evaluated once on enter or exit, other zones on each call to
 * UpdateGravitySystem with the object's position.
 */
using UnityEngine;
using System.Collections;

public class GravityObject : MonoBehaviour {
    #region public
    public GravityZone gravityZone;
    public float gravityPower = GravityZone.defaultGravityPower;
    public Vector3 rightDirection = GravityZone.defaultRightDirection;
    public Vector3 upDirection = GravityZone.defaultUpDirection;
    public Vector3 forwardDirection = GravityZone.defaultForwardDirection;
    #endregion

    #region private
    private ArrayList aGravityZones = new ArrayList();
    #endregion

    #region private methods
    #region UpdateGravitySystem
    public bool UpdateGravitySystem( Vector3 position ) {
        // Returns false without touching the frame when disabled, outside any zone, or in a
        // SINGLE_STATIC zone, whose frame was already set on entry.
        if( !enabled || !gravityZone || gravityZone.gravityType == GravityZone.DIRECTION_TYPE.SINGLE_STATIC )
            return false;

        return gravityZone.UpdateGravitySystem( position, ref gravityPower, ref rightDirection, ref upDirection, ref forwardDirection );
    }
    #endregion
    #region OnTriggerEnter
    void OnTriggerEnter( Collider other ) {
        if( !enabled )
            return;

        GravityZone zone = other.GetComponent<GravityZone>();

        if( !zone )
            return;

        bool bAlreadyAdded = false;

        // Adds the zone only if absent, so the list holds each zone once even if OnTriggerEnter
        // fires twice for it.
        for( int i = 0; i < aGravityZones.Count; i++ ) {
            GravityZone aux = (GravityZone)aGravityZones[i];
            if( aux == zone ) {
                bAlreadyAdded = true;
            }
        }

        if( !bAlreadyAdded )
            aGravityZones.Add( zone );

        // The most recently entered zone becomes active even if it was already listed.
        gravityZone = zone;

        if( gravityZone.gravityType == GravityZone.DIRECTION_TYPE.SINGLE_STATIC )
            gravityZone.UpdateGravitySystem( Vector3.zero, ref gravityPower, ref rightDirection, ref upDirection, ref forwardDirection );
    }
    #endregion
    #region OnTriggerExit
    void OnTriggerExit( Collider other ) {
        if( !enabled )
            return;

        GravityZone zone = other.GetComponent<GravityZone>();

        if( !zone )
            return;

        for( int i = 0; i < aGravityZones.Count; ++i ) {
            GravityZone aux = (GravityZone)aGravityZones[i];
            if( aux == zone ) {
                aGravityZones.RemoveAt( i );
                break;
            }
        }

        // set the first remaining zone or reset if none is left
        if( aGravityZones.Count > 0 ) {
            // Falls back to the earliest-added remaining zone, not to the previously active one.
            gravityZone = (GravityZone)aGravityZones[0];

            if( gravityZone.gravityType == GravityZone.DIRECTION_TYPE.SINGLE_STATIC )
                gravityZone.UpdateGravitySystem( Vector3.zero, ref gravityPower, ref rightDirection, ref upDirection, ref forwardDirection );
        } else {
            gravityZone = null;

            gravityPower = GravityZone.defaultGravityPower;
            rightDirection = GravityZone.defaultRightDirection;
            upDirection = GravityZone.defaultUpDirection;
            forwardDirection = GravityZone.defaultForwardDirection;
        }
    }
    #endregion
    #region Start
    void Start() {
        aGravityZones = new ArrayList();
    }
    #endregion
    #endregion
}
