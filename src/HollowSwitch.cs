/*
 * Switches an object between solid and see-through: hollow makes its materials transparent at
 * alpha and disables its box, sphere and capsule colliders, and solid restores the opaque Diffuse
 * shader and re-enables them. Start caches the colliders, then applies startHollow, or disables
 * the component when it has none.
 */
using UnityEngine;

public class HollowSwitch : MonoBehaviour {
    #region public
    public bool startHollow;
    #endregion

    #region private
    private BoxCollider boxCollider;
    private SphereCollider sphereCollider;
    private CapsuleCollider capsuleCollider;
    #endregion

    #region private parameters
    /// <summary>
    /// Opacity used while hollow; 0.5 means half transparent.
    /// </summary>
    public float alpha = 0.5f;
    #endregion

    #region private methods
    #region SetHollow
    public bool SetHollow( bool hollow ) {
        // Returns false when no collider is cached, which is also the case if called before Start
        // has run.
        if( !boxCollider && !sphereCollider && !capsuleCollider )
            return false;

        if( hollow ) {
            // Every material gets the Transparent/Diffuse shader and a white colour with this
            // alpha, replacing any previous tint.
            for( int i = 0; i < GetComponent<Renderer>().materials.Length; i++ ) {
                GetComponent<Renderer>().materials[i].shader = Shader.Find( "Transparent/Diffuse" );
                GetComponent<Renderer>().materials[i].color = new Color( 1.0f, 1.0f, 1.0f, alpha );
            }

            if( boxCollider ) {
                boxCollider.enabled = false;
            }

            if( sphereCollider ) {
                sphereCollider.enabled = false;
            }

            if( capsuleCollider ) {
                capsuleCollider.enabled = false;
            }
        } else {
            for( int i = 0; i < GetComponent<Renderer>().materials.Length; i++ ) {
                GetComponent<Renderer>().materials[i].shader = Shader.Find( "Diffuse" );
                GetComponent<Renderer>().materials[i].color = new Color( 1.0f, 1.0f, 1.0f, 1.0f );
            }

            if( boxCollider ) {
                boxCollider.enabled = true;
            }

            if( sphereCollider ) {
                sphereCollider.enabled = true;
            }

            if( capsuleCollider ) {
                capsuleCollider.enabled = true;
            }
        }

        return true;
    }
    #endregion
    #region Start
    // Use this for initialization
    void Start() {
        boxCollider = GetComponent<BoxCollider>();
        sphereCollider = GetComponent<SphereCollider>();
        capsuleCollider = GetComponent<CapsuleCollider>();

        if( !boxCollider && !sphereCollider && !capsuleCollider ) {
            enabled = false;
        } else {
            SetHollow( startHollow );
        }
    }
    #endregion
    #endregion
}
