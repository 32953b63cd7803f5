/*
 * Checks the input layer against a scripted host: InputDevice layouts turn string ids into key and
 * joystick names, InputDeviceGroup answers for several child layouts at once, and
 * InputDeviceManager binds each player to keyboard or gamepad indices with a predefined or custom
 * layout. Every test rebuilds its scene with Host.Reset and Host.Build, sets keys and axes on
 * Host, and runs Host.Frame before reading buttons or axes. The index-based tests share the
 * Manager fixture, whose layouts are numbered in the order they are parented.
 */
using System;
using UnityEngine;
using Xunit;
using IDM = InputDeviceManager;

public class InputDeviceTests
{
	/// <summary>
	/// Makes a layout with one "jump" button and a "horizontal" axis on axis 1 driven by the left
	/// and right keys; gamepad layouts pass null keys, and in these tests their axis value comes
	/// from the joystick axis set on Host.
	/// </summary>
	static InputDevice Device(Transform parent, string name, InputDevice.INPUT_TYPE type, string jump, string left, string right, bool invert = false)
	{
		InputDevice d = new GameObject(name).AddComponent<InputDevice>();
		// The parent places the layout: under the manager it becomes a predefined layout, under a
		// group one of the group's members, and with a null parent it stays standalone.
		d.transform.parent = parent;
		d.name = name;
		d.eInputType = type;
		d.aButtons.Add(new InputDevice.CButton { id = "jump", button = jump });
		d.aAxis.Add(new InputDevice.CAxis { id = "horizontal", axis = 1, bottonNegative = left, bottonPositive = right, invert = invert });
		return d;
	}

	// a manager with keyboard layouts "Arrows" (space) and "Letters" (x), gamepad layouts "Pad" (button 0) and "Pad B" (button 5)
	static IDM Manager()
	{
		// The old scene is cleared first and the objects are made inside Host.Build; one frame
		// runs before the manager is returned, so each test starts after the manager's first
		// frame.
		Host.Reset();
		IDM idm = null;
		Host.Build(() =>
		{
			idm = new GameObject("InputDeviceManager").AddComponent<IDM>();
			Device(idm.transform, "Arrows", InputDevice.INPUT_TYPE.KEYBOARD, "space", "left", "right");
			Device(idm.transform, "Letters", InputDevice.INPUT_TYPE.KEYBOARD, "x", "a", "d");
			Device(idm.transform, "Pad", InputDevice.INPUT_TYPE.GAMEPAD, "0", null, null);
			Device(idm.transform, "Pad B", InputDevice.INPUT_TYPE.GAMEPAD, "5", null, null);
		});
		Host.Frame();
		return idm;
	}

	[Fact]
	public void GamepadThatClicksStartBecomesTheFirstPlayersInput()
	{
		Game.Boot();
		// Joystick numbers start at 1 and gamepad indices at 0, so joystick 2 becomes gamepad 1,
		// bound to player 0 with predefined layout 0.
		Game.Tap("joystick 2 button 0");

		IDM idm = IDM.instance;
		Assert.Equal((int)MenuActions.MENUSCREEN.SLOTS, MenuManager.instance.currentScreen);
		Assert.True(idm.GetPlayerInput(0, 0, out IDM.INPUT_TYPE type, out int index, out IDM.LAYOUT_TYPE layoutType, out int layout));
		Assert.Equal((IDM.INPUT_TYPE.GAMEPAD, 1, IDM.LAYOUT_TYPE.PREDEFINED, 0), (type, index, layoutType, layout));

		Host.Press("joystick 2 button 0");
		Host.SetAxis("joystick 2 axis 1", -0.5f);
		Host.Frame();
		Assert.True(idm.GetButtonDownPlayer("jump", 0));
		Assert.True(idm.GetButtonPlayer("jump", 0));
		Assert.False(idm.GetButtonPlayer("run", 0));
		// An id the layout lacks reads false, and the Pad layout is not inverted, so the joystick
		// value passes through unchanged.
		Assert.Equal(-0.5f, idm.GetAxisPlayer("horizontal", 0));

		Host.Release("joystick 2 button 0");
		Host.Press("space");
		Host.Press("right");
		Host.Frame();
		// Player 0 is bound to the gamepad alone, so space and right reach neither its jump nor
		// its axis, which still reads the held -0.5; the call without a player does see the space
		// press.
		Assert.False(idm.GetButtonPlayer("jump", 0));
		Assert.Equal(-0.5f, idm.GetAxisPlayer("horizontal", 0));
		Assert.True(idm.GetButtonDown("jump"));
	}

	[Fact]
	public void LayoutsMapIdsToKeysAndJoystickNames()
	{
		Host.Reset();
		InputDevice keys = null, inverted = null, pad = null, firstPad = null;
		InputDeviceGroup group = null;
		Host.Build(() =>
		{
			group = new GameObject("Group").AddComponent<InputDeviceGroup>();
			keys = Device(group.transform, "Keys", InputDevice.INPUT_TYPE.KEYBOARD, "x", "left", "right");
			// A second entry for the same id: pressing y alone makes jump go down, so any button
			// listed for an id counts.
			keys.aButtons.Add(new InputDevice.CButton { id = "jump", button = "y" });
			pad = Device(group.transform, "Pad", InputDevice.INPUT_TYPE.GAMEPAD, "3", null, null, true);
			// This layout reads joystick 2 only and its axis is inverted: 0.25 on joystick 2 axis
			// 1 reads -0.25, and the unnumbered joystick button 3 does not press its jump.
			pad.SetGamepadNumber(2);
			inverted = Device(null, "Inverted", InputDevice.INPUT_TYPE.KEYBOARD, "x", "left", "right", true);
			// No gamepad number is set, so this layout answers to the unnumbered joystick button
			// names.
			firstPad = Device(null, "Any pad", InputDevice.INPUT_TYPE.GAMEPAD, "3", null, null);
		});
		Host.Press("y");
		Host.Press("left");
		Host.Press("joystick button 3");
		Host.SetAxis("joystick 2 axis 1", 0.25f);
		Host.Frame();

		Assert.True(keys.GetButtonDown("jump"));
		Assert.Equal(-1f, keys.GetAxis("horizontal"));
		Assert.Equal(1f, inverted.GetAxis("horizontal"));
		Assert.True(firstPad.GetButton("jump"));
		Assert.False(pad.GetButton("jump"));
		Assert.Equal(-0.25f, pad.GetAxis("horizontal"));
		// The members read -1 (keys) and -0.25 (pad), and the group reports -1; the index out of
		// GetButtonDown names the member by child order, 0 being keys.
		Assert.Equal(-1f, group.GetAxis("horizontal"));
		Assert.True(group.GetButtonDown(out string id, out int index));
		Assert.Equal(("jump", 0), (id, index));

		Host.Release("y");
		Host.Press("right");
		Host.Press("joystick 2 button 3");
		Host.Frame();
		// Left and right held together cancel to 0.
		Assert.Equal(0f, keys.GetAxis("horizontal"));
		Assert.False(keys.GetButton("jump"));
		Assert.True(group.GetButton("jump", out index));
		// Now only the pad's button 3 on joystick 2 holds jump, so the group names member 1.
		Assert.Equal(1, index);
		// An unknown id logs an exception line and returns false.
		Assert.Contains("EXCEPTION: InputDevice:", Game.Logged(() => Assert.False(keys.GetButton("fly"))));
	}

	[Fact]
	public void LayoutReassignedByIndexReachesTheInputAndItsPlayer()
	{
		IDM idm = Manager();
		// Player 0 takes keyboard 1, then keyboard 1 and gamepad 2 switch to predefined layout 1,
		// which is Letters for keyboards and Pad B for gamepads.
		Assert.True(idm.AddPlayerInput(0, IDM.INPUT_TYPE.KEYBOARD, 1));
		Assert.True(idm.AssignLayout(IDM.INPUT_TYPE.KEYBOARD, 1, IDM.LAYOUT_TYPE.PREDEFINED, 1));
		Assert.True(idm.AssignLayout(IDM.INPUT_TYPE.GAMEPAD, 2, IDM.LAYOUT_TYPE.PREDEFINED, 1));
		Host.Frame();

		Assert.True(idm.GetPlayerInput(0, 0, out _, out _, out IDM.LAYOUT_TYPE layoutType, out int layout));
		Assert.Equal((IDM.LAYOUT_TYPE.PREDEFINED, 1), (layoutType, layout));
		Assert.Equal("Letters", idm.GetLayoutName(IDM.INPUT_TYPE.KEYBOARD, layoutType, layout));

		// Letters uses x and d, and Pad B button 5 on joystick 3, which is gamepad 2; keyboard 0
		// keeps Arrows and sees no jump from x.
		Host.Press("x");
		Host.Press("d");
		Host.Press("joystick 3 button 5");
		Host.Frame();
		Assert.True(idm.GetButtonPlayer("jump", 0));
		Assert.Equal(1f, idm.GetAxisPlayer("horizontal", 0));
		Assert.True(idm.GetButtonDown("jump", IDM.INPUT_TYPE.KEYBOARD, 1));
		Assert.Equal(1f, idm.GetAxis("horizontal", IDM.INPUT_TYPE.KEYBOARD, 1));
		Assert.False(idm.GetButtonDown("jump", IDM.INPUT_TYPE.KEYBOARD, 0));
		Assert.True(idm.GetButtonDown("jump", IDM.INPUT_TYPE.GAMEPAD, 2));

		Host.Release("x");
		Host.Release("d");
		Host.Press("space");
		Host.Frame();
		Assert.False(idm.GetButtonPlayer("jump", 0));
		Assert.False(idm.GetButtonDown("jump", IDM.INPUT_TYPE.KEYBOARD, 1));
		Assert.True(idm.GetButtonDown("jump", IDM.INPUT_TYPE.KEYBOARD, 0));
	}

	[Fact]
	public void AnInputWithoutItsLayoutGetsAnEmptyDevice()
	{
		Host.Reset();
		IDM idm = null;
		// The manager has no child layouts, yet adding inputs succeeds; the inputs then read
		// nothing and no exception is raised.
		Host.Build(() => idm = new GameObject("InputDeviceManager").AddComponent<IDM>());
		Host.Frame();
		Assert.True(idm.AddPlayerInput(0, IDM.INPUT_TYPE.KEYBOARD, 0));
		Assert.True(idm.AddPlayerInput(0, IDM.INPUT_TYPE.GAMEPAD, 0));
		Host.Press("space");
		Host.Frame();

		Assert.False(idm.GetButtonPlayer("jump", 0));
		Assert.Empty(Host.Exceptions);
	}

	[Fact]
	public void BadIndicesAreRefusedWithALogLine()
	{
		IDM idm = Manager();
		idm.AddPlayerInput(0, IDM.INPUT_TYPE.KEYBOARD, 0);

		void Refused(Func<bool> call, string line)
		{
			// The result starts true so that a false result proves the call ran and refused; each
			// case also needs its exact error line in the log.
			bool result = true;
			Assert.Contains("ERROR: InputDeviceManager: " + line, Game.Logged(() => result = call()));
			Assert.False(result);
		}
		// With the fixture, keyboards 0 and 1 exist, there are two predefined layouts per type and
		// no custom keyboard layout, players 0 and 1 are accepted, and gamepad 4 is out of range.
		Refused(() => idm.AssignPredefinedLayoutKeyboard(2, 0), "AssignPredefinedLayoutKeyboard(): keyboardIndex not available: 2");
		Refused(() => idm.AssignPredefinedLayoutKeyboard(0, 2), "AssignPredefinedLayoutKeyboard(): keyboardLayoutIndex not available: 2");
		Refused(() => idm.AssignLayout(IDM.INPUT_TYPE.KEYBOARD, 0, IDM.LAYOUT_TYPE.CUSTOM, 0), "AssignCustomLayoutKeyboard(): keyboardLayoutIndex not available: 0");
		Refused(() => idm.AssignCustomLayoutGamepad(4, 0), "AssignCustomLayoutGamepad(): gamepadIndex not available: 4");
		Refused(() => idm.AssignPredefinedLayoutGamepad(0, -1), "AssignPredfinedLayoutGamepad(): gamepadLayoutIndex not available: -1");
		Refused(() => idm.AddPlayerInput(2, IDM.INPUT_TYPE.KEYBOARD, 0), "AddPlayerInput(): playerIndex not available: 2");
		Refused(() => idm.AddPlayerInput(1, IDM.INPUT_TYPE.KEYBOARD, 2), "AddPlayerInput(): no valid keyboard with inputIndex available: 2");
		Refused(() => idm.AddPlayerInput(1, IDM.INPUT_TYPE.GAMEPAD, 4), "AddPlayerInput(): no valid gamepad with this index available: 4");
		Refused(() => idm.GetPlayerInput(0, 1, out _, out _), "GetPlayerInput(): index not available: 1");
		Refused(() => idm.ClearPlayerInputs(-1), "ClearPlayerInputs(): playerIndex not available: -1");
		// An out-of-range name comes back as string.Empty, which the comparison turns into false.
		Refused(() => idm.GetPredefinedGamepadLayoutName(2) != string.Empty, "GetPredefinedGamepadLayoutName(): gamepadLayoutIndex not available: 2");

		// The refused calls leave player 0 with its single keyboard input on layout 0 and player 1
		// without any input.
		Assert.True(idm.GetPlayerInput(0, 0, out _, out _, out _, out int layout));
		Assert.Equal(0, layout);
		Assert.False(idm.GetPlayerInput(1, 0, out _, out _));
	}
}
