/*
 * Maps logical ids to keyboard keys or gamepad buttons and axes, and answers held,
 * pressed-this-frame and axis queries for one device. The serialized aButtons and aAxis lists may
 * hold several entries per id; Reinit, run on Awake, groups them by id into mapButtons and
 * mapAxis, which every query reads, so Reinit must run again after the lists change. Keyboard
 * queries pass an entry's button string to Input as a key name, while gamepad queries build
 * joystick names from gamepadNumber.
 */
using UnityEngine;
using System.Collections.Generic;

public class InputDevice : MonoBehaviour {
    #region public
    public InputDevice.INPUT_TYPE eInputType;
    /// <summary>
    /// Joystick number built into input names; for buttons, 0 selects the unnumbered form that
    /// Unity matches against any joystick.
    /// </summary>
    public int gamepadNumber;
    public string name = string.Empty;

    [HideInInspector]
    public List<CButton> aButtons = new List<CButton>( 1 );

    /// <summary>
    /// One binding: id is the logical name shared by entries, and button is a key name on keyboard
    /// or the button number text on gamepad.
    /// </summary>
    [System.Serializable]
    public class CButton {
        public string id;
        public string button;
    }

    [HideInInspector]
    public List<CAxis> aAxis = new List<CAxis>( 1 );

    /// <summary>
    /// One axis binding: gamepads read the axis by number, keyboards combine the bottonNegative and
    /// bottonPositive keys into -1, 0 or 1, and invert flips the sign.
    /// </summary>
    [System.Serializable]
    public class CAxis {
        public string id;
        public int axis;
        public string bottonNegative;
        public string bottonPositive;
        public bool invert;
    }

    [HideInInspector]
    public Dictionary<string, List<CButton>> mapButtons = new Dictionary<string, List<CButton>>();
    [HideInInspector]
    public Dictionary<string, List<CAxis>> mapAxis = new Dictionary<string, List<CAxis>>();
    #endregion

    #region public enums
    [System.Serializable]
    public enum INPUT_TYPE {
        KEYBOARD,
        GAMEPAD
    }
    #endregion

    #region private methods
    #region Awake
    void Awake() {
        Reinit();
    }
    #endregion
    #region Reinit
    /// <summary>
    /// Clears and rebuilds both maps in list order, so each id's entries keep their relative order,
    /// which the list indices used by the name builders rely on.
    /// </summary>
    public void Reinit() {
        mapButtons.Clear();
        for( int i = 0; i < aButtons.Count; i++ ) {
            List<CButton> buttonList;

            if( !mapButtons.TryGetValue( aButtons[i].id, out buttonList ) ) {
                buttonList = new List<CButton>();
                mapButtons.Add( aButtons[i].id, buttonList );
            }

            buttonList.Add( aButtons[i] );
        }

        mapAxis.Clear();
        for( int i = 0; i < aAxis.Count; i++ ) {
            List<CAxis> axisList;

            if( !mapAxis.TryGetValue( aAxis[i].id, out axisList ) ) {
                axisList = new List<CAxis>();
                mapAxis.Add( aAxis[i].id, axisList );
            }

            axisList.Add( aAxis[i] );
        }
    }
    #endregion
    #region SetGamepadNumber
    public void SetGamepadNumber( int number ) {
        gamepadNumber = number;
    }
    #endregion
    #region GetButton
    /// <summary>
    /// Returns the first id, in aButtons order, with any of its buttons held; an id with several
    /// entries is visited once per entry, but the first hit returns. id stays empty when nothing is
    /// held.
    /// </summary>
    public bool GetButton( out string id ) {
        id = string.Empty;
        if( eInputType == INPUT_TYPE.GAMEPAD ) {
            for( int i = 0; i < aButtons.Count; i++ ) {
                for( int j = 0; j < mapButtons[aButtons[i].id].Count; j++ ) {
                    if( Input.GetKey( buildGamePadButtonName( aButtons[i].id, j ) ) ) {
                        id = aButtons[i].id;
                        return true;
                    }
                }
            }
        } else {
            for( int i = 0; i < aButtons.Count; i++ ) {
                for( int j = 0; j < mapButtons[aButtons[i].id].Count; j++ ) {
                    if( Input.GetKey( mapButtons[aButtons[i].id][j].button ) ) {
                        id = aButtons[i].id;
                        return true;
                    }
                }
            }
        }

        return false;
    }
    /// <summary>
    /// Returns true if any button mapped to the id is held
    /// </summary>
    public bool GetButton( string id ) {
        // The catch turns a missing id, which throws KeyNotFoundException from the map, or an
        // input name Input rejects, into a logged false.
        try {
            if( eInputType == INPUT_TYPE.GAMEPAD ) {
                for( int i = 0; i < mapButtons[id].Count; i++ ) {
                    if( Input.GetKey( buildGamePadButtonName( id, i ) ) ) {
                        return true;
                    }
                }

                return false;
            } else {
                for( int i = 0; i < mapButtons[id].Count; i++ ) {
                    if( Input.GetKey( mapButtons[id][i].button ) ) {
                        return true;
                    }
                }

                return false;
            }
        } catch( System.Exception ex ) {
            Debug.Log( "EXCEPTION: InputDevice: " + ex.Message );
            return false;
        }
    }
    #endregion
    #region GetButtonDown
    public bool GetButtonDown( out string id ) {
        id = string.Empty;
        if( eInputType == INPUT_TYPE.GAMEPAD ) {
            for( int i = 0; i < aButtons.Count; i++ ) {
                for( int j = 0; j < mapButtons[aButtons[i].id].Count; j++ ) {
                    if( Input.GetKeyDown( buildGamePadButtonName( aButtons[i].id, j ) ) ) {
                        id = aButtons[i].id;
                        return true;
                    }
                }
            }
        } else {
            for( int i = 0; i < aButtons.Count; i++ ) {
                for( int j = 0; j < mapButtons[aButtons[i].id].Count; j++ ) {
                    if( Input.GetKeyDown( mapButtons[aButtons[i].id][j].button ) ) {
                        id = aButtons[i].id;
                        return true;
                    }
                }
            }
        }

        return false;
    }
    /// <summary>
    /// Returns true if any button mapped to the id was pressed this frame
    /// </summary>
    public bool GetButtonDown( string id ) {
        try {
            if( eInputType == INPUT_TYPE.GAMEPAD ) {
                for( int i = 0; i < mapButtons[id].Count; i++ ) {
                    if( Input.GetKeyDown( buildGamePadButtonName( id, i ) ) ) {
                        return true;
                    }
                }

                return false;
            } else {
                for( int i = 0; i < mapButtons[id].Count; i++ ) {
                    if( Input.GetKeyDown( mapButtons[id][i].button ) ) {
                        return true;
                    }
                }

                return false;
            }
        } catch( System.Exception ex ) {
            Debug.Log( "EXCEPTION: InputDevice: " + ex.Message );
            return false;
        }
    }
    #endregion
    #region GetAxis
    /// <summary>
    /// Missing ids or axis names not defined in the input settings end in the catch and yield 0.
    /// </summary>
    public float GetAxis( string id ) {
        try {
            if( eInputType == INPUT_TYPE.GAMEPAD ) {
                float val = 0;

                // Gamepad entries are summed, each negated when inverted, then clamped: 0.7 and
                // 0.6 give 1.3, returned as 1.
                for( int i = 0; i < mapAxis[id].Count; i++ ) {
                    val += mapAxis[id][i].invert ? -Input.GetAxis( buildGamePadAxisName( id, i ) ) : Input.GetAxis( buildGamePadAxisName( id, i ) );
                }

                val = Mathf.Clamp( val, -1.0f, 1.0f );

                return val;
            } else {
                float val = 0;

                // Each keyboard entry gives -1 for its negative key alone, +1 for its positive key
                // alone and 0 for both or neither, swapped when invert is set. Holding the
                // positive keys of two entries gives 2, returned as 1, and the negative of one
                // with the positive of the other gives 0.
                for( int i = 0; i < mapAxis[id].Count; i++ ) {
                    if( Input.GetKey( mapAxis[id][i].bottonNegative ) ) {
                        val += Input.GetKey( mapAxis[id][i].bottonPositive ) ? 0 : ( mapAxis[id][i].invert ? 1 : -1 );
                    } else {
                        val += Input.GetKey( mapAxis[id][i].bottonPositive ) ? ( mapAxis[id][i].invert ? -1 : 1 ) : 0;
                    }
                }

                val = Mathf.Clamp( val, -1.0f, 1.0f );

                return val;
            }
        } catch( System.Exception ex ) {
            Debug.Log( "EXCEPTION: InputDevice: " + ex.Message );
            return 0;
        }
    }
    #endregion

    #region buildGamePadButtonName
    /// <summary>
    /// Builds "joystick N button B" from gamepadNumber and the entry's button text, or "joystick
    /// button B" when gamepadNumber is 0 or less.
    /// </summary>
    string buildGamePadButtonName( string id, int listIndex ) {
        if( gamepadNumber > 0 ) {
            return "joystick " + gamepadNumber + " button " + mapButtons[id][listIndex].button;
        } else {
            return "joystick button " + mapButtons[id][listIndex].button;
        }
    }
    #endregion
    #region buildGamePadAxisName
    /// <summary>
    /// Unlike buttons, the number is always included, so gamepadNumber 0 gives "joystick 0 axis A";
    /// if no axis of that name exists in the input settings, Input.GetAxis throws and GetAxis
    /// catches it.
    /// </summary>
    string buildGamePadAxisName( string id, int listIndex ) {
        return "joystick " + gamepadNumber + " axis " + mapAxis[id][listIndex].axis;
    }
    #endregion
    #region buildMouseButtonName
    string buildMouseButtonName( string id, int listIndex ) {
        return "mouse " + mapButtons[id][listIndex].button;
    }
    #endregion
    #region buildMouseAxisName
    string buildMouseAxisName( string id, int listIndex ) {
        return "mouse axis " + mapAxis[id][listIndex].axis;
    }
    #endregion

    #region Update
    void Update() {
        //nothing
    }
    #endregion
    #endregion
}
