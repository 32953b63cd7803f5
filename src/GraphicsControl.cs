/*
 * Switches quality presets, window size and fullscreen from number keys. Start applies the chosen
 * size windowed and raises bResetResolution, and the next Update reapplies that size with the
 * current fullscreen state. Keys are read only while no MenuManager instance exists or its current
 * screen is not NONE.
 */
using UnityEngine;

public class GraphicsControl : MonoBehaviour {
    #region public
    public bool showCursor;

    /// <summary>
    /// Indices into the project's quality levels, passed to QualitySettings.SetQualityLevel by the
    /// three quality keys.
    /// </summary>
    public int lowQualityIndex;
    public int mediumQualityIndex = 3;
    public int highQualityIndex = 5;

    public KeyCode keyQualityLow = KeyCode.Alpha1;
    public KeyCode keyQualityMedium = KeyCode.Alpha2;
    public KeyCode keyQualityHigh = KeyCode.Alpha3;
    public KeyCode keyToggleResolution = KeyCode.Alpha9;
    public KeyCode keyToggleFullscreen = KeyCode.Alpha0;

    public int lowResolutionWidth = 800;
    public int lowResolutionHeight = 450;
    public int highResolutionWidth = 1024;
    public int highResolutionHeight = 576;
    #endregion

    #region private
    /// <summary>
    /// Set whenever the next Update must reapply the chosen resolution; Start and ToggleFullScreen
    /// raise it, and Update clears it after one application.
    /// </summary>
    private bool bResetResolution = true;
    /// <summary>
    /// Chooses the high or low size pair; toggled by keyToggleResolution.
    /// </summary>
    private bool bHighResolution = true;
    #endregion

    #region private methods
    #region Start
    void Start() {
        if( bHighResolution ) {
            Screen.SetResolution( highResolutionWidth, highResolutionHeight, false );
        } else {
            Screen.SetResolution( lowResolutionWidth, lowResolutionHeight, false );
        }

        bResetResolution = true;

        Cursor.visible = showCursor;
    }
    #endregion
    #region Update
    void Update() {
        if( bResetResolution ) {
            if( bHighResolution ) {
                Screen.SetResolution( highResolutionWidth, highResolutionHeight, Screen.fullScreen );
            } else {
                Screen.SetResolution( lowResolutionWidth, lowResolutionHeight, Screen.fullScreen );
            }

            bResetResolution = false;
        }

        // Only one key is acted on per frame: the else-if chain checks low, medium, high,
        // resolution, then fullscreen, so the first pressed key in that order wins.
        if( !MenuManager.instance || MenuManager.instance.currentScreen != (int)MenuActions.MENUSCREEN.NONE ) {
            if( Input.GetKeyDown( keyQualityLow ) ) {
                // Skips the call, and its log line, when that level is already active; the second
                // argument lets expensive changes be applied too.
                if( QualitySettings.GetQualityLevel() != lowQualityIndex ) {
                    Debug.Log( "GraphicsControl: set low quality" );
                    QualitySettings.SetQualityLevel( lowQualityIndex, true );
                }

            } else if( Input.GetKeyDown( keyQualityMedium ) ) {
                if( QualitySettings.GetQualityLevel() != mediumQualityIndex ) {
                    Debug.Log( "GraphicsControl: set medium quality" );
                    QualitySettings.SetQualityLevel( mediumQualityIndex, true );
                }

            } else if( Input.GetKeyDown( keyQualityHigh ) ) {
                if( QualitySettings.GetQualityLevel() != highQualityIndex ) {
                    Debug.Log( "GraphicsControl: set high quality" );
                    QualitySettings.SetQualityLevel( highQualityIndex, true );
                }

            } else if( Input.GetKeyDown( keyToggleResolution ) ) {
                bHighResolution = !bHighResolution;

                if( bHighResolution ) {
                    Debug.Log( "GraphicsControl: set high resolution" );
                    Screen.SetResolution( highResolutionWidth, highResolutionHeight, Screen.fullScreen );
                } else {
                    Debug.Log( "GraphicsControl: set low resolution" );
                    Screen.SetResolution( lowResolutionWidth, lowResolutionHeight, Screen.fullScreen );
                }

            } else if( Input.GetKeyDown( keyToggleFullscreen ) ) {
                Debug.Log( "GraphicsControl: toggle fullscreen" );
                ToggleFullScreen();
            }
        }
    }
    #endregion
    #region ToggleFullScreen
    void ToggleFullScreen() {
        if( Screen.fullScreen ) {
            // Leaving fullscreen sets a windowed half of the low size, 400x225 by default; the
            // raised flag has the next Update reapply the chosen size.
            Screen.SetResolution( lowResolutionWidth / 2, lowResolutionHeight / 2, false );
            bResetResolution = true;
        } else {
            // Entering fullscreen only flips the flag and keeps the current size.
            Screen.fullScreen = !Screen.fullScreen;
        }
    }
    #endregion
    #endregion
}
