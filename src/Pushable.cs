/*
 * Moves a GameObject by writing transform.position directly after sweep tests of its own Rigidbody
 * collider, in a gravity frame that can be turned by a GravityObject. Each LateUpdate it turns
 * toward the current gravity frame, rides along with the ground it stood on, runs any requested
 * internal move through MoveInDirection, then applies gravity with ground snapping and
 * falling-speed limits. MoveInDirection is the shared path for moving itself and for being pushed:
 * it sweeps ahead, calls MoveInDirection on any Pushable it hits while adding up mass against the
 * caller's strength, slides along steep walls and lifts over small steps. On every second frame,
 * optional six-direction sweeps find neighbours closer than minHitDistance and push the object
 * away from them. Ground state is handed between frames: detection stores the contact point in the
 * ground's local space, and the next frame's ground movement reads it back.
 */
using UnityEngine;
using System.Collections;

public class Pushable : MonoBehaviour
{
	/// <summary>
	/// Picks which of the three colliders on this GameObject is swept and kept enabled; Awake turns
	/// the other two off.
	/// </summary>
	public enum COLLIDER_TYPE
	{
		BOX,
		SPHERE,
		CAPSULE
	};

	/// <summary>
	/// Result of a move: FREE when nothing blocked it, PUSHABLE when at least one Pushable was
	/// pushed ahead, NOT_PUSHABLE when the object was too heavy, was blocked by a solid, or was
	/// deflected along a wall.
	/// </summary>
	public enum MOVEEVENT
	{
		FREE,
		PUSHABLE,
		NOT_PUSHABLE
	}

	/// <summary>
	/// FIRST asks Rigidbody.SweepTest for the nearest hit; ALL asks SweepTestAll and keeps the
	/// nearest of its hits.
	/// </summary>
	public enum SWEEP_METHOD
	{
		FIRST,
		ALL
	}

	/// <summary>
	/// Awake disables this component when the collider chosen here is missing or disabled.
	/// </summary>
	public COLLIDER_TYPE colliderType = COLLIDER_TYPE.BOX;

	public float hitStopAngleVertical = 30.0f; // maximum angle at which we stop movement towards a solid if NOT forced
	public float hitStopAngleHorizontal = 30.0f; // maximum angle at which we stop movement towards a solid if NOT forced
	/// <summary>
	/// Used for movement and ground sweeps; axis hit detection always uses FIRST whatever this is
	/// set to.
	/// </summary>
	public SWEEP_METHOD sweepMethod = SWEEP_METHOD.FIRST;
	/// <summary>
	/// Made unit length in Start; with restrictMovement on, LateUpdate removes both this frame's
	/// motion along this axis and the position's whole component along it, which pins the object to
	/// the plane through the world origin that is perpendicular to this axis.
	/// </summary>
	public Vector3 forbiddenMovement = Vector3.forward;
	/// <summary>
	/// While true, LateUpdate moves the object by internalVelocity every frame through
	/// MoveInDirection, passing internalStartMass as the mass already added up by earlier objects.
	/// </summary>
	public bool applyInternalMovement = false;
	public bool internalForced = false;
	public float internalMinStrength = 0.0f;
	public float internalMaxStrength = 0.0f;
	public float internalStartMass = 0.0f;
	public bool skipGravityThisFrame = false;
	public Vector3 internalVelocity = Vector3.zero;
	public Vector3 externalVelocity = Vector3.zero;
	public Vector3 gravityVelocity = Vector3.zero;
	public Vector3 gravityVelocityCorrected = Vector3.zero;
	public Vector3 lastInternalVelocity = Vector3.zero;
	/// <summary>
	/// Measured from the actual displacement of the internal move; the part along upDirection is
	/// split off into slopeGravityVelocity.
	/// </summary>
	public Vector3 realInternalVelocity = Vector3.zero;
	public Vector3 realInternalMovement = Vector3.zero;
	public Vector3 realGravityVelocity = Vector3.zero;
	public Vector3 gravityMovement = Vector3.zero;
	public Vector3 slopeGravityVelocity = Vector3.zero;
	public Vector3 lastSlopeGravityVelocity = Vector3.zero;
	public Vector3 lastMovement = Vector3.zero;
	public Vector3 lastVelocity = Vector3.zero;
	public Vector3 lastPosition = Vector3.zero;
	public bool restrictMovement = false;
	/// <summary>
	/// These internal* results are reset and rewritten on every frame that runs an internal move.
	/// </summary>
	public MOVEEVENT internalMoveEvent = MOVEEVENT.FREE;
	public bool internalIsHit = false;
	public Collider internalHitCollider = null;
	public float internalHitDistance = 0.0f;
	public float internalHitAngleHorizontal = 0.0f;
	public float internalHitAngleVertical = 0.0f;
	public Vector3 internalHitNormal = Vector3.zero;
	public Vector3 internalHitPoint = Vector3.zero;
	/// <summary>
	/// While true, Update copies the test* values into the internal* inputs every frame,
	/// overwriting whatever else set them.
	/// </summary>
	public bool performTestMovement = false;
	public Vector3 testVelocity = Vector3.zero;
	public bool testForced = false;
	public float testMinStrength = 1.0f;
	public float testMaxStrength = 2.0f;
	/// <summary>
	/// Added to the running mass on every push that is not forced, so each extra object in a pushed
	/// chain uses up more of the pusher's strength.
	/// </summary>
	public float mass = 1.0f;
	public bool destroyPushedObject = false;

	public bool detectPushesX = true;
	public bool detectPushesY = true;
	public bool detectPushesZ = true;
	public bool axisAlignedPushes = false;

	public bool applyGravity = true;
	/// <summary>
	/// The gravity power and the three axes below are overwritten from the GravityObject whenever
	/// its up direction differs from upDirection.
	/// </summary>
	public float gravityPower = GravityZone.defaultGravityPower;
	public float gravityPowerFactor = 1.0f;
	public float minGroundDistance = 0.0f;
	public Vector3 rightDirection = GravityZone.defaultRightDirection;
	public Vector3 upDirection = GravityZone.defaultUpDirection;
	public Vector3 forwardDirection = GravityZone.defaultForwardDirection;
	public float dynamicGravityPowerFactor = 1.0f;
	/// <summary>
	/// The minimum acts as a floor only while grounded, which keeps the object pressed onto the
	/// ground; the maximum caps every fall. Each is multiplied by its factor.
	/// </summary>
	public float minFallingSpeed = 16.0f;
	public float maxFallingSpeed = 48.0f;
	public float maxFallingSpeedFactor = 1.0f;
	public float minFallingSpeedFactor = 1.0f;
	public bool gravityZoneChanged = false;
	public float currentFallingSpeed = 0.0f;
	public float currentFallingMovement = 0.0f;
	public bool alwaysApplyMaxSlope = false;
	/// <summary>
	/// Turned into maxSlopeCorrection only by prUpdateMaxSlopeCorrection, which only Awake calls,
	/// so changing this at runtime has no effect.
	/// </summary>
	public float maxAllowedSlopeAngle = 60.0f;
	/// <summary>
	/// MoveInDirection lifts the object by at least this value minus sweepTestSizeReduction before
	/// a sideways sweep, so the sweep passes over steps up to about this height.
	/// </summary>
	public float maxAllowedStep = 0.1f;
	public Vector3 currentStepMovement = Vector3.zero;
	public Vector3 currentSlopeMovement = Vector3.zero;
	public bool allowSqueezedByStrength = false;
	public float squeezedStrength = 1.0f;
	public bool squeezeTogether = false;

	public float minPushSpacing = 0.0f;
	/// <summary>
	/// Sweeps start this far behind the object, opposite to the sweep direction, and subtract it
	/// again from the distance they report.
	/// </summary>
	public float sweepTestOffset = 0.1f;
	public float sweepTestSizeReduction = 0.02f;
	/// <summary>
	/// How far each face is pulled in for the ground and upward sweeps, giving a narrower shape
	/// than the 0.02 used for movement sweeps.
	/// </summary>
	public float sweepTestSizeReductionGround = 0.2f;
	/// <summary>
	/// Length of every sweep and the distance reported when nothing is hit; the hitDistance*
	/// defaults of 10 match it.
	/// </summary>
	public float maxHitDistanceCheck = 10.0f;
	public float maxHitDistance = 0.25f; // max distance from the collider (horizontal and vertical) at which we actually stop moving (so collider is much bigger than actual collider of this GameObject and before anything is actually hit)
	public float minHitDistance = 0.1f; // min distance at which we stop (so collider is much bigger than actual collider of this GameObject and before anything is actually hit)
	public float maxSqueezedDistance = 0.25f; // if moved distance is less than intended distance - this then it counts as squeezed

	public bool isHitXp = false;
	public bool isHitXm = false;
	public bool isHitYp = false;
	public bool isHitYm = false;
	public bool isHitZp = false;
	public bool isHitZm = false;
	public Collider hitColliderXp = null;
	public Collider hitColliderXm = null;
	public Collider hitColliderYp = null;
	public Collider hitColliderYm = null;
	public Collider hitColliderZp = null;
	public Collider hitColliderZm = null;
	/// <summary>
	/// Filled by prPerformHitDetection: Xp and Xm along plus and minus rightDirection, Yp and Ym
	/// along upDirection, Zp and Zm along forwardDirection.
	/// </summary>
	public float hitDistanceXp = 10.0f;
	public float hitDistanceXm = 10.0f;
	public float hitDistanceYp = 10.0f;
	public float hitDistanceYm = 10.0f;
	public float hitDistanceZp = 10.0f;
	public float hitDistanceZm = 10.0f;
	/// <summary>
	/// How far a neighbour sits inside minHitDistance; prPerformHitMovements recomputes these and
	/// moves the object by them.
	/// </summary>
	public float hitMovementXm = 0.0f;
	public float hitMovementXp = 0.0f;
	public float hitMovementYm = 0.0f;
	public float hitMovementYp = 0.0f;
	public float hitMovementZm = 0.0f;
	public float hitMovementZp = 0.0f;
	public Vector3 hitNormalXm = Vector3.zero;
	public Vector3 hitNormalXp = Vector3.zero;
	public Vector3 hitNormalYm = Vector3.zero;
	public Vector3 hitNormalYp = Vector3.zero;
	public Vector3 hitNormalZm = Vector3.zero;
	public Vector3 hitNormalZp = Vector3.zero;
	public Vector3 hitPointXm = Vector3.zero;
	public Vector3 hitPointXp = Vector3.zero;
	public Vector3 hitPointYm = Vector3.zero;
	public Vector3 hitPointYp = Vector3.zero;
	public Vector3 hitPointZm = Vector3.zero;
	public Vector3 hitPointZp = Vector3.zero;
	/// <summary>
	/// Set by MoveInDirection when a move falls short by more than maxSqueezedDistance; that method
	/// never clears it, and while it is true MoveInDirection returns the intended distance unless
	/// squeezeTogether is set.
	/// </summary>
	public bool isSqueezed = false;
	public bool isSqueezedX = false;
	public bool isSqueezedY = false;
	public bool isSqueezedZ = false;
	public GameObject squeezePusher = null;

	/// <summary>
	/// World-space bounds size of the renderer, read once in Awake.
	/// </summary>
	public Vector3 currentSize = Vector3.zero;
	public Vector3 currentSizeHalf = Vector3.zero;
	public Vector3 currentSizeQuarter = Vector3.zero;

	public bool isHitGround = false;
	/// <summary>
	/// Instance ID of the ground collider; it keeps its old value when a ground sweep finds
	/// nothing, so prPerformGroundMovement also checks hitColliderGround.
	/// </summary>
	public int hitIdGround = 0;
	public Collider hitColliderGround = null;
	public bool lastIsHitGround = false;
	public int lastHitIdGround = 0;
	public Collider lastHitColliderGround = null;
	public float hitDistanceGround = 10.0f;
	public Vector3 hitNormalGround = Vector3.zero;
	public Vector3 hitSlopeGround = Vector3.zero;
	public Vector3 hitPointGround = Vector3.zero;
	/// <summary>
	/// Ground contact stored in the ground's own local space, so that the next frame can tell how
	/// far the ground has moved since.
	/// </summary>
	public Vector3 hitPointLocalGround = Vector3.zero;
	public Vector3 lasthitNormalGround = Vector3.zero;
	public Vector3 lastHitPointGround = Vector3.zero;
	public Vector3 lastHitPointLocalGround = Vector3.zero;
	public bool groundCollision = false;
	public float groundCollisionSpeed = 0.0f;
	public Vector3 groundMovement = Vector3.zero;

	/// <summary>
	/// Enabled trigger colliders found in Awake; every sweep turns them off and then sets all of
	/// them back to enabled, whatever their state was before.
	/// </summary>
	public ArrayList boxTriggers = new ArrayList();
	public ArrayList sphereTriggers = new ArrayList();
	public ArrayList capsuleTriggers = new ArrayList();

	/// <summary>
	/// Per-axis multiplier written by the prUpdateSweepScalingFactor methods and set to zero when
	/// they fail.
	/// </summary>
	public Vector3 sweepScaleFactor = Vector3.zero;

	/// <summary>
	/// Cleared in Update and set by prPerformHitDetection, so LateUpdate skips a second detection
	/// within the same frame.
	/// </summary>
	public bool bHitDetectionPeformed = false;
	private Renderer usedRenderer = null;
	/// <summary>
	/// tan(maxAllowedSlopeAngle), the rise allowed per unit of movement; 60 degrees gives about
	/// 1.732.
	/// </summary>
	private float maxSlopeCorrection = 0.0f;

	public BoxCollider boxCollider = null;
	public SphereCollider sphereCollider = null;
	public CapsuleCollider capsuleCollider = null;
	private GravityObject gravityObject = null;

	/// <summary>
	/// minGravityChangeTime blocks the next gravity query after a small change of up direction,
	/// minGravityZoneChangeTime after a large one; gravityChangeSlowDownTime is how long turning
	/// stays slowed.
	/// </summary>
	public float minGravityChangeTime = 0.01f;
	public float minGravityZoneChangeTime = 0.5f;
	public float gravityChangeSlowDownTime = 0.25f;
	public float changeLookDirectionSpeed = 10.0f;
	private float changeLookDirectionSpeedFactor = 1.0f;

	private float timeLeftGravityChange = 0.0f;
	private float timeLeftLookAdaptionSlowDown = 0.0f;
	private bool firstRun = true;
	/// <summary>
	/// Toggled at the start of every LateUpdate, so axis hit detection and hit movements run only
	/// on every second frame.
	/// </summary>
	private bool flip = true;

	private Quaternion currentRotation;
	/// <summary>
	/// Target that currentRotation is lerped toward each frame.
	/// </summary>
	public Quaternion desiredRotation;

	/// <summary>
	/// Turns off the box, sphere and capsule colliders on this GameObject; the trigger colliders
	/// collected in Awake are left alone.
	/// </summary>
	public void DisableColliders()
	{
		if (boxCollider) {
			boxCollider.enabled = false;
		}
		if (sphereCollider) {
			sphereCollider.enabled = false;
		}
		if (capsuleCollider) {
			capsuleCollider.enabled = false;
		}
	}

	/// <summary>
	/// Collects trigger colliders, checks the chosen collider, then finds the renderer, reads its
	/// size and computes the slope limit; each step runs only if all earlier ones succeeded, and
	/// any failure disables the component so Update and LateUpdate never run.
	/// </summary>
	void Awake()
	{
		bool error = false;
		this.gravityObject = this.GetComponent<GravityObject> ();
		// GetComponentsInChildren also returns colliders on this GameObject, so a trigger on the
		// object itself lands in a trigger list as well.
		BoxCollider[] bC = this.GetComponentsInChildren<BoxCollider> ();
		SphereCollider[] sC = this.GetComponentsInChildren<SphereCollider> ();
		CapsuleCollider[] cC = this.GetComponentsInChildren<CapsuleCollider> ();
		for (int i=0;i<bC.Length;i++)
		{
			if (bC[i].isTrigger && bC[i].enabled)
				this.boxTriggers.Add(bC[i]);
		}
		for (int i=0;i<sC.Length;i++)
		{
			if (sC[i].isTrigger && sC[i].enabled)
				this.sphereTriggers.Add(sC[i]);
		}
		for (int i=0;i<cC.Length;i++)
		{
			if (cC[i].isTrigger && cC[i].enabled)
				this.capsuleTriggers.Add(cC[i]);
		}
		this.boxCollider = this.GetComponent<BoxCollider> ();
		this.sphereCollider = this.GetComponent<SphereCollider> ();
		this.capsuleCollider = this.GetComponent<CapsuleCollider> ();
		this.lastPosition = this.transform.position;
		this.currentRotation = this.transform.rotation;
		// The starting target keeps the current facing under the inspector up direction, until the
		// first gravity query replaces it.
		this.desiredRotation = Quaternion.LookRotation (this.transform.forward, this.upDirection);
		if (this.colliderType == COLLIDER_TYPE.BOX)
		{
			if (this.boxCollider == null || this.boxCollider.enabled == false)
			{
				Debug.Log ("ERROR: Pushable: Awake(): no BoxCollider attached! GameObject: " + this);
				error = true;
			}
			if (this.sphereCollider) this.sphereCollider.enabled = false;
			if (this.capsuleCollider) this.capsuleCollider.enabled = false;
		}
		else if (this.colliderType == COLLIDER_TYPE.SPHERE)
		{
			if (this.sphereCollider == null || this.sphereCollider.enabled == false)
			{
				Debug.Log ("ERROR: Pushable: Awake():no SphereCollider attached! GameObject: " + this);
				error = true;
			}
			if (this.boxCollider) this.boxCollider.enabled = false;
			if (this.capsuleCollider) this.capsuleCollider.enabled = false;
		}
		else if (this.colliderType == COLLIDER_TYPE.CAPSULE)
		{
			if (this.capsuleCollider == null || this.capsuleCollider.enabled == false)
			{
				Debug.Log ("ERROR: Pushable: Awake():no CapsuleCollider attached! GameObject: " + this);
				error = true;
			}
			if (this.boxCollider) this.boxCollider.enabled = false;
			if (this.sphereCollider) this.sphereCollider.enabled = false;
		}
		else
		{
			Debug.Log ("ERROR: Pushable: Awake():unknown collider type! GameObject: " + this);
			error = true;
		}
		if (!error)
		{
			if (!this.prUpdateRenderer())
			{
				Debug.Log ("ERROR: Pushable: Awake(): prUpdateRenderer() failed! GameObject: " + this);
				error = true;
			}
		}
		if (!error)
		{
			if (!this.prUpdateRenderSizes())
			{
				Debug.Log ("ERROR: Pushable: Awake(): prUpdateRenderSizes() failed! GameObject: " + this);
				error = true;
			}
		}
		if (!error)
		{
			if (!this.prUpdateMaxSlopeCorrection())
			{
				Debug.Log ("ERROR: Pushable: Awake(): prUpdateMaxSlopeCorrection() failed! GameObject: " + this);
				error = true;
			}
		}
		if (error)
		{
			Debug.Log ("ERROR: Pushable: Awake(): component disabled! GameObject: " + this);
			this.enabled = false;
		}
	}
	
	void Start()
	{
		// The first subtraction in LateUpdate's restrictMovement step relies on this being unit
		// length.
		this.forbiddenMovement = this.forbiddenMovement.normalized;
	}

	void Update()
	{
		// With time almost stopped, test inputs are not copied and the detection flag is not
		// cleared.
		if (Time.timeScale < 0.001f) return;
		if (this.performTestMovement)
		{
			this.applyInternalMovement = true;
			this.internalVelocity = this.testVelocity;
			this.internalForced = this.testForced;
			this.internalMinStrength = this.testMinStrength;
			this.internalMaxStrength = this.testMaxStrength;
		}
		this.bHitDetectionPeformed = false;
	}
	
	/// <summary>
	/// Runs the whole move for the frame in a fixed order: rotation, ground carry and gravity
	/// query, hit detection and pushes away from neighbours on every second frame, internal move,
	/// gravity, then the movement restriction and bookkeeping of last position and velocity.
	/// </summary>
	void LateUpdate()
	{
		// Both happen before the time-scale check, so paused frames still alternate flip and clear
		// gravityZoneChanged.
		this.flip = !this.flip;
		this.gravityZoneChanged = false;
		if (Time.timeScale < 0.001f) return;
		// The first frame queries gravity before the rotation lerp, so the object starts turning
		// toward the GravityObject's frame at once.
		if (this.firstRun)
		{
			this.prUpdateGravityZone();
			this.firstRun = false;
		}
		// Example: deltaTime 0.016, speed 10 and factor 1 cover 0.16 of the remaining rotation
		// this frame; with the slow-down factor at 0.5 only 0.08.
		this.currentRotation = Quaternion.Lerp(this.currentRotation, this.desiredRotation, Time.deltaTime * this.changeLookDirectionSpeed * this.changeLookDirectionSpeedFactor);
		this.transform.rotation = this.currentRotation;
		if (this.applyGravity)
		{
			// Ground carry runs before everything else that moves the object, so pushes and
			// gravity start from the position on the moved ground.
			this.prPerformGroundMovement();
			this.prUpdateGravityZone();
		}
		if (this.flip)
		{
			if (this.axisAlignedPushes && !this.bHitDetectionPeformed)
				this.prPerformHitDetection();
			if (this.axisAlignedPushes)
				this.prPerformHitMovements();
		}
		// Taken after ground carry and hit movements, so realInternalMovement holds only what
		// MoveInDirection moved.
		Vector3 oldPosition = this.transform.position;
		if (this.applyInternalMovement)
		{
			Vector3 internalDirection = this.internalVelocity.normalized;
			// A zero internalVelocity gives a zero direction and a zero distance.
			float distance = this.internalVelocity.magnitude * Time.deltaTime;
			this.internalMoveEvent = MOVEEVENT.FREE;
			this.internalIsHit = false;
			this.internalHitCollider = null;
			this.internalHitDistance = 0.0f;
			this.internalHitNormal = Vector3.zero;
			this.internalHitPoint = Vector3.zero;
			this.internalHitAngleHorizontal = 0.0f;
			this.internalHitAngleVertical = 0.0f;
			this.MoveInDirection(null, internalDirection, distance, this.internalForced, this.internalMinStrength, this.internalMaxStrength, this.internalStartMass, ref this.internalMoveEvent, ref this.internalHitCollider, ref this.internalHitDistance, ref this.internalHitNormal, ref this.internalHitPoint, ref this.internalHitAngleHorizontal, ref this.internalHitAngleVertical);
			// Example: when nothing was hit, the distance is maxHitDistanceCheck (10) and this is
			// false; when the mass check refused the move, MoveInDirection leaves the distance at
			// 0 and this is true.
			this.internalIsHit = (this.internalHitDistance < this.maxHitDistance);
		}
		Vector3 posAfterInternalMove = this.transform.position;
		if (this.applyGravity)
		{
			Vector3 beforeGravityPosition = this.transform.position;
			this.prPerformGroundDetection();
			this.prUpdateGravityVelocity();
			this.prUpdateGravityMovement();
			this.prApplyGravityMovement();
			// Measured from the real displacement, including clamped falls and externalVelocity,
			// and written back as gravityVelocity, so the next frame's gravity starts from what
			// actually happened.
			this.realGravityVelocity = (this.transform.position - beforeGravityPosition) / Time.deltaTime;
			this.gravityVelocity = this.realGravityVelocity;
		}
		// A one-frame switch: it is cleared here even when applyGravity is off.
		this.skipGravityThisFrame = false;
		if (this.applyInternalMovement)
		{
			this.lastInternalVelocity = this.internalVelocity;
			this.realInternalMovement = posAfterInternalMove-oldPosition;
			this.realInternalVelocity = this.realInternalMovement / Time.deltaTime;
			this.lastSlopeGravityVelocity = this.slopeGravityVelocity;
			// Example: with up (0,1,0) and a measured velocity (3,1,0), slopeGravityVelocity
			// becomes (0,1,0) and realInternalVelocity becomes (3,0,0).
			this.slopeGravityVelocity = Vector3.Dot(this.realInternalVelocity, this.upDirection) * this.upDirection;
			this.realInternalVelocity = this.realInternalVelocity - this.slopeGravityVelocity;
		}
		if (this.restrictMovement && this.forbiddenMovement != Vector3.zero)
		{
			// Example: with forbiddenMovement (0,0,1), a frame that moved z from 2 to 2.3 is set
			// back to 2, and the next line then sets z to 0.
			this.transform.position -= Vector3.Dot(this.transform.position-this.lastPosition,this.forbiddenMovement) * this.forbiddenMovement;
			this.transform.position -= Vector3.Dot(this.transform.position,this.forbiddenMovement.normalized) * this.forbiddenMovement.normalized;
		}
		// Covers every movement this frame, including ground carry, pushes and gravity.
		this.lastMovement = (this.transform.position - this.lastPosition);
		this.lastVelocity = this.lastMovement / Time.deltaTime;
		this.lastPosition = this.transform.position;
		this.currentSlopeMovement = Vector3.zero;
		this.currentStepMovement = Vector3.zero;
	}

	/// <summary>
	/// Counts both timers down and, once the change timer reaches zero, asks the GravityObject for
	/// the frame at the current position; adopting a new frame restarts that timer, so the queries
	/// are spaced out.
	/// </summary>
	private void prUpdateGravityZone()
	{
		this.timeLeftGravityChange = Mathf.Max (this.timeLeftGravityChange - Time.deltaTime, 0.0f);
		this.timeLeftLookAdaptionSlowDown = Mathf.Max (this.timeLeftLookAdaptionSlowDown - Time.deltaTime, 0.0f);
		if (this.timeLeftLookAdaptionSlowDown == 0.0f)
			this.changeLookDirectionSpeedFactor = 1.0f;
		if (this.gravityObject && this.timeLeftGravityChange == 0.0f)
		{
			this.gravityObject.UpdateGravitySystem(this.transform.position);
			// dotUps is the cosine between the old and the new up direction; any value below 1
			// adopts the new frame, and below 0.8 (more than about 37 degrees) also counts as a
			// zone change with the longer hold time.
			float dotUps = Vector3.Dot(this.upDirection, this.gravityObject.upDirection);
			if (dotUps < 1.0f)
			{
				this.gravityPower = this.gravityObject.gravityPower;
				this.rightDirection = this.gravityObject.rightDirection;
				this.upDirection = this.gravityObject.upDirection;
				this.forwardDirection = this.gravityObject.forwardDirection;
				this.timeLeftGravityChange = this.minGravityChangeTime;
				// correct velocity (do not change velocity towards ground)
				this.internalVelocity += Vector3.Dot(this.gravityVelocity, this.rightDirection) * this.rightDirection;
				this.internalVelocity += Vector3.Dot(this.gravityVelocity, this.forwardDirection) * this.forwardDirection;
				this.gravityVelocity = Vector3.Dot(this.gravityVelocity, this.upDirection) * this.upDirection;
				// update rotation
				Vector3 flatForward = this.transform.forward - Vector3.Dot(this.transform.forward, this.upDirection) * this.upDirection;
				// The current forward is projected onto the plane perpendicular to the new up,
				// keeping the facing while the object turns upright.
				this.desiredRotation = Quaternion.LookRotation(flatForward, this.upDirection);
			}
			if (dotUps < 0.80f)
			{
				this.gravityZoneChanged = true;
				this.timeLeftGravityChange = this.minGravityZoneChangeTime;
			}
			if (dotUps < 0.80f && this.timeLeftLookAdaptionSlowDown == 0.0f)
			{
				// Gives a factor between 0.5 and 1. Example: a 90-degree turn (dotUps 0) gives
				// 1/1.8 × 0.5 + 0.5, about 0.78; a full flip (dotUps -1) gives 0.5.
				this.changeLookDirectionSpeedFactor = (dotUps+1.0f)/1.8f * 0.5f + 0.5f;
				this.timeLeftLookAdaptionSlowDown = this.gravityChangeSlowDownTime;
			}
		}
	}

	/// <summary>
	/// Carries the object with the ground it stood on last frame by comparing that ground's current
	/// pose with the stored contact; ground tagged Player is never followed.
	/// </summary>
	private void prPerformGroundMovement()
	{
		if (this.isHitGround && this.hitIdGround != 0 && this.hitColliderGround && !this.hitColliderGround.CompareTag("Player"))
		{
			Vector3 hitPointLocalToWorld = this.hitColliderGround.gameObject.transform.TransformPoint(this.hitPointLocalGround);
			// Example: a platform that moved by (0,0,0.2) since the contact was stored maps the
			// local point 0.2 further along z, so groundMovement is (0,0,0.2).
			this.groundMovement = hitPointLocalToWorld - this.hitPointGround;
			this.transform.position += this.groundMovement;
		}
		else
		{
			this.groundMovement = Vector3.zero;
		}
	}

	/// <summary>
	/// Adds gravity, then measures the fall along -upDirection and forces it into the allowed
	/// range; gravityVelocityCorrected is what the movement step uses.
	/// </summary>
	private void prUpdateGravityVelocity()
	{
		if (!this.skipGravityThisFrame)
		{
			// Example: after a 0.5 s hitch only 0.05 s of acceleration is added.
			this.gravityVelocity -= this.upDirection * this.gravityPower * this.gravityPowerFactor * this.dynamicGravityPowerFactor * Mathf.Min (Time.deltaTime, 1.0f/20.0f); // time cap necessary if game is "frozen" for a short amount of time, so falling speed won't be affected
		}
		this.gravityVelocityCorrected = this.gravityVelocity;
		this.currentFallingSpeed = Vector3.Dot(this.gravityVelocityCorrected, -this.upDirection);
		this.currentFallingMovement = this.currentFallingSpeed * Time.deltaTime;
		// Example: grounded and falling at 5 with minFallingSpeed 16 and factor 1, the velocity is
		// set to 16 downward; an upward speed (negative fall) is left alone.
		if (this.isHitGround && this.currentFallingSpeed > 0.0f && this.currentFallingSpeed < this.minFallingSpeed * this.minFallingSpeedFactor)
		{
			this.gravityVelocity = -this.upDirection * this.minFallingSpeed * this.minFallingSpeedFactor;
			this.gravityVelocityCorrected = this.gravityVelocity;
		}
		else if (this.currentFallingSpeed > this.maxFallingSpeed * this.maxFallingSpeedFactor)
		{
			this.gravityVelocity = -this.upDirection * this.maxFallingSpeed * this.maxFallingSpeedFactor;
			this.gravityVelocityCorrected = this.gravityVelocity;
		}
		this.currentFallingSpeed = Vector3.Dot(this.gravityVelocityCorrected, -this.upDirection);
		this.currentFallingMovement = this.currentFallingSpeed * Time.deltaTime;
	}

	private void prUpdateGravityMovement()
	{			
		this.gravityMovement = this.gravityVelocityCorrected * Time.deltaTime;
	}

	/// <summary>
	/// Moves by the falling step without going below minGroundDistance above the ground measured
	/// this frame; moving upward sweeps for a ceiling first. externalVelocity is added at the end
	/// in both cases.
	/// </summary>
	private void prApplyGravityMovement()
	{
		if (this.currentFallingMovement >= 0.0f) // if falling down
		{
			// Example: ground 0.3 below, minGroundDistance 0 and a falling step of 0.5: the step
			// does not fit, so the object moves down 0.3 and lands.
			float maxFallingDistance = this.hitDistanceGround - this.minGroundDistance;
			if (maxFallingDistance >= this.currentFallingMovement) // if we can reach the new position
			{
				this.transform.position += this.gravityMovement;
				this.groundCollision = false;
				// Keeps the ground gap up to date without another sweep.
				this.hitDistanceGround -= this.currentFallingMovement;
				this.isHitGround = (this.hitDistanceGround < this.maxHitDistance);
			}
			else // if we hit the ground
			{
				this.transform.position -= this.upDirection * maxFallingDistance; // go as far down as we can
				// Speed at the moment of landing, before the velocity is reset on the next line.
				this.groundCollisionSpeed = this.gravityVelocity.magnitude;
				this.groundCollision = true;
				this.gravityVelocity = this.gravityVelocity.normalized * this.minFallingSpeed; // store falling speed to regain old falling speed next time (important while climbing up solid slope)
				this.hitDistanceGround = this.minGroundDistance;
				this.isHitGround = true;
			}
		}
		else // if floating upwards
		{
			// An upward step cannot reach the ground, so it is checked against a ceiling sweep
			// instead.
			Collider hitCollider = null;
			float hitDistance = 0.0f;
			Vector3 hitNormal = Vector3.zero;
			Vector3 hitPoint = Vector3.zero;
			this.prSweepTest(this.sweepMethod, this.sweepTestSizeReductionGround, null, this.upDirection, ref hitCollider, ref hitDistance, ref hitNormal, ref hitPoint);
			// Compares squared lengths, which avoids a square root.
			if (hitDistance * hitDistance >= this.gravityMovement.sqrMagnitude)
			{
				this.transform.position += this.gravityMovement;
				this.groundCollision = false;
				this.hitDistanceGround -= this.currentFallingMovement;
				this.isHitGround = false;
			}
			else
			{
				// Stops at the ceiling and drops all gravity velocity, so the next frame starts
				// falling from rest.
				this.transform.position += this.upDirection * hitDistance;
				this.groundCollision = false;
				this.gravityVelocity = Vector3.zero;
				this.hitDistanceGround += hitDistance;
				this.isHitGround = false;
			}
		}
		// Applied after collision handling and not checked by any sweep.
		this.transform.position += this.externalVelocity * Time.deltaTime;
	}

	private bool prUpdateMaxSlopeCorrection() // while climbing up a solid slope max slope "movement" must be compensated by gravity
	{
		// Example: 60 degrees gives about 1.732; the method always reports success.
		this.maxSlopeCorrection = Mathf.Tan(this.maxAllowedSlopeAngle * Mathf.Deg2Rad);
		return true;
	}

	private bool prUpdateRenderer()
	{
		// A renderer on this GameObject wins; otherwise the first one found in the children is
		// used.
		if (this.GetComponent<Renderer>())
		{
			this.usedRenderer = this.gameObject.GetComponent<Renderer>();
		}
		else
		{
			this.usedRenderer = this.GetComponentInChildren<Renderer>();
		}
		return (this.usedRenderer != null);
	}

	private bool prUpdateRenderSizes()
	{
		if (!this.usedRenderer)
		{
			return false;
		}
		// World-space bounds, so rotation and parent scale are already in these sizes.
		this.currentSize = this.usedRenderer.bounds.size;
		this.currentSizeHalf = this.currentSize*0.5f;
		this.currentSizeQuarter = this.currentSize*0.25f;
		return true;
	}

	/// <summary>
	/// Saves the previous ground state, then sweeps down along -upDirection with the narrow ground
	/// shape.
	/// </summary>
	private void prPerformGroundDetection()
	{
		this.lastIsHitGround = this.isHitGround;
		this.lastHitIdGround = this.hitIdGround;
		this.lastHitColliderGround = this.hitColliderGround;
		this.lasthitNormalGround = this.hitNormalGround;
		this.lastHitPointGround = this.hitPointGround;
		this.lastHitPointLocalGround = this.hitPointLocalGround;
		this.isHitGround  = false;
		this.hitColliderGround = null;
		this.prSweepTest(this.sweepMethod, this.sweepTestSizeReductionGround, null, -this.upDirection, ref this.hitColliderGround, ref this.hitDistanceGround, ref this.hitNormalGround, ref this.hitPointGround);
		if (this.hitColliderGround)
		{
			this.hitIdGround = this.hitColliderGround.GetInstanceID();
			this.hitPointLocalGround = this.hitColliderGround.gameObject.transform.InverseTransformPoint(this.hitPointGround);
			// The object counts as grounded only within maxHitDistance, even when ground was found
			// further below.
			this.isHitGround = (this.hitDistanceGround < this.maxHitDistance);
			// Lies in the ground plane across the horizontal line of the slope; on flat ground the
			// inner cross product is zero, so the result is zero.
			this.hitSlopeGround = Vector3.Cross(Vector3.Cross(this.hitNormalGround, -this.upDirection), this.hitNormalGround);
		}
	}

	/// <summary>
	/// Resets all outputs first, so a sweep that fails early leaves no collider and distance 0;
	/// then calls the sweep for colliderType. Every sweep needs a Rigidbody on this GameObject.
	/// </summary>
	private bool prSweepTest(SWEEP_METHOD sweepMethod, float sizeReduction, GameObject pusher, Vector3 direction, ref Collider hitCollider, ref float hitDistance, ref Vector3 hitNormal, ref Vector3 hitPoint)
	{
		hitCollider = null;
		hitDistance = 0.0f;
		hitNormal = Vector3.zero;
		hitPoint = Vector3.zero;
		if (this.colliderType == COLLIDER_TYPE.BOX)
		{
			return this.prSweepTestBox(sweepMethod, sizeReduction, pusher, direction, ref hitCollider, ref hitDistance, ref hitNormal, ref hitPoint);
		}
		else if (this.colliderType == COLLIDER_TYPE.SPHERE)
		{
			return this.prSweepTestSphere(sweepMethod, sizeReduction, pusher, direction, ref hitCollider, ref hitDistance, ref hitNormal, ref hitPoint);
		}
		else if (this.colliderType == COLLIDER_TYPE.CAPSULE)
		{
			return this.prSweepTestCapsule(sweepMethod, sizeReduction, pusher, direction, ref hitCollider, ref hitDistance, ref hitNormal, ref hitPoint);
		}
		Debug.Log ("ERROR: Pushable: prSweepTest(): unknown collider type! GameObject: " + this);
		return false;
	}

	/// <summary>
	/// Sets the enabled state of every collected trigger to the given value.
	/// </summary>
	private void prEnableTriggers(bool enable)
	{
		for (int i=0;i<this.boxTriggers.Count;i++)
		{
			((BoxCollider)this.boxTriggers[i]).enabled = enable;
		}
		for (int i=0;i<this.sphereTriggers.Count;i++)
		{
			((SphereCollider)this.sphereTriggers[i]).enabled = enable;
		}
		for (int i=0;i<this.capsuleTriggers.Count;i++)
		{
			((CapsuleCollider)this.capsuleTriggers[i]).enabled = enable;
		}
	}

	/// <summary>
	/// Moves the object back by sweepTestOffset and shrinks its scale so each face pulls in by
	/// sizeReduction, sweeps, then restores position, triggers and scale; the reported distance is
	/// measured from the real face. Failing to compute the scale only undoes the offset.
	/// </summary>
	private bool prSweepTestBox(SWEEP_METHOD sweepMethod, float sizeReduction, GameObject pusher, Vector3 direction, ref Collider hitCollider, ref float hitDistance, ref Vector3 hitNormal, ref Vector3 hitPoint)
	{
		// Starting behind the object puts a collider that already touches the front face ahead of
		// the swept shape.
		this.transform.position -= direction * this.sweepTestOffset;
		Vector3 oldScale = this.transform.localScale;
		if (!this.prUpdateSweepScalingFactorBox(sizeReduction))
		{
			Debug.Log ("ERROR: Pushable: prSweepTestBox(): prUpdateSweepScalingFactorBox() failed! GameObject: " + this);
			this.transform.position += direction * this.sweepTestOffset;
			return false;
		}
		// Applied to localScale so the Rigidbody's collider shrinks together with the transform.
		this.transform.localScale = new Vector3(oldScale.x * this.sweepScaleFactor.x, oldScale.y * this.sweepScaleFactor.y, oldScale.z * this.sweepScaleFactor.z);
		this.prEnableTriggers(false);
		if (sweepMethod == SWEEP_METHOD.FIRST)
		{
			RaycastHit hit;
			if (this.GetComponent<Rigidbody>().SweepTest(direction, out hit, this.maxHitDistanceCheck))
			{
				// Example: hit.distance 0.37, offset 0.1 and size reduction 0.02 give 0.25;
				// overlaps can make the result negative.
				hitDistance = hit.distance - this.sweepTestOffset - sizeReduction;
				hitCollider = hit.collider;
				hitNormal = hit.normal;
				hitPoint = hit.point;
			}
			else
			{
				// Nothing within range: the distance is the full check length and there is no
				// collider.
				hitDistance = this.maxHitDistanceCheck;
				hitCollider = null;
				hitNormal = Vector3.zero;
				hitPoint = Vector3.zero;
			}
		}
		else
		{
			RaycastHit[] hits = this.GetComponent<Rigidbody>().SweepTestAll(direction, this.maxHitDistanceCheck);
			hitDistance = this.maxHitDistanceCheck;
			hitCollider = null;
			hitNormal = Vector3.zero;
			hitPoint = Vector3.zero;
			for (int i=0;i<hits.Length;i++)
			{
				// The hits come in no order: the nearest is kept; with no hits the defaults above stay.
				if (hitDistance > -this.sweepTestOffset - 0.0001f && hits[i].distance - this.sweepTestOffset - sizeReduction < hitDistance)
				{
					hitDistance = hits[i].distance - this.sweepTestOffset - sizeReduction;
					hitCollider = hits[i].collider;
					hitNormal = hits[i].normal;
					hitPoint = hits[i].point;
				}
			}
		}
		// Undoes the triggers, offset and scale, so the transform is the same as before the call.
		this.prEnableTriggers(true);
		this.transform.position += direction * this.sweepTestOffset;
		this.transform.localScale = oldScale;
		return true;
	}

	/// <summary>
	/// Same steps as the box sweep, with one uniform scale factor taken from the sphere radius.
	/// </summary>
	private bool prSweepTestSphere(SWEEP_METHOD sweepMethod, float sizeReduction, GameObject pusher, Vector3 direction, ref Collider hitCollider, ref float hitDistance, ref Vector3 hitNormal, ref Vector3 hitPoint)
	{
		this.transform.position -= direction * this.sweepTestOffset;
		Vector3 oldScale = this.transform.localScale;
		if (!this.prUpdateSweepScalingFactorSphere(sizeReduction))
		{
			Debug.Log ("ERROR: Pushable: prSweepTestSphere(): prUpdateSweepScalingFactorSphere() failed! GameObject: " + this);
			this.transform.position += direction * this.sweepTestOffset;
			return false;
		}
		this.transform.localScale = new Vector3(oldScale.x * this.sweepScaleFactor.x, oldScale.y * this.sweepScaleFactor.y, oldScale.z * this.sweepScaleFactor.z);
		this.prEnableTriggers(false);
		if (sweepMethod == SWEEP_METHOD.FIRST)
		{
			RaycastHit hit;
			if (this.GetComponent<Rigidbody>().SweepTest(direction, out hit, this.maxHitDistanceCheck))
			{
				hitDistance = hit.distance - this.sweepTestOffset - sizeReduction;
				hitCollider = hit.collider;
				hitNormal = hit.normal;
				hitPoint = hit.point;
			}
			else
			{
				hitDistance = this.maxHitDistanceCheck;
				hitCollider = null;
				hitNormal = Vector3.zero;
				hitPoint = Vector3.zero;
			}
		}
		else
		{
			RaycastHit[] hits = this.GetComponent<Rigidbody>().SweepTestAll(direction, this.maxHitDistanceCheck);
			hitDistance = this.maxHitDistanceCheck;
			hitCollider = null;
			hitNormal = Vector3.zero;
			hitPoint = Vector3.zero;
			for (int i=0;i<hits.Length;i++)
			{
				if (hitDistance > -this.sweepTestOffset - 0.0001f && hits[i].distance - this.sweepTestOffset - sizeReduction < hitDistance)
				{
					hitDistance = hits[i].distance - this.sweepTestOffset - sizeReduction;
					hitCollider = hits[i].collider;
					hitNormal = hits[i].normal;
					hitPoint = hits[i].point;
				}
			}
		}
		this.prEnableTriggers(true);
		this.transform.position += direction * this.sweepTestOffset;
		this.transform.localScale = oldScale;
		return true;
	}
	
	/// <summary>
	/// Same steps as the box sweep, with the capsule's length and radius shrunk separately.
	/// </summary>
	private bool prSweepTestCapsule(SWEEP_METHOD sweepMethod, float sizeReduction, GameObject pusher, Vector3 direction, ref Collider hitCollider, ref float hitDistance, ref Vector3 hitNormal, ref Vector3 hitPoint)
	{
		this.transform.position -= direction * this.sweepTestOffset;
		Vector3 oldScale = this.transform.localScale;
		if (!this.prUpdateSweepScalingFactorCapsule(sizeReduction))
		{
			Debug.Log ("ERROR: Pushable: prSweepTestCapsule(): prUpdateSweepScalingFactorCapsule() failed! GameObject: " + this);
			this.transform.position += direction * this.sweepTestOffset;
			return false;
		}
		this.transform.localScale = new Vector3(oldScale.x * this.sweepScaleFactor.x, oldScale.y * this.sweepScaleFactor.y, oldScale.z * this.sweepScaleFactor.z);
		this.prEnableTriggers(false);
		if (sweepMethod == SWEEP_METHOD.FIRST)
		{
			RaycastHit hit;
			if (this.GetComponent<Rigidbody>().SweepTest(direction, out hit, this.maxHitDistanceCheck))
			{
				hitDistance = hit.distance - this.sweepTestOffset - sizeReduction;
				hitCollider = hit.collider;
				hitNormal = hit.normal;
				hitPoint = hit.point;
			}
			else
			{
				hitDistance = this.maxHitDistanceCheck;
				hitCollider = null;
				hitNormal = Vector3.zero;
				hitPoint = Vector3.zero;
			}
		}
		else
		{
			RaycastHit[] hits = this.GetComponent<Rigidbody>().SweepTestAll(direction, this.maxHitDistanceCheck);
			hitDistance = this.maxHitDistanceCheck;
			hitCollider = null;
			hitNormal = Vector3.zero;
			hitPoint = Vector3.zero;
			for (int i=0;i<hits.Length;i++)
			{
				if (hitDistance > -this.sweepTestOffset - 0.0001f && hits[i].distance - this.sweepTestOffset - sizeReduction < hitDistance)
				{
					hitDistance = hits[i].distance - this.sweepTestOffset - sizeReduction;
					hitCollider = hits[i].collider;
					hitNormal = hits[i].normal;
					hitPoint = hits[i].point;
				}
			}
		}
		this.prEnableTriggers(true);
		this.transform.position += direction * this.sweepTestOffset;
		this.transform.localScale = oldScale;
		return true;
	}

	private bool prUpdateSweepScalingFactorBox(float sizeReduction)
	{
		this.sweepScaleFactor = Vector3.one;
		// Scaled full extent per axis; each must still be at least 0.01 after losing sizeReduction
		// on both faces.
		float boxXSize = this.transform.localScale.x * this.boxCollider.size.x;
		float boxYSize = this.transform.localScale.y * this.boxCollider.size.y;
		float boxZSize = this.transform.localScale.z * this.boxCollider.size.z;
		float boxXnew = boxXSize - sizeReduction*2.0f;
		float boxYnew = boxYSize - sizeReduction*2.0f;
		float boxZnew = boxZSize - sizeReduction*2.0f;
		if (boxXnew < 0.01f || boxYnew < 0.01f || boxZnew < 0.01f)
		{
			this.sweepScaleFactor = Vector3.zero;
			return false;
		}
		// Example: scale 1, size 1 and reduction 0.02 give 0.96; with the ground reduction 0.2 it
		// is 0.6.
		this.sweepScaleFactor.x = boxXnew/boxXSize;
		this.sweepScaleFactor.y = boxYnew/boxYSize;
		this.sweepScaleFactor.z = boxZnew/boxZSize;
		return true;
	}
	
	private bool prUpdateSweepScalingFactorSphere(float sizeReduction)
	{
		// The radius follows the largest scale axis, and the factor is applied to all three axes.
		float maxScale = Mathf.Max(Mathf.Max(this.transform.localScale.x, this.transform.localScale.y), this.transform.localScale.z);
		float currentSize = maxScale * this.sphereCollider.radius;
		float newSize = currentSize - sizeReduction;
		if (newSize < 0.01f)
		{
			this.sweepScaleFactor = Vector3.zero;
			return false;
		}
		// Example: radius 0.5, scale 1 and reduction 0.02 give 0.48 / 0.5 = 0.96.
		this.sweepScaleFactor.x = newSize/currentSize;
		this.sweepScaleFactor.y = this.sweepScaleFactor.x;
		this.sweepScaleFactor.z = this.sweepScaleFactor.x;
		return true;
	}
	
	private bool prUpdateSweepScalingFactorCapsule(float sizeReduction)
	{
		// Local Y is treated as the capsule's length axis and the larger of X and Z scales the
		// radius.
		float currentHeight = this.transform.localScale.y * this.capsuleCollider.height;
		float newHeight = currentHeight - sizeReduction*2.0f;
		float maxScale = Mathf.Max(this.transform.localScale.x, this.transform.localScale.z);
		float currentRadius = maxScale * this.capsuleCollider.radius;
		float newRadius = currentRadius - sizeReduction;
		if (newHeight < 0.01f || newRadius < 0.01f)
		{
			this.sweepScaleFactor = Vector3.zero;
			return false;
		}
		// Example: height 2, radius 0.5 and reduction 0.2 give a height factor of 1.6 / 2 = 0.8
		// and a radius factor of 0.3 / 0.5 = 0.6.
		this.sweepScaleFactor.x = newRadius / currentRadius;
		this.sweepScaleFactor.y = newHeight / currentHeight;
		this.sweepScaleFactor.z = this.sweepScaleFactor.x;
		return true;
	}

	/// <summary>
	/// Works out the upward correction a move in directionVector needs on the current ground slope;
	/// it returns false without ground or when the slope is steeper than maxSlopeCorrection, and
	/// gives zero vectors when going downhill.
	/// </summary>
	private bool prCalcSlopeCorrection(Vector3 directionVector, bool applyMaxSlope, ref Vector3 slopeCorrectionVector, ref Vector3 revertSlopeCorrectionVector)
	{
		if (!this.hitColliderGround) return false;
		// calc slope normal in direction in 2D
		Vector3 right90 = Vector3.Cross (-this.upDirection, directionVector); // calc normal vector in direction
		// The ground normal with its sideways part removed; its component against the direction
		// gives the sine of the slope along the move, positive uphill.
		Vector3 slopeDir2D = this.hitNormalGround - Vector3.Dot (this.hitNormalGround, right90) * right90; // remove forward values (2D slope)
		float dotSlopeDirection = -Vector3.Dot (slopeDir2D, directionVector);
		float angle = Mathf.Asin (dotSlopeDirection);
		float tanAngle = Mathf.Tan (angle);
		// A negative tangent means downhill, which needs no correction and still counts as
		// success.
		if (tanAngle < 0.0f)
		{
			slopeCorrectionVector = Vector3.zero;
			revertSlopeCorrectionVector = Vector3.zero;
			return true;
		}
		if (tanAngle > this.maxSlopeCorrection) // if slope too high, cancel whole movement as Controller is pulled upwards much too fast
		{
			slopeCorrectionVector = Vector3.zero;
			revertSlopeCorrectionVector = Vector3.zero;
			return false;
		}
		// Either the fixed maximum or the slope's own tangent. Example: a 30-degree slope gives
		// tan about 0.577, within the 60-degree limit of 1.732.
		float maxSlope;
		if (applyMaxSlope)
			maxSlope = this.maxSlopeCorrection;
		else
			maxSlope = tanAngle;
		float vDot = Vector3.Dot (directionVector, this.upDirection);
		// Only the part the direction does not already climb is added. Example: tan 0.577 and a
		// flat direction (vDot 0) give 0.577 upward.
		float trueCorrection = Mathf.Max(0.0f, maxSlope - vDot);
		slopeCorrectionVector = this.upDirection * trueCorrection; // only pulled upwards
		if (applyMaxSlope)
		{
			// Example: with the maximum 1.732, tan 0.577 and vDot 0 the correction is 1.732 and
			// the revert is 1.155.
			float revert = Mathf.Max(0.0f, maxSlope - Mathf.Max(tanAngle, vDot));
			revertSlopeCorrectionVector = this.upDirection * revert;
		}
		else
			revertSlopeCorrectionVector = this.upDirection;
		return true;
	}

	/// <summary>
	/// Signed slope angle in degrees along a direction on the ground: positive uphill, negative
	/// downhill, 0 on flat ground. Example: a 30-degree ramp rising ahead gives 30.
	/// </summary>
	public float CalcSlopeAngleInDirection(Vector3 directionOnGround, Vector3 groundNormal, Vector3 up)
	{
		Vector3 right90 = Vector3.Cross (-up, directionOnGround); // calc normal vector in direction
		Vector3 slopeDir2D = groundNormal - Vector3.Dot (groundNormal, right90) * right90; // remove forward values (2D slope)
		float dotSlopeDirection = -Vector3.Dot (slopeDir2D, directionOnGround);
		float angle = Mathf.Asin (dotSlopeDirection);
		return angle * Mathf.Rad2Deg;
	}

	/// <summary>
	/// Moves this object up to distance along direction and returns how far it got, or the intended
	/// distance once it is squeezed and squeezeTogether is off. Mass is added up along a push chain
	/// against minStrength and maxStrength unless forced; a forced move always travels the full
	/// distance, even through what it hit. Hit details and the move event go back through the ref
	/// parameters.
	/// </summary>
	public float MoveInDirection(GameObject pusher, Vector3 direction, float distance, bool forced, float minStrength, float maxStrength, float currentMass, ref MOVEEVENT moveEvent, ref Collider hitCollider, ref float hitDistance, ref Vector3 hitNormal, ref Vector3 hitPoint, ref float hitAngleHorizontal, ref float hitAngleVertical)
	{
		// define helper variables
		bool performMove = true;
		float returnValue = 0.0f;
		bool squeezedSomeWhere = false;

		// stop immediately if mass too high (resulting in not actually moving this Pushable)
		Vector3 originalDirection = direction;
		float upComponent = Vector3.Dot(direction, this.upDirection);
		float groundMovementUpApplied = 0.0f;
		// A move that is not forced adds this mass and refuses the move once the total reaches
		// maxStrength, so maxStrength must be above the running mass for any movement.
		if (!forced)
		{
			currentMass += this.mass;
			if (currentMass >= maxStrength)
			{
				hitCollider = null;
				hitDistance = 0.0f;
				hitNormal = Vector3.zero;
				hitPoint = Vector3.zero;
				moveEvent = MOVEEVENT.NOT_PUSHABLE;
				returnValue = hitDistance;
				performMove = false;
				return hitDistance;
			}
			else if (currentMass > minStrength)
			{
				// Linear slow-down between the two strengths. Example: strengths 1 and 2 and a
				// total mass of 1.5 halve the distance.
				distance *= 1.0f - (currentMass-minStrength)/(maxStrength-minStrength);
			}
		}

		// handle slope correction and stepping onto higher/lower ground
		if (performMove && isHitGround && upComponent > -1.0f && upComponent < this.maxSlopeCorrection && Mathf.Abs(upComponent) < 0.25f)
		{
			// Lifts the object before a nearly level move on the ground so the sweep passes over
			// small steps and rises. Example: step 0.1 with reduction 0.02 gives 0.08, while 1.732
			// × a distance of 0.1 gives 0.173, so the object is raised by 0.173.
			groundMovementUpApplied = Mathf.Max(Mathf.Max(0.0f, this.maxAllowedStep-this.sweepTestSizeReduction), this.maxSlopeCorrection*distance);
			this.transform.position += this.upDirection * groundMovementUpApplied;
		}

		// calc max walk distance and hit collider
		float squeezedDistance = distance;
		if (performMove)
		{
			// Sweeps from the raised position when a lift was applied.
			this.prSweepTest(this.sweepMethod, this.sweepTestSizeReduction, pusher, direction, ref hitCollider, ref hitDistance, ref hitNormal, ref hitPoint);
		}
		else
		{
			hitCollider = null;
			hitDistance = 0.0f;
			hitNormal = Vector3.zero;
			moveEvent = MOVEEVENT.NOT_PUSHABLE;
			returnValue = hitDistance;
			performMove = false;
		}

		if (performMove)
		{
			// Blocked within the move, allowing for minPushSpacing.
			if (hitCollider && distance > hitDistance - this.minPushSpacing)
			{
				if (groundMovementUpApplied != 0.0f) // if steped onto higher/lower ground: remove step height as mesaured from old ground as distance to collider was measured from the new "raised" position of Pushable
				{
					// The raised sweep was blocked, so the lift is dropped and the sweep repeated
					// at the old height; if that path is clear the move goes ahead there without
					// any re-grounding.
					this.transform.position -= this.upDirection * groundMovementUpApplied;
					this.prSweepTest(this.sweepMethod, this.sweepTestSizeReduction, pusher, direction, ref hitCollider, ref hitDistance, ref hitNormal, ref hitPoint);
					groundMovementUpApplied = 0.0f;
					if (!hitCollider || distance <= hitDistance - this.minPushSpacing) // if collider not found or step height too small to matter
					{
						returnValue = distance;
						moveEvent = MOVEEVENT.FREE;
						performMove = false;
					}
				}
			}
			if (performMove)
			{
				if (hitCollider && distance > hitDistance - this.minPushSpacing)
				{
					// calc hit angle
					Vector3 directionRight90 = Vector3.Cross(-this.upDirection, direction);
					// The normal with its sideways part removed gives the angle in the vertical
					// plane of the move; the normal with its up part removed gives the angle
					// around the up axis. Example: a wall facing straight back gives 0 for both.
					Vector3 hitNormalInXZ = (hitNormal - Vector3.Dot (hitNormal, directionRight90) * directionRight90).normalized; // remove forward/backward values (slope height) to calc only horizontal angle
					hitAngleVertical = Mathf.Clamp(-Vector3.Dot(hitNormalInXZ, direction), -1.0f, 1.0f);
					hitAngleVertical = Mathf.Acos(hitAngleVertical) * Mathf.Rad2Deg;
					Vector3 hitNormalInXY = (hitNormal - Vector3.Dot (hitNormal, this.upDirection) * this.upDirection).normalized; // remove backward/forward values (horizontal angle) to calc only slope height
					hitAngleHorizontal = Mathf.Clamp(-Vector3.Dot(hitNormalInXY, direction), -1.0f, 1.0f);
					hitAngleHorizontal = Mathf.Acos(hitAngleHorizontal) * Mathf.Rad2Deg;
					// Pushing happens only when forced or when the wall faces the move within both
					// stop angles; at a steeper angle the object slides instead.
					if (forced || (Mathf.Abs(hitAngleHorizontal) < this.hitStopAngleHorizontal && Mathf.Abs(hitAngleVertical) < this.hitStopAngleVertical))
					{
						// forced move or object in a pushable angle; try pushing it away
						Pushable pushable = hitCollider.GetComponent<Pushable>();
						if (pushable)
						{
							Collider hitColliderInside = null;
							float hitDistanceInside = 0.0f;
							Vector3 hitNormalInside = Vector3.zero;
							Vector3 hitPointInside = Vector3.zero;
							float hitAngleHorizontalInside = 0.0f;
							float hitAngleVerticalInside = 0.0f;
							// Pushes the other object by the part of the move beyond the gap,
							// carrying the running mass along. Example: distance 0.5, gap 0.2 and
							// no spacing ask for 0.3; if the other moves 0.1, this move returns
							// 0.3.
							returnValue = pushable.MoveInDirection(this.gameObject, direction, distance - hitDistance + this.minPushSpacing, forced, minStrength, maxStrength, currentMass, ref moveEvent, ref hitColliderInside, ref hitDistanceInside, ref hitNormalInside, ref hitPointInside, ref hitAngleVerticalInside, ref hitAngleHorizontalInside) + hitDistance - this.minPushSpacing;
							if (moveEvent == MOVEEVENT.FREE)
								moveEvent = MOVEEVENT.PUSHABLE;
						}
						else
						{
							// no success
							returnValue = 0.0f;
							// A solid that is not a Pushable stops the move completely, even when
							// a gap was left before it.
							squeezedSomeWhere = true;
							moveEvent = MOVEEVENT.NOT_PUSHABLE;
						}
					}
					else
					{
						// cancel forward/backwards movement from angle to smooth movement here, direction is changed to new forward/backwards rotated movement
						Vector3 distanceWalkedEarlierVector = direction * (distance-hitDistance);
						// Removes the wall-normal part of the movement past the contact, turning
						// the move along the wall. Example: direction (1,0,0), normal
						// (-0.707,0,0.707), distance 1, gap 0.4 give the new movement (0.7,0,0.3).
						Vector3 totalMovementVector = direction * distance;
						totalMovementVector = totalMovementVector - Vector3.Dot (distanceWalkedEarlierVector, hitNormalInXY) * hitNormalInXY;
						direction = totalMovementVector.normalized;
						distance = totalMovementVector.magnitude;
						Collider newHitCollider = null;
						float newHitDistance = 0.0f;
						Vector3 newHitNormal = Vector3.zero;
						Vector3 newHitPoint = Vector3.zero;
						if (this.prSweepTest(this.sweepMethod, this.sweepTestSizeReduction, pusher, direction, ref newHitCollider, ref newHitDistance, ref newHitNormal, ref newHitPoint) == false)
						{
							hitCollider = null;
							hitDistance = 0.0f;
							hitNormal = Vector3.zero;
							moveEvent = MOVEEVENT.NOT_PUSHABLE;
							returnValue = 0.0f;
							performMove = false;
						}
						else
						{
							// The slide goes only as far as the new sweep allows and never
							// backwards.
							returnValue = Mathf.Min(distance, Mathf.Max(0.0f, newHitDistance));
							moveEvent = MOVEEVENT.NOT_PUSHABLE;
							squeezedSomeWhere = true;
						}
					}
				}
				else
				{
					returnValue = distance;
					moveEvent = MOVEEVENT.FREE;
				}
			}
		}
		
		if (forced)
		{
			// set squeezed status
			if (returnValue < distance - this.maxSqueezedDistance)
			{
				// Example: distance 1 with only 0.5 free and maxSqueezedDistance 0.25 counts as
				// squeezed, since 0.5 is less than 0.75.
				Debug.Log ("Pushable: MoveInDirection(): SQUEEZED FORCED: " + this + " by " + hitCollider);
				this.isSqueezed = true;
				this.squeezePusher = pusher;
			}
			// force move
			this.transform.position += direction * distance;
		}
		else
		{
			// set squeezed status
			if (this.allowSqueezedByStrength && squeezedSomeWhere && returnValue < distance - this.maxSqueezedDistance && maxStrength - currentMass > this.squeezedStrength)
			{
				// Squeezing without force also needs a blocked or deflected move and more strength
				// left over than squeezedStrength.
				Debug.Log ("Pushable: MoveInDirection(): SQUEEZED STRENGTH: " + this + " by " + hitCollider);
				this.isSqueezed = true;
				this.squeezePusher = pusher;
			}
			// move
			this.transform.position += direction * returnValue;
		}

		// place on ground again if ground movement was performed and not cancelled due to hit collider
		if (groundMovementUpApplied > 0.0f)
		{
			// Drops the object back by up to the lift, stopping minGroundDistance above whatever
			// is below, so it ends up on a step it climbed.
			Collider dummyCollider = null;
			float dummyDistance = 0.0f;
			Vector3 dummyNormal = Vector3.zero;
			Vector3 dummyPoint = Vector3.zero;
			this.prSweepTest(this.sweepMethod, this.sweepTestSizeReductionGround, null, -this.upDirection, ref dummyCollider, ref dummyDistance, ref dummyNormal, ref dummyPoint);
			float maxGroundDistance = dummyDistance - this.minGroundDistance;
			// Example: lifted 0.173 after crossing a 0.05 step, the ground is now about 0.123
			// below, so the object goes down 0.123 and rests on the step.
			this.transform.position -= this.upDirection * Mathf.Min (maxGroundDistance, groundMovementUpApplied);
		}

		// return distance walked
		if (!this.isSqueezed || this.squeezeTogether)
			return returnValue; // return distance walked horizontally on ground
		else
			return distance; // return intended distance even if target distance is shorter because we got squeezed
	}

	/// <summary>
	/// Pushes the object away from each neighbour closer than minHitDistance, using the distances
	/// from the last prPerformHitDetection; each forced move is applied at once, so later axes
	/// start from an already moved position.
	/// </summary>
	private void prPerformHitMovements()
	{
		MOVEEVENT me = MOVEEVENT.PUSHABLE;
		Collider hitCollider = null;
		float hitDistance = 0.0f;
		Vector3 hitNormal = Vector3.zero;
		Vector3 hitPoint = Vector3.zero;
		float hitAngleHorizontal = 0.0f;
		float hitAngleVertical = 0.0f;
		// Example: minHitDistance 0.1 and a neighbour 0.04 away on +right give a move of 0.06
		// along -right; any distance of 0.1 or more gives 0.
		this.hitMovementXm = Mathf.Max (0.0f, this.minHitDistance - this.hitDistanceXm);
		this.hitMovementXp = Mathf.Max (0.0f, this.minHitDistance - this.hitDistanceXp);
		this.hitMovementYm = Mathf.Max (0.0f, this.minHitDistance - this.hitDistanceYm);
		this.hitMovementYp = Mathf.Max (0.0f, this.minHitDistance - this.hitDistanceYp);
		this.hitMovementZm = Mathf.Max (0.0f, this.minHitDistance - this.hitDistanceZm);
		this.hitMovementZp = Mathf.Max (0.0f, this.minHitDistance - this.hitDistanceZp);
		if (this.hitMovementXp > 0.001f)
		{
			// Forced, so the strength values are not checked; the neighbour's GameObject is passed
			// on as the pusher and is recorded if this object gets squeezed.
			this.MoveInDirection(this.hitColliderXp.gameObject, -this.rightDirection, hitMovementXp, true, 1000.0f, 1000.0f, 0.0f, ref me, ref hitCollider, ref hitDistance, ref hitNormal, ref hitPoint, ref hitAngleHorizontal, ref hitAngleVertical);
		}
		if (this.hitMovementXm > 0.001f)
		{
			this.MoveInDirection(this.hitColliderXm.gameObject, this.rightDirection, hitMovementXm, true, 1000.0f, 1000.0f, 0.0f, ref me, ref hitCollider, ref hitDistance, ref hitNormal, ref hitPoint, ref hitAngleHorizontal, ref hitAngleVertical);
		}
		if (this.hitMovementYp > 0.001f)
		{
			this.MoveInDirection(this.hitColliderYp.gameObject, -this.upDirection, hitMovementYp, true, 1000.0f, 1000.0f, 0.0f, ref me, ref hitCollider, ref hitDistance, ref hitNormal, ref hitPoint, ref hitAngleHorizontal, ref hitAngleVertical);
		}
		if (this.hitMovementYm > 0.001f)
		{
			this.MoveInDirection(this.hitColliderYm.gameObject, this.upDirection, hitMovementYm, true, 1000.0f, 1000.0f, 0.0f, ref me, ref hitCollider, ref hitDistance, ref hitNormal, ref hitPoint, ref hitAngleHorizontal, ref hitAngleVertical);
		}
		if (this.hitMovementZp > 0.001f)
		{
			this.MoveInDirection(this.hitColliderZp.gameObject, -this.forwardDirection, hitMovementZp, true, 1000.0f, 1000.0f, 0.0f, ref me, ref hitCollider, ref hitDistance, ref hitNormal, ref hitPoint, ref hitAngleHorizontal, ref hitAngleVertical);
		}
		if (this.hitMovementZm > 0.001f)
		{
			this.MoveInDirection(this.hitColliderZm.gameObject, this.forwardDirection, hitMovementZm, true, 1000.0f, 1000.0f, 0.0f, ref me, ref hitCollider, ref hitDistance, ref hitNormal, ref hitPoint, ref hitAngleHorizontal, ref hitAngleVertical);
		}
	}

	/// <summary>
	/// Sweeps both ways along each enabled axis of the gravity frame and stores collider, distance,
	/// normal and point per side, which prPerformHitMovements reads.
	/// </summary>
	private void prPerformHitDetection()
	{
		SWEEP_METHOD sm = SWEEP_METHOD.FIRST;
		if (this.detectPushesX)
		{
			this.prSweepTest(sm, this.sweepTestSizeReduction, null, this.rightDirection, ref this.hitColliderXp, ref this.hitDistanceXp, ref this.hitNormalXp, ref this.hitPointXp);
			// A side counts as hit only with a collider closer than maxHitDistance.
			this.isHitXp = (this.hitColliderXp && hitDistanceXp < this.maxHitDistance);
			this.prSweepTest(sm, this.sweepTestSizeReduction, null, -this.rightDirection, ref this.hitColliderXm, ref this.hitDistanceXm, ref this.hitNormalXm, ref this.hitPointXm);
			this.isHitXm = (this.hitColliderXm && hitDistanceXm < this.maxHitDistance);
		}
		if (this.detectPushesY)
		{
			this.prSweepTest(sm, this.sweepTestSizeReduction, null, this.upDirection, ref this.hitColliderYp, ref this.hitDistanceYp, ref this.hitNormalYp, ref this.hitPointYp);
			this.isHitYp = (this.hitColliderYp && hitDistanceYp < this.maxHitDistance);
			this.prSweepTest(sm, this.sweepTestSizeReduction, null, -this.upDirection, ref this.hitColliderYm, ref this.hitDistanceYm, ref this.hitNormalYm, ref this.hitPointYm);
			this.isHitYm = (this.hitColliderYm && hitDistanceYm < this.maxHitDistance);
		}
		if (this.detectPushesZ)
		{
			this.prSweepTest(sm, this.sweepTestSizeReduction, null, this.forwardDirection, ref this.hitColliderZp, ref this.hitDistanceZp, ref this.hitNormalZp, ref this.hitPointZp);
			this.isHitZp = (this.hitColliderZp && hitDistanceZp < this.maxHitDistance);
			this.prSweepTest(sm, this.sweepTestSizeReduction, null, -this.forwardDirection, ref this.hitColliderZm, ref this.hitDistanceZm, ref this.hitNormalZm, ref this.hitPointZm);
			this.isHitZm = (this.hitColliderZm && hitDistanceZm < this.maxHitDistance);
		}
		this.bHitDetectionPeformed = true;
	}
}
