/*
 * Drives the menus by tapping keys through Game and reading MenuManager's current screen, the
 * selected EventSystem object, screen texts and the AudioManager's sounds. Tests boot at the title
 * or start in the world through Game.StartWorld, then step into the slots, players, pause,
 * settings and stats screens. Along the way they check the game status, Time.timeScale, the player
 * inputs chosen by InputDeviceManager and the slot data saved in PlayerPrefs. Boot can add a
 * second world and preset PlayerPrefs, which the slot and stats tests use to begin from saved
 * progress, and Hush silences every sound before an action so isPlaying reflects only that action.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;
using S = MenuActions.MENUSCREEN;
using IT = InputDeviceManager.INPUT_TYPE;

public class MenuTests
{
	/// <summary>The boot scene, optionally with a second world "Ice Caves" (1 coin, one level of 1 coin) and a stats subscreen for it, and PlayerPrefs set before start.</summary>
	internal static void Boot(bool secondWorld, params (string key, int value)[] prefs)
	{
		Game.Boot(() =>
		{
			foreach (var p in prefs) PlayerPrefs.SetInt(p.key, p.value);
			if (!secondWorld) return;
			WorldInfo world = Scenes.Node("World_2", GameObject.Find("GameManager").transform).AddComponent<WorldInfo>();
			world.name = "Ice Caves";
			world.scene = Scenes.World;
			world.coinsRequired = 1;
			LevelInfo level = Scenes.Node("Level_1", world.transform).AddComponent<LevelInfo>();
			level.name = "Cold Feet";
			level.scene = Scenes.Level;
			level.coinsRequired = 1;
			// The copy becomes the second world's stats subscreen; Panel_ScreenTransition holds
			// one child per world subscreen.
			Transform transition = GameObject.Find("Screen_STATS").transform.Find("Panel_ScreenTransition");
			GameObject sub = UnityEngine.Object.Instantiate(transition.GetChild(0).gameObject);
			sub.name = "Panel_SubScreen";
			sub.transform.SetParent(transition, false);
		});
	}

	static S Screen { get { return (S)MenuManager.instance.currentScreen; } }
	/// <summary>
	/// aScreens is indexed by the screen enum's value.
	/// </summary>
	static Transform ScreenOf(S s) { return ((GameObject)MenuManager.instance.aScreens[(int)s]).transform; }
	static string Title(S s) { return ScreenOf(s).Find("TextTitle").GetComponent<Text>().text; }
	static string Selected { get { return EventSystem.current.currentSelectedGameObject.name; } }
	static string[] Buttons { get { return MenuManager.instance.aButtons.Select(b => b.name).ToArray(); } }
	/// <summary>
	/// The slot buttons are taken in hierarchy order, so index 0 is Button_Slot1 and holds slot 0.
	/// </summary>
	internal static string SlotText(int slot) { return ScreenOf(S.SLOTS).GetComponentsInChildren<Button>()[slot].GetComponentInChildren<Text>().text; }
	static string SelectorText(string name) { return ScreenOf(S.CONTROLS).Find("Row_" + name + "/" + name).GetComponentInChildren<Text>().text; }
	static AudioSource Sound(string name) { return AudioManager.instance.transform.Find(name).GetComponent<AudioSource>(); }

	static void Hush()
	{
		foreach (AudioSource s in AudioManager.instance.GetComponentsInChildren<AudioSource>()) s.Stop();
	}

	static void Taps(params string[] keys)
	{
		foreach (string key in keys) Game.Tap(key);
	}

	static void StartGame()
	{
		Taps("space", "space");
		// Title, slot 1, then one player confirmed with space.
		Game.Tap("space", 500);
	}

	static (IT type, int index) PlayerInput(int player)
	{
		// Reads the player's first input; the success flag is not checked.
		InputDeviceManager.instance.GetPlayerInput(player, 0, out IT type, out int index);
		return (type, index);
	}

	static void AssertPaused(bool paused)
	{
		Assert.Equal(paused, GameManager.instance.isPaused);
		// Pausing sets the time scale to 0.0001 rather than 0.
		Assert.Equal(paused ? 0.0001f : 1.0f, Time.timeScale);
	}

	#region navigation
	[Fact]
	public void MenuKeysMoveWrapClickGoBackAndOpenTheResetConfirm()
	{
		Game.Boot();
		Game.Tap("space");
		Assert.Equal(S.SLOTS, Screen);
		Hush();

		// Up from the first slot wraps to the last button, Credits, and down wraps back.
		Game.Tap("up");
		Assert.Equal("Button_Credits", Selected);
		Assert.True(Sound("MenuUpDown2D").isPlaying);
		Game.Tap("down");
		Assert.Equal("Button_Slot1", Selected);

		Taps("up", "space");
		Assert.Equal(S.CREDITS, Screen);
		Hush();
		// Left shift backs out of Credits and reselects the Credits button.
		Game.Tap("left shift");
		Assert.Equal(S.SLOTS, Screen);
		Assert.Equal("Button_Credits", Selected);
		Assert.True(Sound("MenuSelect2D").isPlaying);

		// C does nothing on Credits; on Slot3 it opens the reset confirm, whose title numbers
		// slots from 1.
		Game.Tap("c");
		Assert.Equal(S.SLOTS, Screen);
		Taps("up", "c");
		Assert.Equal(S.RESETSLOT, Screen);
		Assert.Equal("Reset slot 3?", Title(S.RESETSLOT));
		// Down then space picks No, returning with Slot3 still selected; v on Slot2 opens the same
		// confirm.
		Taps("down", "space");
		Assert.Equal(S.SLOTS, Screen);
		Assert.Equal("Button_Slot3", Selected);
		Taps("up", "v");
		Assert.Equal(S.RESETSLOT, Screen);
		Assert.Equal("Reset slot 2?", Title(S.RESETSLOT));
		Assert.Empty(Host.Exceptions);
	}
	#endregion

	#region new game
	[Fact]
	public void OnePlayerNewGameTakesThePressingDeviceAndLoadsTheWorld()
	{
		Game.Boot();
		Taps("space", "space");
		Assert.Equal(S.PLAYERS, Screen);
		// Before the choice, player 0 holds keyboard 0.
		Assert.Equal((IT.KEYBOARD, 0), PlayerInput(0));

		// Confirming with the first joystick hands player 0 gamepad 0 as its only input, because
		// joystick numbers start at 1.
		Game.Tap("joystick 1 button 0", 500);

		GameManager gm = GameManager.instance;
		Assert.Equal(GameManager.GAMESTATUS.GAME_WORLD, gm.GameStatus);
		Assert.Equal(Scenes.World, SceneManager.GetActiveScene().name);
		Assert.Equal(1, gm.CurrentPlayers);
		Assert.Equal(0, gm.CurrentGameSlot);
		Assert.Equal(3, gm.Lives);
		Assert.Equal((IT.GAMEPAD, 0), PlayerInput(0));
		Assert.False(InputDeviceManager.instance.GetPlayerInput(0, 1, out IT _, out int _));
		// Starting a new game unlocks the first world and its first level.
		Assert.True(gm.GetWorldInformation(0).unlocked);
		Assert.True(gm.GetLevelInformation(0, 0).unlocked);
		Assert.Empty(Host.Exceptions);
	}

	/// <summary>
	/// In these rows the first player keeps the device that opened the menu, and the second gets
	/// the confirming device when it is of the other type, else device 0 of the other type: space
	/// twice gives gamepad 0, joystick 2 gives gamepad 1, and joystick 1 twice gives keyboard 0.
	/// </summary>
	[Theory]
	[InlineData("space", "space", IT.KEYBOARD, IT.GAMEPAD, 0)]
	[InlineData("space", "joystick 2 button 0", IT.KEYBOARD, IT.GAMEPAD, 1)]
	[InlineData("joystick 1 button 0", "joystick 1 button 0", IT.GAMEPAD, IT.KEYBOARD, 0)]
	public void TwoPlayersGiveTheSecondPlayerAnotherDevice(string startKey, string playersKey, IT first, IT second, int secondIndex)
	{
		Game.Boot();
		Taps(startKey, "space", "down");
		Hush();
		Game.Tap(playersKey);
		// The confirm sound plays at once, and 300 frames later the world is running.
		Assert.True(Sound("MenuSelect2D").isPlaying);
		Host.Frames(300);

		Assert.Equal(GameManager.GAMESTATUS.GAME_WORLD, GameManager.instance.GameStatus);
		Assert.Equal(2, GameManager.instance.CurrentPlayers);
		Assert.Equal((first, 0), PlayerInput(0));
		Assert.Equal((second, secondIndex), PlayerInput(1));
	}

	[Theory]
	[InlineData(0)]
	[InlineData(3)]
	[InlineData(1)] // valid, but no device pressed this frame
	public void BadPlayerCountOrNoPressingDevicePlaysTheErrorSound(int players)
	{
		Game.Boot();
		Taps("space", "space");
		Hush();

		// Called directly, the players button refuses 0 and 3, and also 1 when no device pressed
		// in this frame, playing the reset sound instead of the select sound.
		MenuActions.instance.ButtonClickedPlayers(players);
		Assert.True(Sound("MenuResetSlot2D").isPlaying);
		Assert.False(Sound("MenuSelect2D").isPlaying);
		Host.Frames(300);

		Assert.Equal(GameManager.GAMESTATUS.MENU_MAIN, GameManager.instance.GameStatus);
		Assert.Equal(S.PLAYERS, Screen);
	}
	#endregion

	#region slots
	[Fact]
	public void QuitGameSavesTheSlotAndShowsItInTheSlotScreen()
	{
		Boot(false);
		StartGame();
		// Return opens the world menu, three downs from Continue reach Quit game, and space opens
		// its confirm; the next space answers yes.
		Taps("return", "down", "down", "down", "space");
		Assert.Equal(S.QUITGAME, Screen);
		Game.Tap("space", 200);

		Assert.Equal(GameManager.GAMESTATUS.MENU_MAIN, GameManager.instance.GameStatus);
		Assert.Equal(Scenes.Menu, SceneManager.GetActiveScene().name);
		// PlayerPrefs are read back from Game.PrefsFile, where the quit saved the slot.
		Host.SetPlayerPrefsPath(Game.PrefsFile);
		Assert.Equal(1, PlayerPrefs.GetInt("0_used"));
		Assert.Equal(3, PlayerPrefs.GetInt("0_lives"));
		Assert.Equal(1, PlayerPrefs.GetInt("0_0_0_unlocked"));
		// The level not yet played stores a time of 999.
		Assert.Equal(999, PlayerPrefs.GetInt("0_0_0_time"));
		Assert.Equal(DateTime.Now.Year, PlayerPrefs.GetInt("0_year"));
		// The slot button reads lives, score, date and time of the save; unused slots read EMPTY.
		Assert.Matches(@"^Lives 3 \| Score 0 \| Date \d{4}-\d\d-\d\d \| Time \d\d:\d\d$", SlotText(0));
		Assert.Equal("EMPTY", SlotText(1));
		Assert.Empty(Host.Exceptions);
	}

	[Theory]
	[InlineData(true)]
	[InlineData(false)]
	public void SlotHeldForResetTimeOpensTheConfirmAndYesEmptiesIt(bool yes)
	{
		Boot(false, ("1_used", 1), ("1_lives", 2));
		Game.Tap("space");
		Assert.StartsWith("Lives 2", SlotText(1));

		// Holding slot 1 opens the confirm between 170 and 190 frames, not before.
		MenuActions.instance.ButtonDownSlot(1);
		Host.Frames(170);
		Assert.Equal(S.SLOTS, Screen);
		Host.Frames(20);
		Assert.Equal(S.RESETSLOT, Screen);
		Assert.Equal("Reset slot 2?", Title(S.RESETSLOT));

		Hush();
		// Yes is selected first, so down picks No.
		if (!yes) Game.Tap("down");
		Game.Tap("space");

		Assert.Equal(S.SLOTS, Screen);
		Assert.Equal("Button_Slot2", Selected);
		Assert.Equal(yes, Sound("MenuResetSlot2D").isPlaying);
		// Yes clears the slot in PlayerPrefs, on its button and in aGameSlotUsed, and Slot2 stays
		// selected either way.
		Assert.Equal(yes ? 0 : 1, PlayerPrefs.GetInt("1_used"));
		Assert.Equal(yes, SlotText(1) == "EMPTY");
		Assert.Equal(yes, !GameManager.instance.aGameSlotUsed[1].used);
	}

	[Fact]
	public void ReleasingOrLeavingAHeldSlotCancelsTheReset()
	{
		Game.Boot();
		Game.Tap("space");

		MenuActions.instance.ButtonDownSlot(0);
		Host.Frames(100);
		MenuActions.instance.ButtonUpSlot(0);
		MenuActions.instance.ButtonDownSlot(2);
		Host.Frames(100);
		MenuActions.instance.ButtonExitSlot(2);
		// Each hold lasts 100 frames, shorter than the reset delay, and ends by release or by
		// leaving the button; 200 more frames show the countdown did not carry on.
		Host.Frames(200);

		Assert.Equal(S.SLOTS, Screen);
	}

	[Fact]
	public void ResetSlotOutOfRangeIsRefused()
	{
		Boot(false, ("0_used", 1), ("2_used", 1));

		GameManager.instance.ResetSlot(3);
		GameManager.instance.ResetSlot(-1);

		// Out-of-range slots write no key of their own and leave the used slots 0 and 2 alone.
		Assert.Equal(-1, PlayerPrefs.GetInt("3_used", -1));
		Assert.Equal(-1, PlayerPrefs.GetInt("-1_used", -1));
		Assert.True(GameManager.instance.aGameSlotUsed[0].used);
		Assert.True(GameManager.instance.aGameSlotUsed[2].used);
	}
	#endregion

	#region pause menus
	[Fact]
	public void StartInTheWorldOpensThePausedWorldMenuAndContinueResumes()
	{
		Game.StartWorld();
		AssertPaused(false);

		Game.Tap("return");
		Assert.Equal(GameManager.GAMESTATUS.MENU_WORLD, GameManager.instance.GameStatus);
		Assert.Equal(S.WORLD, Screen);
		Assert.Equal("World 1 - Green Hills", Title(S.WORLD));
		Assert.Equal(new[] { "Continue", "Settings", "Stats", "Quit game" }, Buttons);
		AssertPaused(true);

		// Up from Continue wraps to Quit game; down and space answer No and return to the still
		// paused world menu.
		Taps("up", "space");
		Assert.Equal(S.QUITGAME, Screen);
		Taps("down", "space");
		Assert.Equal(S.WORLD, Screen);
		AssertPaused(true);

		Taps("up", "up");
		Game.Tap("space", 40);
		Assert.Equal(GameManager.GAMESTATUS.GAME_WORLD, GameManager.instance.GameStatus);
		Assert.False(MenuManager.instance.isOpen);
		AssertPaused(false);
		Assert.Equal(Scenes.World, SceneManager.GetActiveScene().name);
	}

	[Fact]
	public void LevelMenuConfirmsRestartAndReturnToWorld()
	{
		Game.StartWorld();
		GameManager.instance.LoadLevelScene(1, 1);
		Host.Frames(200);
		Assert.Equal(GameManager.GAMESTATUS.GAME_LEVEL, GameManager.instance.GameStatus);

		Game.Tap("return");
		Assert.Equal(GameManager.GAMESTATUS.MENU_LEVEL, GameManager.instance.GameStatus);
		// The level menu title combines world and level numbers with the level name.
		Assert.Equal("W-1 L-1 First Steps", Title(S.LEVEL));
		Assert.Equal(new[] { "Continue", "Settings", "Restart level", "Return to world" }, Buttons);
		AssertPaused(true);

		// Restart level is the third button; answering No keeps the same level scene.
		Taps("down", "down", "space");
		Assert.Equal(S.RESTARTLEVEL, Screen);
		Taps("down", "space");
		Assert.Equal(S.LEVEL, Screen);
		Assert.Equal(Scenes.Level, SceneManager.GetActiveScene().name);

		Taps("down", "down", "space");
		Assert.Equal(S.RETURNTOWORLD, Screen);
		Game.Tap("space", 200);

		Assert.Equal(GameManager.GAMESTATUS.GAME_WORLD, GameManager.instance.GameStatus);
		Assert.Equal(Scenes.World, SceneManager.GetActiveScene().name);
		AssertPaused(false);
		Assert.Empty(Host.Exceptions);
	}

	[Fact]
	public void RestartLevelYesReloadsTheLevel()
	{
		Game.StartWorld();
		GameManager.instance.LoadLevelScene(1, 1);
		Host.Frames(200);
		LevelManager before = LevelManager.instance;

		// Return, two downs and space reach the restart confirm, and space answers yes; the level
		// then runs on a new LevelManager instance.
		Taps("return", "down", "down", "space", "space");
		Host.Frames(200);

		Assert.Equal(GameManager.GAMESTATUS.GAME_LEVEL, GameManager.instance.GameStatus);
		Assert.Equal(Scenes.Level, SceneManager.GetActiveScene().name);
		Assert.NotSame(before, LevelManager.instance);
		AssertPaused(false);
	}
	#endregion

	#region settings
	[Fact]
	public void SettingsSlidersSetTheVolumesAndTheQuality()
	{
		Game.StartWorld();
		AudioSource music = Sound("WorldMusic");
		float fullMusic = music.volume;
		Taps("return", "down", "space");
		Assert.Equal(S.SETTINGS, Screen);

		Game.Tap("space");
		Assert.Equal(S.AUDIO, Screen);
		// The music slider steps by 0.1 from 1, and the music source plays at the slider value
		// times its full volume.
		Game.Tap("left");
		Assert.Equal(0.9f, AudioManager.instance.musicVolume, 4);
		Assert.Equal(0.9f * fullMusic, music.volume, 4);
		Game.Tap("down");
		Hush();
		// Two steps bring the sound slider to 0.8, and moving it plays MenuSelect2D at the new
		// volume.
		Taps("left", "left");
		Assert.Equal(0.8f, AudioManager.instance.soundVolume, 4);
		Assert.True(Sound("MenuSelect2D").isPlaying);
		Assert.Equal(0.8f, Sound("MenuSelect2D").volume, 4);

		Taps("left shift", "down", "space");
		Assert.Equal(S.GRAPHICS, Screen);
		// Left on the graphics slider changes the quality level, read back as 4.
		Game.Tap("left");
		Assert.Equal(4, QualitySettings.GetQualityLevel());

		Taps("left shift", "left shift");
		Assert.Equal(S.WORLD, Screen);
		Assert.Empty(Host.Exceptions);
	}

	[Fact]
	public void ControlsSelectorsReassignThePlayersInput()
	{
		Game.StartWorld();
		// Settings is the second world-menu button, and Controls is two downs from the first
		// settings entry.
		Taps("return", "down", "space", "down", "down", "space");
		Assert.Equal(S.CONTROLS, Screen);
		Assert.Equal("Player 1", SelectorText("Selector_Player"));
		Assert.Equal("Keyboard", SelectorText("Selector_InputType"));
		Assert.Equal("Keyboard 1", SelectorText("Selector_InputNumber"));
		Assert.Equal("Predefined", SelectorText("Selector_LayoutType"));
		Assert.Equal("Keyboard Arrows", SelectorText("Selector_LayoutName"));

		// Changing the input type to gamepad reassigns player 0 straight away, to gamepad 0 with
		// the Gamepad layout; the selectors number inputs from 1.
		Taps("down", "right");
		Assert.Equal((IT.GAMEPAD, 0), PlayerInput(0));
		Assert.Equal("Gamepad 1", SelectorText("Selector_InputNumber"));
		Assert.Equal("Gamepad", SelectorText("Selector_LayoutName"));

		Taps("down", "right");
		Assert.Equal((IT.GAMEPAD, 1), PlayerInput(0));
		Assert.Equal("Gamepad 2", SelectorText("Selector_InputNumber"));

		// Moving the player selector to Player 2 shows that player's keyboard 1 without touching
		// player 0's gamepad 1.
		Taps("up", "up", "right");
		Assert.Equal("Player 2", SelectorText("Selector_Player"));
		Assert.Equal("Keyboard 1", SelectorText("Selector_InputNumber"));
		Assert.Equal((IT.GAMEPAD, 1), PlayerInput(0));

		Taps("left shift", "left shift");
		Assert.Equal(S.WORLD, Screen);
		Assert.Empty(Host.Exceptions);
	}
	#endregion

	#region stats
	/// <summary>
	/// Slot 0 with world 1's level finished: 5100 points, one coin, 42 seconds and the first
	/// crystal; its single coin is what world 2 of Boot(true) requires.
	/// </summary>
	static readonly (string, int)[] finishedFirstWorld =
	{
		("0_used", 1), ("0_lives", 3), ("0_score", 5100), ("0_coins", 1), ("0_0_-1_unlocked", 1), ("0_0_0_unlocked", 1),
		("0_0_0_finished", 1), ("0_0_0_score", 5100), ("0_0_0_coins", 1), ("0_0_0_time", 42), ("0_0_0_crystal0", 1), ("0_1_0_time", 999),
	};

	static Transform StatsInside(int world)
	{
		return ScreenOf(S.STATS).Find("Panel_ScreenTransition").GetChild(world).Find("Panel_Border/Panel_Inside");
	}

	static string StatsText(int world, string name)
	{
		return StatsInside(world).Find("Panel_Menu").GetChild(0).Find(name).GetComponentInChildren<Text>().text;
	}

	static Color StatsColor(int world, string name)
	{
		return StatsInside(world).Find("Panel_Menu").GetChild(0).Find(name).GetComponent<Image>().color;
	}

	static int SlideState(int world)
	{
		// The slide animation state sits on the Animator two levels above Panel_Inside, on the
		// world's subscreen.
		return StatsInside(world).parent.parent.GetComponent<Animator>().GetInteger("slideState");
	}

	static bool Arrow(string name) { return ScreenOf(S.STATS).Find(name).gameObject.activeSelf; }

	static void OpenStats()
	{
		// Slot 1, one player, then the world menu's third button, Stats.
		StartGame();
		Taps("return", "down", "down", "space");
	}

	[Fact]
	public void StatsShowAWorldASubscreenAndSlideBetweenThem()
	{
		Boot(true, finishedFirstWorld);
		OpenStats();

		MenuManager mm = MenuManager.instance;
		Assert.Equal(S.STATS, Screen);
		Assert.Equal("World 1 - Green Hills", Title(S.STATS));
		// With world 2 unlocked there are two subscreens, and the first is shown.
		Assert.Equal((0, 2), (mm.currentSubScreen, mm.numSubScreens));
		Assert.Equal("World 1 - Green Hills", StatsInside(0).Find("Text_Title").GetComponent<Text>().text);
		// Score, coins and time are padded to seven, three and three characters.
		Assert.Equal(("   5100", "  1", " 42"), (StatsText(0, "Text_Score"), StatsText(0, "Text_Coins"), StatsText(0, "Text_Time")));
		// The found first crystal is solid red; a missing crystal shows a faded version of its
		// colour.
		Assert.Equal(new Color(1, 0, 0, 1), StatsColor(0, "Image_CrystalA"));
		Assert.Equal(new Color(0.25f, 1, 0.25f, 0.5f), StatsColor(0, "Image_CrystalB"));
		Assert.Equal("World 2 - Ice Caves", StatsInside(1).Find("Text_Title").GetComponent<Text>().text);
		// World 2 has no results yet and shows dashes.
		Assert.Equal(("      -", "  -", "  -"), (StatsText(1, "Text_Score"), StatsText(1, "Text_Coins"), StatsText(1, "Text_Time")));
		Assert.Equal(new Color(1, 0.25f, 0.25f, 0.5f), StatsColor(1, "Image_CrystalA"));
		Assert.True(Arrow("Image_ArrowLeft") && Arrow("Image_ArrowRight"));

		Game.Tap("right");
		Assert.Equal(1, mm.currentSubScreen);
		// Each slide direction sets its own pair of slideState values on the two subscreens.
		Assert.Equal((4, 3), (SlideState(0), SlideState(1)));
		// A second right during the slide is ignored; after 30 frames right wraps from the last
		// subscreen to the first.
		Game.Tap("right");
		Assert.Equal(1, mm.currentSubScreen);
		Host.Frames(30);
		Game.Tap("right", 30);
		Assert.Equal(0, mm.currentSubScreen);
		Game.Tap("left");
		Assert.Equal(1, mm.currentSubScreen);
		Assert.Equal((5, 2), (SlideState(0), SlideState(1)));

		Host.Frames(30);
		Game.Tap("left shift");
		Assert.Equal(S.WORLD, Screen);
		Assert.Empty(Host.Exceptions);
	}

	[Fact]
	public void StatsArrowsStopAtTheEndsWithoutCycling()
	{
		Boot(true, finishedFirstWorld);
		// Set before the stats open, so the arrows are chosen without cycling.
		MenuManager.instance.allowSubScreenCycle = false;
		OpenStats();

		// At the first subscreen the left arrow is hidden and clicking it changes nothing; the
		// same holds for the right arrow at the last.
		Assert.False(Arrow("Image_ArrowLeft"));
		Assert.True(Arrow("Image_ArrowRight"));
		MenuActions.instance.ImageClickedStatsArrowLeft();
		Assert.Equal(0, MenuManager.instance.currentSubScreen);

		MenuActions.instance.ImageClickedStatsArrowRight();
		Assert.Equal(1, MenuManager.instance.currentSubScreen);
		Assert.True(Arrow("Image_ArrowLeft"));
		Assert.False(Arrow("Image_ArrowRight"));
		MenuActions.instance.ImageClickedStatsArrowRight();
		Assert.Equal(1, MenuManager.instance.currentSubScreen);
	}

	[Fact]
	public void StatsOfferOnlyUnlockedWorlds()
	{
		Boot(true);
		OpenStats();

		Assert.Equal(S.STATS, Screen);
		// Without saved progress world 2 stays locked: one subscreen, no arrows, and right does
		// nothing.
		Assert.Equal(1, MenuManager.instance.numSubScreens);
		Assert.False(Arrow("Image_ArrowLeft") || Arrow("Image_ArrowRight"));
		Game.Tap("right");
		Assert.Equal(0, MenuManager.instance.currentSubScreen);

		// the coin of world 1's level unlocks world 2: the hidden arrows come back
		GameManager.instance.LevelCompleted(1, 1, 42, 5100, 1, new bool[LevelManager.numberOfCrystals], 0, 0);
		// The totals are recomputed and the unlocks rerun before the stats are reopened, and the
		// reopened screen offers two subscreens.
		GameManager.instance.UpdateTotalStats();
		GameManager.instance.UnlockLevels();
		MenuActions.instance.ButtonClickedWorldStats();
		Assert.Equal(2, MenuManager.instance.numSubScreens);
		Assert.True(Arrow("Image_ArrowLeft") && Arrow("Image_ArrowRight"));
	}
	#endregion
}
