/*
 * Holds one forceJump flag, true by default, and no behaviour.
 */
using UnityEngine;

public class HurtZone : MonoBehaviour {
    #region public
    public bool forceJump = true;
    #endregion
}
