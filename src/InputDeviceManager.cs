/*
 * Unity singleton that collects the InputDevice components found under this object as predefined
 * keyboard and gamepad layouts, and builds keyboard and gamepad input slots and per-player device
 * groups from them. Awake fixes the slot and player counts, then Init sorts the layouts, creates
 * the container objects and player groups, and points every slot at the first predefined layout.
 * Each slot's layout link is turned into a live copy of a layout under the keyboard or gamepad
 * group. Players hold links to slots, and their groups contain further copies of those slot
 * instances. So a layout change rebuilds the slot group first and then every player group. Queries
 * read either the two slot groups, the slot instance lists or the player groups.
 */
using UnityEngine;
using System.Collections.Generic;




public class InputDeviceManager : MonoBehaviour {

    /// <summary>
    /// Records which layout a keyboard or gamepad slot uses. The rebuild methods match on
    /// layoutName and then overwrite inputType, layoutType and layoutIndex from whatever layout
    /// matched, so the name decides the result and the other fields follow it.
    /// </summary>
    public class CLayoutLink {
        public INPUT_TYPE inputType;
        public LAYOUT_TYPE layoutType;
        public int layoutIndex;
        public string layoutName = string.Empty;

        public CLayoutLink( INPUT_TYPE inputType, LAYOUT_TYPE layoutType, int layoutIndex, string layoutName) {
            this.inputType = inputType;
            this.layoutType = layoutType;
            this.layoutIndex = layoutIndex;
            this.layoutName = layoutName;
        }
    }

    /// <summary>
    /// One entry in a player's device list. It names a slot by type and by its position in the
    /// keyboard or gamepad instance list, not a layout.
    /// </summary>
    public class CInputLink {
        public INPUT_TYPE inputType;
        public int inputIndex;

        public CInputLink(INPUT_TYPE inputType, int inputIndex) {
            this.inputType = inputType;
            this.inputIndex = inputIndex;
        }
    }




    /// <summary>
    /// Slot kind used by this manager's public API. It is a separate enum from
    /// InputDevice.INPUT_TYPE, which Init reads to sort the layouts.
    /// </summary>
    public enum INPUT_TYPE {
        KEYBOARD,
        GAMEPAD,
    }

    /// <summary>
    /// Says which list a layoutIndex refers to: the predefined layouts found in Init, or the custom
    /// layout list.
    /// </summary>
    public enum LAYOUT_TYPE {
        PREDEFINED,
        CUSTOM,
    }




    //
    // non static members
    //
    private InputDeviceGroup keyboardInputDeviceGroup;
    /// <summary>
    /// Parent object whose children are the live gamepad slot instances, one per slot in slot
    /// order. The keyboard group above works the same way for keyboard slots. The untargeted and
    /// per-slot queries read these two groups.
    /// </summary>
    private InputDeviceGroup gamepadInputDeviceGroup;


    /// <summary>
    /// Assigned in Awake, so it is only usable after this component has woken. A later Awake on
    /// another copy replaces the reference.
    /// </summary>
    public static InputDeviceManager instance; // singleton
    
    // Maximum number of players
    public int maxNumberOfPlayers = 2;
    /// <summary>
    /// Inspector values. Awake copies them into the private counts below, and those counts drive
    /// every loop and bounds check afterwards.
    /// </summary>
    public int maxNumberOfKeyboardInputs = 2;
    public int maxNumberOfGamepadInputs = 4;


    // Actual number of players
    private int numberOfPlayers = 2;
    private int numberOfKeyboardInputs = 2;
    private int numberOfGamepadInputs = 4;


    /// <summary>
    /// One link per slot. Index i here corresponds to index i in the matching instance list,
    /// because the rebuild walks the links in order and appends one instance for each.
    /// </summary>
    private List<CLayoutLink> aKeyboardInputDeviceLayoutLinks = new List<CLayoutLink>();
    private List<CLayoutLink> aGamepadInputDeviceLayoutLinks = new List<CLayoutLink>();


    private List<InputDevice> aKeyboardInputDevices = new List<InputDevice>(); // List of input devices, interface between input managing an actual concurrent inputs.
    private List<InputDevice> aGamepadInputDevices = new List<InputDevice>(); // List of inputs devices, interface between input managing and actual concurrent inputs.
    private List<InputDeviceGroup> aPlayerInputDeviceGroups = new List<InputDeviceGroup>(); // List of input device groups, which are the input interfaces for each player.
    private List<List<CInputLink>> aPlayerInputDeviceLists = new List<List<CInputLink>>(); // 2D list in which each row contains link indices to the actual inputs. One row for each player.



    /// <summary>
    /// Filled once in Init from the components found under this object. A predefined layoutIndex is
    /// a position in these lists.
    /// </summary>
    private List<InputDevice> aPredefinedKeyboardLayouts = new List<InputDevice>();
    private List<InputDevice> aPredefinedGamepadLayouts = new List<InputDevice>();

    private List<InputDevice> aCustomKeyboardLayouts = new List<InputDevice>();
    private List<InputDevice> aCustomGamepadLayouts = new List<InputDevice>();


    //
    // accessors
    //
    public int NumberOfPlayers {get {return numberOfPlayers;}}
    public int NumberOfKeyboardInputs { get { return numberOfKeyboardInputs; } }
    public int NumberOfGamepadInputs { get { return numberOfGamepadInputs; } }
    /// <summary>
    /// Counts of the layout lists, which give the valid layoutIndex range for AssignLayout and
    /// GetLayoutName: 0 to count - 1.
    /// </summary>
    public int NumberOfPredefinedKeyboardLayouts { get { return aPredefinedKeyboardLayouts.Count; } }
    public int NumberOfPredefinedGamepadLayouts { get { return aPredefinedGamepadLayouts.Count; } }
    public int NumberOfCustomKeyboardLayouts { get { return aCustomKeyboardLayouts.Count; } }
    public int NumberOfCustomGamepadLayouts { get { return aCustomGamepadLayouts.Count; } }





    /// <summary>
    /// Set the counts before calling Init, because Init sizes the player groups and the slot link
    /// lists from them.
    /// </summary>
    private void Awake() {
        instance = this;
        DontDestroyOnLoad(gameObject);

        numberOfPlayers = maxNumberOfPlayers;
        numberOfKeyboardInputs = maxNumberOfKeyboardInputs;
        numberOfGamepadInputs = maxNumberOfGamepadInputs;

        Init();
    }





    //
    // members
    //
    private void Init() {
        // Get available predefined layouts
        InputDevice[] aPredefinedInputDevices = GetComponentsInChildren<InputDevice>();
        // GetComponentsInChildren runs before any container objects exist, so it sees only the
        // layout devices already placed under this object. Each found device is then moved under
        // one of these containers.
        GameObject predefinedKeyboardLayoutsGO = new GameObject();
        predefinedKeyboardLayoutsGO.name = "Predefined Keyboard Layouts";
        predefinedKeyboardLayoutsGO.transform.parent = transform;
        GameObject predefinedGamepadLayoutsGO = new GameObject();
        predefinedGamepadLayoutsGO.name = "Predefined Gamepad Layouts";
        predefinedGamepadLayoutsGO.transform.parent = transform;

        for (int i = 0; i < aPredefinedInputDevices.Length; ++i) {
            Debug.Log("InputDeviceManager: Start(): add input device: " + aPredefinedInputDevices[i]);

            // Any device whose own type is not KEYBOARD is treated as a gamepad layout.
            if (aPredefinedInputDevices[i].eInputType == InputDevice.INPUT_TYPE.KEYBOARD) {
                aPredefinedKeyboardLayouts.Add(aPredefinedInputDevices[i]);
                aPredefinedInputDevices[i].transform.parent = predefinedKeyboardLayoutsGO.transform;
            }
            else {
                aPredefinedGamepadLayouts.Add(aPredefinedInputDevices[i]);
                aPredefinedInputDevices[i].transform.parent = predefinedGamepadLayoutsGO.transform;
            }
        }


        // Create containers for custom input device layouts
        GameObject customKeyboardLayoutsGO = new GameObject();
        customKeyboardLayoutsGO.name = "Custom Keyboard Layouts";
        customKeyboardLayoutsGO.transform.parent = transform;

        GameObject customGamepadLayoutsGO = new GameObject();
        customGamepadLayoutsGO.name = "Custom Gamepad Layouts";
        customGamepadLayoutsGO.transform.parent = transform;


        // Create player input device group objects and links to actual inputs
        for (int i = 0; i < numberOfPlayers; ++i) {
            GameObject playerInputDeviceGroupGO = new GameObject();
            playerInputDeviceGroupGO.name = "Player " + i;
            playerInputDeviceGroupGO.transform.parent = transform;
            playerInputDeviceGroupGO.AddComponent<InputDeviceGroup>();
            InputDeviceGroup playerInputDeviceGroup = playerInputDeviceGroupGO.GetComponent<InputDeviceGroup>();
            aPlayerInputDeviceGroups.Add(playerInputDeviceGroup);
            aPlayerInputDeviceLists.Add(new List<CInputLink>());
        }


        // Assign default input devices              

        for (int i = 0; i < numberOfKeyboardInputs; ++i) {
            string name = string.Empty;

            if (aPredefinedKeyboardLayouts.Count > 0) {
                name = aPredefinedKeyboardLayouts[0].name;
            }

            aKeyboardInputDeviceLayoutLinks.Add(new CLayoutLink(INPUT_TYPE.KEYBOARD, LAYOUT_TYPE.PREDEFINED, 0, name));
        }
        
        for (int i = 0; i < numberOfGamepadInputs; ++i) {
            string name = string.Empty;

            if (aPredefinedGamepadLayouts.Count > 0) {
                name = aPredefinedGamepadLayouts[0].name;
            }

            aGamepadInputDeviceLayoutLinks.Add(new CLayoutLink(INPUT_TYPE.GAMEPAD, LAYOUT_TYPE.PREDEFINED, 0, name));
        }
        
        
        // The keyboard group must exist before UpdateKeyboardInputGroup, which clears and fills
        // its children. The gamepad group below follows the same order.
        GameObject keyboardInputsGO = new GameObject();
        keyboardInputsGO.name = "Keyboard Inputs";
        keyboardInputsGO.transform.parent = transform;
        keyboardInputsGO.AddComponent<InputDeviceGroup>();
        keyboardInputDeviceGroup = keyboardInputsGO.GetComponent<InputDeviceGroup>();
        UpdateKeyboardInputGroup();



        GameObject gamepadInputsGO = new GameObject();
        gamepadInputsGO.name = "Gamepad Inputs";
        gamepadInputsGO.transform.parent = transform;
        gamepadInputsGO.AddComponent<InputDeviceGroup>();
        gamepadInputDeviceGroup = gamepadInputsGO.GetComponent<InputDeviceGroup>();
        UpdateGamepadInputGroup();
    }
    
    

    //
    // members
    //
    private void ClearKeyboardInputGroup() {
        // Destroy only takes effect at the end of the frame, so each child is also detached right
        // away. That makes GetChild(0) reach the next child on the following pass and keeps the
        // old objects out of Reinit. The count is read once, before the loop starts. For example,
        // with 3 children the loop runs 3 times, and each time it takes whatever child is first.
        for (int i = keyboardInputDeviceGroup.transform.childCount, j = 0; j < i; ++j) {
            Destroy(keyboardInputDeviceGroup.transform.GetChild(0).gameObject);
            keyboardInputDeviceGroup.transform.GetChild(0).transform.parent = null;
        }

        // The list held the objects just destroyed. AddInputsToKeyboardInputGroup refills it in
        // slot order.
        aKeyboardInputDevices.Clear();
    }

    private void ClearGamepadInputGroup() {
        for (int i = gamepadInputDeviceGroup.transform.childCount, j = 0; j < i; ++j) {
            Destroy(gamepadInputDeviceGroup.transform.GetChild(0).gameObject);
            gamepadInputDeviceGroup.transform.GetChild(0).transform.parent = null;
        }

        aGamepadInputDevices.Clear();
    }

    /// <summary>
    /// For each keyboard slot, finds a layout with the slot's link name. Predefined layouts are
    /// searched first, then custom ones, and the first match wins. The match is copied with
    /// Instantiate, and the copy is given the layout's name back, since Instantiate adds a clone
    /// suffix. The link's type and index are then rewritten to the matching position. For example,
    /// if the name matches predefined entry 2, layoutIndex becomes 2 even if the link said
    /// otherwise.
    /// </summary>
    private void AddInputsToKeyboardInputGroup() {
        for (int i = 0; i < numberOfKeyboardInputs; ++i) {
            InputDevice inputDevice = null;

            for (int j = 0; j < aPredefinedKeyboardLayouts.Count; ++j) {
                string layoutName = aPredefinedKeyboardLayouts[j].name;

                if (aKeyboardInputDeviceLayoutLinks[i].layoutName == layoutName) {
                    inputDevice = Instantiate(aPredefinedKeyboardLayouts[j]);
                    inputDevice.gameObject.name = aPredefinedKeyboardLayouts[j].gameObject.name;
                    aKeyboardInputDeviceLayoutLinks[i].inputType = INPUT_TYPE.KEYBOARD;
                    aKeyboardInputDeviceLayoutLinks[i].layoutType = LAYOUT_TYPE.PREDEFINED;
                    aKeyboardInputDeviceLayoutLinks[i].layoutIndex = j;
                    break;
                }
            }

            if (!inputDevice) {
                for (int j = 0; j < aCustomKeyboardLayouts.Count; ++j) {
                    string layoutName = aCustomKeyboardLayouts[j].name;

                    if (aKeyboardInputDeviceLayoutLinks[i].layoutName == layoutName) {
                        inputDevice = Instantiate(aCustomKeyboardLayouts[j]);
                        inputDevice.gameObject.name = aCustomKeyboardLayouts[j].gameObject.name;
                        aKeyboardInputDeviceLayoutLinks[i].inputType = INPUT_TYPE.KEYBOARD;
                        aKeyboardInputDeviceLayoutLinks[i].layoutType = LAYOUT_TYPE.CUSTOM;
                        aKeyboardInputDeviceLayoutLinks[i].layoutIndex = j;
                        break;
                    }
                }
            }
                        
            // No layout has this name, so the slot gets an empty InputDevice. Its link is reset to
            // an empty name and predefined index 0, so later lookups report that state.
            if (!inputDevice) {
                inputDevice = new GameObject("InputDevice").AddComponent<InputDevice>();

                aKeyboardInputDeviceLayoutLinks[i].layoutName = string.Empty;
                aKeyboardInputDeviceLayoutLinks[i].inputType = INPUT_TYPE.KEYBOARD;
                aKeyboardInputDeviceLayoutLinks[i].layoutType = LAYOUT_TYPE.PREDEFINED;
                aKeyboardInputDeviceLayoutLinks[i].layoutIndex = 0;
            }

            if (inputDevice) {
                inputDevice.transform.parent = keyboardInputDeviceGroup.transform;
            }

            // Always appends, so the list keeps exactly one entry per slot and slot indices stay
            // aligned with the link list.
            aKeyboardInputDevices.Add(inputDevice);
        }
    }

    /// <summary>
    /// Same name-based resolution as the keyboard version, applied to the gamepad slots and gamepad
    /// layout lists.
    /// </summary>
    private void AddInputsToGamepadInputGroup() {
        for (int i = 0; i < numberOfGamepadInputs; ++i) {            
            InputDevice inputDevice = null;

            for (int j = 0; j < aPredefinedGamepadLayouts.Count; ++j) {
                string layoutName = aPredefinedGamepadLayouts[j].name;

                if (aGamepadInputDeviceLayoutLinks[i].layoutName == layoutName) {
                    inputDevice = Instantiate(aPredefinedGamepadLayouts[j]);
                    inputDevice.gameObject.name = aPredefinedGamepadLayouts[j].gameObject.name;
                    aGamepadInputDeviceLayoutLinks[i].inputType = INPUT_TYPE.GAMEPAD;
                    aGamepadInputDeviceLayoutLinks[i].layoutType = LAYOUT_TYPE.PREDEFINED;
                    aGamepadInputDeviceLayoutLinks[i].layoutIndex = j;
                    break;
                }
            }

            if (!inputDevice) {
                for (int j = 0; j < aCustomGamepadLayouts.Count; ++j) {
                    string layoutName = aCustomGamepadLayouts[j].name;

                    if (aGamepadInputDeviceLayoutLinks[i].layoutName == layoutName) {
                        inputDevice = Instantiate(aCustomGamepadLayouts[j]);
                        inputDevice.gameObject.name = aCustomGamepadLayouts[j].gameObject.name;
                        aGamepadInputDeviceLayoutLinks[i].inputType = INPUT_TYPE.GAMEPAD;
                        aGamepadInputDeviceLayoutLinks[i].layoutType = LAYOUT_TYPE.CUSTOM;
                        aGamepadInputDeviceLayoutLinks[i].layoutIndex = j;
                        break;
                    }
                }
            }
                        
            if (!inputDevice) {
                inputDevice = new GameObject("InputDevice").AddComponent<InputDevice>();
                
                aGamepadInputDeviceLayoutLinks[i].layoutName = string.Empty;
                aGamepadInputDeviceLayoutLinks[i].inputType = INPUT_TYPE.GAMEPAD;
                aGamepadInputDeviceLayoutLinks[i].layoutType = LAYOUT_TYPE.PREDEFINED;
                aGamepadInputDeviceLayoutLinks[i].layoutIndex = 0;
            }

            if (inputDevice) {
                inputDevice.transform.parent = gamepadInputDeviceGroup.transform;
                
                // Important: Set gamepad for the joystick buttons
                inputDevice.SetGamepadNumber(i + 1);
            }
            
            aGamepadInputDevices.Add(inputDevice);
        }
    }

    /// <summary>
    /// The order matters. The old instances are removed, new ones are built from the links, and
    /// then the group is reinitialized over its new children.
    /// </summary>
    private void UpdateKeyboardInputGroup() {
        ClearKeyboardInputGroup();
        AddInputsToKeyboardInputGroup();
        keyboardInputDeviceGroup.Reinit();
    }

    private void UpdateGamepadInputGroup() {
        ClearGamepadInputGroup();
        AddInputsToGamepadInputGroup();
        gamepadInputDeviceGroup.Reinit();
    }

    /// <summary>
    /// Uses the same detach-after-Destroy loop as the slot groups, so the player group's child list
    /// empties within this frame.
    /// </summary>
    private void ClearPlayerInputGroup(int playerIndex) {
        InputDeviceGroup playerInputDeviceGroup = aPlayerInputDeviceGroups[playerIndex];

        for (int i = playerInputDeviceGroup.transform.childCount, j = 0; j < i; ++j) {
            Destroy(playerInputDeviceGroup.transform.GetChild(0).gameObject);
            playerInputDeviceGroup.transform.GetChild(0).transform.parent = null;
        }
    }

    /// <summary>
    /// Needed after any slot rebuild. Player groups hold their own copies of slot instances, so
    /// without this they would keep copies of the previous layouts.
    /// </summary>
    private void UpdateAllPlayerInputGroups() {
        for (int i = 0; i < numberOfPlayers; ++i) {     
            UpdatePlayerInputGroup(i);
        }
    }

    /// <summary>
    /// Rebuilds one player's group by cloning the current slot instance for each link, in list
    /// order. It indexes the slot lists directly, so every link must already be in range.
    /// AddPlayerInput checks this when links are added.
    /// </summary>
    private void UpdatePlayerInputGroup(int playerIndex) {
        // Inicializar input device grouping
        ClearPlayerInputGroup(playerIndex);

        // Rellenar nuevo player input device grouping.
        InputDeviceGroup playerInputDeviceGroup = aPlayerInputDeviceGroups[playerIndex];
        List<CInputLink> playerInputDeviceList = aPlayerInputDeviceLists[playerIndex];

        for (int i = 0; i < playerInputDeviceList.Count; ++i) {
            InputDevice inputDevice = null;

            if (playerInputDeviceList[i].inputType == INPUT_TYPE.KEYBOARD) {                
                // The copy keeps the slot instance's name, which is the layout name, because
                // Instantiate would otherwise add a clone suffix.
                inputDevice = Instantiate(aKeyboardInputDevices[playerInputDeviceList[i].inputIndex]);
                inputDevice.gameObject.name = aKeyboardInputDevices[playerInputDeviceList[i].inputIndex].gameObject.name;
            }
            else {                
                inputDevice = Instantiate(aGamepadInputDevices[playerInputDeviceList[i].inputIndex]);
                inputDevice.gameObject.name = aGamepadInputDevices[playerInputDeviceList[i].inputIndex].gameObject.name;
            }

            inputDevice.transform.parent = playerInputDeviceGroup.transform;
        }

        // Actualizar player input device grouping
        playerInputDeviceGroup.Reinit();
    }

    /// <summary>
    /// Empties the player's device copies and link list. Returns false and changes nothing for a
    /// player index outside 0 to NumberOfPlayers - 1.
    /// </summary>
    public bool ClearPlayerInputs(int playerIndex) {
        if (playerIndex < 0 || playerIndex > numberOfPlayers - 1) {
            Debug.Log("ERROR: InputDeviceManager: ClearPlayerInputs(): playerIndex not available: " + playerIndex);
            return false;
        }

        // Re-inicializar player input device grouping
        ClearPlayerInputGroup(playerIndex);
        aPlayerInputDeviceLists[playerIndex].Clear();
        return true;
    }

    /// <summary>
    /// Reads the index-th link in the player's list. On failure it returns false with the outputs
    /// left at KEYBOARD and 0, so callers must check the result before using them.
    /// </summary>
    public bool GetPlayerInput(int playerIndex, int index, out INPUT_TYPE inputType, out int inputIndex) {
        // Default output
        inputType = INPUT_TYPE.KEYBOARD;
        inputIndex = 0;

        if (playerIndex < 0 || playerIndex > numberOfPlayers - 1) {
            Debug.Log("ERROR: InputDeviceManager: GetPlayerInput(): playerIndex not available: " + playerIndex);
            return false;
        }

        List<CInputLink> aPlayerInputDeviceList = aPlayerInputDeviceLists[playerIndex];

        if (index < 0 || index > aPlayerInputDeviceList.Count - 1) {
            Debug.Log("ERROR: InputDeviceManager: GetPlayerInput(): index not available: " + index);
            return false;
        }

        inputType = aPlayerInputDeviceList[index].inputType;
        inputIndex = aPlayerInputDeviceList[index].inputIndex;
        return true;
    }

    /// <summary>
    /// Adds the current layout of the linked slot. For example, if player 0's link is (GAMEPAD, 1),
    /// the layout type and index come from gamepad slot link 1. This reflects the values after the
    /// last rebuild.
    /// </summary>
    public bool GetPlayerInput(int playerIndex, int index, out INPUT_TYPE inputType, out int inputIndex, out LAYOUT_TYPE layoutType, out int layoutIndex) {
        bool res = GetPlayerInput(playerIndex, index, out inputType, out inputIndex);

        if(res == false) {
            layoutType = LAYOUT_TYPE.PREDEFINED;
            layoutIndex = 0;
            return false;
        }

        if (inputType == INPUT_TYPE.KEYBOARD) {
            layoutType = aKeyboardInputDeviceLayoutLinks[inputIndex].layoutType;
            layoutIndex = aKeyboardInputDeviceLayoutLinks[inputIndex].layoutIndex;
        }
        else {
            layoutType = aGamepadInputDeviceLayoutLinks[inputIndex].layoutType;
            layoutIndex = aGamepadInputDeviceLayoutLinks[inputIndex].layoutIndex;
        }

        return true;
    }

    /// <summary>
    /// Validates the player and the slot index against the current slot counts, then adds the link.
    /// If the same type and index are already linked, nothing is added, but the group is still
    /// rebuilt and the result is true.
    /// </summary>
    public bool AddPlayerInput(int playerIndex, INPUT_TYPE inputType, int inputIndex) {
        if (playerIndex < 0 || playerIndex > numberOfPlayers - 1) {
            Debug.Log("ERROR: InputDeviceManager: AddPlayerInput(): playerIndex not available: " + playerIndex);
            return false;
        }

        if (inputType == INPUT_TYPE.KEYBOARD) {
            if(inputIndex < 0 || inputIndex > numberOfKeyboardInputs - 1) {
                Debug.Log("ERROR: InputDeviceManager: AddPlayerInput(): no valid keyboard with inputIndex available: " + inputIndex);
                return false;
            }
        }
        else {
            if(inputIndex < 0 || inputIndex > numberOfGamepadInputs - 1) {
                Debug.Log("ERROR: InputDeviceManager: AddPlayerInput(): no valid gamepad with this index available: " + inputIndex);
                return false;
            }
        }

        // Add player input device
        

        List<CInputLink> playerInputDeviceList = aPlayerInputDeviceLists[playerIndex];

        bool alreadyInList = false;

        for (int i = 0; i < playerInputDeviceList.Count; ++i) {
            if (playerInputDeviceList[i].inputType == inputType && playerInputDeviceList[i].inputIndex == inputIndex) {
                alreadyInList = true;
                break;
            }
        }

        if (alreadyInList == false) {
            playerInputDeviceList.Add(new CInputLink(inputType, inputIndex));
        }
              

        // Update player input device grouping
        UpdatePlayerInputGroup(playerIndex);
        return true;
    }


    /// <summary>
    /// Dispatches to one of the four specific assign methods. Any non-keyboard type goes to the
    /// gamepad methods, and any non-predefined layout type goes to the custom ones.
    /// </summary>
    public bool AssignLayout(INPUT_TYPE inputType, int inputIndex, LAYOUT_TYPE layoutType, int layoutIndex) {
        if (inputType == INPUT_TYPE.KEYBOARD) {
            if (layoutType == LAYOUT_TYPE.PREDEFINED) {
                return AssignPredefinedLayoutKeyboard(inputIndex, layoutIndex);
            }
            else {
                return AssignCustomLayoutKeyboard(inputIndex, layoutIndex);
            }
        }
        else {
            if (layoutType == LAYOUT_TYPE.PREDEFINED) {
                return AssignPredefinedLayoutGamepad(inputIndex, layoutIndex);
            }
            else {
                return AssignCustomLayoutGamepad(inputIndex, layoutIndex);
            }
        }
    }

    /// <summary>
    /// Replaces the slot's link with one carrying the chosen layout's name, then rebuilds the
    /// keyboard slots and every player group. The rebuild matches by name, so if an earlier
    /// predefined layout shares that name, the slot ends up on that earlier index.
    /// </summary>
    public bool AssignPredefinedLayoutKeyboard(int keyboardIndex, int keyboardLayoutIndex) {
        if (keyboardIndex < 0 || keyboardIndex > numberOfKeyboardInputs - 1) {
            Debug.Log("ERROR: InputDeviceManager: AssignPredefinedLayoutKeyboard(): keyboardIndex not available: " + keyboardIndex);
            return false;
        }

        if (keyboardLayoutIndex < 0 || keyboardLayoutIndex > aPredefinedKeyboardLayouts.Count - 1) {
            Debug.Log("ERROR: InputDeviceManager: AssignPredefinedLayoutKeyboard(): keyboardLayoutIndex not available: " + keyboardLayoutIndex);
            return false;
        }

        // Update/refresh input device
        string layoutName = aPredefinedKeyboardLayouts[keyboardLayoutIndex].name;
        aKeyboardInputDeviceLayoutLinks[keyboardIndex] = new CLayoutLink(INPUT_TYPE.KEYBOARD, LAYOUT_TYPE.PREDEFINED, keyboardLayoutIndex, layoutName);
        UpdateKeyboardInputGroup();
        UpdateAllPlayerInputGroups();
        return true;
    }

    /// <summary>
    /// Same as the predefined keyboard version, but the name comes from the custom list. During the
    /// rebuild a predefined layout with the same name is found first and takes priority.
    /// </summary>
    public bool AssignCustomLayoutKeyboard(int keyboardIndex, int keyboardLayoutIndex) {
        if (keyboardIndex < 0 || keyboardIndex > numberOfKeyboardInputs - 1) {
            Debug.Log("ERROR: InputDeviceManager: AssignCustomLayoutKeyboard(): keyboardIndex not available: " + keyboardIndex);
            return false;
        }

        if (keyboardLayoutIndex < 0 || keyboardLayoutIndex > aCustomKeyboardLayouts.Count - 1) {
            Debug.Log("ERROR: InputDeviceManager: AssignCustomLayoutKeyboard(): keyboardLayoutIndex not available: " + keyboardLayoutIndex);
            return false;
        }

        // Update/refresh input device
        string layoutName = aCustomKeyboardLayouts[keyboardLayoutIndex].name;
        aKeyboardInputDeviceLayoutLinks[keyboardIndex] = new CLayoutLink(INPUT_TYPE.KEYBOARD, LAYOUT_TYPE.CUSTOM, keyboardLayoutIndex, layoutName);
        UpdateKeyboardInputGroup();
        UpdateAllPlayerInputGroups();
        return true;
    }

    /// <summary>
    /// Gamepad version of the predefined assignment. It rebuilds the gamepad slots, which also
    /// renumbers their controllers, and then all player groups.
    /// </summary>
    public bool AssignPredefinedLayoutGamepad(int gamepadIndex, int gamepadLayoutIndex) {
        if (gamepadIndex < 0 || gamepadIndex > numberOfGamepadInputs - 1) {
            Debug.Log("ERROR: InputDeviceManager: AssignPredfinedLayoutGamepad(): gamepadIndex not available: " + gamepadIndex);
            return false;
        }

        if (gamepadLayoutIndex < 0 || gamepadLayoutIndex > aPredefinedGamepadLayouts.Count - 1) {
            Debug.Log("ERROR: InputDeviceManager: AssignPredfinedLayoutGamepad(): gamepadLayoutIndex not available: " + gamepadLayoutIndex);
            return false;
        }

        // Update/refresh input device
        string layoutName = aPredefinedGamepadLayouts[gamepadLayoutIndex].name;
        aGamepadInputDeviceLayoutLinks[gamepadIndex] = new CLayoutLink(INPUT_TYPE.GAMEPAD, LAYOUT_TYPE.PREDEFINED, gamepadLayoutIndex, layoutName);
        UpdateGamepadInputGroup();
        UpdateAllPlayerInputGroups();
        return true;
    }

    /// <summary>
    /// Gamepad version of the custom assignment. The same name rules apply: a predefined gamepad
    /// layout with the same name wins during the rebuild.
    /// </summary>
    public bool AssignCustomLayoutGamepad(int gamepadIndex, int gamepadLayoutIndex) {
        if (gamepadIndex < 0 || gamepadIndex > numberOfGamepadInputs - 1) {
            Debug.Log("ERROR: InputDeviceManager: AssignCustomLayoutGamepad(): gamepadIndex not available: " + gamepadIndex);
            return false;
        }

        if (gamepadLayoutIndex < 0 || gamepadLayoutIndex > aCustomGamepadLayouts.Count - 1) {
            Debug.Log("ERROR: InputDeviceManager: AssignCustomLayoutGamepad(): gamepadLayoutIndex not available: " + gamepadLayoutIndex);
            return false;
        }

        // Update/refresh input device
        string layoutName = aCustomGamepadLayouts[gamepadLayoutIndex].name;
        aGamepadInputDeviceLayoutLinks[gamepadIndex] = new CLayoutLink(INPUT_TYPE.GAMEPAD, LAYOUT_TYPE.CUSTOM, gamepadLayoutIndex, layoutName);
        UpdateGamepadInputGroup();
        UpdateAllPlayerInputGroups();
        return true;
    }



    /// <summary>
    /// Dispatches like AssignLayout. An out-of-range index logs an error and returns an empty
    /// string instead of failing.
    /// </summary>
    public string GetLayoutName(INPUT_TYPE inputType, LAYOUT_TYPE layoutType, int layoutIndex) {
        if (inputType == INPUT_TYPE.KEYBOARD) {
            if (layoutType == LAYOUT_TYPE.PREDEFINED) {
                return GetPredefinedKeyboardLayoutName(layoutIndex);
            }
            else {
                return GetCustomKeyboardLayoutName(layoutIndex);
            }
        }
        else {
            if (layoutType == LAYOUT_TYPE.PREDEFINED) {
                return GetPredefinedGamepadLayoutName(layoutIndex);
            }
            else {
                return GetCustomGamepadLayoutName(layoutIndex);
            }
        }
    }

    /// <summary>
    /// Returns the layout object's name, which is also the key that slot links match on during a
    /// rebuild.
    /// </summary>
    public string GetPredefinedKeyboardLayoutName(int keyboardLayoutIndex) {
        if (keyboardLayoutIndex < 0 || keyboardLayoutIndex > aPredefinedKeyboardLayouts.Count - 1) {
            Debug.Log("ERROR: InputDeviceManager: GetPredefinedKeyboardLayoutName(): keyboardLayoutIndex not available: " + keyboardLayoutIndex);
            return string.Empty;
        }

        return aPredefinedKeyboardLayouts[keyboardLayoutIndex].name;
    }

    public string GetCustomKeyboardLayoutName(int keyboardLayoutIndex) {
        if (keyboardLayoutIndex < 0 || keyboardLayoutIndex > aCustomKeyboardLayouts.Count - 1) {
            Debug.Log("ERROR: InputDeviceManager: GetCustomKeyboardLayoutName(): keyboardLayoutIndex not available: " + keyboardLayoutIndex);
            return string.Empty;
        }

        return aCustomKeyboardLayouts[keyboardLayoutIndex].name;
    }

    public string GetPredefinedGamepadLayoutName(int gamepadLayoutIndex) {
        if (gamepadLayoutIndex < 0 || gamepadLayoutIndex > aPredefinedGamepadLayouts.Count - 1) {
            Debug.Log("ERROR: InputDeviceManager: GetPredefinedGamepadLayoutName(): gamepadLayoutIndex not available: " + gamepadLayoutIndex);
            return string.Empty;
        }

        return aPredefinedGamepadLayouts[gamepadLayoutIndex].name;
    }

    public string GetCustomGamepadLayoutName(int gamepadLayoutIndex) {
        if (gamepadLayoutIndex < 0 || gamepadLayoutIndex > aCustomGamepadLayouts.Count - 1) {
            Debug.Log("ERROR: InputDeviceManager: GetCustomGamepadLayoutName(): gamepadLayoutIndex not available: " + gamepadLayoutIndex);
            return string.Empty;
        }

        return aCustomGamepadLayouts[gamepadLayoutIndex].name;
    }

    

    void Update() {
    }





    public bool GetAnyButtonDownKeyboad(out string buttonName) {
        buttonName = string.Empty;
        return true;
    }

    public bool GetAnyButtonDownGamepad(int gamepadIndex, out int buttonIndex) {
        buttonIndex = 0;

        if (gamepadIndex < 0 || gamepadIndex > numberOfGamepadInputs - 1) {
            Debug.Log("ERROR: InputDeviceManager: GetAnyButtonDownGamepad(): gamepadIndex not available: " + gamepadIndex);
            return false;
        }

        return true;
    }

    public bool GetAnyButtonDownGamepad(out int gamepadIndex, out int buttonIndex) {
        gamepadIndex = 1;
        buttonIndex = 0;
        return true;
    }

    public bool SetButtonCustomKeyboad(int customKeyboardLayoutIndex, string id, int buttonIndex) {
        return true;
    }

    public bool SetButtonCustomGamepad(int customGamepadLayoutIndex, string id, int buttonIndex) {
        return true;
    }

    /// <summary>
    /// Passes the slot index through to the keyboard or gamepad group, whose children were added in
    /// slot order.
    /// </summary>
    public bool GetButtonDown(string id, INPUT_TYPE inputType, int inputIndex) {
        if(inputType == INPUT_TYPE.KEYBOARD) {
            return keyboardInputDeviceGroup.GetButtonDown(id, inputIndex);
        }
        else { 
            return gamepadInputDeviceGroup.GetButtonDown(id, inputIndex);
        }
    }

    /// <summary>
    /// True if either slot group reports the button, without saying which slot.
    /// </summary>
    public bool GetButtonDown(string id) {
        return keyboardInputDeviceGroup.GetButtonDown(id) || gamepadInputDeviceGroup.GetButtonDown(id);
    }
    
    /// <summary>
    /// Checks the keyboard slots first and then the gamepads, and stops at the first hit. So if
    /// keyboard 1 and gamepad 0 both press, the result is (KEYBOARD, 1). The reported index is a
    /// slot position that can be passed to AddPlayerInput.
    /// </summary>
    public bool GetButtonDown(string id, out INPUT_TYPE inputType, out int inputIndex) {
        for (int i = 0; i < aKeyboardInputDevices.Count; ++i) {
            if (aKeyboardInputDevices[i].GetButtonDown(id)) {
                inputType = INPUT_TYPE.KEYBOARD;
                inputIndex = i;
                return true;
            }
        }


        for (int i = 0; i < aGamepadInputDevices.Count; ++i) {
            if (aGamepadInputDevices[i].GetButtonDown(id)) {
                inputType = INPUT_TYPE.GAMEPAD;
                inputIndex = i;
                return true;
            }
        }


        inputType = INPUT_TYPE.KEYBOARD;
        inputIndex = 0;
        return false;
    }

    /// <summary>
    /// Like the overload above, but also returns which button id the first pressing slot reported.
    /// If nothing is pressed, the outputs are reset to an empty id, KEYBOARD and 0.
    /// </summary>
    public bool GetButtonDown(out string id, out INPUT_TYPE inputType, out int inputIndex) {
        for (int i = 0; i < aKeyboardInputDevices.Count; ++i) {
            if (aKeyboardInputDevices[i].GetButtonDown(out id)) {
                inputType = INPUT_TYPE.KEYBOARD;
                inputIndex = i;
                return true;
            }
        }


        for (int i = 0; i < aGamepadInputDevices.Count; ++i) {
            if (aGamepadInputDevices[i].GetButtonDown(out id)) {
                inputType = INPUT_TYPE.GAMEPAD;
                inputIndex = i;
                return true;
            }
        }

        
        id = string.Empty;
        inputType = INPUT_TYPE.KEYBOARD;
        inputIndex = 0;
        return false;
    }

    /// <summary>
    /// Adds the keyboard and gamepad readings and clamps the sum. For example, 1.0 + 0.5 gives 1.5,
    /// which is clamped to 1.0, while -1.0 + 0.6 gives -0.4. Opposite inputs therefore cancel out.
    /// </summary>
    public float GetAxis(string id) {
        float val = 0f;

        // Keyboard
        val += keyboardInputDeviceGroup.GetAxis(id);

        // Gamepad Axis
        val += gamepadInputDeviceGroup.GetAxis(id);

        // Clamp value
        val = Mathf.Clamp(val, -1.0f, 1.0f);

        return val;
    }

    /// <summary>
    /// Reads one slot through its type group, with no combining or clamping here.
    /// </summary>
    public float GetAxis(string id, INPUT_TYPE inputType, int inputIndex) {
        if(inputType == INPUT_TYPE.KEYBOARD) {
            return keyboardInputDeviceGroup.GetAxis(id, inputIndex);
        }
        else {
            return gamepadInputDeviceGroup.GetAxis(id, inputIndex);
        }
    }
    
    /// <summary>
    /// There is no range check, so playerIndex must be in 0 to NumberOfPlayers - 1, or the List
    /// indexer throws.
    /// </summary>
    public bool GetButtonDownPlayer(string id, int playerIndex) {
        return aPlayerInputDeviceGroups[playerIndex].GetButtonDown(id);
    }

    /// <summary>
    /// True as soon as any player's group reports the button. Players are checked in order.
    /// </summary>
    public bool GetButtonDownPlayer(string id) {
        for(int i = 0; i < aPlayerInputDeviceGroups.Count; ++i) {
            InputDeviceGroup group = aPlayerInputDeviceGroups[i];

            if(group.GetButtonDown(id)) {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Collects every player whose group reports the button, in ascending order. The list is always
    /// created, and is empty when the result is false.
    /// </summary>
    public bool GetButtonDownPlayer(string id, out List<int> aPlayerIndices) {
        bool res = false;
        aPlayerIndices = new List<int>();
        
        for (int i = 0; i < aPlayerInputDeviceGroups.Count; ++i) {
            InputDeviceGroup group = aPlayerInputDeviceGroups[i];

            if (group.GetButtonDown(id)) {
                res = true;
                aPlayerIndices.Add(i);
            }
        }

        return res;
    }

    /// <summary>
    /// Returns the first player, in index order, whose group reports any button, along with the id.
    /// The device index the group outputs is not passed on.
    /// </summary>
    public bool GetButtonDownPlayer(out string id, out int playerIndex) {
        id = string.Empty;
        playerIndex = 0;

        for (int i = 0; i < aPlayerInputDeviceGroups.Count; ++i) {
            int index = 0;

            InputDeviceGroup group = aPlayerInputDeviceGroups[i];

            if (group.GetButtonDown(out id, out index)) {
                playerIndex = i;
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Uses the group's GetButton check rather than GetButtonDown. It has the same unchecked index
    /// precondition as GetButtonDownPlayer.
    /// </summary>
    public bool GetButtonPlayer(string id, int playerIndex) {
        return aPlayerInputDeviceGroups[playerIndex].GetButton(id);
    }

    public bool GetButtonPlayer(string id) {
        for (int i = 0; i < aPlayerInputDeviceGroups.Count; ++i) {
            InputDeviceGroup group = aPlayerInputDeviceGroups[i];

            if (group.GetButton(id)) {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Same collection as the GetButtonDownPlayer list overload, but uses GetButton.
    /// </summary>
    public bool GetButtonPlayer(string id, out List<int> aPlayerIndices) {
        bool res = false;
        aPlayerIndices = new List<int>();

        for (int i = 0; i < aPlayerInputDeviceGroups.Count; ++i) {
            InputDeviceGroup group = aPlayerInputDeviceGroups[i];

            if (group.GetButton(id)) {
                res = true;
                aPlayerIndices.Add(i);
            }
        }

        return res;
    }

    /// <summary>
    /// Returns the first player, in index order, whose group's GetButton reports a button. The
    /// group's device index is dropped.
    /// </summary>
    public bool GetButtonPlayer(out string id, out int playerIndex) {
        id = string.Empty;
        playerIndex = 0;

        for (int i = 0; i < aPlayerInputDeviceGroups.Count; ++i) {
            int index = 0;

            InputDeviceGroup group = aPlayerInputDeviceGroups[i];

            if (group.GetButton(out id, out index)) {
                playerIndex = i;
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// One player's axis as the group returns it. Unlike the combined overload below, it is not
    /// clamped here.
    /// </summary>
    public float GetAxisPlayer(string id, int playerIndex) {
        return aPlayerInputDeviceGroups[playerIndex].GetAxis(id);
    }

    /// <summary>
    /// Sums every player's axis and clamps the total. For example, two players at 0.7 give 1.4,
    /// clamped to 1.0, and 0.7 with -0.7 give 0.
    /// </summary>
    public float GetAxisPlayer(string id) {
        float res = 0f;

        for (int i = 0; i < aPlayerInputDeviceGroups.Count; ++i) {
            InputDeviceGroup group = aPlayerInputDeviceGroups[i];
            res += group.GetAxis(id);
        }

        res = Mathf.Clamp(res, -1.0f, 1.0f);

        return res;
    }
}
