/*
 * Tests for the Pushable component. Each test resets the Host, builds a scene inside Host.Build,
 * then steps frames and asserts on positions and state fields. Scenes are made from Game.Block
 * solids, Box bodies and, in one test, a character from ControllerTests. Every test must call
 * Reset before Build so that earlier scenes and exceptions do not carry over.
 */
using UnityEngine;
using Xunit;

public class PushableTests
{
	static void Ground()
	{
		// The block is centred at y -0.5 and is 1 high, so its top is at y 0. A default unit
		// BoxCollider resting on it has its centre at y 0.5, which the asserts check.
		Game.Block(new Vector3(0, -0.5f, 0), new Vector3(100, 1, 100));
	}

	static Pushable Box(Vector3 position, Vector3 velocity = default(Vector3), float min = 1, float max = 2)
	{
		Pushable p = new GameObject("Box", typeof(BoxCollider), typeof(Rigidbody), typeof(MeshRenderer), typeof(Pushable)).GetComponent<Pushable>();
		p.transform.position = position;
		// Only a nonzero velocity turns on test movement. Boxes made with the default velocity
		// stay passive and move only when pushed, carried or falling.
		p.performTestMovement = velocity != Vector3.zero;
		p.testVelocity = velocity;
		p.testMinStrength = min;
		p.testMaxStrength = max;
		return p;
	}

	[Fact]
	public void CharacterWalkingIntoABoxPushesIt()
	{
		Host.Reset();
		UniversalController3D character = null;
		Pushable box = null;
		Host.Build(() =>
		{
			Ground();
			character = ControllerTests.Character(new Vector3(0, 2.5f, 0));
			box = Box(new Vector3(2.5f, 0.5f, 0));
		});
		Host.Press("right");
		Host.Frames(60);

		Assert.True(box.transform.position.x > 8);
		// The character should stay 1.5 units behind the box, to one decimal place.
		Assert.Equal(box.transform.position.x - 1.5f, character.transform.position.x, 1);
		Assert.Equal(0.5f, box.transform.position.y, 2);
		Assert.Equal(Pushable.MOVEEVENT.PUSHABLE, character.pushable.internalMoveEvent);
		Assert.Equal(UniversalController3D.ANIMATIONSTATE.PUSHING, character.animationState);
		Assert.Empty(Host.Exceptions);
	}

	[Theory]
	[InlineData(Pushable.SWEEP_METHOD.FIRST)]
	[InlineData(Pushable.SWEEP_METHOD.ALL)]
	public void FallingSpeedIsKeptBetweenItsLimitsAndTheBodyLandsOnTheGround(Pushable.SWEEP_METHOD method)
	{
		Host.Reset();
		Pushable box = null;
		Host.Build(() =>
		{
			Game.Block(new Vector3(0, -2.5f, 0), new Vector3(100, 1, 100));
			Ground();
			box = Box(new Vector3(0, 30, 0));
			box.sweepMethod = method;
		});
		float fastest = 0;
		for (int i = 0; i < 120; i++)
		{
			Host.Frame();
			fastest = Mathf.Max(fastest, box.currentFallingSpeed);
		}

		Assert.Equal(48, fastest, 3);
		Assert.Equal(0.5f, box.transform.position.y, 3);
		Assert.True(box.isHitGround);
		Assert.Equal(16, box.currentFallingSpeed, 3);
	}

	[Fact]
	public void BodyRidesItsMovingGround()
	{
		Host.Reset();
		GameObject platform = null;
		Pushable box = null;
		Host.Build(() =>
		{
			platform = Game.Block(new Vector3(0, 5, 0), new Vector3(4, 1, 4));
			box = Box(new Vector3(0, 6, 0));
		});
		Host.Frames(5);
		for (int i = 0; i < 60; i++)
		{
			// Over 60 frames the platform moves 60 × 0.05 = 3 in x and 60 × 0.02 = 1.2 in y. A box
			// that rides it goes from (0, 6) to (3, 7.2).
			platform.transform.position += new Vector3(0.05f, 0.02f, 0);
			Host.Frame();
		}

		Assert.Equal(3, box.transform.position.x, 2);
		Assert.Equal(7.2f, box.transform.position.y, 2);
	}

	[Theory]
	[InlineData(1, 2, Pushable.MOVEEVENT.NOT_PUSHABLE, 0, 0)]
	[InlineData(1, 3, Pushable.MOVEEVENT.NOT_PUSHABLE, 0, 0)]
	[InlineData(2, 4, Pushable.MOVEEVENT.PUSHABLE, 3, 3)]
	[InlineData(1, 4, Pushable.MOVEEVENT.PUSHABLE, 1.333f, 1.333f)]
	public void PushingAChainAddsUpMassAgainstTheStrength(float min, float max, Pushable.MOVEEVENT moveEvent, float speedSecond, float speedThird)
	{
		Host.Reset();
		Pushable pusher = null, second = null, third = null;
		Host.Build(() =>
		{
			Ground();
			pusher = Box(new Vector3(0, 0.5f, 0), new Vector3(6, 0, 0), min, max);
			second = Box(new Vector3(1.05f, 0.5f, 0));
			third = Box(new Vector3(2.1f, 0.5f, 0));
		});
		Host.Frames(10);
		float x2 = second.transform.position.x, x3 = third.transform.position.x;
		Host.Frames(30);

		Assert.Equal(moveEvent, pusher.internalMoveEvent);
		// The displacement over 30 frames is doubled, so the expected value is distance per 60
		// frames. With strength (1,2) or (1,3) the chain stays still. With (2,4) both boxes move
		// 3, and with (1,4) both move 1.333.
		Assert.Equal(speedSecond, (second.transform.position.x - x2) * 2, 2);
		Assert.Equal(speedThird, (third.transform.position.x - x3) * 2, 2);
		// The pusher's centre must stay at least one box width behind the second box, so the two
		// never overlap.
		Assert.True(second.transform.position.x - pusher.transform.position.x >= 1);
	}

	[Fact]
	public void MovingIntoAWallAtAnAngleSlidesAlongIt()
	{
		Host.Reset();
		Pushable box = null;
		Host.Build(() =>
		{
			Ground();
			Game.Block(new Vector3(-1.5f, 2, 0), new Vector3(1, 4, 20));
			box = Box(new Vector3(0, 0.5f, 0), new Vector3(-4, 0, 4));
		});
		Host.Frames(60);

		// The wall's right face is at x -1. A unit box sliding along it keeps its centre at -0.5
		// while the z velocity carries it past 3.5.
		Assert.Equal(-0.5f, box.transform.position.x, 1);
		Assert.True(box.transform.position.z > 3.5f);
		Assert.Equal(Pushable.MOVEEVENT.NOT_PUSHABLE, box.internalMoveEvent);
	}

	[Theory]
	[InlineData(0.1f, true)]
	[InlineData(1, false)]
	public void SmallStepsAreSteppedUpAndHighOnesBlock(float height, bool passes)
	{
		Host.Reset();
		Pushable box = null;
		Host.Build(() =>
		{
			Ground();
			// The step spans x 1.5 to 5.5 and its top is at `height`. A box that climbs it passes
			// x 2.5 and rests at 0.5 + height.
			Game.Block(new Vector3(3.5f, height / 2, 0), new Vector3(4, height, 4));
			box = Box(new Vector3(0, 0.5f, 0), new Vector3(4, 0, 0));
		});
		Host.Frames(45);

		Assert.Equal(passes, box.transform.position.x > 2.5f);
		Assert.Equal(passes ? 0.5f + height : 0.5f, box.transform.position.y, 2);
	}

	[Fact]
	public void AForcedPushSqueezesABodyAgainstAWall()
	{
		Host.Reset();
		Pushable pusher = null, box = null;
		Host.Build(() =>
		{
			Ground();
			// The wall spans x 3 to 4. The box at 1.9 covers 1.4 to 2.4, so the forced pusher
			// drives it into the wall within a few frames.
			Game.Block(new Vector3(3.5f, 0.5f, 0), new Vector3(1, 1, 4));
			pusher = Box(new Vector3(0, 0.5f, 0), new Vector3(30, 0, 0));
			pusher.testForced = true;
			box = Box(new Vector3(1.9f, 0.5f, 0));
		});
		Host.Frames(6);

		Assert.True(box.isSqueezed);
		Assert.Same(pusher.gameObject, box.squeezePusher);
	}

	[Theory]
	[InlineData(true, -19.9f)]
	[InlineData(false, -19.98f)]
	public void CloseNeighboursPushTheBodyAway(bool axisAlignedPushes, float x)
	{
		Host.Reset();
		Pushable box = null;
		Host.Build(() =>
		{
			Ground();
			// The block's right face is at x -20.5 and the box's left face is at -20.48. The 0.02
			// gap moves the box to -19.9 only when axis-aligned pushes are on.
			Game.Block(new Vector3(-21, 0.5f, 0), new Vector3(1, 1, 1));
			box = Box(new Vector3(-19.98f, 0.5f, 0));
			box.axisAlignedPushes = axisAlignedPushes;
		});
		Host.Frames(4);

		Assert.Equal(x, box.transform.position.x, 3);
		Assert.Equal(0.5f, box.transform.position.y, 3);
	}
}
