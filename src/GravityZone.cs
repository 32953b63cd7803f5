/*
 * Computes a gravity frame for a position and writes it into the caller's power and axis fields
 * through ref parameters. SIDES points up away from a box of sidesSize around the zone; ELLIPSOID
 * and TOWARDS_CENTER point up away from the zone's centre, then rebuild right and forward
 * perpendicular to it; every other type copies the axes of gravityTransform, or of the zone
 * itself.
 */
using UnityEngine;

public class GravityZone : MonoBehaviour {
    #region public
    public bool bInverse;
    public DIRECTION_TYPE gravityType;
    public POWER_TYPE powerType;
    public Transform gravityTransform;
    public Vector3 sidesSize = Vector3.zero;
    #endregion

    #region static
    public enum DIRECTION_TYPE {
        SINGLE_STATIC,
        SINGLE_DYNAMIC,
        TOWARDS_CENTER,
        TOWARDS_GROUND,
        ELLIPSOID,
        SIDES
    }
    public enum POWER_TYPE {
        CONSTANT,
        LINEAR,
        QUADRATIC
    }

    public static float defaultGravityPower = 128.0f;
    public static Vector3 defaultRightDirection = Vector3.right;
    public static Vector3 defaultUpDirection = Vector3.up;
    public static Vector3 defaultForwardDirection = Vector3.forward;
    #endregion

    #region private methods
    #region Start
    void Start() {
        // nothing
    }
    #endregion
    #region UpdateGravitySystem
    public bool UpdateGravitySystem( Vector3 position, ref float gravityPower, ref Vector3 rightDirection, ref Vector3 upDirection, ref Vector3 forwardDirection ) {
        if( gravityType == DIRECTION_TYPE.SIDES ) {
            // The offset is expressed along the zone's own axes, and each component is shrunk by
            // half the box size or zeroed inside it, so up points away from the box's nearest
            // face, edge or corner. Example: sidesSize.x 4 and xPower 3 give 1, while xPower -1
            // gives 0.
            Vector3 normal = position - transform.position;
            float xPower = Vector3.Dot( normal, transform.right );
            float yPower = Vector3.Dot( normal, transform.up );
            float zPower = Vector3.Dot( normal, transform.forward );

            if( Mathf.Abs( xPower ) < sidesSize.x / 2 ) {
                upDirection.x = 0;
            } else if( xPower > 0 ) {
                upDirection.x = xPower - sidesSize.x / 2;
            } else {
                upDirection.x = xPower + sidesSize.x / 2;
            }

            if( Mathf.Abs( yPower ) < sidesSize.y / 2 ) {
                upDirection.y = 0;
            } else if( yPower > 0 ) {
                upDirection.y = yPower - sidesSize.y / 2;
            } else {
                upDirection.y = yPower + sidesSize.y / 2;
            }

            if( Mathf.Abs( zPower ) < sidesSize.z / 2 ) {
                upDirection.z = 0;
            } else if( zPower > 0 ) {
                upDirection.z = zPower - sidesSize.z / 2;
            } else {
                upDirection.z = zPower + sidesSize.z / 2;
            }

            // Only up changes in this branch; power, right and forward keep their incoming values,
            // and bInverse is not applied. Inside the box on all three axes the sum is zero, and
            // normalized then yields a zero vector.
            upDirection = ( transform.right * upDirection.x + transform.up * upDirection.y + transform.forward * upDirection.z ).normalized;

        } else if( gravityType == DIRECTION_TYPE.ELLIPSOID || gravityType == DIRECTION_TYPE.TOWARDS_CENTER ) {
            if( gravityType == DIRECTION_TYPE.ELLIPSOID ) {
                // Dividing by the scale maps the offset into unit-sphere space so up follows the
                // stretched shape: scale (2,1,1) and offset (2,1,0) give (1,1,0), normalized to
                // about (0.71,0.71,0); the power of 1 leaves each quotient unchanged.
                Vector3 scale = Vector3.one;
                if( transform.parent ) {
                    scale = transform.parent.localScale;
                } else {
                    scale = transform.localScale;
                }

                upDirection.x = Mathf.Pow( ( position.x - transform.position.x ) / scale.x, 1.0f );
                upDirection.y = Mathf.Pow( ( position.y - transform.position.y ) / scale.y, 1.0f );
                upDirection.z = Mathf.Pow( ( position.z - transform.position.z ) / scale.z, 1.0f );

                upDirection = upDirection.normalized;
            } else {
                upDirection = ( position - transform.position ).normalized;
            }

            if( bInverse ) {
                upDirection = -upDirection;
            }

            gravityPower = GravityZone.defaultGravityPower;

            // Rebuilds right and forward perpendicular to the new up: whichever is less aligned
            // with up is projected onto the plane normal to up and normalized, and the other comes
            // from a cross product, which avoids projecting a nearly parallel vector to almost
            // zero. Example: up (0,0.6,0.8) with right (1,0,0) keeps right and gives forward
            // (0,-0.8,0.6).
            float scalarRight = Vector3.Dot( rightDirection, upDirection );
            float scalarForward = Vector3.Dot( forwardDirection, upDirection );

            if( Mathf.Abs( scalarRight ) < Mathf.Abs( scalarForward ) ) {
                rightDirection = rightDirection - scalarRight * upDirection;
                rightDirection = rightDirection.normalized;

                forwardDirection = Vector3.Cross( rightDirection, upDirection );
            } else {
                forwardDirection = forwardDirection - scalarForward * upDirection;
                forwardDirection = forwardDirection.normalized;

                rightDirection = Vector3.Cross( upDirection, forwardDirection );
            }
        } else {
            // SINGLE_STATIC, SINGLE_DYNAMIC and TOWARDS_GROUND all land here and use only a
            // transform's orientation, never the position; bInverse negates all three axes.
            gravityPower = GravityZone.defaultGravityPower;

            if( gravityTransform ) {
                rightDirection = gravityTransform.right * ( bInverse ? -1 : 1 );
                upDirection = gravityTransform.up * ( bInverse ? -1 : 1 );
                forwardDirection = gravityTransform.forward * ( bInverse ? -1 : 1 );
            } else {
                rightDirection = transform.right * ( bInverse ? -1 : 1 );
                upDirection = transform.up * ( bInverse ? -1 : 1 );
                forwardDirection = transform.forward * ( bInverse ? -1 : 1 );
            }
        }

        return true;
    }
    #endregion
    #endregion
}
