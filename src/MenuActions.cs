/*
 * Drives the game's menu screens: button, slider, selector and back handlers switch screens
 * through MenuManager, change game state through GameManager, play feedback sounds through
 * AudioManager and rebind player devices through InputDeviceManager. Start caches the managers and
 * sets isValid, and most button handlers return early while it is false. The slot screen pairs
 * press, release and exit handlers with Update to form a hold-to-reset timer that opens a
 * confirmation screen. The controls screen keeps its five selectors in step with
 * InputDeviceManager: each selector change writes the chosen values back and then rebuilds every
 * list with ReinitMenuControls.
 */
using UnityEngine;
using UnityEngine.UI;

public class MenuActions : MonoBehaviour
{
	/// <summary>
	/// Each screen is passed to MenuManager as its int value, so the order fixes the numbers: START
	/// is 0 and QUITGAME is 14. Reordering the members changes which screen every Open call here
	/// targets.
	/// </summary>
	public enum MENUSCREEN
	{
		NONE = -1,
		START,
		CREDITS,
		SLOTS,
		PLAYERS,
		WORLD,
		STATS,
		LEVEL,
		SETTINGS,
		AUDIO,
		GRAPHICS,
		CONTROLS,
		RESETSLOT,
		RESTARTLEVEL,
		RETURNTOWORLD,
		QUITGAME,
	};
	
	/// <summary>
	/// Set in Awake, so other objects can reach this component through the static from their own
	/// Start onward.
	/// </summary>
	public static MenuActions instance = null;
	
	/// <summary>
	/// Stays false unless all three managers were found in Start, and most button handlers do
	/// nothing while it is false.
	/// </summary>
	private bool isValid = false;
	
	MenuManager menuManager = null;
	GameManager gameManager = null;
	AudioManager audioManager = null;
	
	/// <summary>
	/// The slot that the reset confirmation acts on. The hold timer or the alt buttons set it, and
	/// the Yes and No handlers read it to reset that slot and reopen the slot screen.
	/// </summary>
	int selectedSlot = 0;
	public int resetSlotTime = 3; //seconds
	/// <summary>
	/// One entry per save slot, holding the unscaled time at which that slot was pressed, with 0
	/// meaning not held. Its length of 3 matches the loop in Update and the checks in the alt
	/// handlers.
	/// </summary>
	float[] timeButtonDownSlot = new float[3];

	/// <summary>
	/// The screen that back on SETTINGS returns to. The world and level settings buttons set it, so
	/// settings can be reached from either in-game menu.
	/// </summary>
	MENUSCREEN backMenu = MENUSCREEN.NONE;
	
	private void Awake()
	{
		instance = this;
	}
	
	// Use this for initialization
	void Start()
	{
		// Starts true, and each failed lookup below clears it, so one missing manager is enough to
		// disable the guarded handlers.
		isValid = true;
		
		menuManager = GetComponent<MenuManager>();
		// The managers are read from their statics here rather than in Awake, so their own Awake
		// has already set them by the time this runs.
		gameManager = GameManager.instance;
		audioManager = AudioManager.instance;
		
		//Check
		if (!menuManager)
		{
			Debug.Log("ERROR: MenuActions: no MenuManager component attached: " + this);
			isValid = false;
		}
		if (!gameManager)
		{
			Debug.Log("ERROR: MenuActions: no GameManager component attached: " + this);
			isValid = false;
		}
		if (!audioManager)
		{
			Debug.Log("ERROR: MenuActions: no AudioManager component attached: " + this);
			isValid = false;
		}
	}
	
	void Update()
	{
		// Checks each held slot. Unscaled time keeps the timer running while the time scale is 0,
		// such as when the game is paused.
		for (int i = 0; i < 3; i++)
		{
			if (timeButtonDownSlot[i] > 0.0f)
			{
				// Example: a slot pressed at 10.0 s with resetSlotTime 3 opens the reset screen on
				// the first frame after 13.0 s, because the test is strictly greater.
				if (Time.unscaledTime - timeButtonDownSlot[i] > resetSlotTime)
				{
					// Clearing the timer first stops the reset screen from being reopened on every
					// later frame while the slot is still held.
					timeButtonDownSlot[i] = 0.0f;
					AudioManager.instance.PlaySound("MenuSelect2D");
					
					selectedSlot = i;
					menuManager.Open((int)MENUSCREEN.RESETSLOT, "Reset slot " + (selectedSlot + 1) + "?", string.Empty, 0, false);

					// Only one slot can open the reset screen per frame.
					break;
				}
			}
		}
	}

	/// <summary>
	/// Rebuilds every selector on the CONTROLS screen for the given player, using that player's
	/// first input, then selects the current values. The Input Number and Layout Name lists depend
	/// on the input type and layout type, so the lists are cleared and refilled instead of only
	/// reselected.
	/// </summary>
	public void ReinitMenuControls(int playerIndex)
	{
		InputDeviceManager.INPUT_TYPE playerInputType = InputDeviceManager.INPUT_TYPE.KEYBOARD;
		int playerInputNumber = 0;
		InputDeviceManager.LAYOUT_TYPE playerLayoutType = InputDeviceManager.LAYOUT_TYPE.PREDEFINED;
		int playerLayoutNumber = 0;
		// Reads entry 0 of the player's inputs. The defaults above remain if the call leaves them
		// untouched.
		InputDeviceManager.instance.GetPlayerInput(playerIndex, 0, out playerInputType, out playerInputNumber, out playerLayoutType, out playerLayoutNumber);
		
		//Player
		menuManager.ClearSelectorItems((int)MENUSCREEN.CONTROLS, "Selector_Player");
		for (int i=0; i<InputDeviceManager.instance.NumberOfPlayers; i++)
		{
			menuManager.AddSelectorItem((int)MENUSCREEN.CONTROLS, "Selector_Player", "Player " + (i + 1));
		}
		menuManager.SelectSelectorItem((int)MENUSCREEN.CONTROLS, "Selector_Player", playerIndex);
		
		//Input type
		menuManager.ClearSelectorItems((int)MENUSCREEN.CONTROLS, "Selector_InputType");
		menuManager.AddSelectorItem((int)MENUSCREEN.CONTROLS, "Selector_InputType", "Keyboard");
		menuManager.AddSelectorItem((int)MENUSCREEN.CONTROLS, "Selector_InputType", "Gamepad");
		// The selector index is the enum cast to int, so Keyboard and Gamepad must be added in the
		// enum's order. The change handlers below likewise treat index 0 as keyboard.
		menuManager.SelectSelectorItem((int)MENUSCREEN.CONTROLS, "Selector_InputType", (int)playerInputType);
		
		//Layout
		menuManager.ClearSelectorItems((int)MENUSCREEN.CONTROLS, "Selector_LayoutType");
		menuManager.AddSelectorItem((int)MENUSCREEN.CONTROLS, "Selector_LayoutType", "Predefined");
		menuManager.AddSelectorItem((int)MENUSCREEN.CONTROLS, "Selector_LayoutType", "Custom");
		if (playerLayoutType == InputDeviceManager.LAYOUT_TYPE.PREDEFINED)
		{
			menuManager.SelectSelectorItem((int)MENUSCREEN.CONTROLS, "Selector_LayoutType", 0);
		}
		else
		{
			menuManager.SelectSelectorItem((int)MENUSCREEN.CONTROLS, "Selector_LayoutType", 1);
		}
		
		//Channel and Name
		menuManager.ClearSelectorItems((int)MENUSCREEN.CONTROLS, "Selector_InputNumber");
		menuManager.ClearSelectorItems((int)MENUSCREEN.CONTROLS, "Selector_LayoutName");
		// The device list and the layout list are chosen by input type, and within that type the
		// layout names come from either the predefined or the custom set.
		if (playerInputType == InputDeviceManager.INPUT_TYPE.KEYBOARD)
		{
			for (int i=0; i<InputDeviceManager.instance.NumberOfKeyboardInputs; i++)
			{
				menuManager.AddSelectorItem((int)MENUSCREEN.CONTROLS, "Selector_InputNumber", "Keyboard " + (i + 1));
			}

			if (playerLayoutType == InputDeviceManager.LAYOUT_TYPE.PREDEFINED)
			{
				for (int i = 0; i < InputDeviceManager.instance.NumberOfPredefinedKeyboardLayouts; i++)
				{
					string layoutName = InputDeviceManager.instance.GetPredefinedKeyboardLayoutName(i);
					menuManager.AddSelectorItem((int)MENUSCREEN.CONTROLS, "Selector_LayoutName", layoutName);
				}
			}
			else
			{
				for (int i = 0; i < InputDeviceManager.instance.NumberOfCustomKeyboardLayouts; i++)
				{
					string layoutName = InputDeviceManager.instance.GetCustomKeyboardLayoutName(i);
					menuManager.AddSelectorItem((int)MENUSCREEN.CONTROLS, "Selector_LayoutName", layoutName);
				}
			}
		}
		else
		{
			for (int i=0; i<InputDeviceManager.instance.NumberOfGamepadInputs; i++)
			{
				menuManager.AddSelectorItem((int)MENUSCREEN.CONTROLS, "Selector_InputNumber", "Gamepad " + (i + 1));
			}
			
			if (playerLayoutType == InputDeviceManager.LAYOUT_TYPE.PREDEFINED)
			{
				for (int i = 0; i < InputDeviceManager.instance.NumberOfPredefinedGamepadLayouts; i++)
				{
					string layoutName = InputDeviceManager.instance.GetPredefinedGamepadLayoutName(i);
					menuManager.AddSelectorItem((int)MENUSCREEN.CONTROLS, "Selector_LayoutName", layoutName);
				}
			}
			else
			{
				for (int i = 0; i < InputDeviceManager.instance.NumberOfCustomGamepadLayouts; i++)
				{
					string layoutName = InputDeviceManager.instance.GetCustomGamepadLayoutName(i);
					menuManager.AddSelectorItem((int)MENUSCREEN.CONTROLS, "Selector_LayoutName", layoutName);
				}
			}
		}
		// Selection happens after both lists are refilled, so the stored input and layout numbers
		// index the lists just built.
		menuManager.SelectSelectorItem((int)MENUSCREEN.CONTROLS, "Selector_InputNumber", playerInputNumber);
		menuManager.SelectSelectorItem((int)MENUSCREEN.CONTROLS, "Selector_LayoutName", playerLayoutNumber);

	}

	/// <summary>
	/// Handles back per screen: each case plays a sound and opens that screen's parent. Screens not
	/// listed here, such as WORLD or the confirmation screens, ignore back.
	/// </summary>
	public void OnMenuBack(int currentScreen, int previousScreen)
	{
		//Credits
		if (currentScreen == (int)MENUSCREEN.CREDITS)
		{
			AudioManager.instance.PlaySound("MenuSelect2D");
			
			// Back from credits returns to the slot screen with 3 as the int argument, while the
			// back button on the slot screen itself opens credits.
			menuManager.Open((int)MENUSCREEN.SLOTS, string.Empty, string.Empty, 3, true);
		}
		
		//Slots
		else if (currentScreen == (int)MENUSCREEN.SLOTS)
		{
			AudioManager.instance.PlaySound("MenuSelect2D");
			
			menuManager.Open((int)MENUSCREEN.START, string.Empty, string.Empty, 0, true);
		}
		
		//Players
		else if (currentScreen == (int)MENUSCREEN.PLAYERS)
		{
			AudioManager.instance.PlaySound("MenuSelect2D");
			
			menuManager.Open((int)MENUSCREEN.SLOTS, string.Empty, string.Empty, 0, true);
		}
		
		//Stats
		else if (currentScreen == (int)MENUSCREEN.STATS)
		{
			AudioManager.instance.PlaySound("MenuSelect2D");
			
			menuManager.Open((int)MENUSCREEN.WORLD, string.Empty, string.Empty, 2, true);
		}
		
		//Settings
		else if (currentScreen == (int)MENUSCREEN.SETTINGS)
		{
			AudioManager.instance.PlaySound("MenuSelect2D");
			
			// Returns to whichever in-game menu opened settings, as recorded in backMenu.
			menuManager.Open((int)backMenu, string.Empty, string.Empty, 1, true);
		}
		
		//Audio
		else if (currentScreen == (int)MENUSCREEN.AUDIO)
		{
			AudioManager.instance.PlaySound("MenuSelect2D");
			
			menuManager.Open((int)MENUSCREEN.SETTINGS, string.Empty, string.Empty, 0, true);
		}
		
		//Graphics
		else if (currentScreen == (int)MENUSCREEN.GRAPHICS)
		{
			AudioManager.instance.PlaySound("MenuSelect2D");
			
			menuManager.Open((int)MENUSCREEN.SETTINGS, string.Empty, string.Empty, 1, true);
		}
		
		//Controls
		else if (currentScreen == (int)MENUSCREEN.CONTROLS)
		{
			AudioManager.instance.PlaySound("MenuSelect2D");
			
			menuManager.Open((int)MENUSCREEN.SETTINGS, string.Empty, string.Empty, 2, true);
		}
	}
	
	/// <summary>
	/// On the slot screen, an alt action on slots 0 to 2 opens the reset confirmation directly,
	/// without the hold timer. Other screens and indexes do nothing.
	/// </summary>
	public void OnMenuAlt1(int currentScreen, int selectedButton)
	{
		if (currentScreen == (int)MENUSCREEN.SLOTS && selectedButton > -1 && selectedButton < 3)
		{
			AudioManager.instance.PlaySound("MenuSelect2D");
			
			selectedSlot = selectedButton;
			// The title shows the slot as 1-based: slot index 0 reads "Reset slot 1?".
			menuManager.Open((int)MENUSCREEN.RESETSLOT, "Reset slot " + (selectedButton + 1) + "?", string.Empty, 0, false);
		}
	}
	
	/// <summary>
	/// Behaves the same as OnMenuAlt1, so either alt action asks to reset the selected slot.
	/// </summary>
	public void OnMenuAlt2(int currentScreen, int selectedButton)
	{
		if (currentScreen == (int)MENUSCREEN.SLOTS && selectedButton > -1 && selectedButton < 3)
		{
			AudioManager.instance.PlaySound("MenuSelect2D");
			
			selectedSlot = selectedButton;
			menuManager.Open((int)MENUSCREEN.RESETSLOT, "Reset slot " + (selectedButton + 1) + "?", string.Empty, 0, false);
		}
	}
	
	void InvokeQuitGame()
	{
		if (!isValid) return;
		
		gameManager.QuitCurrentGame();
	}
	
	void InvokeOpenMenuStart()
	{
		if (!isValid) return;
		
		menuManager.Open((int)MENUSCREEN.START, string.Empty, string.Empty, 0, true);
	}
	
	/// <summary>
	/// Opens the world menu titled with the current world index and name, for example "World 2 - "
	/// followed by the name.
	/// </summary>
	public void OpenMenuWorld()
	{
		if (!isValid) return;
		
		AudioManager.instance.PlaySound("MenuOpen2D");
		
		//Update screen
		string title = "World " + GameManager.instance.CurrentWorldIndex + " - " + GameManager.instance.GetCurrentWorldName();

		MenuManager.instance.Open((int)MENUSCREEN.WORLD, title, string.Empty, 0, true);
	}
	
	/// <summary>
	/// Opens the level menu with a short title in the form "W-2 L-3 " followed by the level name.
	/// </summary>
	public void OpenMenuLevel()
	{
		if (!isValid) return;
		
		AudioManager.instance.PlaySound("MenuOpen2D");
		
		//Update screen
		string title = "W-" + GameManager.instance.CurrentWorldIndex + " L-" + GameManager.instance.CurrentLevelIndex + " " + GameManager.instance.GetCurrentLevelName();
		
		MenuManager.instance.Open((int)MENUSCREEN.LEVEL, title, string.Empty, 0, true);
	}
	
	/// <summary>
	/// Binds player 0 to whichever device produced the pressed button, then opens the slot screen.
	/// </summary>
	public void ButtonClickedStart()
	{
		if (!isValid) return;
		
		AudioManager.instance.PlaySound("MenuOpen2D");
		string buttonId = string.Empty;
		int inputIndex = 0;
		InputDeviceManager.INPUT_TYPE inputType = InputDeviceManager.INPUT_TYPE.KEYBOARD;
		// If no button-down is reported, player 0 keeps whatever inputs it already had.
		if (InputDeviceManager.instance.GetButtonDown(out buttonId, out inputType, out inputIndex))
		{
			InputDeviceManager.instance.ClearPlayerInputs(0);
			InputDeviceManager.instance.AddPlayerInput(0, inputType, inputIndex);
		}
		
		//Open slot screen
		if (MenuManager.instance.useTouchInput)
		{
			menuManager.Open((int)MENUSCREEN.SLOTS, string.Empty, "Touch slot for " + resetSlotTime + " seconds to reset!", 0, true);
		}
		else
		{
			menuManager.Open((int)MENUSCREEN.SLOTS, string.Empty, string.Empty, 0, true);
		}
	}
	
	/// <summary>
	/// Starts the hold timer for a slot, but only while the slot screen is current. Negative
	/// indexes, such as the back button's -1, are ignored.
	/// </summary>
	public void ButtonDownSlot(int gameSlot)
	{
		if (!isValid || MenuManager.instance.currentScreen != (int)MENUSCREEN.SLOTS) return;
		
		if (gameSlot < 0)
		{
			return;
		}
		
		//Fire a timer and if line is held for x time reset slot
		timeButtonDownSlot[gameSlot] = Time.unscaledTime;
	}
	
	/// <summary>
	/// Releasing the slot before resetSlotTime passes cancels the hold, so Update never opens the
	/// reset screen.
	/// </summary>
	public void ButtonUpSlot(int gameSlot)
	{
		if (!isValid || MenuManager.instance.currentScreen != (int)MENUSCREEN.SLOTS) return;
		
		if (gameSlot < 0)
		{
			return;
		}
		
		//Stop timer and cancel reset
		timeButtonDownSlot[gameSlot] = 0.0f;
	}
	
	/// <summary>
	/// Moving the pointer off the slot also cancels the hold, so dragging away from a slot does not
	/// trigger a reset.
	/// </summary>
	public void ButtonExitSlot(int gameSlot)
	{
		if (!isValid || MenuManager.instance.currentScreen != (int)MENUSCREEN.SLOTS) return;
		
		if (gameSlot < 0)
		{
			return;
		}
		
		timeButtonDownSlot[gameSlot] = 0.0f;
	}

	/// <summary>
	/// Chooses a save slot and moves on. Touch input starts a one-player game at once, and other
	/// input goes to the player-count screen.
	/// </summary>
	public void ButtonClickedSlot(int gameSlot)
	{
		if (!isValid || MenuManager.instance.currentScreen != (int)MENUSCREEN.SLOTS) return;
		
		//Back button has the -1 value
		if (gameSlot < 0)
		{
			menuManager.Open((int)MENUSCREEN.CREDITS, string.Empty);
			return;
		}
		
		// The hold timer is cleared so that a click that began as a press cannot still open the
		// reset screen afterwards.
		timeButtonDownSlot[gameSlot] = 0.0f;
		
		//Play sound
		AudioManager.instance.PlaySound("MenuSelect2D");
		
		//Set slot and find number of saved levels
		gameManager.SetGameSlotIndex(gameSlot);
		
		if (MenuManager.instance.useTouchInput)
		{
			gameManager.SetNumberOfPlayers(1);
			gameManager.StartGame();
		}
		else
		{
			//Open players screen
			menuManager.Open((int)MENUSCREEN.PLAYERS, string.Empty);
		}
	}
	
	/// <summary>
	/// Resets the slot chosen by the hold timer or an alt action, then reopens the slot screen with
	/// selectedSlot as the int argument.
	/// </summary>
	public void ButtonClickedResetSlotYes()
	{
		if (!isValid) return;
		
		AudioManager.instance.PlaySound("MenuResetSlot2D");

		//Reset slot
		gameManager.ResetSlot(selectedSlot);
		
		menuManager.Open((int)MENUSCREEN.SLOTS, string.Empty, string.Empty, selectedSlot, true);
	}
	
	public void ButtonClickedResetSlotNo()
	{
		if (!isValid) return;
		
		AudioManager.instance.PlaySound("MenuSelect2D");
		
		//No go back to slots
		menuManager.Open((int)MENUSCREEN.SLOTS, string.Empty, string.Empty, selectedSlot, true);
	}
	
	/// <summary>
	/// Starts a one- or two-player game. Any count outside 1 to 2, no reported button press, or a
	/// failed player 1 lookup leaves valid false, which plays the MenuResetSlot2D sound and starts
	/// nothing.
	/// </summary>
	public void ButtonClickedPlayers(int players)
	{
		if (!isValid) return;
		
		bool valid = true;
		
		string buttonId = string.Empty;
		InputDeviceManager.INPUT_TYPE player1InputType = InputDeviceManager.INPUT_TYPE.KEYBOARD;
		int player1InputIndex = 0;
		InputDeviceManager.INPUT_TYPE pressedInputType = InputDeviceManager.INPUT_TYPE.KEYBOARD;
		int pressedInputIndex = 0;
		
		//Check that a valid number of players was selected
		if (players < 1 || players > 2)
		{
			valid = false;
		}
		
		//Get input button pressed
		if (valid)
		{
			valid = InputDeviceManager.instance.GetButtonDown(out buttonId, out pressedInputType, out pressedInputIndex);
		}
		
		//Set up player inputs
		if (valid)
		{
			//One player, set input type from the button press
			if (players == 1)
			{
				InputDeviceManager.instance.ClearPlayerInputs(0);
				InputDeviceManager.instance.AddPlayerInput(0, pressedInputType, pressedInputIndex);
			}
			
			//Two players
			else
			{
				//Get player 1 type
				if (valid)
				{
					// Uses the four-argument form of GetPlayerInput, and its result also decides
					// validity.
					valid = InputDeviceManager.instance.GetPlayerInput(0, 0, out player1InputType, out player1InputIndex);
				}
				
				if (valid)
				{
					//Different input types, set player 2
					if (player1InputType != pressedInputType || player1InputIndex != pressedInputIndex)
					{
						InputDeviceManager.instance.ClearPlayerInputs(1);
						InputDeviceManager.instance.AddPlayerInput(1, pressedInputType, pressedInputIndex);
					}
					
					//Same input type
					else
					{
						//Keyboard, give 2nd player use of gamepad
						if (player1InputType == InputDeviceManager.INPUT_TYPE.KEYBOARD)
						{
							InputDeviceManager.instance.ClearPlayerInputs(1);
							InputDeviceManager.instance.AddPlayerInput(1, InputDeviceManager.INPUT_TYPE.GAMEPAD, 0);
						}
						//Gamepad, give 2nd player use of keyboard
						else
						{
							InputDeviceManager.instance.ClearPlayerInputs(1);
							InputDeviceManager.instance.AddPlayerInput(1, InputDeviceManager.INPUT_TYPE.KEYBOARD, 0);
						}
					}
				}
			}
		}
		
		//Check all is well and play sound
		if (valid)
		{
			AudioManager.instance.PlaySound("MenuSelect2D");
		}
		else
		{
			AudioManager.instance.PlaySound("MenuResetSlot2D");
		}
		
		//Start game
		if (valid)
		{
			//Set #players
			gameManager.SetNumberOfPlayers(players);
			
			//Start game proper
			gameManager.StartGame();
		}
	}
	
	public void ButtonClickedWorldContinue()
	{
		if (!isValid) return;
		
		AudioManager.instance.PlaySound("MenuSelect2D");
		
		gameManager.CloseMenuWorld();
	}
	
	public void ButtonClickedWorldSettings()
	{
		if (!isValid) return;
		
		AudioManager.instance.PlaySound("MenuSelect2D");
		
		backMenu = MENUSCREEN.WORLD;
		// Remembers WORLD, so back on the settings screen returns to the world menu.
		menuManager.Open((int)MENUSCREEN.SETTINGS, string.Empty, string.Empty, 0, true);
	}
	
	public void ButtonClickedWorldStats()
	{
		if (!isValid) return;
		
		AudioManager.instance.PlaySound("MenuSelect2D", true);
		
		string title = "World " + GameManager.instance.CurrentWorldIndex + " - " + GameManager.instance.GetCurrentWorldName();

		// Opens stats with the current world index less one and the number of unlocked worlds as
		// extra arguments.
		menuManager.Open((int)MENUSCREEN.STATS, title, string.Empty, 0, true, GameManager.instance.CurrentWorldIndex-1, GameManager.instance.NumWorldsUnlocked);
	}
	
	public void ButtonClickedWorldQuitGame()
	{
		if (!isValid) return;
		
		AudioManager.instance.PlaySound("MenuSelect2D");
		
		menuManager.Open((int)MENUSCREEN.QUITGAME, string.Empty, string.Empty, 0, false);
	}
	
	public void ButtonClickedQuitGameYes()
	{
		if (!isValid) return;
		
		AudioManager.instance.PlaySound("MenuSelect2D");
		
		gameManager.QuitCurrentGame();
	}
	
	public void ButtonClickedQuitGameNo()
	{
		if (!isValid) return;
		
		AudioManager.instance.PlaySound("MenuSelect2D");
		
		// Cancelling the quit returns to the world menu with 2 as the int argument.
		menuManager.Open((int)MENUSCREEN.WORLD, string.Empty, string.Empty, 2, true);
	}

	public void ButtonClickedStatsBack()
	{
		if (!isValid) return;
		
		AudioManager.instance.PlaySound("MenuSelect2D");
		
		//Open menu world
		menuManager.Open((int)MENUSCREEN.WORLD, string.Empty, string.Empty, 1, true);
	}
	
	/// <summary>
	/// Only checks isValid and has no other effect.
	/// </summary>
	public void ButtonClickedStatsGeneral()
	{
		if (!isValid) return;
	}
	
	public void ButtonClickedStatsLevels()
	{
		if (!isValid) return;
	}
	
	public void ButtonClickedLevelContinue()
	{
		if (!isValid) return;
		
		AudioManager.instance.PlaySound("MenuSelect2D");
		
		gameManager.CloseMenuLevel();
	}
	
	public void ButtonClickedLevelSettings()
	{
		if (!isValid) return;
		
		AudioManager.instance.PlaySound("MenuSelect2D");
		
		// Remembers LEVEL, so back on the settings screen returns to the level menu.
		backMenu = MENUSCREEN.LEVEL;
		menuManager.Open((int)MENUSCREEN.SETTINGS, string.Empty, string.Empty, 0, true);
	}
	
	public void ButtonClickedLevelRestartLevel()
	{
		if (!isValid) return;
		
		AudioManager.instance.PlaySound("MenuSelect2D");
		
		// The confirmation screens here open with false as the last argument, while the regular
		// menus open with true.
		menuManager.Open((int)MENUSCREEN.RESTARTLEVEL, string.Empty, string.Empty, 0, false);
	}
	
	public void ButtonClickedRestartLevelYes()
	{
		if (!isValid) return;

		AudioManager.instance.PlaySound("MenuSelect2D");
		
		gameManager.RestartLevelOrWorld();
	}
	
	public void ButtonClickedRestartLevelNo()
	{
		if (!isValid) return;
		
		AudioManager.instance.PlaySound("MenuSelect2D");
		
		menuManager.Open((int)MENUSCREEN.LEVEL, string.Empty, string.Empty, 1, true);
	}
	
	public void ButtonClickedLevelReturnToWorld()
	{
		if (!isValid) return;
		
		AudioManager.instance.PlaySound("MenuSelect2D");
		
		menuManager.Open((int)MENUSCREEN.RETURNTOWORLD, string.Empty, string.Empty, 0, false);
	}
	
	public void ButtonClickedReturnToWorldYes()
	{
		if (!isValid) return;
		
		AudioManager.instance.PlaySound("MenuSelect2D");
		
		gameManager.ReturnToWorld();
	}
	
	public void ButtonClickedReturnToWorldNo()
	{
		if (!isValid) return;
		
		AudioManager.instance.PlaySound("MenuSelect2D");
		
		menuManager.Open((int)MENUSCREEN.LEVEL, string.Empty, string.Empty, 2, true);
	}
	
	//Settings
	public void ButtonClickedSettingsAudio()
	{
		if (!isValid) return;
		
		AudioManager.instance.PlaySound("MenuSelect2D");
		
		//Set volumes
		menuManager.SetSliderValue((int)MENUSCREEN.AUDIO, "Slider_MusicVolume", audioManager.musicVolume * 10.0f);
		menuManager.SetSliderValue((int)MENUSCREEN.AUDIO, "Slider_SoundVolume", audioManager.soundVolume * 10.0f);
		
		//Open
		menuManager.Open((int)MENUSCREEN.AUDIO, string.Empty, string.Empty, 0, true);
	}
	
	/// <summary>
	/// Shows the current Unity quality level on the slider before opening the graphics screen.
	/// </summary>
	public void ButtonClickedSettingsGraphics()
	{
		if (!isValid) return;
		
		AudioManager.instance.PlaySound("MenuSelect2D");
		
		//Set quality slider
		menuManager.SetSliderValue((int)MENUSCREEN.GRAPHICS, "Slider_Quality", QualitySettings.GetQualityLevel());
		
		//Open
		menuManager.Open((int)MENUSCREEN.GRAPHICS, string.Empty, string.Empty, 0, true);
	}
	
	/// <summary>
	/// The controls screen always opens showing player 1, which is index 0.
	/// </summary>
	public void ButtonClickedSettingsControls()
	{
		if (!isValid) return;
		
		AudioManager.instance.PlaySound("MenuSelect2D");
		
		//Setup selectors
		ReinitMenuControls(0);

		//Open
		menuManager.Open((int)MENUSCREEN.CONTROLS, string.Empty, string.Empty, 0, true);
	}

	//Slider changed
	public void SliderChangedAudioMusicVolume(float value)
	{
		if (AudioManager.instance)
		{
			AudioManager.instance.musicVolume = value / 10.0f;
		}
	}
	
	public void SliderChangedAudioSoundVolume(float value)
	{
		if (AudioManager.instance)
		{
			// The select sound plays after the new volume is set, so it is heard at that volume.
			AudioManager.instance.soundVolume = value / 10.0f;
			
			AudioManager.instance.PlaySound("MenuSelect2D");
		}
	}
	
	public void SliderChangedGraphicsQuality(float value)
	{
		// The float is truncated, so 2.7 gives level 2. The true argument lets Unity apply
		// expensive quality changes immediately.
		QualitySettings.SetQualityLevel((int)value, true);
	}
	
	//Selector changed
	public void SelectorChangedControlsPlayer()
	{
		int selectedPlayer = 0;
		
		//Get current values
		menuManager.GetSelectorIndex((int)MENUSCREEN.CONTROLS, "Selector_Player", out selectedPlayer);
		
		//Reinit menu controls
		ReinitMenuControls(selectedPlayer);
	}
	
	/// <summary>
	/// Changing the input type binds the player to the first device of the new type. The input
	/// number and layout type stay at their initial 0, so the first predefined layout is assigned
	/// to device 0 of that type.
	/// </summary>
	public void SelectorChangedControlsInputType()
	{
		int selectedPlayer = 0;
		int selectedInputType = 0;
		int selectedInputNumber = 0;
		int selectedLayoutType = 0;

		//Get current values
		menuManager.GetSelectorIndex((int)MENUSCREEN.CONTROLS, "Selector_Player", out selectedPlayer);
		menuManager.GetSelectorIndex((int)MENUSCREEN.CONTROLS, "Selector_InputType", out selectedInputType);
		
		//Reset input channel
		if (selectedInputType == 0)
		{
			InputDeviceManager.instance.AssignPredefinedLayoutKeyboard(selectedInputNumber, selectedLayoutType);
			InputDeviceManager.instance.ClearPlayerInputs(selectedPlayer);
			InputDeviceManager.instance.AddPlayerInput(selectedPlayer, InputDeviceManager.INPUT_TYPE.KEYBOARD, selectedInputNumber);
		}
		else
		{
			InputDeviceManager.instance.AssignPredefinedLayoutGamepad(selectedInputNumber, selectedLayoutType);
			InputDeviceManager.instance.ClearPlayerInputs(selectedPlayer);
			InputDeviceManager.instance.AddPlayerInput(selectedPlayer, InputDeviceManager.INPUT_TYPE.GAMEPAD, selectedInputNumber);
		}

		//Reinit controls
		ReinitMenuControls(selectedPlayer);
	}
	
	/// <summary>
	/// Rebinds the player to the selected device number of the current type without assigning a
	/// layout, then rebuilds the lists.
	/// </summary>
	public void SelectorChangedControlsInputNumber()
	{
		int selectedPlayer = 0;
		int selectedInputType = 0;
		int selectedInputNumber = 0;
		
		//Get current values
		menuManager.GetSelectorIndex((int)MENUSCREEN.CONTROLS, "Selector_Player", out selectedPlayer);
		menuManager.GetSelectorIndex((int)MENUSCREEN.CONTROLS, "Selector_InputType", out selectedInputType);
		menuManager.GetSelectorIndex((int)MENUSCREEN.CONTROLS, "Selector_InputNumber", out selectedInputNumber);

		//Reset input channel
		if (selectedInputType == 0)
		{
			InputDeviceManager.instance.ClearPlayerInputs(selectedPlayer);
			InputDeviceManager.instance.AddPlayerInput(selectedPlayer, InputDeviceManager.INPUT_TYPE.KEYBOARD, selectedInputNumber);
		}
		else
		{
			InputDeviceManager.instance.ClearPlayerInputs(selectedPlayer);
			InputDeviceManager.instance.AddPlayerInput(selectedPlayer, InputDeviceManager.INPUT_TYPE.GAMEPAD, selectedInputNumber);
		}

		//Reinit controls
		ReinitMenuControls(selectedPlayer);
	}
	
	/// <summary>
	/// Switching between predefined and custom assigns layout 0 of the new kind, because
	/// selectedLayoutNumber is never read from the selector here.
	/// </summary>
	public void SelectorChangedControlsLayoutType()
	{
		int selectedPlayer = 0;
		int selectedInputType = 0;
		int selectedInputNumber = 0;
		int selectedLayoutType = 0;
		int selectedLayoutNumber = 0;
		
		//Get current values
		menuManager.GetSelectorIndex((int)MENUSCREEN.CONTROLS, "Selector_Player", out selectedPlayer);
		menuManager.GetSelectorIndex((int)MENUSCREEN.CONTROLS, "Selector_InputType", out selectedInputType);
		menuManager.GetSelectorIndex((int)MENUSCREEN.CONTROLS, "Selector_InputNumber", out selectedInputNumber);
		menuManager.GetSelectorIndex((int)MENUSCREEN.CONTROLS, "Selector_LayoutType", out selectedLayoutType);
		
		//Reset input layout
		if (selectedInputType == 0)
		{
			if (selectedLayoutType == 0)
			{
				InputDeviceManager.instance.AssignPredefinedLayoutKeyboard(selectedInputNumber, selectedLayoutNumber);

			}
			else
			{
				InputDeviceManager.instance.AssignCustomLayoutKeyboard(selectedInputNumber, selectedLayoutNumber);
			}
			// The player's inputs are cleared before the device is added again, so the player
			// keeps exactly one input entry.
			InputDeviceManager.instance.ClearPlayerInputs(selectedPlayer);
			InputDeviceManager.instance.AddPlayerInput(selectedPlayer, InputDeviceManager.INPUT_TYPE.KEYBOARD, selectedInputNumber);
		}
		else
		{
			if (selectedLayoutType == 0)
			{
				InputDeviceManager.instance.AssignPredefinedLayoutGamepad(selectedInputNumber, selectedLayoutNumber);
				
			}
			else
			{
				InputDeviceManager.instance.AssignCustomLayoutGamepad(selectedInputNumber, selectedLayoutNumber);
			}
			InputDeviceManager.instance.ClearPlayerInputs(selectedPlayer);
			InputDeviceManager.instance.AddPlayerInput(selectedPlayer, InputDeviceManager.INPUT_TYPE.GAMEPAD, selectedInputNumber);
		}
		
		//Reinit controls
		ReinitMenuControls(selectedPlayer);
	}

	/// <summary>
	/// Same flow as the layout type handler, except that the layout number is read from the Layout
	/// Name selector, so the chosen layout is assigned to the selected device.
	/// </summary>
	public void SelectorChangedControlsLayoutName()
	{
		int selectedPlayer = 0;
		int selectedInputType = 0;
		int selectedInputNumber = 0;
		int selectedLayoutType = 0;
		int selectedLayoutNumber = 0;
		
		//Get current values
		menuManager.GetSelectorIndex((int)MENUSCREEN.CONTROLS, "Selector_Player", out selectedPlayer);
		menuManager.GetSelectorIndex((int)MENUSCREEN.CONTROLS, "Selector_InputType", out selectedInputType);
		menuManager.GetSelectorIndex((int)MENUSCREEN.CONTROLS, "Selector_InputNumber", out selectedInputNumber);
		menuManager.GetSelectorIndex((int)MENUSCREEN.CONTROLS, "Selector_LayoutType", out selectedLayoutType);
		menuManager.GetSelectorIndex((int)MENUSCREEN.CONTROLS, "Selector_LayoutName", out selectedLayoutNumber);
		
		//Reset input layout
		if (selectedInputType == 0)
		{
			if (selectedLayoutType == 0)
			{
				InputDeviceManager.instance.AssignPredefinedLayoutKeyboard(selectedInputNumber, selectedLayoutNumber);
				
			}
			else
			{
				InputDeviceManager.instance.AssignCustomLayoutKeyboard(selectedInputNumber, selectedLayoutNumber);
			}
			InputDeviceManager.instance.ClearPlayerInputs(selectedPlayer);
			InputDeviceManager.instance.AddPlayerInput(selectedPlayer, InputDeviceManager.INPUT_TYPE.KEYBOARD, selectedInputNumber);
		}
		else
		{
			if (selectedLayoutType == 0)
			{
				InputDeviceManager.instance.AssignPredefinedLayoutGamepad(selectedInputNumber, selectedLayoutNumber);
				
			}
			else
			{
				InputDeviceManager.instance.AssignCustomLayoutGamepad(selectedInputNumber, selectedLayoutNumber);
			}
			InputDeviceManager.instance.ClearPlayerInputs(selectedPlayer);
			InputDeviceManager.instance.AddPlayerInput(selectedPlayer, InputDeviceManager.INPUT_TYPE.GAMEPAD, selectedInputNumber);
		}
		
		//Reinit controls
		ReinitMenuControls(selectedPlayer);
	}

	
	/// <summary>
	/// The arrow and the slide direction are deliberately opposite: the left arrow slides the
	/// subscreen right.
	/// </summary>
	public void ImageClickedStatsArrowLeft()
	{
		MenuManager.instance.SubScreenSlideRight();
	}
	
	/// <summary>
	/// The right arrow slides the subscreen left.
	/// </summary>
	public void ImageClickedStatsArrowRight()
	{
		MenuManager.instance.SubScreenSlideLeft();
	}
}
