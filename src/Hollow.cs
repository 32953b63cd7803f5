/*
 * Fades this renderer's materials to a partial alpha while at least one Player-tagged collider is
 * inside its trigger, and back to opaque when none are. Trigger events keep playerCount, Update
 * starts the fade coroutine that matches the count, and each coroutine sets hollow on its first
 * step so Update does not restart it every frame.
 */
using UnityEngine;
using System.Collections;

public class Hollow : MonoBehaviour {
    #region public
    public bool hollow;
    public int playerCount;
    public float alpha = 0.5f;
    private float currentAlpha = 1.0f;
    #endregion

    #region private methods
    #region Start
    // Use this for initialization
    void Start() {
        // nothing
    }
    #endregion
    #region Update
    // Update is called once per frame
    void Update() {
        if( playerCount > 0 && !hollow ) {
            // Coroutines are started by name so the opposite fade can be stopped by name before
            // the new one runs; both share currentAlpha, so a reversed fade continues from where
            // the other stopped.
            StopCoroutine( "SetSolid" );
            StartCoroutine( "SetHollow" );
        } else if( playerCount == 0 && hollow ) {
            StopCoroutine( "SetHollow" );
            StartCoroutine( "SetSolid" );
        }
    }
    #endregion
    #region SetHollow
    IEnumerator SetHollow() {
        hollow = true;
        while( currentAlpha > alpha ) {
            // Alpha moves by one per second, so going from 1.0 to the default 0.5 takes half a
            // second.
            currentAlpha = Mathf.Max( alpha, currentAlpha - Time.deltaTime );

            for( int i = 0; i < GetComponent<Renderer>().materials.Length; i++ ) {
                GetComponent<Renderer>().materials[i].shader = Shader.Find( "Transparent/Diffuse" );
                GetComponent<Renderer>().materials[i].color = new Color( 1.0f, 1.0f, 1.0f, currentAlpha );
            }

            yield return null;
        }

        yield return null;
    }
    #endregion
    #region SetSolid
    IEnumerator SetSolid() {
        hollow = false;
        while( currentAlpha < 1.0f ) {
            currentAlpha = Mathf.Min( 1.0f, currentAlpha + Time.deltaTime );

            for( int i = 0; i < GetComponent<Renderer>().materials.Length; i++ ) {
                GetComponent<Renderer>().materials[i].shader = Shader.Find( "Transparent/Diffuse" );
                GetComponent<Renderer>().materials[i].color = new Color( 1.0f, 1.0f, 1.0f, currentAlpha );
            }

            yield return null;
        }

        // Once fully opaque, the materials go back to the Diffuse shader.
        for( int i = 0; i < GetComponent<Renderer>().materials.Length; i++ ) {
            GetComponent<Renderer>().materials[i].shader = Shader.Find( "Diffuse" );
            GetComponent<Renderer>().materials[i].color = new Color( 1.0f, 1.0f, 1.0f, 1.0f );
        }

        yield return null;
    }
    #endregion
    #region OnTriggerEnter
    void OnTriggerEnter( Collider collider ) {
        if( collider.CompareTag( "Player" ) ) {
            playerCount++;
        }
    }
    #endregion
    #region OnTriggerExit
    void OnTriggerExit( Collider collider ) {
        if( collider.CompareTag( "Player" ) ) {
            // Floored at zero so an exit without a matching enter cannot make the count negative.
            playerCount = Mathf.Max( playerCount - 1, 0 );
        }
    }
    #endregion
    #endregion
}
