// The example host's scenes: what the engine's scene files hold, built in code on the Unity stand-in. Art is blank.
using System;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// Builds in code every object the host's scenes hold. Register hands each scene name and a builder
/// to Host.RegisterScene. The Boot builder makes the managers that persist across scenes. The World
/// and Level builders share one playground setup and then add their own content.
/// </summary>
public static class Scenes
{
	/// <summary>
	/// World and Level are also written into WorldInfo.scene and LevelInfo.scene in BuildBoot, so
	/// one constant names both the registered scene and the scene those infos point at.
	/// </summary>
	public const string Boot = "Boot", Menu = "Menu", World = "World1", Level = "Level1";

	public static void Register()
	{
		Host.RegisterScene(Boot, BuildBoot);
		// The Menu scene creates nothing: the menu objects already exist under MenuManager from
		// BuildBoot.
		Host.RegisterScene(Menu, () => { });
		// The world passes time limit 0 and the level passes 200. The music names match the
		// 60-second Sound children that BuildBoot puts under AudioManager, and
		// AudioManager.PlaySound finds sounds by child name.
		Host.RegisterScene(World, () => BuildPlayground(0, "WorldMusic", BuildWorld));
		Host.RegisterScene(Level, () => BuildPlayground(200, "LevelMusic", BuildLevel));
	}

	#region helpers
	/// <summary>
	/// With parent null the object stays at the scene root. SetParent with worldPositionStays false
	/// keeps the local transform as created instead of preserving the world position.
	/// </summary>
	public static GameObject Node(string name, Transform parent, params Type[] components)
	{
		GameObject go = new GameObject(name, components);
		if (parent != null) go.transform.SetParent(parent, false);
		return go;
	}

	/// <summary>
	/// The tag matters here: Player.OnTriggerEnter sends "Collision" plus the other object's tag to
	/// LevelManager, and it skips "Untagged" objects. For example, "Finish" reaches
	/// CollisionFinish.
	/// </summary>
	static GameObject Place(string name, Transform parent, Vector3 position, string tag, params Type[] components)
	{
		GameObject go = Node(name, parent, components);
		go.transform.localPosition = position;
		go.tag = tag;
		return go;
	}

	/// <summary>
	/// The Text sits on a new child object, and its text defaults to empty.
	/// </summary>
	static Text Label(string name, Transform parent, string text = "")
	{
		Text t = Node(name, parent).AddComponent<Text>();
		t.text = text;
		return t;
	}

	/// <summary>
	/// The button object and its child "Text" label both take the caption, so Button(screen, "Yes",
	/// yes) gives an object "Yes" showing "Yes". Program.Status reads these captions through
	/// GetComponentInChildren&lt;Text&gt;.
	/// </summary>
	static void Button(Transform parent, string name, UnityAction onClick)
	{
		GameObject go = Node(name, parent);
		go.AddComponent<Button>().onClick.AddListener(onClick);
		Label("Text", go.transform, name);
	}

	static AudioSource Sound(string name, Transform parent, float length = 0.5f)
	{
		AudioSource source = Node(name, parent).AddComponent<AudioSource>();
		source.clip = AudioClip.Create(name, (int)(length * 44100), 1, 44100, false);
		return source;
	}

	static Transform Panel(Transform screen, string name) // Panel_Border/Panel_Inside below a screen part
	{
		// Returns the innermost Panel_Inside, two levels below the new part. The STATS case climbs
		// inside.parent.parent to reach that part.
		return Node("Panel_Inside", Node("Panel_Border", Node(name, screen).transform).transform).transform;
	}
	#endregion

	#region boot: the persistent managers
	/// <summary>
	/// Creates MenuManager with one screen per menu value, then GameManager with one world holding
	/// one level. Next come InputDeviceManager with a keyboard and a gamepad, then InputManager,
	/// then AudioManager with its sounds.
	/// </summary>
	static void BuildBoot()
	{
		// the menu, started before the game manager which fills its slot buttons
		GameObject menu = Node("MenuManager", null, typeof(MenuManager), typeof(MenuActions), typeof(GraphicsControl));
		MenuActions a = menu.GetComponent<MenuActions>();
		// NONE is skipped. Every other screen gets a Canvas, an Animator, TextTitle and TextBottom
		// labels, and then its own parts from BuildScreen.
		foreach (MenuActions.MENUSCREEN s in Enum.GetValues(typeof(MenuActions.MENUSCREEN)))
		{
			if (s == MenuActions.MENUSCREEN.NONE) continue;
			Transform screen = Node("Screen_" + s, menu.transform, typeof(Canvas), typeof(Animator)).transform;
			Label("TextTitle", screen);
			Label("TextBottom", screen);
			BuildScreen(s, screen, a);
		}
		Node("UIManager", menu.transform, typeof(EventSystem), typeof(StandaloneInputModule));

		GameObject game = Node("GameManager", null, typeof(GameManager));
		GameManager gm = game.GetComponent<GameManager>();
		// WorldInfo derives from LevelInfo, so the world carries a name and scene exactly like the
		// level nested under it.
		WorldInfo world = Node("World_1", game.transform).AddComponent<WorldInfo>();
		world.name = "Green Hills";
		world.scene = World;
		LevelInfo level = Node("Level_1", world.transform).AddComponent<LevelInfo>();
		level.name = "First Steps";
		level.scene = Level;
		gm.fadeTexture = new Texture2D(1, 1);
		// Both players share one Character prefab and one Diffuse material.
		gm.prefabCharacter0 = gm.prefabCharacter1 = Character();
		gm.prefabMaterial0 = gm.prefabMaterial1 = new Material(Shader.Find("Diffuse"));

		GameObject input = Node("InputDeviceManager", null, typeof(InputDeviceManager));
		InputDevice keyboard = Node("Keyboard", input.transform).AddComponent<InputDevice>();
		keyboard.name = "Keyboard Arrows";
		// The arguments follow Layout's order: jump, run, crouch, action, start, then left, right,
		// down, up. So space jumps, left shift runs and the arrow keys drive the axes.
		Layout(keyboard, "space", "left shift", "c", "v", "return", "left", "right", "down", "up");
		InputDevice gamepad = Node("Gamepad", input.transform).AddComponent<InputDevice>();
		gamepad.name = "Gamepad";
		gamepad.eInputType = InputDevice.INPUT_TYPE.GAMEPAD;
		// The gamepad names buttons "0", "2", "1", "3", "7" for jump, run, crouch, action and
		// start. Its axes get no negative or positive button names, only the axis numbers 1 and 2
		// that Layout sets.
		Layout(gamepad, "0", "2", "1", "3", "7", null, null, null, null);

		Node("InputManager", null, typeof(InputManager));

		GameObject audio = Node("AudioManager", null, typeof(AudioManager));
		// These 0.5-second sounds are looked up by name. ALL_COINS_COLLECTED must match the
		// AudioManager.SOUNDEFFECT member, because PlaySoundEffect passes soundEffect.ToString().
		foreach (string name in new[] { "MenuSelect2D", "MenuOpen2D", "MenuUpDown2D", "MenuResetSlot2D", "LifeLost2D", "Jippie2D", "ALL_COINS_COLLECTED" })
		{
			Sound(name, audio.transform);
		}
		Sound("WorldMusic", audio.transform, 60);
		Sound("LevelMusic", audio.transform, 60);
	}

	/// <summary>
	/// Adds the five buttons in the fixed id order and then two axes. Horizontal is axis 1 with
	/// left negative and right positive; vertical is axis 2 with down negative and up positive.
	/// </summary>
	static void Layout(InputDevice device, string jump, string run, string crouch, string action, string start, string left, string right, string down, string up)
	{
		string[] ids = { "jump", "run", "crouch", "action", "start" };
		string[] buttons = { jump, run, crouch, action, start };
		// ids[i] pairs with buttons[i] by position, so the parameter order must match the ids
		// array.
		for (int i = 0; i < ids.Length; i++) device.aButtons.Add(new InputDevice.CButton { id = ids[i], button = buttons[i] });
		device.aAxis.Add(new InputDevice.CAxis { id = "horizontal", axis = 1, bottonNegative = left, bottonPositive = right });
		device.aAxis.Add(new InputDevice.CAxis { id = "vertical", axis = 2, bottonNegative = down, bottonPositive = up });
	}

	/// <summary>
	/// Adds each screen's controls and wires them to the MenuActions handlers. A screen value with
	/// no case keeps only the two labels from BuildBoot.
	/// </summary>
	static void BuildScreen(MenuActions.MENUSCREEN s, Transform screen, MenuActions a)
	{
		switch (s)
		{
			case MenuActions.MENUSCREEN.START:
				Button(screen, "Button_Start", a.ButtonClickedStart);
				break;
			case MenuActions.MENUSCREEN.CREDITS:
				Label("Text_Version", Panel(screen, "Panel_ScreenTransition"));
				break;
			case MenuActions.MENUSCREEN.SLOTS:
				for (int i = 0; i < 3; i++)
				{
					// Each closure needs its own copy of the slot. A for-loop variable is shared
					// across iterations, so capturing i would make all three buttons call
					// ButtonClickedSlot(3).
					int slot = i;
					Button(screen, "Button_Slot" + (i + 1), () => a.ButtonClickedSlot(slot));
				}
				// The Credits button goes through ButtonClickedSlot with -1 rather than a handler
				// of its own.
				Button(screen, "Button_Credits", () => a.ButtonClickedSlot(-1));
				break;
			case MenuActions.MENUSCREEN.PLAYERS:
				Button(screen, "Button_1Player", () => a.ButtonClickedPlayers(1));
				Button(screen, "Button_2Players", () => a.ButtonClickedPlayers(2));
				break;
			case MenuActions.MENUSCREEN.WORLD:
				Button(screen, "Continue", a.ButtonClickedWorldContinue);
				Button(screen, "Settings", a.ButtonClickedWorldSettings);
				Button(screen, "Stats", a.ButtonClickedWorldStats);
				Button(screen, "Quit game", a.ButtonClickedWorldQuitGame);
				break;
			case MenuActions.MENUSCREEN.STATS:
				Transform transition = Node("Panel_ScreenTransition", screen).transform;
				Transform inside = Panel(transition, "Panel_SubScreen");
				// The chain is Panel_ScreenTransition → Panel_SubScreen → Panel_Border →
				// Panel_Inside, so inside.parent.parent is Panel_SubScreen, which gets an Animator
				// of its own.
				inside.parent.parent.gameObject.AddComponent<Animator>();
				Label("Text_Title", inside);
				// One stats row named Level_1 under Panel_Menu holds three text parts, each with a
				// child "Text", and three crystal images.
				Transform row = Node("Level_1", Node("Panel_Menu", inside).transform).transform;
				foreach (string name in new[] { "Text_Score", "Text_Coins", "Text_Time" }) Label("Text", Node(name, row).transform);
				foreach (string name in new[] { "Image_CrystalA", "Image_CrystalB", "Image_CrystalC" }) Node(name, row, typeof(Image));
				Node("Image_ArrowLeft", screen, typeof(Image));
				Node("Image_ArrowRight", screen, typeof(Image));
				Button(screen, "Back", a.ButtonClickedStatsBack);
				break;
			case MenuActions.MENUSCREEN.LEVEL:
				Button(screen, "Continue", a.ButtonClickedLevelContinue);
				Button(screen, "Settings", a.ButtonClickedLevelSettings);
				Button(screen, "Restart level", a.ButtonClickedLevelRestartLevel);
				Button(screen, "Return to world", a.ButtonClickedLevelReturnToWorld);
				break;
			case MenuActions.MENUSCREEN.SETTINGS:
				Button(screen, "Audio", a.ButtonClickedSettingsAudio);
				Button(screen, "Graphics", a.ButtonClickedSettingsGraphics);
				Button(screen, "Controls", a.ButtonClickedSettingsControls);
				break;
			case MenuActions.MENUSCREEN.AUDIO:
				// Audio volumes run up to 10 and quality up to 5. The handler receives the new
				// slider value.
				Slider(screen, "Slider_MusicVolume", 10, a.SliderChangedAudioMusicVolume);
				Slider(screen, "Slider_SoundVolume", 10, a.SliderChangedAudioSoundVolume);
				break;
			case MenuActions.MENUSCREEN.GRAPHICS:
				Slider(screen, "Slider_Quality", 5, a.SliderChangedGraphicsQuality);
				break;
			case MenuActions.MENUSCREEN.CONTROLS:
				Selector(screen, "Selector_Player", a.SelectorChangedControlsPlayer);
				Selector(screen, "Selector_InputType", a.SelectorChangedControlsInputType);
				Selector(screen, "Selector_InputNumber", a.SelectorChangedControlsInputNumber);
				Selector(screen, "Selector_LayoutType", a.SelectorChangedControlsLayoutType);
				Selector(screen, "Selector_LayoutName", a.SelectorChangedControlsLayoutName);
				break;
			case MenuActions.MENUSCREEN.RESETSLOT:
				Confirm(screen, a.ButtonClickedResetSlotYes, a.ButtonClickedResetSlotNo);
				break;
			case MenuActions.MENUSCREEN.RESTARTLEVEL:
				Confirm(screen, a.ButtonClickedRestartLevelYes, a.ButtonClickedRestartLevelNo);
				break;
			case MenuActions.MENUSCREEN.RETURNTOWORLD:
				Confirm(screen, a.ButtonClickedReturnToWorldYes, a.ButtonClickedReturnToWorldNo);
				break;
			case MenuActions.MENUSCREEN.QUITGAME:
				Confirm(screen, a.ButtonClickedQuitGameYes, a.ButtonClickedQuitGameNo);
				break;
		}
	}

	static void Confirm(Transform screen, UnityAction yes, UnityAction no)
	{
		Button(screen, "Yes", yes);
		Button(screen, "No", no);
	}

	static void Slider(Transform screen, string name, float max, UnityAction<float> onChanged)
	{
		Transform row = Node("Row_" + name, screen).transform;
		// The row pairs a do-nothing Button_Slider with the real Slider.
		Button(row, "Button_Slider", () => { });
		Slider slider = Node(name, row).AddComponent<Slider>();
		slider.maxValue = max;
		slider.onValueChanged.AddListener(onChanged);
	}

	/// <summary>
	/// UISelector shows its current item in the child Text added here. It fires onValueChanged only
	/// when stepping left or right, not when Select is called from code.
	/// </summary>
	static void Selector(Transform screen, string name, UnityAction onChanged)
	{
		Transform row = Node("Row_" + name, screen).transform;
		Button(row, "Button_Selector", () => { });
		UISelector selector = Node(name, row).AddComponent<UISelector>();
		Label("Text", selector.transform);
		selector.onValueChanged.AddListener(onChanged);
	}
	#endregion

	#region the character prefab and effects
	public static GameObject Character()
	{
		// A capsule body with physics, gravity, a controller, an animator and Player. Its Pushable
		// is set to capsule shape with internal movement of strength 2 to 4.
		GameObject c = Node("Character", null, typeof(CapsuleCollider), typeof(Rigidbody), typeof(GravityObject), typeof(Pushable),
			typeof(UniversalController3D), typeof(UniversalAnimator3D), typeof(Player));
		// The "Player" tag is what TriggerZone and TriggerSwitch count and what Program.Status
		// lists positions for.
		c.tag = "Player";
		c.GetComponent<Pushable>().colliderType = Pushable.COLLIDER_TYPE.CAPSULE;
		c.GetComponent<Pushable>().applyInternalMovement = true;
		c.GetComponent<Pushable>().internalMinStrength = 2;
		c.GetComponent<Pushable>().internalMaxStrength = 4;
		GameObject mesh = Node("Mesh", c.transform, typeof(SkinnedMeshRenderer), typeof(Animation));
		mesh.GetComponent<SkinnedMeshRenderer>().materials = new[] { new Material(Shader.Find("Diffuse")) };
		Host.MakePrefab(c);
		return c;
	}

	static GameObject Effect(string name)
	{
		GameObject effect = Node(name, null, typeof(ParticleSystem));
		Host.MakePrefab(effect);
		return effect;
	}
	#endregion

	#region worlds and levels
	/// <summary>
	/// Sets up the shared level parts: a 3D LevelManager with its time limit, music name, message
	/// GUIText (shown by Program.Status while enabled), HUD skin and effect prefabs. It then adds a
	/// MainCamera at (0, 5, -10) and the ground before running the scene's own content.
	/// </summary>
	static void BuildPlayground(int timeLimit, string music, Action content)
	{
		LevelManager lm = Node("LevelManager", null, typeof(LevelManager)).GetComponent<LevelManager>();
		lm.controlType = LevelManager.CONTROLTYPE.CONTROL_3D;
		lm.timeLimit = timeLimit;
		lm.musicName = music;
		lm.messageText = Node("Message", lm.transform).AddComponent<GUIText>();
		lm.guiSkinHUD = new GUISkin();
		lm.prefabPuff = Effect("Puff");
		lm.prefabStellarDust = Effect("StellarDust");
		Place("Main Camera", null, new Vector3(0, 5, -10), "MainCamera", typeof(Camera), typeof(UniversalCameraController));
		// The ground is a unit box scaled to 100 × 1 × 100 and centred at y -0.5, so its top face
		// lies at y 0.
		Place("Ground", null, new Vector3(0, -0.5f, 0), "Untagged", typeof(BoxCollider)).transform.localScale = new Vector3(100, 1, 100);
		content();
	}

	/// <summary>
	/// Player_0 sits at the start's origin and Player_1 two units along local x.
	/// </summary>
	static StartPosition Start(string name, Transform parent, Vector3 position)
	{
		StartPosition start = Place(name, parent, position, "Untagged", typeof(StartPosition)).GetComponent<StartPosition>();
		Place("Player_0", start.transform, Vector3.zero, "Untagged");
		Place("Player_1", start.transform, new Vector3(2, 0, 0), "Untagged");
		return start;
	}

	static void BuildWorld()
	{
		// This start has levelIndex 0; the start under the selector keeps the default -1.
		StartPosition start = Start("StartPosition", null, new Vector3(0, 3, 0));
		start.levelIndex = 0;

		// A 2 × 2 × 2 trigger tagged LevelSelector, so an entering player sends
		// CollisionLevelSelector. It holds a Destroyable block, locked and unlocked canvases, and
		// a start point 2 up and 3 back.
		GameObject selector = Place("LevelSelector_1", null, new Vector3(0, 1, 6), "LevelSelector", typeof(BoxCollider), typeof(LevelSelector));
		selector.GetComponent<BoxCollider>().isTrigger = true;
		selector.GetComponent<BoxCollider>().size = new Vector3(2, 2, 2);
		Place("Block", selector.transform, Vector3.zero, "Untagged", typeof(MeshRenderer), typeof(Destroyable));
		Node("Canvas_Locked", selector.transform, typeof(Canvas));
		Transform unlocked = Node("Canvas_Unlocked", selector.transform, typeof(Canvas)).transform;
		foreach (string name in new[] { "Text_LevelNumber", "Text_LevelName", "Text_CoinsBest", "Text_CoinsRequired" }) Label(name, unlocked);
		foreach (string name in new[] { "Image_CrystalA", "Image_CrystalB", "Image_CrystalC" }) Node(name, unlocked, typeof(Image));
		Start("StartPosition", selector.transform, new Vector3(0, 2, -3));
	}

	static void BuildLevel()
	{
		// levelIndex -1 means any level, per StartPosition.
		Start("StartPosition", null, new Vector3(0, 3, 0)).levelIndex = -1;
		Item("Coin", new Vector3(0, 1, 4), typeof(Coin));
		for (int i = 0; i < LevelManager.numberOfCrystals; i++)
		{
			// Crystals run leftward two units apart with index i: for i = 0, 1, 2 the x values are
			// -6, -8, -10.
			Item("Crystal", new Vector3(-6 - 2 * i, 1, 4), typeof(Crystal)).GetComponent<Crystal>().index = i;
		}
		Place("HurtZone", null, new Vector3(6, 0.5f, 4), "HurtZone", typeof(BoxCollider), typeof(HurtZone)).GetComponent<BoxCollider>().isTrigger = true;
		Place("Finish", null, new Vector3(0, 1, 10), "Finish", typeof(BoxCollider)).GetComponent<BoxCollider>().isTrigger = true;
	}

	/// <summary>
	/// A trigger sphere named and tagged after its kind. It gets a child "Sound" source of 0.5 s,
	/// plus its own AudioSource of 22050 samples at 44100 Hz, which is also 0.5 s.
	/// </summary>
	static GameObject Item(string tag, Vector3 position, Type type)
	{
		GameObject item = Place(tag, null, position, tag, typeof(SphereCollider), typeof(MeshRenderer), type);
		item.GetComponent<SphereCollider>().isTrigger = true;
		// Sound creates the object at the root, so it is moved under the item afterward.
		Sound("Sound", null).transform.SetParent(item.transform, false);
		item.AddComponent<AudioSource>().clip = AudioClip.Create(tag, 22050, 1, 44100, false);
		return item;
	}
	#endregion
}
