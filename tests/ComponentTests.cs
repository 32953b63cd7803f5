using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using Xunit;

public class ZoneMark : MonoBehaviour { }

/// <summary>
/// Logs the current zone's name, or none, on each update the base class reports, so the test can
/// compare updates with the zones it saw.
/// </summary>
public class ZoneStack : IZoneStack<ZoneMark>
{
	public List<string> updates = new List<string>();
	protected override void ZoneUpdated() { updates.Add(currentZone ? currentZone.name : "none"); }
}

public class ComponentTests
{
	static GameObject Body(Vector3 at, string tag = "Player")
	{
		GameObject go = new GameObject("Body", typeof(Rigidbody), typeof(BoxCollider));
		go.tag = tag;
		go.transform.position = at;
		return go;
	}

	static GameObject Trigger(string name, Vector3 at, float size, params Type[] types)
	{
		GameObject go = new GameObject(name, types);
		BoxCollider box = go.AddComponent<BoxCollider>();
		box.isTrigger = true;
		box.size = Vector3.one * size;
		go.transform.position = at;
		return go;
	}

	static void Near(Vector3 expected, Vector3 actual, float tolerance = 0.01f)
	{
		Assert.True((expected - actual).magnitude <= tolerance, $"expected ({expected.x}, {expected.y}, {expected.z}) got ({actual.x}, {actual.y}, {actual.z})");
	}

	/// <summary>
	/// Heading of the rotated forward about the up axis in degrees: 0 along +z, 90 along +x.
	/// </summary>
	static float Yaw(Transform t)
	{
		Vector3 f = t.rotation * Vector3.forward;
		return MathF.Atan2(f.x, f.z) * Mathf.Rad2Deg;
	}

	static void Child(Transform parent, string name, Vector3 at, float yaw = 0, float scale = 1)
	{
		Transform t = new GameObject(name).transform;
		t.SetParent(parent, false);
		t.localPosition = at;
		t.localRotation = Quaternion.AngleAxis(yaw, Vector3.up);
		t.localScale = Vector3.one * scale;
	}

	[Theory]
	[InlineData(true)]
	[InlineData(false)]
	public void PlatformMovesThroughItsPositions(bool loop)
	{
		Host.Reset();
		Moving moving = null;
		Host.Build(() =>
		{
			moving = new GameObject("Platform", typeof(Moving)).GetComponent<Moving>();
			moving.stepTime = 1;
			moving.doLoop = loop;
			Transform positions = new GameObject("Positions").transform;
			positions.SetParent(moving.transform, false);
			Child(positions, "1", new Vector3(0, 0, 0));
			Child(positions, "2", new Vector3(10, 0, 0), 90, 2);
			Child(positions, "3", new Vector3(10, 0, 10), 90, 3);
		});
		// The expectations take 60 frames per step of stepTime 1: after 31 frames it is about
		// halfway from 1 to 2, at (5,0,0) with yaw 45 and scale 1.5, and 60 frames later halfway
		// from 2 to 3, at (10,0,5) with scale 2.5.
		Host.Frames(31);
		Near(new Vector3(5, 0, 0), moving.transform.position, 0.35f);
		Assert.Equal(45f, Yaw(moving.transform), 1f);
		Near(Vector3.one * 1.5f, moving.transform.localScale, 0.05f);

		Host.Frames(60);
		Near(new Vector3(10, 0, 5), moving.transform.position, 0.35f);
		Near(Vector3.one * 2.5f, moving.transform.localScale, 0.05f);

		// On the third step a looping platform heads from 3 back to 1, halfway at (5,0,5), then
		// halfway from 1 to 2 again; without looping it stops at 3, disabled, with yaw 90.
		Host.Frames(60);
		Assert.Equal(loop, moving.enabled);
		Near(loop ? new Vector3(5, 0, 5) : new Vector3(10, 0, 10), moving.transform.position, 0.5f);
		Host.Frames(60);
		Near(loop ? new Vector3(5, 0, 0) : new Vector3(10, 0, 10), moving.transform.position, 0.6f);
		Assert.Equal(loop ? 45f : 90f, Yaw(moving.transform), 5f);
	}

	[Fact]
	public void PlatformWithoutStepTimeTakesAPositionAFrame()
	{
		Host.Reset();
		Moving moving = null;
		Host.Build(() =>
		{
			moving = new GameObject("Platform", typeof(Moving)).GetComponent<Moving>();
			moving.stepTime = 0;
			Transform positions = new GameObject("Positions").transform;
			positions.SetParent(moving.transform, false);
			Child(positions, "1", new Vector3(0, 0, 0));
			Child(positions, "2", new Vector3(10, 0, 0));
		});
		// With stepTime 0 it is expected to jump one position a frame, reaching 2 after two frames
		// and wrapping back to 1 on the third.
		Host.Frames(2);
		Near(new Vector3(10, 0, 0), moving.transform.position);
		Host.Frame();
		Near(Vector3.zero, moving.transform.position);
	}

	[Fact]
	public void HollowFadesWhilePlayersAreInside()
	{
		Host.Reset();
		GameObject player = null;
		Hollow hollow = null;
		Host.Build(() =>
		{
			player = Body(new Vector3(10, 0, 0));
			hollow = Trigger("Wall", Vector3.zero, 4, typeof(MeshRenderer), typeof(Hollow)).GetComponent<Hollow>();
		});
		// The first read of materials makes the renderer's own copies, and later reads return the
		// same array, so this reference sees the changes made through materials.
		Material material = hollow.GetComponent<Renderer>().materials[0];
		Host.Frames(2);
		player.transform.position = Vector3.zero;
		// Inside the 4-unit wall the alpha is expected to fall toward 0.5: about 0.75 after 16
		// frames, then exactly 0.5 with the transparent shader after 30 more; leaving brings back
		// 1 and Diffuse within 60.
		Host.Frames(16);
		Assert.True(hollow.hollow);
		Assert.Equal(0.75f, material.color.a, 0.05f);
		Host.Frames(30);
		Assert.Equal(0.5f, material.color.a);
		Assert.Equal("Transparent/Diffuse", material.shader.name);

		player.transform.position = new Vector3(10, 0, 0);
		Host.Frames(60);
		Assert.False(hollow.hollow);
		Assert.Equal(0, hollow.playerCount);
		Assert.Equal(1f, material.color.a);
		Assert.Equal("Diffuse", material.shader.name);
	}

	[Fact]
	public void HollowSwitchMakesTransparentAndTurnsCollidersOff()
	{
		Host.Reset();
		HollowSwitch hollow = null, bare = null;
		Host.Build(() =>
		{
			hollow = new GameObject("Wall", typeof(MeshRenderer), typeof(SphereCollider), typeof(CapsuleCollider), typeof(HollowSwitch)).GetComponent<HollowSwitch>();
			hollow.startHollow = true;
			hollow.alpha = 0.3f;
			bare = new GameObject("Bare", typeof(MeshRenderer), typeof(HollowSwitch)).GetComponent<HollowSwitch>();
		});
		Host.Frame();
		Material material = hollow.GetComponent<Renderer>().materials[0];
		Assert.False(hollow.GetComponent<SphereCollider>().enabled || hollow.GetComponent<CapsuleCollider>().enabled);
		Assert.Equal(0.3f, material.color.a);
		Assert.Equal("Transparent/Diffuse", material.shader.name);

		Assert.True(hollow.SetHollow(false));
		Assert.True(hollow.GetComponent<SphereCollider>().enabled && hollow.GetComponent<CapsuleCollider>().enabled);
		Assert.Equal(1f, material.color.a);
		Assert.Equal("Diffuse", material.shader.name);

		// An object with a renderer but no colliders is expected to disable its switch, and
		// SetHollow on it returns false.
		Assert.False(bare.enabled);
		Assert.False(bare.SetHollow(true));
	}

	[Theory]
	[InlineData(true, "HalfVisible")]
	[InlineData(false, "Invisible")]
	public void HollowBlockFollowsItsZoneAndSwitch(bool halfVisible, string off)
	{
		Host.Reset();
		GameObject player = null;
		Animator block = null, other = null;
		Host.Build(() =>
		{
			player = Body(new Vector3(-20, 0, 0));
			HollowBlock hollow = new GameObject("Block", typeof(HollowBlock)).GetComponent<HollowBlock>();
			hollow.halfVisible = halfVisible;
			hollow.triggerZone_A = Trigger("Zone", Vector3.zero, 4, typeof(TriggerZone)).GetComponent<TriggerZone>();
			hollow.triggerSwitch_B = Trigger("Switch", new Vector3(20, 0, 0), 4, typeof(TriggerSwitch)).GetComponent<TriggerSwitch>();
			block = new GameObject("Cube", typeof(Animator)).GetComponent<Animator>();
			block.runtimeAnimatorController = new RuntimeAnimatorController { name = "HollowBlock" };
			block.transform.SetParent(hollow.transform);
			other = new GameObject("Other", typeof(Animator)).GetComponent<Animator>();
			other.runtimeAnimatorController = new RuntimeAnimatorController { name = "Door" };
			other.transform.SetParent(hollow.transform);
		});

		string[] states = { "Visible", "HalfVisible", "Invisible" };
		void Shows(string state)
		{
			foreach (string s in states)
			{
				Assert.Equal(s == state, block.GetBool(s));
				Assert.False(other.GetBool(s));
			}
		}
		void MoveTo(float x)
		{
			player.transform.position = new Vector3(x, 0, 0);
			Host.Frames(3);
		}

		// Expected: the zone at 0 shows the block only while the player is inside, and each touch
		// of the switch at 20 toggles it between Visible and the off state.
		Host.Frame();
		Shows(off);
		MoveTo(0);
		Shows("Visible");
		MoveTo(-20);
		Shows(off);
		MoveTo(20);
		Shows("Visible");
		MoveTo(-20);
		Shows("Visible");
		MoveTo(20);
		Shows(off);
	}

	[Fact]
	public void GraphicsKeysChangeQualityResolutionAndFullScreenInTheMenu()
	{
		Game.Boot();
		Assert.Equal((1024, 576, false), (Screen.width, Screen.height, Screen.fullScreen));

		Game.Tap("1");
		Assert.Equal(0, QualitySettings.GetQualityLevel());
		Game.Tap("2");
		Assert.Equal(3, QualitySettings.GetQualityLevel());
		Game.Tap("3");
		Assert.Equal(5, QualitySettings.GetQualityLevel());
		Game.Tap("9");
		Assert.Equal((800, 450), (Screen.width, Screen.height));
		Game.Tap("0");
		Assert.True(Screen.fullScreen);
		Game.Tap("0");
		Assert.Equal((800, 450, false), (Screen.width, Screen.height, Screen.fullScreen));
		Game.Tap("9");
		Assert.Equal((1024, 576), (Screen.width, Screen.height));
	}

	[Fact]
	public void GraphicsKeysAreIgnoredWhileNoMenuIsOpen()
	{
		Game.StartWorld();
		Assert.Equal((int)MenuActions.MENUSCREEN.NONE, MenuManager.instance.currentScreen);
		Game.Tap("1");
		Game.Tap("9");
		Assert.Equal(5, QualitySettings.GetQualityLevel());
		Assert.Equal(1024, Screen.width);

		Game.Tap("return");
		Assert.Equal((int)MenuActions.MENUSCREEN.WORLD, MenuManager.instance.currentScreen);
		Game.Tap("1");
		Assert.Equal(0, QualitySettings.GetQualityLevel());
	}

	[Fact]
	public void MatrixBlenderMovesTheProjectionToTheTarget()
	{
		Host.Reset();
		MatrixBlender blender = null;
		Host.Build(() => blender = new GameObject("Camera", typeof(Camera), typeof(MatrixBlender)).GetComponent<MatrixBlender>());
		Camera camera = blender.GetComponent<Camera>();
		Host.Frame();
		// Index 14 is row 2, column 3 in the column-by-column layout (2 + 4 * 3).
		Matrix4x4 target = Matrix4x4.identity;
		target[0] = 3;
		target[14] = -2;

		blender.BlendToMatrix(target, 1);
		// Halfway after 30 frames: entry 0 at 2 between 1 and 3, entry 14 at -1 between 0 and -2.
		Host.Frames(30);
		Assert.True(blender.isBlending);
		Assert.Equal(2f, camera.projectionMatrix[0], 2);
		Assert.Equal(-1f, camera.projectionMatrix[14], 2);

		// Interrupting is expected to change the matrix at once, before any frame, and the new
		// blend to end exactly on identity within 13 frames.
		blender.InterruptAndBlendToMatrix(Matrix4x4.identity, 1);
		Assert.Equal(2f - 0.896f, camera.projectionMatrix[0], 2);
		Host.Frames(13);
		Assert.False(blender.isBlending);
		Assert.Equal(1f, camera.projectionMatrix[0]);
		Assert.Equal(0f, camera.projectionMatrix[14]);

		// A full 61-frame blend ends exactly on the target, and entries it leaves alone, such as
		// 5, stay at 1.
		blender.BlendToMatrix(target, 1);
		Host.Frames(61);
		Assert.False(blender.isBlending);
		Assert.Equal(3f, camera.projectionMatrix[0]);
		Assert.Equal(1f, camera.projectionMatrix[5]);
	}

	[Fact]
	public void PlayerEnteringALevelEventTriggerReachesTheLevelManager()
	{
		Game.StartWorld();
		GameObject player = GameObject.FindWithTag("Player");
		LevelEventTrigger trigger = null;
		Host.Build(() => trigger = Trigger("Event", player.transform.position, 2, typeof(LevelEventTrigger)).GetComponent<LevelEventTrigger>());
		Host.Frames(5);
		Assert.True(trigger.enabled);
		Assert.Empty(Host.Exceptions);
	}

	[Fact]
	public void LevelEventTriggerWithoutLevelManagerDisablesItself()
	{
		Host.Reset();
		LevelEventTrigger trigger = null;
		Host.Build(() => trigger = Trigger("Event", Vector3.zero, 2, typeof(LevelEventTrigger)).GetComponent<LevelEventTrigger>());
		// In a bare scene the first frame is expected to log this error and disable the trigger.
		Assert.Contains("ERROR: LevelEventTrigger: Start(): no LevelManager found!", Game.Logged(() => Host.Frame()));
		Assert.False(trigger.enabled);
	}

	[Theory]
	[InlineData(ZoneStack.PRIORITY.LAST, new float[] { -1, 1.5f, -1, 10 }, "A,B,A,none")]
	[InlineData(ZoneStack.PRIORITY.FIRST, new float[] { -1, 1.5f, 4, 10 }, "A,A,B,none")]
	public void ZoneStackKeepsTheCurrentZoneByPriority(ZoneStack.PRIORITY priority, float[] path, string zones)
	{
		Host.Reset();
		ZoneStack stack = null;
		Host.Build(() =>
		{
			// At scale 0.5 the body's unit box spans ±0.25; A covers -2..2, B covers 1..5, and
			// Plain, without ZoneMark, covers -1.5..-0.5.
			stack = Body(new Vector3(-10, 0, 0)).AddComponent<ZoneStack>();
			stack.priority = priority;
			stack.transform.localScale = Vector3.one * 0.5f;
			Trigger("A", Vector3.zero, 4, typeof(ZoneMark));
			Trigger("B", new Vector3(3, 0, 0), 4, typeof(ZoneMark));
			Trigger("Plain", new Vector3(-1, 0, 0), 1);
		});
		Host.Frame();
		List<string> seen = new List<string>();
		// At -1 the body is in A and Plain, at 1.5 in A and B, at 4 only in B, and at 10 in none:
		// LAST takes the newest zone, B at 1.5, while FIRST keeps A until A is left.
		foreach (float x in path)
		{
			stack.transform.position = new Vector3(x, 0, 0);
			Host.Frame();
			seen.Add(stack.currentZone ? stack.currentZone.name : "none");
		}
		Assert.Equal(zones, string.Join(",", seen));
		Assert.Equal(zones, string.Join(",", stack.updates));

		stack.enabled = false;
		stack.transform.position = Vector3.zero;
		Host.Frame();
		Assert.False(stack.currentZone);
	}

	[Theory]
	[InlineData(typeof(UniversalControllerInput))]
	[InlineData(typeof(UniversalControllerInput2D))]
	[InlineData(typeof(UniversalControllerInput3D))]
	public void ControllerInputReadsAxesWithInversion(Type type)
	{
		Host.Reset();
		// Dynamic calls the same member names on each of the three types; the expectations read
		// joystick 1 axes 1, 2 and 3 as horizontal 1, vertical 1 and horizontal 2 by default.
		dynamic input = new GameObject("Input").AddComponent(type);
		input.axisVertical_2 = "stick y";
		input.bInvertAxisVertical_1 = true;
		input.bInvertAxisHorizontal_2 = true;
		Host.SetAxis("joystick 1 axis 1", 0.25f);
		Host.SetAxis("joystick 1 axis 2", 0.5f);
		Host.SetAxis("joystick 1 axis 3", 0.75f);
		Host.SetAxis("stick y", -1f);

		// Inverted axes flip sign, so 0.5 reads -0.5 and 0.75 reads -0.75; the renamed vertical 2
		// reads -1 from stick y unchanged.
		Assert.Equal(0.25f, (float)input.GetAxisHorizontal_1());
		Assert.Equal(-0.5f, (float)input.GetAxisVertical_1());
		Assert.Equal(-0.75f, (float)input.GetAxisHorizontal_2());
		Assert.Equal(-1f, (float)input.GetAxisVertical_2());
	}

	[Fact]
	public void ControllerInputCopyToCopiesEverySetting()
	{
		Host.Reset();
		UniversalControllerInput3D source = new GameObject("A").AddComponent<UniversalControllerInput3D>();
		UniversalControllerInput3D destination = new GameObject("B").AddComponent<UniversalControllerInput3D>();
		// Only fields declared on the 3D type itself; each gets a value unlike its default: bools
		// negated, strings their own field name, any other field a distinct KeyCode 100 + i.
		FieldInfo[] fields = typeof(UniversalControllerInput3D).GetFields(BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly);
		for (int i = 0; i < fields.Length; i++)
		{
			FieldInfo f = fields[i];
			object value = f.FieldType == typeof(bool) ? !(bool)f.GetValue(source) : f.FieldType == typeof(string) ? f.Name : (object)(KeyCode)(100 + i);
			f.SetValue(source, value);
		}

		Assert.True(source.CopyTo(ref destination));
		foreach (FieldInfo f in fields)
		{
			if (f.Name != "doIgnore") Assert.True(Equals(f.GetValue(source), f.GetValue(destination)), f.Name);
		}
	}
}
