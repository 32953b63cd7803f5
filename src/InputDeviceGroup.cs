using UnityEngine;
using System.Collections;

public class InputDeviceGroup : MonoBehaviour {
    #region private
    private ArrayList aInputDevices = new ArrayList();
    #endregion

    #region private methods
    #region Start
    void Start() {
        Reinit();
    }
    #endregion
    #region Reinit
    public void Reinit() {
        InputDevice[] inputs = GetComponentsInChildren<InputDevice>();

        aInputDevices.Clear();
        for( int i = 0; i < inputs.Length; i++ ) {
            aInputDevices.Add( inputs[i] );
        }
    }
    #endregion
    #region GetButtonDown
    public bool GetButtonDown( string id, int index ) {
        return ( (InputDevice)aInputDevices[index] ).GetButtonDown( id );
    }

    /// <summary>
    /// Returns true if any input device is pressed
    /// </summary>
    public bool GetButtonDown( string id ) {
        bool val = false;
        for( int i = 0; i < aInputDevices.Count; i++ ) {
            InputDevice inputDevice = (InputDevice)aInputDevices[i];

            val |= inputDevice.GetButtonDown( id );
        }

        return val;
    }
    /// <summary>
    /// Returns true if any input device is pressed and the index of the input device pressed
    /// </summary>
    public bool GetButtonDown( string id, out int index ) {
        index = 0;
        for( int i = 0; i < aInputDevices.Count; i++ ) {
            InputDevice inputDevice = (InputDevice)aInputDevices[i];
            if( inputDevice.GetButtonDown( id ) ) {
                index = i;
                return true;
            }
        }

        return false;
    }
    /// <summary>
    /// Returns true if any input device is pressed and the id and the index of the input device pressed
    /// </summary>
    public bool GetButtonDown( out string id, out int index ) {
        id = string.Empty;
        index = 0;
        for( int i = 0; i < aInputDevices.Count; i++ ) {
            InputDevice inputDevice = (InputDevice)aInputDevices[i];
            if( inputDevice.GetButtonDown( out id ) ) {
                index = i;
                return true;
            }
        }

        return false;
    }
    #endregion
    #region GetButton
    public bool GetButton( string id, int index ) {
        return ( (InputDevice)aInputDevices[index] ).GetButton( id );
    }
    /// <summary>
    /// Returns true if any input device is pressed
    /// </summary>
    public bool GetButton( string id ) {
        bool val = false;
        for( int i = 0; i < aInputDevices.Count; i++ ) {
            InputDevice inputDevice = (InputDevice)aInputDevices[i];

            val |= inputDevice.GetButton( id );
        }

        return val;
    }
    /// <summary>
    /// Returns true if any input device is pressed and the index of the input device pressed
    /// </summary>
    public bool GetButton( string id, out int index ) {
        index = 0;
        for( int i = 0; i < aInputDevices.Count; i++ ) {
            InputDevice inputDevice = (InputDevice)aInputDevices[i];
            if( inputDevice.GetButton( id ) ) {
                index = i;
                return true;
            }
        }

        return false;
    }
    /// <summary>
    /// Returns true if any input device is pressed and the id and the index of the input device pressed
    /// </summary>
    public bool GetButton( out string id, out int index ) {
        id = string.Empty;
        index = 0;
        for( int i = 0; i < aInputDevices.Count; i++ ) {
            InputDevice inputDevice = (InputDevice)aInputDevices[i];
            if( inputDevice.GetButton( out id ) ) {
                index = i;
                return true;
            }
        }

        return false;
    }
    #endregion

    #region GetAxis
    public float GetAxis( string id, int index ) {
        return ( (InputDevice)aInputDevices[index] ).GetAxis( id );
    }
    /// <summary>
    /// Returns the sum of the axis of all input devices, clamped to [-1, 1]
    /// </summary>
    public float GetAxis( string id ) {
        float val = 0;
        for( int i = 0; i < aInputDevices.Count; i++ ) {
            InputDevice inputDevice = (InputDevice)aInputDevices[i];

            val += inputDevice.GetAxis( id );
        }

        val = Mathf.Clamp( val, -1.0f, 1.0f );

        return val;
    }
    #endregion
    #endregion
}
