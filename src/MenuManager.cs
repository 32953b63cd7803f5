/*
 * Builds a persistent menu from the object's child screens at Start and drives it from a
 * controller-style input device each frame. Start records each screen's Canvas, Animator and
 * "Panel_SubScreen" panels in parallel ArrayLists indexed by screen. Open, the close methods and
 * the two slide methods then drive those animators through their "isOpen" bool and "slideState"
 * integer. Update turns axis edges and button presses into selection moves, slider or selector
 * steps, sub-screen slides or MenuActions callbacks. The remaining public methods look up widgets
 * on a screen by name or index and set their values or text, relying on the lists Start fills.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.Events;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class MenuManager : MonoBehaviour
{
    // Public
    public bool useTouchInput = false;

    public static MenuManager instance = null;
    /// <summary>
    /// Seconds Close waits before it invokes HideCompleteMenu.
    /// </summary>
    public static float closeMenuTime = 0.5f;

    /// <summary>
    /// -1 means no screen is open; Open sets the opened index and the close methods put -1 back.
    /// </summary>
    public int currentScreen = -1; // currently active screen
    private int numScreens = 0;

    /// <summary>
    /// Parallel lists: entry i in each of the three refers to child i of this object.
    /// </summary>
    public ArrayList aScreens = new ArrayList();
    public ArrayList aCanvas = new ArrayList();
    public ArrayList aAnimators = new ArrayList();

    /// <summary>
    /// One inner ArrayList per screen, holding its Panel_SubScreen objects (or their Animators) in
    /// child order.
    /// </summary>
    public ArrayList aaSubScreens = new ArrayList();
    public ArrayList aaSubScreenAnimators = new ArrayList();

    /// <summary>
    /// Index into the open screen's sub-screen animators; numSubScreens is set by Open and may be
    /// capped below the real count.
    /// </summary>
    public int currentSubScreen = 0;
    public int numSubScreens = 0;
    /// <summary>
    /// When true, sliding wraps past either end and both arrows stay visible.
    /// </summary>
    public bool allowSubScreenCycle = true;
    /// <summary>
    /// Seconds during which Update ignores all menu input after a sub-screen slide.
    /// </summary>
    private float ignoreInputTime = 0.5f;

    /// <summary>
    /// Found by name on the screen Open last showed; null when that screen has no such image.
    /// </summary>
    public Image currentArrowLeft = null;
    public Image currentArrowRight = null;

    /// <summary>
    /// Buttons of the shown screen in GetComponentsInChildren order; selectedButton indexes this
    /// array.
    /// </summary>
    public Button[] aButtons;
    private int numButtons = 0;
    private int selectedButton = 0;
    /// <summary>
    /// Update only reacts to input while this is true.
    /// </summary>
    public bool isOpen = false;

    // Private:
    private MenuActions menuActions;

    /// <summary>
    /// Members are cast to int and sent to the animators' "slideState" parameter, so reordering
    /// them changes the values the animators receive.
    /// </summary>
    private enum SLIDE_STATE { INSIDE, OUTSIDE, SLIDE_IN_FROM_LEFT, SLIDE_IN_FROM_RIGHT, SLIDE_OUT_TO_LEFT, SLIDE_OUT_TO_RIGHT };

    /// <summary>
    /// Counted down with unscaled time, so the window still elapses while Time.timeScale is 0.
    /// </summary>
    private float timeRemainingIgnoreInput = 0f;

    /// <summary>
    /// Axis states from the previous frame, used to turn a held direction into a single press.
    /// </summary>
    private bool lastAxisUp = false;
    private bool lastAxisDown = false;
    private bool lastAxisRight = false;
    private bool lastAxisLeft = false;


    // Awake
    void Awake()
    {
        // DontDestroyOnLoad only keeps root objects alive across scene loads, so the object is
        // made a root first.
        transform.parent = null; // Detach from parent
        // Each Awake overwrites the static reference, so the most recently awakened manager is the
        // one other code reaches.
        instance = this;
        DontDestroyOnLoad(gameObject);
    }


    // Start
    void Start()
    {
        // Touch vs. No-Touch
        if (TouchInput.instance)
        {
            // Falls back to the serialized useTouchInput when no TouchInput exists.
            useTouchInput = TouchInput.instance.useTouchInput;
        }

        // The UI input module is enabled only for touch; otherwise it is disabled and Update does
        // its own navigation and clicking.
        StandaloneInputModule im = EventSystem.current.GetComponent<StandaloneInputModule>();
        if (im)
        {
            im.enabled = useTouchInput;
        }

        // Screens
        numScreens = transform.childCount - 1; // minus 1 because of UIManager!

        // The loop covers children 0 to childCount-2, leaving out the last child; with 4 children,
        // screens 0, 1 and 2 are built.
        for (int i = 0; i < numScreens; i++)
        {
            GameObject o = transform.GetChild(i).gameObject;

            aScreens.Add(o);
            aaSubScreens.Add(new ArrayList());
            aaSubScreenAnimators.Add(new ArrayList());

            // The casts and calls just below assume every screen child carries both a Canvas and
            // an Animator.
            aCanvas.Add(o.GetComponent<Canvas>());
            aAnimators.Add(o.GetComponent<Animator>());

            ((Canvas)aCanvas[i]).enabled = false;
            ((Animator)aAnimators[i]).SetBool("isOpen", false);

            // Only direct children of Panel_ScreenTransition named exactly "Panel_SubScreen"
            // become sub-screens; a screen without that panel keeps empty inner lists.
            Transform t = o.transform.Find("Panel_ScreenTransition");
            if (t)
            {
                // nSlideIns equals the index the next sub-screen gets in the inner lists, so the
                // first keeps its animator default and every later one starts OUTSIDE.
                int nSlideIns = 0;
                for (int j = 0; j < t.childCount; j++)
                {
                    GameObject s = t.GetChild(j).gameObject;
                    if (s.name == "Panel_SubScreen")
                    {
                        ((ArrayList)aaSubScreens[i]).Add(s);
                        ((ArrayList)aaSubScreenAnimators[i]).Add(s.GetComponent<Animator>());
                        // slide subscreens out, except the first one:
                        if (nSlideIns > 0)
                        {
                            ((Animator)((ArrayList)aaSubScreenAnimators[i])[nSlideIns]).SetInteger("slideState", (int)SLIDE_STATE.OUTSIDE);
                        }
                        nSlideIns++;
                    }

                }
            }
        }

        // With no screens the component disables itself, so Update and the index-based methods are
        // not used on empty lists by this object's own frame loop.
        if (numScreens < 1)
        {
            Debug.Log("ERROR: MenuManager: Start(): no screens found: " + this);
            enabled = false;
            return;
        }

        // Visual
        menuActions = MenuActions.instance;
        // The menu starts closed even though screen 0's first button is selected below.
        isOpen = false;

        // Screen 0's buttons are taken as the initial set; selectedButton is 0 at this point.
        aButtons = ((GameObject)aScreens[0]).GetComponentsInChildren<Button>();
        numButtons = aButtons.Length;
        if (numButtons > 0)
        {
            EventSystem.current.SetSelectedGameObject(aButtons[selectedButton].gameObject);
        }

        // Version
        SetLabelText(1, -1, -1, "Text_Version", Application.productName + " v" + Application.version);
    }

    // Update
    void Update()
    {
        // Menu input waits until both singletons exist.
        if (!InputManager.instance || !GameManager.instance)
        {
            return;
        }

        // Clamped at 0 so the countdown never goes negative.
        timeRemainingIgnoreInput = Mathf.Max(0f, timeRemainingIgnoreInput - Time.unscaledDeltaTime);
        if (timeRemainingIgnoreInput > 0f)
        {
            return;
        }

        // Any nonzero axis value counts as a direction; no dead zone is applied here.
        bool axisUp = InputDeviceManager.instance.GetAxis("vertical") > 0f;
        bool axisDown = InputDeviceManager.instance.GetAxis("vertical") < 0f;
        bool axisRight = InputDeviceManager.instance.GetAxis("horizontal") > 0f;
        bool axisLeft = InputDeviceManager.instance.GetAxis("horizontal") < 0f;

        bool a = InputDeviceManager.instance.GetButtonDown("jump");
        // Escape and Menu keys act as back and alt-2 only in touch mode.
        bool b = InputDeviceManager.instance.GetButtonDown("run") || (useTouchInput && (Input.GetKeyDown(KeyCode.Escape)));
        bool x = InputDeviceManager.instance.GetButtonDown("crouch");
        bool y = InputDeviceManager.instance.GetButtonDown("action") || (useTouchInput && Input.GetKeyDown(KeyCode.Menu));

        // Edge detection: e.g. holding down for three frames gives axisDownPressed true on the
        // first frame only.
        bool axisUpPressed = axisUp && !lastAxisUp;
        bool axisDownPressed = axisDown && !lastAxisDown;
        bool axisRightPressed = axisRight && !lastAxisRight;
        bool axisLeftPressed = axisLeft && !lastAxisLeft;

        // Stored even while the menu is closed, so a direction already held when a screen opens
        // does not count as a press.
        lastAxisUp = axisUp;
        lastAxisDown = axisDown;
        lastAxisRight = axisRight;
        lastAxisLeft = axisLeft;

        // At most one action per frame, chosen in the order up, down, right, left, a, b, x, y.
        if (isOpen)
        {
            if (axisUpPressed)
            {
                // Wraps at the top: with 3 buttons, moving up from 0 selects 2.
                if (numButtons > 0 && selectedButton > -1)
                {
                    AudioManager.instance.PlaySound("MenuUpDown2D");
                    selectedButton--;
                    if (selectedButton < 0)
                    {
                        selectedButton = numButtons - 1;
                    }
                }
            }
            else if (axisDownPressed)
            {
                // Wraps at the bottom: with 3 buttons, moving down from 2 selects 0.
                if (numButtons > 0 && selectedButton > -1)
                {
                    AudioManager.instance.PlaySound("MenuUpDown2D");
                    selectedButton++;
                    if (selectedButton == numButtons)
                    {
                        selectedButton = 0;
                    }
                }
            }
            else if (axisRightPressed)
            {
                // A selected button named Button_Slider steps the first Slider under the button's
                // parent by one, stopping at maxValue; Button_Selector forwards to the UISelector
                // there instead.
                if (selectedButton < numButtons && (aButtons[selectedButton].gameObject.name == "Button_Slider"))
                {
                    Slider s = aButtons[selectedButton].transform.parent.GetComponentInChildren<Slider>();
                    if (s && s.value < s.maxValue)
                    {
                        s.value++;
                    }
                }
                else if (selectedButton < numButtons && (aButtons[selectedButton].gameObject.name == "Button_Selector"))
                {
                    UISelector s = aButtons[selectedButton].transform.parent.GetComponentInChildren<UISelector>();
                    if (s)
                    {
                        s.SelectRight();
                    }
                }
                else
                {
                    // Pressing right calls SubScreenSlideLeft, which moves to the next sub-screen.
                    SubScreenSlideLeft();
                }
            }
            else if (axisLeftPressed)
            {
                if (selectedButton < numButtons && (aButtons[selectedButton].gameObject.name == "Button_Slider"))
                {
                    Slider s = aButtons[selectedButton].transform.parent.GetComponentInChildren<Slider>();
                    if (s && s.value > s.minValue)
                    {
                        s.value--;
                    }
                }
                else if (selectedButton < numButtons && (aButtons[selectedButton].gameObject.name == "Button_Selector"))
                {
                    UISelector s = aButtons[selectedButton].transform.parent.GetComponentInChildren<UISelector>();
                    if (s)
                    {
                        s.SelectLeft();
                    }
                }
                else
                {
                    // Pressing left calls SubScreenSlideRight, which moves to the previous
                    // sub-screen.
                    SubScreenSlideRight();
                }
            }
            else if (a)
            {
                if (numButtons > 0 && selectedButton > -1)
                {
                    // Click listeners are invoked directly, since the input module may be
                    // disabled.
                    aButtons[selectedButton].onClick.Invoke();
                }
            }
            else if (b)
            {
                if (menuActions)
                {
                    // Back passes 0 rather than the selected button.
                    menuActions.OnMenuBack(currentScreen, 0);
                }
            }
            else if (x)
            {
                if (menuActions)
                {
                    menuActions.OnMenuAlt1(currentScreen, selectedButton);
                }
            }
            else if (y)
            {
                if (menuActions)
                {
                    menuActions.OnMenuAlt2(currentScreen, selectedButton);
                }
            }

            // Runs every open frame, so any selection made elsewhere is replaced; in touch mode
            // nothing stays selected.
            if (numButtons > 0)
            {
                EventSystem.current.SetSelectedGameObject(null);
                if (!useTouchInput)
                {
                    EventSystem.current.SetSelectedGameObject(aButtons[selectedButton].gameObject);
                }
            }
        }
    }

    /// <summary>
    /// Moves to the previous sub-screen of currentScreen, so a screen must be open; does nothing
    /// with fewer than two sub-screens.
    /// </summary>
    public void SubScreenSlideRight()
    {
        if (numSubScreens < 2) return;

        // Without cycling, index 0 is the left end and nothing happens; the outgoing panel slides
        // out right and the incoming one gets both the trigger and SLIDE_IN_FROM_LEFT.
        if (allowSubScreenCycle || currentSubScreen > 0)
        {
            ((Animator)((ArrayList)aaSubScreenAnimators[currentScreen])[currentSubScreen]).SetInteger("slideState", (int)SLIDE_STATE.SLIDE_OUT_TO_RIGHT);
            // Wraps backward: with 3 sub-screens, 0 becomes 2.
            currentSubScreen--;
            if (currentSubScreen < 0)
            {
                currentSubScreen = numSubScreens - 1;
            }
            ((Animator)((ArrayList)aaSubScreenAnimators[currentScreen])[currentSubScreen]).SetTrigger("slideInFromLeft");
            ((Animator)((ArrayList)aaSubScreenAnimators[currentScreen])[currentSubScreen]).SetInteger("slideState", (int)SLIDE_STATE.SLIDE_IN_FROM_LEFT);
            // Update then ignores all menu input for ignoreInputTime seconds.
            timeRemainingIgnoreInput = ignoreInputTime;
            UpdateSubScreenArrows();
        }
    }

    /// <summary>
    /// Moves to the next sub-screen of currentScreen; the outgoing panel slides out left and the
    /// incoming one slides in from the right.
    /// </summary>
    public void SubScreenSlideLeft()
    {
        if (numSubScreens < 2) return;

        if (allowSubScreenCycle || currentSubScreen < (numSubScreens-1))
        {
            ((Animator)((ArrayList)aaSubScreenAnimators[currentScreen])[currentSubScreen]).SetInteger("slideState", (int)SLIDE_STATE.SLIDE_OUT_TO_LEFT);
            // Wraps forward: with 3 sub-screens, 2 becomes 0.
            currentSubScreen++;
            if (currentSubScreen > (numSubScreens-1))
            {
                currentSubScreen = 0;
            }
            ((Animator)((ArrayList)aaSubScreenAnimators[currentScreen])[currentSubScreen]).SetInteger("slideState", (int)SLIDE_STATE.SLIDE_IN_FROM_RIGHT);
            timeRemainingIgnoreInput = ignoreInputTime;
            UpdateSubScreenArrows();
        }
    }

    /// <summary>
    /// Matches UISelectors under the screen by exact GameObject name and acts on the first match
    /// only; false means no match. GetComponentsInChildren without arguments skips inactive
    /// objects, so hidden selectors are not found.
    /// </summary>
    public bool ClearSelectorItems(int screenIndex, string selectorName)
    {
        UISelector[] aSelectors = ((GameObject)aScreens[screenIndex]).GetComponentsInChildren<UISelector>();

        for (int i = 0; i < aSelectors.Length; i++)
        {
            if (aSelectors[i].name == selectorName)
            {
                aSelectors[i].Clear();
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Same name lookup as ClearSelectorItems; the item is appended to the first matching selector.
    /// </summary>
    public bool AddSelectorItem(int screenIndex, string selectorName, string item)
    {
        UISelector[] aSelectors = ((GameObject)aScreens[screenIndex]).GetComponentsInChildren<UISelector>();

        for (int i = 0; i < aSelectors.Length; i++)
        {
            if (aSelectors[i].name == selectorName)
            {
                aSelectors[i].Add(item);
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Same name lookup; the index is passed to the selector unchecked.
    /// </summary>
    public bool SelectSelectorItem(int screenIndex, string selectorName, int index)
    {
        UISelector[] aSelectors = ((GameObject)aScreens[screenIndex]).GetComponentsInChildren<UISelector>();

        for (int i = 0; i < aSelectors.Length; i++)
        {
            if (aSelectors[i].name == selectorName)
            {
                aSelectors[i].Select(index);
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// On a miss index is set to 0, so callers must check the return value to tell a miss from a
    /// real selection of 0.
    /// </summary>
    public bool GetSelectorIndex(int screenIndex, string selectorName, out int index)
    {
        UISelector[] aSelectors = ((GameObject)aScreens[screenIndex]).GetComponentsInChildren<UISelector>();

        for (int i = 0; i < aSelectors.Length; i++)
        {
            if (aSelectors[i].name == selectorName)
            {
                index = aSelectors[i].GetSelectedIndex();
                return true;
            }
        }

        index = 0;
        return false;
    }

    /// <summary>
    /// Sets the first active Slider with that exact name under the screen; false when none matches.
    /// </summary>
    public bool SetSliderValue(int screenIndex, string sliderName, float value)
    {
        Slider[] aSliders = ((GameObject)aScreens[screenIndex]).GetComponentsInChildren<Slider>();

        for (int i = 0; i < aSliders.Length; i++)
        {
            if (aSliders[i].name == sliderName)
            {
                aSliders[i].value = value;
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Walks Panel_ScreenTransition, then child subScreenIndex or the transition panel itself for
    /// -1, then Panel_Border and Panel_Inside. Only the final name lookup can return false; the
    /// panels along the path must exist.
    /// </summary>
    public bool SetLabelText(int screenIndex, int subScreenIndex, int rowIndex, string labelName, string text, int fontSize = -1)
    {
        Text txt = null;

        // get the subscreen:
        Transform screenTransition = ((GameObject)aScreens[screenIndex]).transform.Find("Panel_ScreenTransition");
        Transform subScreen = null;
        // GetChild counts every child of Panel_ScreenTransition, so this index matches the
        // aaSubScreens index only when all children there are sub-screens.
        if (subScreenIndex > -1)
        {
            subScreen = screenTransition.GetChild(subScreenIndex);
        }
        else
        {
            subScreen = screenTransition;
        }

        Transform panelBorder = subScreen.Find("Panel_Border");
        Transform panelInside = panelBorder.Find("Panel_Inside");

        // With a row, the Text is the first one under the row's child named labelName; with -1,
        // the first Text under Panel_Inside whose own name matches.
        if (rowIndex > -1)
        {
            // get the text from the specific row:
            Transform panelMenu = panelInside.transform.Find("Panel_Menu");
            Transform panelLabel = panelMenu.GetChild(rowIndex);
            Transform child = panelLabel.Find(labelName);
            txt = child.GetComponentInChildren<Text>();
        }
        else
        {
            Text[] aTexts = panelInside.GetComponentsInChildren<Text>();
            for (int i = 0; i < aTexts.Length; i++)
            {
                if (aTexts[i].name == labelName)
                {
                    txt = aTexts[i];
                    break;
                }
            }
        }

        if (txt)
        {
            txt.text = text;
            // The default -1 leaves the font size unchanged.
            if (fontSize > 0)
            {
                txt.fontSize = fontSize;
            }

            return true;
        }

        return false;
    }

    // color:
    public bool SetImageColor(int screenIndex, int subScreenIndex, int rowIndex, string imageName, Color color)
    {
        // Same walk as SetLabelText except there is no -1 case for subScreenIndex; in a row, any
        // Image under it with the matching name qualifies, not only a direct child.
        Image img = null;

        // get the subscreen:
        Transform screenTransition = ((GameObject)aScreens[screenIndex]).transform.Find("Panel_ScreenTransition");
        Transform subScreen = screenTransition.GetChild(subScreenIndex);
        Transform panelBorder = subScreen.Find("Panel_Border");
        Transform panelInside = panelBorder.Find("Panel_Inside");

        if (rowIndex > -1)
        {
            // get the image from the specific row:
            Transform panelMenu = panelInside.transform.Find("Panel_Menu");
            Transform panelLabel = panelMenu.GetChild(rowIndex);
            Image[] aImages = panelLabel.GetComponentsInChildren<Image>();
            for (int i = 0; i < aImages.Length; i++)
            {
                if (aImages[i].name == imageName)
                {
                    img = aImages[i];
                    break;
                }
            }
        }
        else
        {
            Image[] aImages = panelInside.GetComponentsInChildren<Image>();
            for (int i = 0; i < aImages.Length; i++)
            {
                if (aImages[i].name == imageName)
                {
                    img = aImages[i];
                    break;
                }
            }
        }

        if (img)
        {
            img.color = color;

            return true;
        }

        return false;
    }

    public bool SetButtonText(int screenIndex, string buttonName, string text, int fontSize = -1)
    {
        // Rejects a screen index outside 0..numScreens-1 and an empty name before searching.
        if (screenIndex < 0 || screenIndex > numScreens - 1 || buttonName.Length < 1)
        {
            return false;
        }

        Button[] buttons = ((GameObject)aScreens[screenIndex]).GetComponentsInChildren<Button>();
        if (buttons.Length < 1)
        {
            return false;
        }

        for (int i = 0; i < buttons.Length; i++)
        {
            if (buttons[i].name == buttonName)
            {
                // Changes the first Text under the first button with that exact name.
                buttons[i].GetComponentInChildren<Text>().text = text;
                if (fontSize > 0)
                {
                    buttons[i].GetComponentInChildren<Text>().fontSize = fontSize;
                }
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// buttonIndex follows GetComponentsInChildren order, the same order Open uses for aButtons, so
    /// it matches selection indices.
    /// </summary>
    public bool SetButtonText(int screenIndex, int buttonIndex, string text, int fontSize = -1)
    {
        if (screenIndex < 0 || screenIndex > numScreens - 1 || buttonIndex < 0)
        {
            return false;
        }

        Button[] buttons = ((GameObject)aScreens[screenIndex]).GetComponentsInChildren<Button>();
        if (buttons.Length < 1 || buttonIndex > (buttons.Length - 1))
        {
            return false;
        }

        buttons[buttonIndex].GetComponentInChildren<Text>().text = text;
        if (fontSize > 0)
        {
            buttons[buttonIndex].GetComponentInChildren<Text>().fontSize = fontSize;
        }

        return true;
    }

    /// <summary>
    /// Needs exactly one text per button; with 3 buttons and 2 texts it returns false and changes
    /// nothing.
    /// </summary>
    public bool SetButtonText(int screenIndex, string[] texts, int fontSize = -1)
    {
        if (screenIndex < 0 || screenIndex > numScreens - 1 || texts.Length < 1)
        {
            return false;
        }

        Button[] buttons = ((GameObject)aScreens[screenIndex]).GetComponentsInChildren<Button>();
        if (buttons.Length < 1 || texts.Length != buttons.Length)
        {
            return false;
        }

        for (int i = 0; i < buttons.Length; i++)
        {
            buttons[i].GetComponentInChildren<Text>().text = texts[i];
            if (fontSize > 0)
            {
                buttons[i].GetComponentInChildren<Text>().fontSize = fontSize;
            }
        }

        return true;
    }

    /// <summary>
    /// e.g. without cycling and 3 sub-screens, at index 0 the left arrow hides and the right shows;
    /// at 2 the reverse.
    /// </summary>
    private void UpdateSubScreenArrows()
    {
        if (currentArrowLeft)
        {
            currentArrowLeft.gameObject.SetActive((numSubScreens > 1) && (allowSubScreenCycle || currentSubScreen > 0));
        }

        if (currentArrowRight)
        {
            currentArrowRight.gameObject.SetActive((numSubScreens > 1) && (allowSubScreenCycle || currentSubScreen < (numSubScreens - 1)));
        }
    }

    public void Open(int screenIndex, string title = "", string footer = "", int preselectButton = 0, bool closeCurrentScreen = true, int subScreenIndex = 0, int maxSubScreens = 1000)
    {
        // A negative index closes the whole menu instead of opening a screen.
        if (screenIndex < 0)
        {
            Close();
            return;
        }

        // With closeCurrentScreen false, a previously opened screen keeps its isOpen animation
        // state while this one opens on top.
        if (currentScreen > -1 && closeCurrentScreen)
        {
            CloseAllScreens();
        }

        ((Canvas)aCanvas[screenIndex]).enabled = true;
        ((Animator)aAnimators[screenIndex]).enabled = true;

        // Re-enables every MonoBehaviour under the screen, which includes UI components such as
        // Image and Text.
        MonoBehaviour[] aBehaviours = ((GameObject)aScreens[screenIndex]).GetComponentsInChildren<MonoBehaviour>();
        for (int i = 0; i < aBehaviours.Length; i++)
        {
            aBehaviours[i].enabled = true;
        }

        isOpen = true;
        ((Animator)aAnimators[screenIndex]).SetBool("isOpen", true);

        currentSubScreen = subScreenIndex;
        // e.g. 5 sub-screens and maxSubScreens 3 limit sliding and the arrows to indices 0..2; the
        // loop below does not touch 3 and 4.
        numSubScreens = ((ArrayList)aaSubScreenAnimators[screenIndex]).Count;
        if (numSubScreens > maxSubScreens)
        {
            numSubScreens = maxSubScreens;
        }

        // Passing true includes inactive images, so arrows hidden by an earlier
        // UpdateSubScreenArrows are still found.
        Image[] aImages = ((GameObject)aScreens[screenIndex]).GetComponentsInChildren<Image>(true);
        currentArrowLeft = null;
        currentArrowRight = null;
        // If several images share a name, the last one found is kept.
        for (int i = 0; i < aImages.Length; i++)
        {
            if (aImages[i].name == "Image_ArrowLeft")
            {
                currentArrowLeft = aImages[i];
            }

            if (aImages[i].name == "Image_ArrowRight")
            {
                currentArrowRight = aImages[i];
            }
        }

        for (int i = 0; i < numSubScreens; i++)
        {
            if (i == currentSubScreen)
            {
                ((Animator)((ArrayList)aaSubScreenAnimators[screenIndex])[i]).SetInteger("slideState", (int)SLIDE_STATE.INSIDE);
            }
            else
            {
                ((Animator)((ArrayList)aaSubScreenAnimators[screenIndex])[i]).SetInteger("slideState", (int)SLIDE_STATE.OUTSIDE);
            }
        }

        // show or hide the left/right arrows:
        UpdateSubScreenArrows();

        aButtons = ((GameObject)aScreens[screenIndex]).GetComponentsInChildren<Button>();
        numButtons = aButtons.Length;
        selectedButton = preselectButton;
        // Out-of-range preselection falls back to 0: with 3 buttons, 5 becomes 0.
        if (selectedButton < 0 || selectedButton > (numButtons - 1))
        {
            selectedButton = 0;
        }

        // An empty title leaves existing text; every Text named TextTitle on the screen gets the
        // new one.
        if (title.Length > 0)
        {
            Text[] aTexts = ((GameObject)aScreens[screenIndex]).GetComponentsInChildren<Text>();
            for (int i = 0; i < aTexts.Length; i++)
            {
                if (aTexts[i].name == "TextTitle")
                {
                    aTexts[i].text = title;
                }
            }
        }

        if (footer.Length > 0)
        {
            Text[] aTexts = ((GameObject)aScreens[screenIndex]).GetComponentsInChildren<Text>();
            for (int i = 0; i < aTexts.Length; i++)
            {
                if (aTexts[i].name == "TextBottom")
                {
                    aTexts[i].text = footer;
                }
            }
        }

        if (numButtons > 0)
        {
            EventSystem.current.SetSelectedGameObject(aButtons[selectedButton].gameObject);
        }

        // Assigned last, so CloseAllScreens above still saw the previous screen.
        currentScreen = screenIndex;
    }

    /// <summary>
    /// Animators start closing at once; HideCompleteMenu is invoked by name after closeMenuTime, so
    /// renaming that method breaks the call.
    /// </summary>
    public void Close()
    {
        CloseAllScreens();

        Invoke("HideCompleteMenu", closeMenuTime);
    }

    public void HideCompleteMenu()
    {
    }

    /// <summary>
    /// Enables the screen's behaviours only; the Canvas, animator state, isOpen and currentScreen
    /// are left as they are.
    /// </summary>
    public void ShowMenu(int screenIndex)
    {
        MonoBehaviour[] aBehaviours = ((GameObject)aScreens[screenIndex]).GetComponentsInChildren<MonoBehaviour>();
        for (int i = 0; i < aBehaviours.Length; i++)
        {
            aBehaviours[i].enabled = true;
        }
    }

    /// <summary>
    /// Only the current screen's animator flag changes; its Canvas stays enabled.
    /// </summary>
    public void CloseCurrentScreen()
    {
        if (currentScreen < 0)
        {
            return;
        }

        isOpen = false;

        ((Animator)aAnimators[currentScreen]).SetBool("isOpen", false);

        currentScreen = -1;
    }

    /// <summary>
    /// Sends isOpen false to every screen's animator, opened or not.
    /// </summary>
    public void CloseAllScreens()
    {
        isOpen = false;

        for (int i = 0; i < numScreens; i++)
        {
            ((Animator)aAnimators[i]).SetBool("isOpen", false);
        }

        currentScreen = -1;
    }
}
