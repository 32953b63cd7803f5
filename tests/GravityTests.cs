/*
 * Checks how GravityZone trigger boxes set a body's gravity frame and power. The frame is the
 * body's upDirection, rightDirection and forwardDirection. Each test resets the host, builds
 * blocks, zones and bodies in one Build callback, and runs a few frames so trigger contacts
 * register. The vectors are then compared with Near. Zones are rotated about the z axis, and
 * bInverse reverses the direction a zone gives.
 */
using UnityEngine;
using Xunit;

public class GravityTests
{
	static Pushable Body(Vector3 position)
	{
		Pushable p = new GameObject("Body", typeof(BoxCollider), typeof(Rigidbody), typeof(MeshRenderer), typeof(GravityObject), typeof(Pushable)).GetComponent<Pushable>();
		p.transform.position = position;
		return p;
	}

	static GravityZone Zone(GravityZone.DIRECTION_TYPE type, Vector3 position, Vector3 size, float angleZ = 0, bool inverse = false)
	{
		GravityZone zone = new GameObject("GravityZone", typeof(BoxCollider), typeof(GravityZone)).GetComponent<GravityZone>();
		zone.GetComponent<BoxCollider>().isTrigger = true;
		zone.transform.position = position;
		zone.transform.localScale = size;
		// A turn about the z axis maps up onto x. A 90-degree SINGLE_STATIC zone turns up (0, 1,
		// 0) into (-1, 0, 0).
		zone.transform.rotation = Quaternion.AngleAxis(angleZ, Vector3.forward);
		zone.gravityType = type;
		zone.bInverse = inverse;
		return zone;
	}

	static void Near(float x, float y, float z, Vector3 v)
	{
		// Passes when the difference vector is shorter than 0.01, and prints both vectors on
		// failure.
		Assert.True((v - new Vector3(x, y, z)).magnitude < 0.01f, $"({v.x}, {v.y}, {v.z}) is not ({x}, {y}, {z})");
	}

	[Fact]
	public void BodyMovingIntoAnInverseZoneFallsUpAndFallsBackAfterLeavingIt()
	{
		Host.Reset();
		Pushable body = null;
		Host.Build(() =>
		{
			// The floor's top is at y = 0 and the ceiling's underside at y = 20. A 1-unit body
			// therefore rests at 0.5 on the floor or at 19.5 on the ceiling.
			Game.Block(new Vector3(0, -0.5f, 0), new Vector3(100, 1, 100));
			Game.Block(new Vector3(0, 20.5f, 0), new Vector3(100, 1, 100));
			// The inverse zone spans z from 5 to 15, and the body starts at z = 0, moving at 4
			// along z.
			Zone(GravityZone.DIRECTION_TYPE.SINGLE_STATIC, new Vector3(0, 10, 10), new Vector3(10, 20, 10), 0, true);
			body = Body(new Vector3(0, 0.5f, 0));
			body.performTestMovement = true;
			body.testVelocity = new Vector3(0, 0, 4);
		});

		Host.Frames(150);
		Near(0, -1, 0, body.upDirection);
		Assert.Equal(19.5f, body.transform.position.y, 2);
		Assert.True(body.isHitGround);

		Host.Frames(180);
		// Beyond z = 15.5 the body is fully past the zone's far face at 15. Its up returns to +y,
		// and it falls back to the floor.
		Assert.True(body.transform.position.z > 15.5f);
		Near(0, 1, 0, body.upDirection);
		Assert.Equal(0.5f, body.transform.position.y, 2);
		Assert.Empty(Host.Exceptions);
	}

	[Theory]
	[InlineData(GravityZone.DIRECTION_TYPE.SINGLE_STATIC, 90, false, -1, 0, 0)]
	[InlineData(GravityZone.DIRECTION_TYPE.SINGLE_DYNAMIC, 90, false, -1, 0, 0)]
	[InlineData(GravityZone.DIRECTION_TYPE.SINGLE_DYNAMIC, 90, true, 1, 0, 0)]
	[InlineData(GravityZone.DIRECTION_TYPE.TOWARDS_CENTER, 0, false, 0.894f, 0.447f, 0)]
	[InlineData(GravityZone.DIRECTION_TYPE.TOWARDS_CENTER, 0, true, -0.894f, -0.447f, 0)]
	[InlineData(GravityZone.DIRECTION_TYPE.ELLIPSOID, 0, false, 0.707f, 0.707f, 0)]
	[InlineData(GravityZone.DIRECTION_TYPE.SIDES, 0, false, 1, 0, 0)]
	[InlineData(GravityZone.DIRECTION_TYPE.SIDES, 180, false, 1, 0, 0)]
	public void ZoneTypesTurnTheBodysGravityFrame(GravityZone.DIRECTION_TYPE type, float angleZ, bool inverse, float x, float y, float z)
	{
		Host.Reset();
		Pushable body = null;
		Host.Build(() =>
		{
			// sidesSize only matters for SIDES. The body at (10, 5, 0) lies inside the 40 × 20 ×
			// 40 zone.
			Zone(type, Vector3.zero, new Vector3(40, 20, 40), angleZ, inverse).sidesSize = new Vector3(10, 20, 10);
			body = Body(new Vector3(10, 5, 0));
		});

		Host.Frames(3);
		// For TOWARDS_CENTER, up is the body's offset (10, 5) from the centre normalised to
		// (0.894, 0.447), and inverse negates it. SIDES gives (1, 0, 0) at both 0 and 180 degrees.
		Near(x, y, z, body.upDirection);
	}

	[Theory]
	[InlineData(GravityZone.DIRECTION_TYPE.SINGLE_STATIC, 1)]
	[InlineData(GravityZone.DIRECTION_TYPE.SINGLE_DYNAMIC, -1)]
	public void OnlyADynamicZoneFollowsItsTransformTurningLater(GravityZone.DIRECTION_TYPE type, float up)
	{
		Host.Reset();
		GravityZone zone = null;
		Pushable body = null;
		Host.Build(() =>
		{
			Game.Block(new Vector3(0, -0.5f, 0), new Vector3(100, 1, 100));
			Game.Block(new Vector3(0, 20.5f, 0), new Vector3(100, 1, 100));
			zone = Zone(type, new Vector3(0, 10, 0), new Vector3(40, 20, 40));
			body = Body(new Vector3(0, 0.5f, 0));
		});
		Host.Frames(3);
		// The zone turns upside down only after the body has taken its frame.
		zone.transform.rotation = Quaternion.AngleAxis(180, Vector3.forward);

		Host.Frames(90);
		// A static zone keeps up at +y and the body on the floor at 0.5. A dynamic zone follows
		// the turn, so up becomes -y and the body ends on the ceiling at 19.5.
		Near(0, up, 0, body.upDirection);
		Assert.Equal(up > 0 ? 0.5f : 19.5f, body.transform.position.y, 2);
	}

	[Theory]
	[InlineData(10, 0)]
	[InlineData(-10, 0)]
	[InlineData(0, 10)]
	[InlineData(0, -10)]
	public void TheGravityFrameStaysOrthonormalOnEverySideOfACentreZone(float x, float z)
	{
		Host.Reset();
		Pushable body = null;
		Host.Build(() =>
		{
			Game.Block(new Vector3(0, -0.5f, 0), new Vector3(100, 1, 100));
			// The centre is at the body's height of 0.5, so each offset is purely horizontal. For
			// example, (10, 0, 0) gives up = (1, 0, 0).
			Zone(GravityZone.DIRECTION_TYPE.TOWARDS_CENTER, new Vector3(0, 0.5f, 0), new Vector3(40, 40, 40));
			body = Body(new Vector3(x, 0.5f, z));
		});

		Host.Frames(3);
		Near(x / 10, 0, z / 10, body.upDirection);
		// Right and forward must stay unit length and at right angles to up and to each other on
		// all four sides.
		Assert.Equal(1, body.rightDirection.magnitude, 3);
		Assert.Equal(1, body.forwardDirection.magnitude, 3);
		Assert.Equal(0, Vector3.Dot(body.rightDirection, body.upDirection), 3);
		Assert.Equal(0, Vector3.Dot(body.forwardDirection, body.upDirection), 3);
		Assert.Equal(0, Vector3.Dot(body.rightDirection, body.forwardDirection), 3);
	}

	[Fact]
	public void LeavingAZoneFallsBackToTheRemainingOneAndLeavingTheLastRestoresTheDefault()
	{
		Host.Reset();
		GravityObject body = null;
		GravityZone a = null, b = null;
		Host.Build(() =>
		{
			a = Zone(GravityZone.DIRECTION_TYPE.SINGLE_STATIC, Vector3.zero, new Vector3(10, 10, 10), 90);
			b = Zone(GravityZone.DIRECTION_TYPE.SINGLE_STATIC, new Vector3(50, 0, 0), new Vector3(10, 10, 10), 0, true);
			// The body is created at the origin, inside a only, so it first takes a's tipped up of
			// (-1, 0, 0).
			body = new GameObject("Body", typeof(BoxCollider), typeof(Rigidbody), typeof(GravityObject)).GetComponent<GravityObject>();
		});
		Host.Frames(2);
		Near(-1, 0, 0, body.upDirection);

		b.transform.position = Vector3.zero;
		Host.Frames(2);
		// b arrives while a is already in effect and takes over. Its inverse direction gives up =
		// (0, -1, 0).
		Assert.Same(b, body.gravityZone);
		Near(0, -1, 0, body.upDirection);

		b.transform.position = new Vector3(50, 0, 0);
		Host.Frames(2);
		// Once b leaves, the body goes back to a rather than to the default.
		Assert.Same(a, body.gravityZone);
		Near(-1, 0, 0, body.upDirection);

		a.transform.position = new Vector3(-50, 0, 0);
		Host.Frames(2);
		// With no zone left, the frame returns to up +y and right +x, and the gravity power
		// returns to defaultGravityPower.
		Assert.Null(body.gravityZone);
		Near(0, 1, 0, body.upDirection);
		Near(1, 0, 0, body.rightDirection);
		Assert.Equal(GravityZone.defaultGravityPower, body.gravityPower);
	}
}
