/*
 * Drives UniversalController3D with simulated keys and frame steps, then checks its movement
 * state, animation state, pushable velocities and position. Most tests call Scene, which resets
 * the host and lays a ground box whose top face is at y = 0. It then spawns the character in
 * ABSOLUTE input mode and runs five frames before any key is pressed. Zones for climbing, swimming
 * or doors are added in the same build callback through Zone. Key presses only act when Host.Frame
 * or Host.Frames advances time, so each assertion follows a frame step.
 */
using System;
using UnityEngine;
using Xunit;
using MS = UniversalController3D.MOVEMENTSTATE;
using AS = UniversalController3D.ANIMATIONSTATE;

public class ControllerTests
{
	// the example's character, read from its UniversalControllerInput3D keys (arrows, a run, d jump, s crouch)
	internal static UniversalController3D Character(Vector3 position)
	{
		// The input component is added after instantiation, so every character spawned here
		// carries one. ABSOLUTE mode is then set so that direction keys are not turned by the
		// camera or by the character's facing.
		GameObject c = UnityEngine.Object.Instantiate(Scenes.Character(), position, Quaternion.identity);
		c.AddComponent<UniversalControllerInput3D>();
		UniversalController3D controller = c.GetComponent<UniversalController3D>();
		controller.movementInputMode = UniversalController3D.MOVEMENT_INPUTMODE.ABSOLUTE;
		return controller;
	}

	/// <summary>
	/// The default y of 2.5 is the height the character is asserted to rest at after landing. more
	/// runs inside the build callback after the character exists, so extra objects join the same
	/// setup pass.
	/// </summary>
	static UniversalController3D Scene(float y = 2.5f, Action more = null)
	{
		Host.Reset();
		// c is captured by the lambda and stays null until Build runs the callback.
		UniversalController3D c = null;
		Host.Build(() =>
		{
			GameObject ground = new GameObject("Ground", typeof(BoxCollider));
			ground.transform.position = new Vector3(0, -0.5f, 0);
			ground.transform.localScale = new Vector3(100, 1, 100);
			c = Character(new Vector3(0, y, 0));
			more?.Invoke();
		});
		// The five frames run before the controller is returned. A character spawned at y = 20 is
		// still in the air at this point.
		Host.Frames(5);
		return c;
	}

	/// <summary>
	/// The object's name and tag are the same string; the tests pass ClimbZone, SwimZone and
	/// DoorZone. angleY turns the trigger box about the vertical axis.
	/// </summary>
	static GameObject Zone(string tag, Vector3 position, Vector3 size, float angleY = 0)
	{
		GameObject z = new GameObject(tag, typeof(BoxCollider));
		z.tag = tag;
		z.GetComponent<BoxCollider>().isTrigger = true;
		z.transform.position = position;
		z.transform.localScale = size;
		z.transform.rotation = Quaternion.AngleAxis(angleY, Vector3.up);
		return z;
	}

	/// <summary>
	/// The key is held for exactly one frame. The release only takes effect on the next frame the
	/// caller runs, so an assertion straight after a tap sees the state after one frame.
	/// </summary>
	static void Tap(string key)
	{
		Host.Press(key);
		Host.Frame();
		Host.Release(key);
	}

	/// <summary>
	/// Looks up the Animation component among the character's children, not only on its root.
	/// </summary>
	static Animation Clip(UniversalController3D c) { return c.GetComponentInChildren<Animation>(); }

	[Fact]
	public void WorldCharacterWalksRunsStopsAndJumpsFromTheKeyboard()
	{
		Game.StartWorld();
		UniversalController3D c = UnityEngine.Object.FindObjectOfType<UniversalController3D>();
		Assert.Equal(AS.STANDING, c.animationState);

		// The world scene's character uses right, left shift and space. The Scene character uses a
		// to run and d to jump.
		Host.Press("right");
		Host.Frames(20);
		Assert.Equal(AS.WALKING, c.animationState);
		Assert.True(c.transform.position.x > 1);
		Host.Press("left shift");
		Host.Frames(40);
		Assert.Equal(AS.RUNNING, c.animationState);
		// Running speed here is 24, against a walking speed of 12 in the other tests.
		Assert.Equal(24, c.pushable.internalVelocity.x, 3);
		Host.Release("left shift");
		Host.Release("right");
		Host.Frames(30);
		Assert.Equal(AS.STANDING, c.animationState);
		// Only right was pressed, so z is expected to stay at 0.
		Assert.Equal(0, c.transform.position.z, 3);

		Host.Press("space");
		Host.Frames(10);
		Host.Release("space");
		Assert.Equal(MS.AIRING, c.movementState);
		Assert.True(c.transform.position.y > 5);
		Host.Frames(60);
		Assert.Equal(MS.WALKING, c.movementState);
		Assert.Equal(2.5f, c.transform.position.y, 2);
		// Host.Exceptions collects exceptions raised during the frames; the test expects none over
		// the whole run.
		Assert.Empty(Host.Exceptions);
	}

	[Theory]
	[InlineData(true, AS.BRAKING)]
	[InlineData(false, AS.WALKING)]
	public void AUTurnBrakesOnlyFromRunning(bool run, AS state)
	{
		// With run set, a is held together with right for 60 frames, which reaches running.
		// Without it, the character only walks. Left is then held for 2 frames.
		UniversalController3D c = Scene();
		if (run) Host.Press("a");
		Host.Press("right");
		Host.Frames(60);
		Host.Release("right");
		Host.Press("left");
		Host.Frames(2);

		Assert.Equal(state, c.animationState);
		// In both cases x velocity is still positive after two frames of left, so the turn has not
		// reversed the motion yet.
		Assert.True(c.pushable.internalVelocity.x > 0);
	}

	[Fact]
	public void HeldJumpRisesHigherThanATap()
	{
		UniversalController3D c = Scene();
		float[] peak = new float[2];
		// On pass 0, d is released after one frame, making a tap. On pass 1, d stays held through
		// the 90-frame window. The peak y is sampled every frame of each pass.
		for (int held = 0; held < 2; held++)
		{
			Host.Press("d");
			Host.Frame();
			if (held == 0) Host.Release("d");
			for (int i = 0; i < 90; i++)
			{
				Host.Frame();
				peak[held] = Mathf.Max(peak[held], c.transform.position.y);
			}
			Host.Release("d");
		}

		// A tap peaks near 5, about 2.5 above the standing height. A held jump goes past 14, and
		// the character is back at 2.5 by the end.
		Assert.InRange(peak[0], 4.5f, 5.5f);
		Assert.True(peak[1] > 14);
		Assert.Equal(2.5f, c.transform.position.y, 2);
	}

	[Fact]
	public void ThirdJumpInARowFromLandingIsATripleJump()
	{
		UniversalController3D c = Scene();
		Host.Press("right");
		Host.Frames(60);
		UniversalController3D.SOUNDEFFECT[] sounds = new UniversalController3D.SOUNDEFFECT[4];
		int[] speeds = new int[4];
		// Each tap is followed by up to 200 frames until the state is WALKING again. Jump 3 is
		// preceded by 30 extra frames on the ground, and its sound and speed show that this wait
		// breaks the chain.
		for (int j = 0; j < 4; j++)
		{
			if (j == 3) Host.Frames(30);
			Tap("d");
			sounds[j] = c.soundEffect;
			// The upward speed is read on the tap's own frame and rounded to an int, which gives
			// 24, 24, 30 and 24.
			speeds[j] = (int)Math.Round(c.pushable.gravityVelocity.y);
			for (int i = 0; i < 200 && c.movementState != MS.WALKING; i++) Host.Frame();
		}

		Assert.Equal(new[] { UniversalController3D.SOUNDEFFECT.JUMPING, UniversalController3D.SOUNDEFFECT.JUMPING, UniversalController3D.SOUNDEFFECT.JUMPING_TRIPLE, UniversalController3D.SOUNDEFFECT.JUMPING }, sounds);
		Assert.Equal(new[] { 24, 24, 30, 24 }, speeds);
	}

	[Fact]
	public void CrouchingStandsAndCrouchingAtSpeedSlides()
	{
		UniversalController3D c = Scene();
		Host.Press("s");
		Host.Frames(5);
		Assert.Equal(AS.CROUCHING, c.animationState);
		Assert.True(c.isCrouching);
		Host.Release("s");
		Host.Press("a");
		Host.Press("right");
		Host.Frames(60);
		Host.Press("s");
		Host.Frames(20);

		Assert.Equal(MS.SLIDING, c.movementState);
		Assert.Equal(AS.SLIDING, c.animationState);
		// Crouching while running slides at between 6 and 23 after 20 frames. That is below the
		// running speed of 24 but not yet stopped.
		Assert.InRange(c.pushable.internalVelocity.x, 6, 23);
		Host.Release("s");
		Host.Frames(20);
		Assert.Equal(MS.WALKING, c.movementState);
	}

	[Theory]
	[InlineData(20, true)]
	[InlineData(6, false)]
	public void CrouchHighInTheAirStampsDownAndFinishesOnTheGround(float y, bool stamps)
	{
		// Spawned at y = 20, a crouch tap starts a stamp. At y = 6 it stays AIRING, and the test
		// ends there.
		UniversalController3D c = Scene(y);
		Tap("s");
		Assert.Equal(stamps ? MS.STAMPING : MS.AIRING, c.movementState);
		if (!stamps) return;
		float height = c.transform.position.y;
		// For 14 frames the stamp hangs in STAMPING_START at the height where it began.
		Host.Frames(14);
		Assert.Equal(AS.STAMPING_START, c.animationState);
		Assert.Equal(height, c.transform.position.y, 3);
		float fastest = 0;
		// The loop is capped at 60 frames. Downward speed is expected to peak at exactly 60 before
		// isReallyGrounded turns true.
		for (int i = 0; i < 60 && !c.isReallyGrounded; i++)
		{
			Host.Frame();
			fastest = Mathf.Max(fastest, -c.pushable.gravityVelocity.y);
		}
		Assert.Equal(60, fastest, 3);
		Host.Frame();
		// One frame after touchdown the animation is STAMPING_FINISH. WALKING returns 16 frames
		// later.
		Assert.Equal(AS.STAMPING_FINISH, c.animationState);
		Host.Frames(16);
		Assert.Equal(MS.WALKING, c.movementState);

		// a crouch held into a jump still crouches in the air after the stamp
		Host.Press("s");
		Host.Frames(5);
		Host.Press("d");
		Host.Frames(5);
		Assert.Equal(MS.AIRING, c.movementState);
		Assert.True(c.isCrouching);
	}

	[Fact]
	public void FallingAgainstAWallSlidesDownItAndJumpsAway()
	{
		// The wall box spans x from 2 to 3 and y from 0 to 40. The character, spawned at (0, 20,
		// 0), meets its face by holding right.
		UniversalController3D c = Scene(20, () =>
		{
			GameObject wall = new GameObject("Wall", typeof(BoxCollider));
			wall.transform.position = new Vector3(2.5f, 20, 0);
			wall.transform.localScale = new Vector3(1, 40, 10);
		});
		Host.Press("right");
		Host.Frames(20);
		Assert.Equal(MS.WALLSLIDING, c.movementState);
		Assert.Equal(AS.WALLSLIDING, c.animationState);
		// While wall sliding, the fall speed is held at 36.
		Assert.Equal(-36, c.pushable.gravityVelocity.y, 3);

		Tap("d");
		Host.Frames(5);
		Host.Release("right");
		Assert.Equal(MS.AIRING, c.movementState);
		// The jump pushes away from the wall at 12 in -x, even though right stays held for five
		// frames.
		Assert.Equal(-12, c.pushable.internalVelocity.x, 3);
		Assert.True(c.pushable.gravityVelocity.y > 0);
	}

	[Theory]
	[InlineData(ClimbZoneProperties.CLIMBZONE_TYPE.BOTH, "up", 0, 8)]
	[InlineData(ClimbZoneProperties.CLIMBZONE_TYPE.BOTH, "right", 8, 0)]
	[InlineData(ClimbZoneProperties.CLIMBZONE_TYPE.VERTICAL, "up", 0, 8)]
	[InlineData(ClimbZoneProperties.CLIMBZONE_TYPE.VERTICAL, "right", 0, 0)]
	[InlineData(ClimbZoneProperties.CLIMBZONE_TYPE.HORIZONTAL, "up", 0, 0)]
	[InlineData(ClimbZoneProperties.CLIMBZONE_TYPE.HORIZONTAL, "right", 8, 0)]
	public void ClimbZoneIsClimbedInTheDirectionsItsTypeAllows(ClimbZoneProperties.CLIMBZONE_TYPE type, string key, float x, float y)
	{
		// The 20-by-20 climb zone sits at z = 2 and is turned 180 degrees. Holding up for 20
		// frames moves the character forward into it, where it starts CLIMBING.
		UniversalController3D c = Scene(2.5f, () => Zone("ClimbZone", new Vector3(0, 10, 2), new Vector3(20, 20, 1), 180).AddComponent<ClimbZoneProperties>().type = type);
		Host.Press("up");
		Host.Frames(20);
		Host.Release("up");
		Assert.Equal(MS.CLIMBING, c.movementState);
		Host.Press(key);
		Host.Frames(10);

		Assert.Equal(MS.CLIMBING, c.movementState);
		// The allowed axis moves at 8 and a blocked one stays at 0. lastClimbingSpeed equals x +
		// y, which is 8 or 0 here, because at most one component is non-zero.
		Assert.Equal(x, c.pushable.internalVelocity.x, 3);
		Assert.Equal(y, c.pushable.internalVelocity.y, 3);
		Assert.Equal(x + y, c.lastClimbingSpeed, 3);
		Tap("d");
		Assert.Equal(MS.AIRING, c.movementState);
	}

	[Fact]
	public void SwimZoneSwimsWithWeakGravityAndAShortJump()
	{
		// The 20-unit swim zone centred at y = 10 spans y from 0 to 20 and x from -10 to 10, so
		// the whole walk happens inside it.
		UniversalController3D c = Scene(2.5f, () => Zone("SwimZone", new Vector3(0, 10, 0), new Vector3(20, 20, 20)));
		Host.Press("right");
		Host.Frames(20);
		Host.Release("right");
		Assert.Equal(MS.SWIMMING, c.movementState);
		Assert.Equal(AS.SWIMMING, c.animationState);

		Tap("d");
		Host.Frames(20);
		Assert.Equal(MS.SWIMMING, c.movementState);
		// Twenty frames after a jump tap, the character is still SWIMMING and rising at between 3
		// and 6.
		Assert.InRange(c.pushable.gravityVelocity.y, 3, 6);
	}

	[Fact]
	public void DoorZoneWalksTheCharacterInAtItsSpeedForItsTime()
	{
		UniversalController3D c = Scene(2.5f, () =>
		{
			// The door trigger is 2 units wide at z = 2. Holding up moves toward +z into it.
			DoorZoneProperties door = Zone("DoorZone", new Vector3(0, 0, 2), new Vector3(2, 2, 2)).AddComponent<DoorZoneProperties>();
			door.time = 0.5f;
			door.speed = 4;
		});
		Host.Press("up");
		Host.Frames(10);
		Host.Release("up");
		Assert.Equal(MS.ENTERING, c.movementState);
		// While ENTERING, the z velocity equals the door's speed of 4.
		Assert.Equal(4, c.pushable.internalVelocity.z, 3);
		Host.Frames(30);
		Assert.Equal(MS.WALKING, c.movementState);
		Assert.Equal(2.5f, c.transform.position.y, 2);
	}

	[Fact]
	public void MoveInstructionsMoveTheCharacterStepByStepThenHandBack()
	{
		UniversalController3D c = Scene();
		// The instructions are added before the state is set to SCRIPTED. They then run in list
		// order: 0.5 s at 6 along +x, then 0.5 s at 4 along +z.
		c.aMoveInstructions.Add(new UniversalController3D.CMoveInstruction { time = 0.5f, speed = 6, direction = Vector3.right });
		c.aMoveInstructions.Add(new UniversalController3D.CMoveInstruction { time = 0.5f, speed = 4, direction = Vector3.forward });
		c.movementState = MS.SCRIPTED;
		Host.Frames(20);
		Assert.Equal(6, c.pushable.internalVelocity.x, 3);
		Host.Frames(30);
		Assert.Equal(4, c.pushable.internalVelocity.z, 3);
		Host.Frames(20);

		Assert.Equal(MS.WALKING, c.movementState);
		// Once both steps end, the step index is back at 0 and control returns to WALKING.
		Assert.Equal(0, c.currentMoveInstructionStep);
		// The distances are speed times time: 6 × 0.5 = 3 in x and 4 × 0.5 = 2 in z. A precision
		// of 0 compares rounded values.
		Assert.Equal(3, c.transform.position.x, 0);
		Assert.Equal(2, c.transform.position.z, 0);
	}

	[Fact]
	public void TriggeredMovementsJumpFreezeRespawnAndDie()
	{
		UniversalController3D c = Scene();
		c.TriggerJumping();
		Host.Frame();
		// A triggered jump gives the same upward speed of 24 as a keyed jump.
		Assert.Equal(24, c.pushable.gravityVelocity.y, 3);
		Host.Frames(60);
		c.TriggerLosingHeart(1);
		c.TriggerCheering();
		Host.Frames(30);
		// About 0.5 of blinking time is left after 30 frames. The triggered movement is back to
		// NONE.
		Assert.Equal(0.5f, c.timeLeftBlinking, 1);
		Assert.Equal(UniversalController3D.TRIGGEREDMOVEMENT.NONE, c.triggeredMovement);

		c.TriggerFreezing();
		Host.Press("right");
		Host.Frames(10);
		Assert.Equal(MS.NONE, c.movementState);
		Assert.False(c.pushable.enabled);
		Assert.Equal(0, c.transform.position.x, 3);
		// Freezing left the pushable disabled and the character at x = 0 despite right being held.
		// The test re-enables the pushable itself before respawning.
		c.pushable.enabled = true;
		c.TriggerRespawn(new Vector3(5, 2.5f, 5));
		Assert.Equal(new Vector3(5, 2.5f, 5), c.transform.position);
		Host.Frames(10);
		Assert.Equal(MS.WALKING, c.movementState);
		Host.Release("right");

		c.TriggerDying();
		Host.Frames(60);
		Assert.Equal(MS.NONE, c.movementState);
		// After dying, the capsule collider is off. The character ends up behind the start (z <
		// -20) and below the ground's top (y < 0).
		Assert.False(c.GetComponent<CapsuleCollider>().enabled);
		Assert.True(c.transform.position.z < -20);
		Assert.True(c.transform.position.y < 0);
	}

	[Fact]
	public void RestrictionTo2DKeepsTheCharacterInItsPlane()
	{
		UniversalController3D c = Scene();
		c.restrictMovement = true;
		// The flag is set on both the controller and its pushable.
		c.pushable.restrictMovement = true;
		Host.Press("up");
		Host.Press("right");
		Host.Frames(30);

		Assert.True(c.transform.position.x > 2);
		Assert.Equal(0, c.transform.position.z, 3);
		Assert.Equal(0, c.pushable.internalVelocity.z, 3);

		// Only the controller's flag is cleared, and the pushable's flag stays true. z still grows
		// past 2, so here the controller's flag alone holds the character to z = 0.
		c.restrictMovement = false;
		Host.Frames(30);
		Assert.True(c.transform.position.z > 2);
	}

	[Theory]
	[InlineData(UniversalController3D.MOVEMENT_INPUTMODE.RELATIVE_TO_CAMERA, 1, 0)]
	[InlineData(UniversalController3D.MOVEMENT_INPUTMODE.RELATIVE_TO_CHARACTER, -1, 0)]
	[InlineData(UniversalController3D.MOVEMENT_INPUTMODE.ABSOLUTE, 0, -1)]
	public void UpIsTurnedByTheCameraTheCharacterOrTheAbsoluteAxes(UniversalController3D.MOVEMENT_INPUTMODE mode, float x, float z)
	{
		UniversalController3D c = Scene(2.5f, () =>
		{
			// The spawned character is found by its Player tag and yawed -90 degrees, which makes
			// its forward -x. The camera is yawed +90, which makes its forward +x, and pitched 20
			// degrees.
			GameObject.FindWithTag("Player").transform.rotation = Quaternion.AngleAxis(-90, Vector3.up);
			new GameObject("Camera").transform.rotation = Quaternion.AngleAxis(90, Vector3.up) * Quaternion.AngleAxis(20, Vector3.right);
		});
		c.movementInputMode = mode;
		c.cameraTransform = GameObject.Find("Camera").transform;
		// absoluteVertical = -forward makes up map to -z in ABSOLUTE mode.
		c.absoluteVertical = -Vector3.forward;
		Host.Press("up");
		Host.Frames(30);

		// Each mode gives full walking speed 12 along one axis. For example, camera mode gives
		// (12, 0, 0), and the camera's pitch does not shorten it.
		Assert.Equal(x * 12, c.pushable.internalVelocity.x, 2);
		Assert.Equal(z * 12, c.pushable.internalVelocity.z, 2);
	}

	[Theory]
	[InlineData(true)]
	[InlineData(false)]
	public void WithoutInputComponentsTheDefaultAxesDrive(bool component)
	{
		UniversalController3D c = Scene();
		if (!component)
		{
			// The component is flagged and then destroyed. Unity removes a destroyed component
			// only at the end of the frame, so a frame runs before ReinitControllerInputs looks
			// for inputs again.
			c.GetComponent<UniversalControllerInput3D>().doIgnore = true;
			UnityEngine.Object.Destroy(c.GetComponent<UniversalControllerInput3D>());
			Host.Frame();
			c.ReinitControllerInputs();
		}
		Host.Press("right");
		Host.SetAxis("Horizontal_P1", -1);
		Host.Frames(30);

		// With the component, the keyboard's right gives +12 and the -1 axis has no effect.
		// Without it, the Horizontal_P1 axis drives the character to -12.
		Assert.Equal(component ? 12 : -12, c.pushable.internalVelocity.x, 3);
	}

	[Fact]
	public void AnimatorCrossfadesTheControllersClipWithRunSpeed()
	{
		Animation a = Clip(Scene());
		Assert.Equal("Idle", a.HostLastCrossFade);

		Host.Press("right");
		Host.Frames(30);
		Assert.Equal("Walking", a.HostLastCrossFade);
		// The walking clip plays at 0.15 × 12 = 1.8, and the running clip at 0.15 × 24 = 3.6.
		Assert.Equal(0.15f * 12, a["Walking"].speed, 3);
		Host.Press("a");
		Host.Frames(60);
		Assert.Equal("Running", a.HostLastCrossFade);
		Assert.Equal(0.15f * 24, a["Running"].speed, 3);
		Host.Release("a");
		Host.Release("right");
		// Both keys are released before s is pressed, and the character is still moving fast
		// enough to slide.
		Host.Press("s");
		Host.Frames(60);
		Assert.Equal("Sliding", a.HostLastCrossFade);
		Host.Release("s");
		Host.Press("d");
		Host.Frames(5);
		Assert.Equal("Airing", a.HostLastCrossFade);
		Host.Release("d");
		Host.Frames(20);
		// Holding d for five frames crossfades to Airing. Twenty frames after release it shows
		// Falling.
		Assert.Equal("Falling", a.HostLastCrossFade);
	}

	[Fact]
	public void AnimatorTakesTheClimbAndSwimSpeeds()
	{
		UniversalController3D c = Scene(2.5f, () =>
		{
			ClimbZoneProperties zone = Zone("ClimbZone", new Vector3(0, 10, 2), new Vector3(4, 20, 1), 180).AddComponent<ClimbZoneProperties>();
			zone.type = ClimbZoneProperties.CLIMBZONE_TYPE.VERTICAL;
			zone.speedFactor = 0.5f;
		});
		Host.Press("up");
		Host.Frames(30);
		Assert.Equal("Climbing", Clip(c).HostLastCrossFade);
		// With speedFactor 0.5, the climbing clip plays at 0.15 × 4 = 0.6. The 4 is half the 8
		// that the climb-zone test asserts.
		Assert.Equal(0.15f * 4, Clip(c)["Climbing"].speed, 3);
		Host.Press("right");
		Host.Release("up");
		Host.Frames(2);
		// Two frames of right, with up released, crossfade to Climbing_90_Right inside the
		// vertical-only zone.
		Assert.Equal("Climbing_90_Right", Clip(c).HostLastCrossFade);

		// A second Scene call resets the host and rebuilds it with a swim zone, so c now refers to
		// the new character.
		c = Scene(2.5f, () => Zone("SwimZone", new Vector3(0, 10, 0), new Vector3(20, 20, 20)));
		Host.Press("right");
		Host.Frames(60);
		Assert.Equal("Swimming", Clip(c).HostLastCrossFade);
		// The swimming clip speed is 0.5 × 0.1 × 12 = 0.6, checked to two decimals.
		Assert.Equal(0.5f * 0.1f * 12, Clip(c)["Swimming"].speed, 2);
	}
}
