/*
 * Drives a character each frame as a state machine on top of a Pushable component. Update reads
 * buttons and axes from an input device manager, from the per-object input components or from
 * Unity's named axes, and turns them into a world-space inputDirection. It then runs one
 * prProcessMovementState handler chosen by movementState; each handler writes Pushable's internal,
 * gravity or external velocity and its gravity flags, sets animationState and picks the state the
 * next frame dispatches on. Shared passes follow for bounces, triggered movements, collider
 * resizing, movement restriction, falling limits and facing. Trigger callbacks keep the zone flags
 * and climb zone list the handlers read, and Update counts the shared timers down at the end of
 * each frame.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Unity adds a Pushable whenever this component is added; Awake still checks for it at runtime,
/// together with a CapsuleCollider and a GravityObject, which are not enforced this way.
/// </summary>
[RequireComponent(typeof(Pushable))]
public class UniversalController3D : MonoBehaviour
{
    /// <summary>
    /// Pose chosen by the handlers each frame; besides being read from outside,
    /// prAdjustLookingDirection uses BRAKING and the two climbing lean values to decide which way
    /// the character faces.
    /// </summary>
    public enum ANIMATIONSTATE
    {
        STANDING,
        CROUCHING, 
        WALKING,
        RUNNING,
        PUSHING, 
        CRAWLING, 
        BRAKING, 
        SLIDING, 
        WALLSLIDING, 
        SLIPPING, 
        JUMPING,
        AIRING,
        FALLING, 
        STAMPING_START, 
        STAMPING,
        STAMPING_FINISH,
        CLIMBING,
        CLIMBING_LEAN_LEFT,
        CLIMBING_LEAN_RIGHT,
        FLYING,
        SWIMMING
    }

    /// <summary>
    /// Phase of a door entrance, driven only by prProcessMovementStateEntering: NONE becomes ENTER
    /// on the first entering frame, ENTER becomes FINISH once doorEntranceTime has passed, and
    /// FINISH hands control back to walking and resets to NONE.
    /// </summary>
    public enum DOOR_STATE
    {
        NONE, 
        ENTER, 
        EXIT, 
        FINISH
    }

    /// <summary>
    /// Selects which handler Update runs; NONE and FREEZING share the empty handler, and SCRIPTED
    /// and ENTERING are exempt from movement restriction and face along their velocity.
    /// </summary>
    public enum MOVEMENTSTATE
    {
        WALKING,
        CRAWLING,
        SLIDING,
        WALLSLIDING,
        AIRSLIDING,
        AIRING,
        STAMPING,
        CLIMBING,
        FLYING,
        SWIMMING,
        NONE,
        SCRIPTED,
        ENTERING,
        FREEZING
    }

    /// <summary>
    /// Chosen in prCalcInputDirection: camera axes flattened against upDirection, the character's
    /// own forward and right, or the fixed absoluteVertical and absoluteHorizontal vectors.
    /// </summary>
    public enum MOVEMENT_INPUTMODE
    {
        RELATIVE_TO_CAMERA,
        RELATIVE_TO_CHARACTER,
        ABSOLUTE
    }

    public enum SCRIPTEDMOVEMENT
    {
        NONE, 
        MOVEINSTRUCTIONS, 
        PATH
    }

    /// <summary>
    /// soundEffect carries at most one effect per frame; Update resets it to NONE first, handlers
    /// may set it, and a pending triggeredSoundEffect overrides their choice at the end of the
    /// frame.
    /// </summary>
    public enum SOUNDEFFECT
    {
        NONE, 
        JUMPING, 
        JUMPING_WALL, 
        JUMPING_DOUBLE, 
        JUMPING_TRIPLE, 
        STAMPING_START, 
        STAMPING, 
        STAMPING_FINISH
    }

    /// <summary>
    /// Request written by the Trigger methods and consumed by prApplyTriggeredMovements within one
    /// Update, which resets it to NONE; CHEERING and LOSING_HEART end up in lastTriggeredMovement
    /// but cause no movement there.
    /// </summary>
    public enum TRIGGEREDMOVEMENT
    {
        NONE, 
        FREEZING, 
        JUMPING, 
        CHEERING, 
        LOSING_HEART, 
        DYING
    }

    /// <summary>
    /// Three-valued override used while forced input is active: TRUE or FALSE forces the run or
    /// crouch button, UNDEFINED leaves the real button; prPreprocessInput resets both overrides to
    /// UNDEFINED once the forced time has run out.
    /// </summary>
    public enum TRIGGER_BUTTON
    {
        UNDEFINED, 
        TRUE, 
        FALSE
    }

    /// <summary>
    /// One step of a scripted path run by prProcessMovementStateScripted: internal velocity is
    /// direction times speed for time seconds, and with doCorrectSide an extra external velocity
    /// pulls the character along side toward idealSide.
    /// </summary>
    public class CMoveInstruction
    {
        public CMoveInstruction() 
        {
        }

        /// <summary>
        /// Step duration in seconds; the step advances on the first frame its accumulated time
        /// exceeds this value.
        /// </summary>
        public float time;
        public float speed;
        public bool doCorrectSide;
        public bool absolute = true;
        public Vector3 direction = Vector3.zero; 
        public Vector3 side = Vector3.zero;
        public Vector3 idealSide = Vector3.zero;
        /// <summary>
        /// Copied into pushable.skipGravityThisFrame on every frame the step runs, so by default a
        /// scripted step ignores gravity.
        /// </summary>
        public bool skipGravity = true; 
    };

    /// <summary>
    /// Snapshot of one overlapped climb zone taken in OnTriggerEnter, so the controller can switch
    /// its current climb frame between overlapping zones; climbZoneId is the zone GameObject's
    /// instance id, used to find the entry again on exit.
    /// </summary>
    private class CClimbZone
    {
        public int climbZoneId;
        public ClimbZoneProperties climbZoneProps;
        public Vector3 climbZoneNormal = Vector3.zero;
        public Vector3 climbDirectionUp = Vector3.zero;
        public Vector3 climbDirectionSide = Vector3.zero;
        public Vector3 climbZoneCenter = Vector3.zero;
    }


    // note: public values are either constants (specific to certain character behaviour) 
    // or are matching the last unpredictable changes in gravity direction and power
    public bool inputEnabled = true; // is user input active
    /// <summary>
    /// When false, prCalcInputDirection normalizes every non-zero inputDirection, so a half-tilted
    /// stick moves at full strength.
    /// </summary>
    public bool analogInput = true; // does the input component change in its length or always only -1|0|+1 for each component
    public bool animateRunning = true; // should the running animation be activated

    public Vector3 absoluteVertical = Vector3.forward; // the user-defined vertical direction of the view plane for absolute movementInputMode 
    public Vector3 absoluteHorizontal = Vector3.right; // the user-defined horizontal direction of the view plane for absolute movementInputMode 
    /// <summary>
    /// Only its direction is used: input and internal velocity lose their component along the
    /// normalized vector; a zero vector switches the restriction off even when restrictMovement is
    /// set.
    /// </summary>
    public Vector3 forbiddenMovement = Vector3.forward; // the direction from which input is restricted if restrictMovement is true

    /// <summary>
    /// When this equals heightStanding, prAdaptCharacterSize returns at once and the collider is
    /// never resized; with both defaults at 5 resizing is off.
    /// </summary>
    public float heightCrouching = 5.0f; // height while in crouching mode
    public float heightStanding = 5.0f; // height while standing
    public float radiusStanding = 1.0f; // radius while standing
    public Vector3 centerStanding = new Vector3(0.0f, 0.0f, 0.0f); // center of the collider while standing

    public Vector3 inputDirection = Vector3.zero; // input direction with length|strength of (max) 1,
                                                  // accounting for: deadzone, camera orientation, sensor precision, absolute movement, defined movement restictions
    public Vector3 inputDirectionNormalized = Vector3.zero; // normalized version of inputDirection
    /// <summary>
    /// Used wherever raw intent matters even under restriction: door and climb entry checks,
    /// climbing input mapping and facing while standing still.
    /// </summary>
    public Vector3 inputDirectionOriginal = Vector3.zero; // input direction with length|strength of (max) 1;
                                                          // accounting for: camera orientation, sensor precision, absolute movement;
                                                          // NOT accounting for: deadzone, defined movement restictions
    public Vector3 inputDirectionOriginalNormalized = Vector3.zero; // normalized version of inputDirectionOriginal

    /// <summary>
    /// Update reloads timeLeftDelayedJump with this on every jump press; walking jumps while that
    /// timer is positive and jump is still held, so a press made up to this long before landing
    /// still jumps.
    /// </summary>
    public float maxTimeForDelayedJump = 0.2f; // valid time in seconds for delayed jumps (e.g. character was pressing down jump button when yet airing)
    /// <summary>
    /// prApplyDeadZoneToInput rescales values beyond the zone back onto 0..1; with 0.25, a raw
    /// 0.625 becomes (0.625 - 0.25) / 0.75 = 0.5, and anything within ±0.25 becomes 0.
    /// </summary>
    public float horizontalDeadZone = 0.25f; // horizontal deadzone of input between 0 and 1;
                                             // character won't be response until the input passes this zone
    public float verticalDeadZone = 0.25f; // vertical deadzone of input between 0 and 1;
                                           // character won't be response until the input passes this zone
    public float minInputDirectionComponent = 0.1f; // components of the input direction below this absolute value are set to zero
    /// <summary>
    /// Replaces stick input entirely while timeLeftForcedInputDirection is positive; wall jumps,
    /// long jumps and TriggerMovement set it. Its length becomes inputMagnitude as it is, since
    /// prPreprocessInput does not normalize or clamp it.
    /// </summary>
    public Vector3 forcedInputDirection = Vector3.zero; // strength|direction of forced input (in world space)


    /// <summary>
    /// Counted in elapsedStartSlidingTime by the walking handler; the counter is cleared whenever
    /// the slide condition fails for a frame, so the time must be continuous.
    /// </summary>
    public float startSlidingTime = 0.10f; // time the player must be capable of sliding to actually change to sliding mode (e.g. on a moving surface)
    /// <summary>
    /// Delay used both when a slide loses ground and when it stops qualifying, counted in
    /// elapsedEndSlidingTime.
    /// </summary>
    private float endSlidingTime = 0.2f; // time the player must stop not beeing capable of sliding to actually change to normal mode (e.g. on a moving surface)
    public float minWalkingSpeed = 0.10f; // speed threshold the internalVelocity of the player must exceed to actually accelerate and restict to walking (nothing below this value)
    public float maxWalkingSpeed = 12f; // maximal speed during walking in units/s
    public float minRunningSpeed = 18f; // speed threshold the internalVelocity of the player must exceed to actually run (but not if still accelerating!)
    public float maxRunningSpeed = 24f; // maximal speed during running in units/s
    public float maxOverallSpeed = 32; // maximal internalVelocity for something to do other than just automatic sliding
    public float accelerationSpeed = 24f; // acceleration of character in units/s
    public float brakingSpeed = 128f; // breaking speed if enforced to (almost) 0 through changes in input or crossing a director change angle of 90 degree
    public float directionChangeSpeed = 180f; // rotational speed of direction in degree/s
    public float directionChangeAngleLimit = 135f; // maximal change in desired direction before player changes into braking mode (cross 135° between internalVelocity and input)
    /// <summary>
    /// A side hit must have an absolute horizontal angle below this value to count as wall-slide
    /// contact in the airing and wall-sliding handlers.
    /// </summary>
    public float maxWallHitAngleSide = 30f;
    public float minWallHitAngleUp = 60f;
    public float uTurnSpeedThreshold = 12f; // desired speed above which a u-turn shows the braking state
    /// <summary>
    /// Base of every jump: ground jumps scale it by ground, dynamic, slope and crouch factors,
    /// while wall, climb, dying, bounce and long-jump code apply their own factors to it directly.
    /// </summary>
    public float jumpingSpeed = 24f; // base speed if jumping
    public float jumpingSpeedIncrease = 40f; // max additional speed that is gained in the beginning of the jump (will then be accelerated over time till maxJumpHeldTime)
    /// <summary>
    /// Added to jumpingSpeedIncrease in prCoroutineJumpIncrease when internal speed is above a
    /// quarter of maxWalkingSpeed.
    /// </summary>
    public float jumpingSpeedBonus = 6f;
    /// <summary>
    /// prInitiateJump loads timeLeftJumpHeld with this; Update only counts it down while jump stays
    /// held and the character is still rising.
    /// </summary>
    public float maxJumpHeldTime = 0.325f; // maximal time a character can keep the jump button pressed while charging additional jumping speed
    /// <summary>
    /// Update writes one of these two values into pushable.dynamicGravityPowerFactor during a held,
    /// rising jump, taking the MaxSpeed value when internal speed exceeds maxWalkingSpeed / 4 (3
    /// units/s with defaults).
    /// </summary>
    public float jumpingGravityFactorMinSpeed = -0.1f; // gravity factor while still gaining jump speed (the faster, the higher the factor)
    public float jumpingGravityFactorMaxSpeed = -0.2f; // gravity factor while still gaining jump speed (the faster, the higher the factor)
    /// <summary>
    /// Normalized internal velocity right after the last jump; prInitiateJump compares the next
    /// jump's running direction with it to decide whether jumps chain.
    /// </summary>
    public Vector3 lastJumpDirection = Vector3.zero; // last jumping direction
    /// <summary>
    /// A walking jump extends the chain only if it comes within this many seconds of entering
    /// walking (elapsedMovementStateTime), with speed above jumpsInRowMinSpeed and a direction
    /// within jumpsInRowMaxAngleChange degrees of the last jump.
    /// </summary>
    public float jumpsInRowTime = 0.25f;
    public float jumpsInRowMinSpeed = 4f;
    public float jumpsInRowMaxAngleChange = 30f;
    /// <summary>
    /// When set, the third chained jump is multiplied by tripleJumpSpeedFactor (24 becomes 30 with
    /// defaults) and the chain counter restarts at 0.
    /// </summary>
    public bool allowTripleJump = true;
    public float tripleJumpSpeedFactor = 1.25f;

    /// <summary>
    /// Compared with pushable.hitDistanceGround on a crouch press while airing; at or below this
    /// height the press does not stamp but still blocks crouching for the rest of the airtime.
    /// </summary>
    public float minStampingHeight = 5.0f; // minimal height levitating the ground where the player is allowed to enter stomping mode
    public float stampingStartTime = 0.25f; // time the player is mantaining |its height and its speed to zero directly before going down on stomping
    public float stampingFinishTime = 0.25f; // time the character must hold on the last stomping frame after stomping has finished 
    /// <summary>
    /// Written to pushable.dynamicGravityPowerFactor on every stamping frame after the start pause
    /// has run out.
    /// </summary>
    public float stampingGravityFactor = 1.25f; // factor of gravity being used as jumping speed while stomping
    public float stampingMaxFallingSpeedFactor = 1.25f; // max factor of gravity (as a maximum of gravity falling speed) while stomping (air braking)

    /// <summary>
    /// Multiplied by the zone's speedFactor and by the clamped input on each axis; full upward
    /// input with speedFactor 1 climbs at 8 units/s.
    /// </summary>
    public float climbSpeed = 8f; // speed of climbing
    /// <summary>
    /// Divisor in the centering pull offset / (deltaTime * this): with 8 at 60 frames per second, a
    /// 1 unit offset gives 7.5 units/s of external velocity. Scripted side correction and door
    /// centering reuse it.
    /// </summary>
    public float climbCorrectionSpeed = 8f; // correction speed if entering a zone misaligned
    public float climbingJumpSpeedFactor = 0.5f; // factor for the jumping speed of the controller when climbing
    public float climbingJumpSpeedSideFactor = 0.5f; // factor for the jumping speed to the side of the controller when climbing (to climb away from the wall)
    /// <summary>
    /// Also gates entering climbing from swimming, since both handlers compare
    /// elapsedMovementStateTime with it.
    /// </summary>
    public float climbingMinAiringTime = 0.250f; // airing time before climbing may be activated

    public bool isInClimbZone; // is in any climb zone
    /// <summary>
    /// Stop-zone flags are set on every physics step by OnTriggerStay and cleared on exit; each
    /// clamps climbing input in one direction and blocks entering climbing from walking, airing,
    /// wall sliding and swimming.
    /// </summary>
    public bool isInClimbUpStopZone; // is in any climb up stop zone
    public bool isInClimbDownStopZone; // is in any climb down stop zone
    public bool isInClimbLeftStopZone; // is in any climb left stop zone
    public bool isInClimbRightStopZone; // is in any climb right stop zone
    /// <summary>
    /// Taken from the zone transform's forward; climbing maps input pushing against this normal to
    /// upward movement.
    /// </summary>
    public Vector3 climbZoneNormal = Vector3.zero; // normal of current climb zone
    /// <summary>
    /// Computed on entry as upDirection minus its part along the normal, normalized;
    /// climbDirectionSide is the cross product of normal and this up.
    /// </summary>
    public Vector3 climbDirectionUp = Vector3.zero; // up direction of current climb zone
    public Vector3 climbDirectionSide = Vector3.zero; // side direction of current climb zone
    public Vector3 climbZoneCenter = Vector3.zero; // center of last entered climb zone (if entering multiple zones, the specific coordinates will be used)
    public float lastClimbingSpeed; // last climbing speed
    public ClimbZoneProperties climbZoneProps; // last climbzoneprops of entered climb zone (if entering multiple zones, the specific climbzone props will be used)
    /// <summary>
    /// CClimbZone entries in entry order; OnTriggerExit removes one by instance id and makes the
    /// first remaining entry current, and climbing re-picks among them whenever more than one
    /// overlaps.
    /// </summary>
    public ArrayList aClimbZone; // list of entered climb zones

    public bool isInSwimZone; // is in any swim zone
    public bool isInSwimJumpZone; // is in any swim zone where jumping with same speed and angle as walking is possible

    /// <summary>
    /// Overwritten from DoorZoneProperties.time when a door zone is entered, just as
    /// doorEntranceSpeed is from its speed.
    /// </summary>
    public float doorEntranceTime = 1.0f; // time how long the entering of a door lasts
    public float doorExitTime = 1.0f; // time how long the exiting of a door lasts
    public float doorEntranceSpeed = 5.0f; // speed of entering a door
    public float doorExitSpeed = 5.0f; // speed of exiting a door
    public DoorZoneProperties doorZoneProps; // last doorzoneprops of entered door zone
    public bool isInDoorZone; // is in any door zone
    /// <summary>
    /// The DoorZoneProperties' own transform: its forward is both the direction input must point to
    /// enter and the walking direction during entry, and its position is where the feet are pulled.
    /// </summary>
    public Transform doorEntranceTransform; // transform of door entering zone
    public Transform doorExitTransform; // transform of door exiting zone (not yet used)
    /// <summary>
    /// Accumulated only during the ENTER phase and reset to 0 when that phase ends.
    /// </summary>
    public float elapsedDoorEntranceTime;
    public float elapsedDoorExitTime;
    public DOOR_STATE doorState;

    public float slidingStartSpeed = 6f; // starting speed while beeing crouching for activating sliding (even if "no" automatic slope causes sliding)
    public float slidingStopSpeed = 2f; // speed threshold only causes automatic stop to sliding when >= this speed (reaching speed 0 always stops sliding) 
    /// <summary>
    /// Compared with the upward component of pushable.lastSlopeGravityVelocity when deciding on an
    /// automatic side jump out of a slide.
    /// </summary>
    private float slidingJumpMinSlopeVelocity = 5.0f; // minimum slope jumping velocity to be allowed to do a side jump
    private float slidingJumpMinInternalVelocity = 12.0f; // minimum current velocity to be allowed to do a side jump
    /// <summary>
    /// Set to 1 second after an automatic side jump and counted down in Update; a new side jump
    /// needs it at exactly 0, which the clamped countdown reaches.
    /// </summary>
    private float timeLeftBlockSlidingJump;
    /// <summary>
    /// Latched by a crouch press while airing or by jumping out of a slide; while set, holding
    /// crouch in the air does not crouch. The walking handler clears it.
    /// </summary>
    private bool blockCrouchingInAir;

    public float crouchingHeightFactor = 1.0f; // height factor applied if crouching
    public float crouchingRadiusFactor = 1.0f; // radius factor applied if crouching
    public float slidingHeightFactor = 1.0f; // height factor applied if sliding
    public float slidingRadiusFactor = 1.0f; // radius factor applied if sliding

    public float slopeVelocityFactor = 1.0f; // factor describing the used hit angle portion normal side velocity of the ground if sliding normally
    public float slopeGravityFactor = 1.0f; // factor describing the used hit angle portion normal side velocity of the ground if sliding because of gravity
    /// <summary>
    /// Sideways steering during a slide adds at most tan of this angle times the slope pull; tan
    /// 30° is about 0.58, so 10 units/s of pull allows about 5.8 units/s across.
    /// </summary>
    public float slopeSteeringMaxAngle = 30.0f; // maximum angle of slope in sliding direction to be steerable by the player
    public float slopeMaxSlopeAngleChange = 60.0f; // valid angle between new surface normal and last surface normal;
                                                                 // if the difference exceeds the angle, it is not accepted
    public float slopeSpeedFactor = 1.0f; // slope useable speed factor affects (linearly) max speed
    public float slopeAccelerationFactor = 1.0f; // slope acceleration factor affects (linearly) acceleration
    public float slopeBrakingFactor = 1.0f; // slope useable braking factor affects (linearly) braking
    public float slopeJumpingFactor = 1.0f; // slope jumping factor affects (linearly) active decceleration of vertical jumping
    public float slopeDirectionChangeFactor = 1.0f; // slope useable direction change factor affects (linearly) direction change

    public float crouchingSpeedFactor = 0.5f; // speed factor applied if crouching
    public float crouchingAccelerationFactor = 0.5f; // acceleration factor applied if crouching
    public float crouchingBrakingFactor = 0.25f; // braking factor applied if crouching
    public float crouchingJumpingFactor = 0.5f; // jumping factor applied if crouching
    public float crouchingDirectionChangeFactor = 0.5f; // direction change factor applied if crouching

    public float slidingSpeedFactor = 1.0f; // speed factor applied if sliding
    public float slidingAccelerationFactor = 1.0f; // acceleration factor applied if sliding
    public float slidingBrakingFactor = 0.25f; // braking factor applied if sliding
    public float slidingJumpingFactor = 1.0f; // jumping factor applied if sliding
    public float slidingDirectionChangeFactor = 0.5f; // direction change factor applied if sliding

    public float airingSpeedFactor = 1.0f; // speed factor applied while airing
    public float airingAccelerationFactor = 1.0f; // acceleration factor applied while airing
    public float airingBrakingFactor = 0.2f; // braking factor applied while airing
    public float airingJumpingFactor = 1.0f; // jumping factor applied while airing
    public float airingDirectionChangeFactor = 1.0f; // direction change factor applied while airing

    /// <summary>
    /// All ground values are overwritten each frame by prUpdateGroundProperties, from the ground's
    /// GroundProperties or the static defaults, and Start resets them too, so inspector values here
    /// do not persist during play.
    /// </summary>
    public float groundAutomaticSlidingAngle = GroundProperties.defaultGroundAutomaticSlidingAngle; // angle of ground where character will automatically slide
    public float groundManualSlidingAngle = GroundProperties.defaultGroundManualSlidingAngle; // angle of ground where character slides while crouching
    public float groundSpeedFactor = GroundProperties.defaultGroundSpeedFactor; // standard speed factor that affects (linearly) max speed
    public float groundAccelerationFactor = GroundProperties.defaultGroundAccelerationFactor; // standard acceleration factor that affects (linearly) acceleration
    public float groundBrakingFactor = GroundProperties.defaultGroundBrakingFactor; // standard braking factor that affects (linearly) braking
    public float groundJumpingFactor = GroundProperties.defaultGroundJumpingFactor; // standard jumping factor that affects (linearly) active decceleration of vertical jumping
    public float groundDirectionChangeFactor = GroundProperties.defaultGroundDirectionChangeFactor; // standard direction change factor that affects (linearly) direction change

    /// <summary>
    /// This class never writes the dynamic factors, so they stay 1 unless something else changes
    /// them.
    /// </summary>
    public float dynamicSlopeVelocityFactor = 1.0f; // external factor that affects (linearly) slopeVelocityFactor
    public float dynamicSlopeSpeedFactor = 1.0f; // external factor that affects (linearly) slopeSpeedFactor
    public float dynamicSlopeAccelerationFactor = 1.0f; // external factor that affects (linearly) slopeAccelerationFactor
    public float dynamicSlopeBrakingFactor = 1.0f; // external factor that affects (linearly) slopeBrakingFactor
    public float dynamicSlopeJumpingFactor = 1.0f; // external factor that affects (linearly) slopeJumpingFactor
    public float dynamicSlopeDirectionChangeFactor = 1.0f; // external factor that affects (linearly) slopeDirectionChangeFactor

    public float dynamicAiringSpeedFactor = 1.0f; // external factor that affects (linearly) airingSpeedFactor
    public float dynamicAiringAccelerationFactor = 1.0f; // external factor that affects (linearly) airingAccelerationFactor
    public float dynamicAiringBrakingFactor = 1.0f; // external factor that affects (linearly) airingBrakingFactor

    public float dynamicMaxOverallSpeedFactor = 1.0f; // external factor that affects (linearly) maxOverallSpeed

    public float dynamicSpeedFactor = 1.0f; // external factor that affects (linearly) min|maxWalkingSpeed and min|maxRunningSpeed
    public float dynamicAccelerationFactor = 1.0f; // external factor that affects (linearly) accelerationSpeed
    public float dynamicBrakingFactor = 1.0f; // external factor that affects (linearly) brakingSpeed
    public float dynamicDirectionChangeFactor = 1.0f; // external factor that affects (linearly) directionChangeSpeed
    public float dynamicDirectionChangeAngleFactor = 1.0f; // external factor that affects (linearly) directionChangeAngleLimit
    public float dynamicJumpingFactor = 1.0f; // external factor that affects (linearly) jumpingSpeed
    public float dynamicJumpHeldTimeFactor = 1.0f; // external factor that affects (linearly) timeLeftJumpHeld

    // internal
    private bool isJumpingHeld;

    // collision maps and values (all values are temporary from the last frame)
    public LayerMask hitLayerMask;
    /// <summary>
    /// Copied from pushable.isHitGround once per frame before the handler runs;
    /// lastIsReallyGrounded keeps the previous frame's value, which wall sliding needs to land only
    /// after two grounded frames.
    /// </summary>
    public bool isReallyGrounded;
    public bool lastIsReallyGrounded;
    /// <summary>
    /// Cleared at the start of each Update and set by prInitiateJump, so it is true only during the
    /// frame a jump begins.
    /// </summary>
    public bool isJumpingStarted;
    public bool isWallHit;
    public Collider wallHitCollider;
    public int wallHitId;
    public float wallHitAngleUp;
    public float wallHitAngleSide;
    public bool isWallSlideHit;
    public Vector3 wallHitNormal = Vector3.zero;
    /// <summary>
    /// Wall normal with its upDirection part removed and not normalized; it drives the wall-slide
    /// facing, the away push of a wall jump and the forced input after it.
    /// </summary>
    public Vector3 wallHitNormalInMovementPlane = Vector3.zero;
    public Vector3 wallHitNormalInGravityPlane = Vector3.zero;
    /// <summary>
    /// Wall jump: upward speed is jumpingSpeed times this (19.2 with defaults), jumpingSpeed times
    /// wallSlideJumpSpeedFactorAway (12) is added along the wall normal, and input is forced away
    /// from the wall for wallSlideTimeForcedAway seconds.
    /// </summary>
    public float wallSlideJumpSpeedFactorUp = 0.8f;
    public float wallSlideJumpSpeedFactorAway = 0.5f;
    public float wallSlideTimeForcedAway = 0.5f;
    /// <summary>
    /// Gravity power factor while wall sliding; the falling-speed cap in that state comes from
    /// wallSlideMaxFallingSpeedFactor through prLimitVelocityGravity.
    /// </summary>
    public float wallSlideGravityFactor = 1.0f;
    public float wallSlideMaxFallingSpeedFactor = 0.75f;
    /// <summary>
    /// Long jump from a slide needs speed above longJumpMinRequiredSlidingSpeed, slide time above
    /// this minimum and, unless longJumpMaxAllowedSlidingTime is 0 or less, below that maximum; it
    /// adds jumpingSpeed times longJumpSpeedFactorForward (14.4 with defaults) forward and forces
    /// input forward for longJumpTimeForcedForward seconds.
    /// </summary>
    private float longJumpMinRequiredSlidingTime = 0.1f;
    private float longJumpMinRequiredSlidingSpeed = 16;
    private float longJumpMaxAllowedSlidingTime = 0;
    private float longJumpSpeedFactorForward = 0.6f;
    private float longJumpTimeForcedForward = 0.4f;


    /// <summary>
    /// The physics body this controller steers only through its velocity and gravity fields; Awake
    /// fetches it and disables this component if it is missing.
    /// </summary>
    public Pushable pushable;
    private UniversalControllerInput3D[] aControllerInputs; // all controller inputs on this game object
    private int numControllerInputs; // number of CUniversalControllerInputs on this character game object
    private CapsuleCollider capsuleCollider;
    /// <summary>
    /// Fetched and checked for presence in Awake only.
    /// </summary>
    private GravityObject gravityObject;

    [HideInInspector]
    public ArrayList aMoveInstructions;
    [HideInInspector]
    public int currentMoveInstructionStep;
    [HideInInspector]
    public float currentMoveInstructionTime;
    [HideInInspector]
    public bool moveInstructionsStarted;
    [HideInInspector]
    public bool moveInstructionsFinished;
    /// <summary>
    /// Needed for RELATIVE_TO_CAMERA; while it is null, stick input in that mode leaves
    /// inputDirection at its previous value, and only zero input clears it.
    /// </summary>
    [HideInInspector]
    public Transform cameraTransform;
    /// <summary>
    /// Player slot passed to InputDeviceManager when that manager exists.
    /// </summary>
    [HideInInspector]
    public int inputIndex = 0;
    /// <summary>
    /// Makes walking, airing and swimming target maxRunningSpeed without holding the run button.
    /// </summary>
    [HideInInspector]
    public bool alwaysRun = false;
    [HideInInspector]
    public MOVEMENT_INPUTMODE movementInputMode = MOVEMENT_INPUTMODE.RELATIVE_TO_CAMERA;
    /// <summary>
    /// With a non-zero forbiddenMovement, removes that direction from input and, outside NONE,
    /// SCRIPTED and ENTERING, from internal velocity, and sets pushable.restrictMovement to match.
    /// </summary>
    [HideInInspector]
    public bool restrictMovement;
    [HideInInspector]
    public bool sizeHasChanged;
    /// <summary>
    /// The request handled by the most recent prApplyTriggeredMovements call, kept after
    /// triggeredMovement is reset to NONE.
    /// </summary>
    [HideInInspector]
    public TRIGGEREDMOVEMENT lastTriggeredMovement = TRIGGEREDMOVEMENT.NONE;
    [HideInInspector]
    public TRIGGEREDMOVEMENT triggeredMovement;
    [HideInInspector]
    public float horizontal; // raw input from joystick|mouse|keyboard in horizontal direction
    [HideInInspector]
    public float vertical; // raw input from joystick|mouse|keyboard in vertical direction
    [HideInInspector]
    public bool isButtonDownRun; // raw input for button down
    [HideInInspector]
    public bool isButtonRun; // raw input for button hold
    [HideInInspector]
    public bool isButtonDownJump; // raw input for button down
    [HideInInspector]
    public bool isButtonJump; // raw input for button hold
    [HideInInspector]
    public bool isButtonDownCrouch; // raw input for button down
    [HideInInspector]
    public bool isButtonCrouch; // raw input for button hold
    [HideInInspector]
    public bool isButtonDownAction; // raw input for button down
    [HideInInspector]
    public bool isButtonAction; // raw input for button hold
    public float inputMagnitude; // strength of input that is applied (input direction strength)
    public float timeLeftDelayedJump; // time left for delayed jump (trigger jump when pressing jump in air even as soon as reaching ground) in seconds
    [HideInInspector]
    public MOVEMENTSTATE movementState; // this frames movement state
    [HideInInspector]
    public MOVEMENTSTATE lastMovementState; // last frames movement state
    [HideInInspector]
    public ANIMATIONSTATE animationState;
    [HideInInspector]
    public SOUNDEFFECT soundEffect;
    [HideInInspector]
    public SOUNDEFFECT triggeredSoundEffect;
    /// <summary>
    /// Most handlers clear it at their start; walking, sliding and airing (unless
    /// blockCrouchingInAir is set) set it again from the held crouch button.
    /// </summary>
    [HideInInspector]
    public bool isCrouching; // has character the crouch button pressed this frame
    [HideInInspector]
    public bool lastIsCrouching; // crouching status last frame
    /// <summary>
    /// Loaded by TriggerLosingHeart and counted down to 0 in Update; nothing else in this class
    /// reads it.
    /// </summary>
    [HideInInspector]
    public float timeLeftBlinking; // time in seconds the character is still blinking
    [HideInInspector]
    public TRIGGER_BUTTON triggerButtonRun;
    [HideInInspector]
    public TRIGGER_BUTTON triggerButtonCrouch;
    /// <summary>
    /// While above 0, prPreprocessInput uses forcedInputDirection and the run and crouch overrides
    /// instead of the stick; counted down at the end of Update.
    /// </summary>
    [HideInInspector]
    public float timeLeftForcedInputDirection;
    [HideInInspector]
    public float elapsedStartSlidingTime;
    [HideInInspector]
    public float elapsedEndSlidingTime;
    /// <summary>
    /// Seconds in the current movementState: 0 on the frame a state changes, then grown by
    /// deltaTime each frame; read for the climb entry delay, long-jump timing and jump chaining.
    /// </summary>
    [HideInInspector]
    public float elapsedMovementStateTime;
    [HideInInspector]
    public bool doAllowWalkingWithoutMovement;
    [HideInInspector]
    public float timeLeftJumpHeld; // time in seconds the jump button is still beeing pressed
    /// <summary>
    /// Chained walking jump count; with allowTripleJump it counts 1, 2, 3 and is reset to 0 as soon
    /// as 3 applies the triple jump.
    /// </summary>
    [HideInInspector]
    public float jumpsInRow;
    /// <summary>
    /// When set, airing accepts a fresh jump press at the airing jump speed, even without ground.
    /// </summary>
    [HideInInspector]
    public bool allowAirJump;

    /// <summary>
    /// Stamping phases: the first stamping frame loads timeLeftStampingStart, touching ground loads
    /// timeLeftStampingFinish, and both flags clear when stamping leaves for walking or swimming.
    /// </summary>
    public bool isStampingStarted;
    public bool isStampingFinished;
    public float timeLeftStampingStart;
    public float timeLeftStampingFinish;

    public void SetInputIndex(int index)
    {
        inputIndex = index;
    }

    /// <summary>
    /// While disabled, prPreprocessInput clears every axis and button each frame, but forced input
    /// still applies.
    /// </summary>
    public void EnableInput(bool enabled)
    {
        inputEnabled = enabled;
    }

    /// <summary>
    /// Scripted launch: with time above 0 it forces inputDirection for that long, sets internal
    /// velocity and queues the triple-jump sound, which the end of the next Update reports. In
    /// every case it sets upward gravity velocity to the passed jumpingSpeed and stores the run and
    /// crouch overrides, which only act while forced input time remains.
    /// </summary>
    public void TriggerMovement(float time, Vector3 inputDirection, Vector3 internalVelocity, float jumpingSpeed, TRIGGER_BUTTON buttonRun, TRIGGER_BUTTON buttonCrouch)
    {
        if (time > 0)
        {
            triggeredSoundEffect = SOUNDEFFECT.JUMPING_TRIPLE;
            timeLeftForcedInputDirection = time;
            forcedInputDirection = inputDirection;
            pushable.internalVelocity = internalVelocity;
        }
        pushable.gravityVelocity = pushable.upDirection * jumpingSpeed;
        triggerButtonRun = buttonRun;
        triggerButtonCrouch = buttonCrouch;
    }


    /// <summary>
    /// Fetches the three required components, then gathers the input components, creates the zone
    /// and instruction lists and sets the collider to standing size; any failure is logged and
    /// disables this component, so Unity never calls Update with missing references.
    /// </summary>
    void Awake()
    {
        const string errorPrefix = "ERROR: UniversalController3D: ";
        bool bIsValid = true;

        capsuleCollider = GetComponent<CapsuleCollider>();
        pushable = GetComponent<Pushable>();
        gravityObject = GetComponent<GravityObject>();
        if (!capsuleCollider)
        {
            Debug.Log(errorPrefix+"no CapsuleCollider attached! GameObject: "+this);
            bIsValid = false;
        }
        if (!pushable)
        {
            Debug.Log(errorPrefix+"no Pushable attached! GameObject: "+this);
            bIsValid = false;
        }
        if (!gravityObject)
        {
            Debug.Log(errorPrefix+"no GravityObject attached! GameObject: "+this);
            bIsValid = false;
        }
        if (bIsValid)
        {
            if (!ReinitControllerInputs())
            {
                Debug.Log(errorPrefix + "ReinitControllerInputs() failed! GameObject: " + this);
                bIsValid = false;
            }
        }
        if (bIsValid)
        {
            aClimbZone = new ArrayList();
            aMoveInstructions = new ArrayList();
            capsuleCollider.radius = radiusStanding;
            capsuleCollider.height = heightStanding;
            capsuleCollider.center = centerStanding;
        }
        if (!bIsValid)
        {
            Debug.Log(errorPrefix + "component disabled! GameObject: " + this);
            enabled = false;
        }
    }

    /// <summary>
    /// Resets the ground values to the GroundProperties defaults before the first frame, replacing
    /// whatever the inspector held.
    /// </summary>
    void Start()
    {
        groundAutomaticSlidingAngle = GroundProperties.defaultGroundAutomaticSlidingAngle;
        groundManualSlidingAngle = GroundProperties.defaultGroundManualSlidingAngle;
        groundSpeedFactor = GroundProperties.defaultGroundSpeedFactor;
        groundAccelerationFactor = GroundProperties.defaultGroundAccelerationFactor;
        groundBrakingFactor = GroundProperties.defaultGroundBrakingFactor;
        groundJumpingFactor = GroundProperties.defaultGroundJumpingFactor;
        groundDirectionChangeFactor = GroundProperties.defaultGroundDirectionChangeFactor;
    }

    /// <summary>
    /// One frame: read input, keep a held jump going, refresh grounding and ground values, run the
    /// current state's handler, then the shared post passes, and finally advance the timers.
    /// Handlers rely on inputs and ground data computed earlier in the same frame, and the post
    /// passes see the state and velocities the handler left.
    /// </summary>
    void Update()
    {
        // Below 0.001 timeScale nothing runs, so input, state and timers stay frozen while paused.
        if (Time.timeScale < 0.001f)
        {
            return;
        }

        // These per-frame outputs are reset before any handler runs, so a handler's gravity factor
        // or external push lasts only for the frame in which it sets them.
        soundEffect = SOUNDEFFECT.NONE;

        isJumpingStarted = false;
        pushable.dynamicGravityPowerFactor = 1;
        pushable.externalVelocity = Vector3.zero;

        // Input comes first: every handler reads inputDirection, inputMagnitude and the button
        // flags produced here.
        if (!prPreprocessInput())
        {
            Debug.Log("ERROR: UniversalController3D: prPreprocessInput() failed!");
        }

        // Each fresh press reloads the jump buffer, even in the air, so walking can jump as soon
        // as it lands.
        if (isButtonDownJump)
        {
            timeLeftDelayedJump = maxTimeForDelayedJump;
        }

        // Variable jump height: while the jump that prInitiateJump started is still held, time
        // remains, jump is pressed and gravityVelocity still points up by more than the tolerance,
        // a held-jump gravity factor replaces 1. In any other case, a gravity zone change
        // included, isJumpingHeld drops to false for good, and every handler needs it false before
        // starting another jump.
        const float k_JumpMinimalRequired = 0.001f;
        if (!pushable.gravityZoneChanged && isJumpingHeld && timeLeftJumpHeld > 0 && isButtonJump && 
            Vector3.Dot(pushable.gravityVelocity, -pushable.upDirection) < -k_JumpMinimalRequired)
        {
            // Squared comparison: internal speed above maxWalkingSpeed / 4, which is 3 units/s
            // with the default 12.
            if (pushable.internalVelocity.sqrMagnitude > maxWalkingSpeed * maxWalkingSpeed / 16.0f)
            {
                pushable.dynamicGravityPowerFactor = jumpingGravityFactorMaxSpeed;
            }
            else
            {
                pushable.dynamicGravityPowerFactor = jumpingGravityFactorMinSpeed;
            }
            timeLeftJumpHeld = Mathf.Max(0, timeLeftJumpHeld - Time.deltaTime);
        }
        else
        {
            isJumpingHeld = false;
        }

        // Grounding is refreshed before ground properties and handlers, which all read this
        // frame's ground hit through isReallyGrounded or Pushable.
        if (!prUpdateReallyGrounded())
        {
            Debug.Log("ERROR: UniversalController3D: prUpdateMovementState() failed!");
        }
        if (!prUpdateGroundProperties())
        {
            Debug.Log("ERROR: UniversalController3D:  prUpdateGroundProperties() failed!");
        }
        // One handler runs per frame; a state it sets is dispatched next frame. NONE and FREEZING
        // run the empty handler, leaving velocities as they are.
        if (movementState == MOVEMENTSTATE.NONE)
        {
            if (!prProcessMovementStateNone())
            {
                Debug.Log("ERROR: UniversalController3D: prProcessMovementStateWalking() failed!");
            }
        }
        else if (movementState == MOVEMENTSTATE.FREEZING)
        {
            if (!prProcessMovementStateNone())
            {
                Debug.Log("ERROR: UniversalController3D: prProcessMovementStateWalking() failed!");
            }
        }
        else if (movementState == MOVEMENTSTATE.WALKING)
        {
            if (!prProcessMovementStateWalking())
            {
                Debug.Log("ERROR: UniversalController3D: prProcessMovementStateWalking() failed!");
            }
        }
        else if (movementState == MOVEMENTSTATE.CRAWLING)
        {
            if (!prProcessMovementStateCrawling())
            {
                Debug.Log("ERROR: UniversalController3D: prProcessMovementStateBreaking() failed!");
            }
        }
        else if (movementState == MOVEMENTSTATE.SLIDING)
        {
            if (!prProcessMovementStateSliding())
            {
                Debug.Log("ERROR: UniversalController3D: prProcessMovementStateSliding() failed!");
            }
        }
        else if (movementState == MOVEMENTSTATE.WALLSLIDING)
        {
            if (!prProcessMovementStateWallSliding())
            {
                Debug.Log("ERROR: UniversalController3D: prProcessMovementStateWallSliding() failed!");
            }
        }
        else if (movementState == MOVEMENTSTATE.AIRSLIDING)
        {
            if (!prProcessMovementStateAirSliding())
            {
                Debug.Log("ERROR: UniversalController3D: prProcessMovementStateWallSliding() failed!");
            }
        }
        else if (movementState == MOVEMENTSTATE.AIRING)
        {

            if (!prProcessMovementStateAiring())
            {
                Debug.Log("ERROR: UniversalController3D: prProcessMovementStateAiring() failed!");
            }
        }
        else if (movementState == MOVEMENTSTATE.STAMPING)
        {

            if (!prProcessMovementStateStamping())
            {
                Debug.Log("ERROR: UniversalController3D: prProcessMovementStateStamping() failed!");
            }
        }
        else if (movementState == MOVEMENTSTATE.CLIMBING)
        {

            if (!prProcessMovementStateClimbing())
            {
                Debug.Log("ERROR: UniversalController3D: prProcessMovementStateClimbing() failed!");
            }
        }
        else if (movementState == MOVEMENTSTATE.FLYING)
        {
            if (!prProcessMovementStateFlying())
            {
                Debug.Log("ERROR: UniversalController3D: prProcessMovementStateFlying() failed!");
            }
        }
        else if (movementState == MOVEMENTSTATE.SWIMMING)
        {
            if (!prProcessMovementStateSwimming())
            {
                Debug.Log("ERROR: UniversalController3D: prProcessMovementStateSwimming() failed!");
            }
        }
        else if (movementState == MOVEMENTSTATE.SCRIPTED)
        {
            if (!prProcessMovementStateScripted())
            {
                Debug.Log("ERROR: UniversalController3D: prProcessMovementStateScripted() failed!");
            }
        }   
        else if (movementState == MOVEMENTSTATE.ENTERING)
        {
            if (!prProcessMovementStateEntering())
            {
                Debug.Log("ERROR: UniversalController3D: prProcessMovementStateEntering() failed!");
            }
        } 
        else
        {
            Debug.Log("ERROR: UniversalController3D: unknown movementState: " + movementState);
        }
        // Post passes in order: bounce off another player, triggered movements (which can override
        // the handler's state), collider height, movement restriction, falling limits, then
        // facing, which comes last so it sees the final velocity and state.
        if (!prApplySpecialMovements())
        {
            Debug.Log("ERROR: UniversalController3D:  prApplySpecialMovements() failed!");
        }
        if (!prApplyTriggeredMovements())
        {
            Debug.Log("ERROR: UniversalController3D:  prApplyTriggeredMovements() failed!");
        }
        if (!prAdaptCharacterSize())
        {
            Debug.Log("ERROR: UniversalController3D:  prApplyTriggeredMovements() failed!");
        }
        if (!prCorrectVelocityInternal())
        {
            Debug.Log("ERROR: UniversalController3D:  prCorrectVelocityInternal() failed!");
        }
        if (!prLimitVelocityGravity())
        {
            Debug.Log("ERROR: UniversalController3D:  prLimitVelocityGravity() failed!");
        }
        if (!prAdjustLookingDirection())
        {
            Debug.Log("ERROR: UniversalController3D:  prAdjustLookingDirection() failed!");
        }
        // lastMovementState still holds the previous frame's state here, so the elapsed time
        // restarts at 0 on the frame a state changed.
        elapsedMovementStateTime = lastMovementState == movementState ? elapsedMovementStateTime + Time.deltaTime : 0;
        lastMovementState = movementState;
        lastIsCrouching = isCrouching;
        timeLeftBlinking = Mathf.Max(0, timeLeftBlinking - Time.deltaTime);
        timeLeftForcedInputDirection = Mathf.Max(0, timeLeftForcedInputDirection - Time.deltaTime);

        // The stamping timers count down after the handler, so a value loaded this frame is first
        // reduced at the end of the same frame.
        timeLeftStampingStart = Mathf.Max(0, timeLeftStampingStart - Time.deltaTime);
        timeLeftStampingFinish = Mathf.Max(0, timeLeftStampingFinish - Time.deltaTime);

        timeLeftDelayedJump = Mathf.Max(0, timeLeftDelayedJump - Time.deltaTime);
        timeLeftBlockSlidingJump = Mathf.Max(0, timeLeftBlockSlidingJump - Time.deltaTime);

        // A queued sound replaces whatever the handlers chose and is consumed, so it is reported
        // for one frame only.
        if (triggeredSoundEffect != SOUNDEFFECT.NONE)
        {
            soundEffect = triggeredSoundEffect;
            triggeredSoundEffect = SOUNDEFFECT.NONE;
        }
    }

    /// <summary>
    /// Copies ground tuning from a GroundProperties on the current ground collider, or the defaults
    /// when airborne, when the hit collider is gone or when it has none, so values never carry over
    /// from earlier ground. Always returns true.
    /// </summary>
    bool prUpdateGroundProperties()
    {
        GroundProperties groundProps = null;
        if (pushable.isHitGround && pushable.hitColliderGround)
        {
            groundProps = pushable.hitColliderGround.gameObject.GetComponent<GroundProperties>();
        }
        if (groundProps != null)
        {
            groundAutomaticSlidingAngle = groundProps.groundAutomaticSlidingAngle;
            groundManualSlidingAngle = groundProps.groundManualSlidingAngle;
            groundSpeedFactor = groundProps.groundSpeedFactor;
            groundAccelerationFactor = groundProps.groundAccelerationFactor;
            groundBrakingFactor = groundProps.groundBrakingFactor;
            groundJumpingFactor = groundProps.groundJumpingFactor;
            groundDirectionChangeFactor = groundProps.groundDirectionChangeFactor;
        }
        else
        {
            groundAutomaticSlidingAngle = GroundProperties.defaultGroundAutomaticSlidingAngle;
            groundManualSlidingAngle = GroundProperties.defaultGroundManualSlidingAngle;
            groundSpeedFactor = GroundProperties.defaultGroundSpeedFactor;
            groundAccelerationFactor = GroundProperties.defaultGroundAccelerationFactor;
            groundBrakingFactor = GroundProperties.defaultGroundBrakingFactor;
            groundJumpingFactor = GroundProperties.defaultGroundJumpingFactor;
            groundDirectionChangeFactor = GroundProperties.defaultGroundDirectionChangeFactor;
        }
        return true;
    }

    /// <summary>
    /// Bottom point of the capsule from the current collider height, so it follows crouch resizing.
    /// </summary>
    public Vector3 GetPositionBottom()
    {
        return gameObject.transform.position + capsuleCollider.center - transform.up * capsuleCollider.height/2;
    }

    /// <summary>
    /// Sets pushable.desiredRotation with upDirection as up; states are checked in priority order
    /// and any case that matches nothing keeps the previous rotation. Threshold tests on squared
    /// magnitudes skip near-zero vectors that LookRotation cannot orient.
    /// </summary>
    bool prAdjustLookingDirection()
    {
        if (movementState == MOVEMENTSTATE.SCRIPTED || movementState == MOVEMENTSTATE.ENTERING)
        {
            if (pushable.internalVelocity.sqrMagnitude > 0.000001f)
            {
                pushable.desiredRotation = Quaternion.LookRotation(pushable.internalVelocity, pushable.upDirection);
            }
        }
        else if (movementState == MOVEMENTSTATE.CLIMBING)
        {
            // Climbing faces the wall, along -climbZoneNormal, or turns along the side axis while
            // leaning right or left.
            if (animationState == ANIMATIONSTATE.CLIMBING_LEAN_RIGHT)
            {
                pushable.desiredRotation = Quaternion.LookRotation(climbDirectionSide, pushable.upDirection);
            }
            else if (animationState == ANIMATIONSTATE.CLIMBING_LEAN_LEFT)
            {
                pushable.desiredRotation = Quaternion.LookRotation(-climbDirectionSide, pushable.upDirection);
            }
            else
            {
                pushable.desiredRotation = Quaternion.LookRotation(-climbZoneNormal, pushable.upDirection);
            }
        }
        else if (movementState == MOVEMENTSTATE.WALLSLIDING)
        {
            // Wall sliding turns a quarter turn about up from looking into the wall, so the
            // character faces along the wall.
            pushable.desiredRotation = Quaternion.AngleAxis(90.0f, pushable.upDirection) * Quaternion.LookRotation(-wallHitNormalInMovementPlane, pushable.upDirection);
        }
        else if (pushable.internalVelocity.sqrMagnitude > 0.000001f)
        {
            if (movementState == MOVEMENTSTATE.SLIDING || inputMagnitude > 0.0f)
            {
                // On ground or crouching the body follows velocity: braking turns it 90° off the
                // travel direction, otherwise it turns only above 2 units/s. In the air it follows
                // input instead, and only when input is above a small threshold.
                if (isReallyGrounded || isCrouching)
                {
                    if (animationState == ANIMATIONSTATE.BRAKING)
                    {
                        pushable.desiredRotation = Quaternion.AngleAxis(90.0f, pushable.upDirection) *
                            Quaternion.LookRotation(pushable.internalVelocity, pushable.upDirection);
                    }
                    else if (pushable.internalVelocity.sqrMagnitude > 4) // 2²
                    {
                        pushable.desiredRotation = Quaternion.LookRotation(pushable.internalVelocity, pushable.upDirection);
                    }
                }
                else
                {
                    if (!isCrouching && inputMagnitude > 0.001f) // prevents small movements in input direction from causing unwished animations
                        {
                        pushable.desiredRotation = Quaternion.LookRotation(inputDirection, pushable.upDirection);
                    }
                }
            }
        }
        else if (inputDirectionOriginal.sqrMagnitude > 0.000001f && !isCrouching)
        {
            // Standing still: face the raw, unrestricted input so the character turns in place,
            // except while crouching.
            pushable.desiredRotation = Quaternion.LookRotation(inputDirectionOriginal, pushable.upDirection);
        }
        return true;
    }

    /// <summary>
    /// Removes the internal-velocity component along forbiddenMovement after the handler has run:
    /// internal (3, 0, 4) with forbidden (0, 0, 1) becomes (3, 0, 0). NONE, SCRIPTED and ENTERING
    /// are exempt, and pushable.restrictMovement records whether the cut was applied this frame.
    /// </summary>
    bool prCorrectVelocityInternal()
    {
        if (restrictMovement && forbiddenMovement != Vector3.zero)
        {
            if (movementState != MOVEMENTSTATE.NONE && movementState != MOVEMENTSTATE.SCRIPTED 
                && movementState != MOVEMENTSTATE.ENTERING)
            {
                pushable.internalVelocity -= Vector3.Dot(pushable.internalVelocity, forbiddenMovement.normalized) * forbiddenMovement.normalized;
                pushable.restrictMovement = true;
            }
            else
            {
                pushable.restrictMovement = false;
            }
        }
        else
        {
            pushable.restrictMovement = false;
        }
        return true;
    }

    /// <summary>
    /// Writes Pushable's falling-speed factors each frame: only wall sliding and stamping change
    /// the maximum, every other state gets 1, so leaving those states restores normal falling on
    /// the next frame.
    /// </summary>
    bool prLimitVelocityGravity()
    {
        if (movementState == MOVEMENTSTATE.WALLSLIDING)
        {
            pushable.minFallingSpeedFactor = 1f;
            pushable.maxFallingSpeedFactor = wallSlideMaxFallingSpeedFactor;
        }
        else if (movementState == MOVEMENTSTATE.STAMPING)
        {
            pushable.minFallingSpeedFactor = 1f;
            pushable.maxFallingSpeedFactor = stampingMaxFallingSpeedFactor;
        }
        else if (movementState == MOVEMENTSTATE.WALKING || movementState == MOVEMENTSTATE.SLIDING)
        {
            pushable.minFallingSpeedFactor = 1f;
            pushable.maxFallingSpeedFactor = 1f;
        }
        else
        {
            pushable.minFallingSpeedFactor = 1f;
            pushable.maxFallingSpeedFactor = 1f;
        }
        return true;
    }

    bool prUpdateReallyGrounded()
    {
        lastIsReallyGrounded = isReallyGrounded;
        isReallyGrounded = pushable.isHitGround;
        return true;
    }

    /// <summary>
    /// Derives per-frame slope modifiers from Pushable's ground normal and slope vector and the
    /// normalized input; moving along the slope raises speed and acceleration and lowers braking,
    /// and against it does the reverse. With a slope-input dot of 0.5 and factors 1, speed and
    /// acceleration factors are 1.5 and braking 0.5. usedSlopeVelocity is the slope vector
    /// flattened onto the movement plane and scaled by gravity power and deltaTime, one frame of
    /// slide pull.
    /// </summary>
    bool prCalcSlopeFactors(ref float slopeAngleAbs, ref float usedSlopeSpeedFactor, 
        ref float usedSlopeAccelerationFactor, ref float usedSlopeBrakingFactor, 
        ref float usedSlopeJumpingFactor, ref float usedSlopeDirectionChangeFactor, ref Vector3 usedSlopeVelocity)
    {
        float dotSlopeAgainst = 0;

        // Angle between up and the ground normal in degrees: flat ground gives 0, a vertical wall
        // 90.
        slopeAngleAbs = Mathf.Abs(Mathf.Acos(Vector3.Dot(pushable.upDirection, pushable.hitNormalGround))) * Mathf.Rad2Deg;
        dotSlopeAgainst = Vector3.Dot(pushable.hitSlopeGround, inputDirectionNormalized); // positive if moving along the slope direction (accelerating),
                                                                                            // negative if moving against the slope direction (decelerating)
        usedSlopeSpeedFactor = 1.0f + dotSlopeAgainst * slopeSpeedFactor * dynamicSlopeSpeedFactor; // direct dependance on "walking and running speed" property of surface
        usedSlopeAccelerationFactor = 1.0f + dotSlopeAgainst * slopeAccelerationFactor * dynamicSlopeAccelerationFactor; // direct dependance on "acceleration" property of surface
        usedSlopeBrakingFactor = 1.0f - dotSlopeAgainst * slopeBrakingFactor * dynamicSlopeBrakingFactor; // sign is switched on purpose (added deceleration if moving against the slope)
        // Shrinks with how much of the slope vector points along up: an up component of 0.3 with
        // factors 1 leaves 0.7 of the jump speed.
        usedSlopeJumpingFactor = 1.0f - Mathf.Abs(Vector3.Dot(pushable.upDirection, pushable.hitSlopeGround)) * slopeJumpingFactor * dynamicSlopeJumpingFactor;
        usedSlopeDirectionChangeFactor = 1.0f; // at the moment no dependance on slope, no factor applied
        usedSlopeVelocity = (pushable.hitSlopeGround - Vector3.Dot(pushable.hitSlopeGround, pushable.upDirection) * pushable.upDirection) * 
            pushable.gravityPower * Time.deltaTime * slopeVelocityFactor * dynamicSlopeVelocityFactor; // aligned with the slope in the movement plane,
                                                                                            // scaled by the gravity power of this frame
        return true;
    }

    /// <summary>
    /// Ground steering: moves currentVelocity one frame toward desiredSpeed along the desired
    /// direction. Near-zero desired speed coasts down by slowDownSpeed; from rest it accelerates
    /// straight along the input; a turn sharper than maxAllowedDirectionChangeAngle brakes toward
    /// zero and sets isBraking above uTurnSpeedThreshold; otherwise the heading rotates and speed
    /// eases toward a target. isBraking is only ever set to true, so callers start it as false.
    /// </summary>
    bool prCalcNewVelocityClassic(ref Vector3 newVelocity, ref bool isBraking, Vector3 currentVelocity, 
        Vector3 desiredDirectionNormalized, float desiredSpeed, float maxAllowedDirectionChangeAngle, 
        float directionChangeSpeed, float accelerationSpeed, float slowDownSpeed, float brakingSpeed)
    {
        if (desiredSpeed < 0.001f)
        {
            newVelocity = Vector3.MoveTowards(currentVelocity, Vector3.zero, (slowDownSpeed) * Time.deltaTime);
            return true;
        }
        float currentSpeed = currentVelocity.magnitude;
        if (currentSpeed < 0.001f)
        {
            newVelocity = desiredDirectionNormalized * Mathf.MoveTowards(currentSpeed, desiredSpeed,
                (accelerationSpeed) * Time.deltaTime);
            return true;
        }

        Vector3 currentDirectionNormalized = currentVelocity.normalized;
        float dotProduct = Vector3.Dot(desiredDirectionNormalized, currentDirectionNormalized);
        float currentDirectionChangeAngle = Mathf.Abs(Mathf.Acos(Mathf.Clamp(dotProduct, -1, 1)) * Mathf.Rad2Deg);

        // Exactly aligned: when the desired speed is lower but at least 95% of maxRunningSpeed,
        // newVelocity is not written and the caller's value stays as it was.
        if (currentDirectionChangeAngle == 0)
        {
            if (desiredSpeed < currentSpeed)
            {
                if (desiredSpeed < 0.95f * maxRunningSpeed) // gewünschte Geschwindigkeit kleiner als 95% der maximalen Geschwindigkeit?
                {
                    newVelocity = currentDirectionNormalized * Mathf.MoveTowards(currentSpeed, desiredSpeed, (slowDownSpeed) * Time.deltaTime);
                }
            }
            else
            {
                newVelocity = currentDirectionNormalized * Mathf.MoveTowards(currentSpeed, desiredSpeed, (accelerationSpeed) * Time.deltaTime);
            }
            return true;
        }

        if (currentDirectionChangeAngle > maxAllowedDirectionChangeAngle)
        {
            newVelocity = Vector3.MoveTowards(currentVelocity, Vector3.zero, (brakingSpeed) * Time.deltaTime);
            if (desiredSpeed > uTurnSpeedThreshold)
            {
                isBraking = true;
            }
            return true;
        }

        // The rotation step in radians is directionChangeSpeed / angle * deltaTime, so larger gaps
        // turn more slowly per frame: 180 with a 45° gap at 60 fps gives 0.067 rad, about 3.8°. A
        // magnitude delta of 0 keeps the result at unit length.
        newVelocity = Vector3.RotateTowards(currentDirectionNormalized, desiredDirectionNormalized, (directionChangeSpeed) * 
            (1 / currentDirectionChangeAngle) * Time.deltaTime, 0.0f);
        // Target speed is the desired speed times how well the new heading matches the input:
        // half-aligned (dot 0.5) at 24 aims for 12. Below 95% of maxRunningSpeed a lower target
        // eases speed down; above it the current speed is kept.
        float newSpeed = Vector3.Dot(newVelocity.normalized, desiredDirectionNormalized) * desiredSpeed;
        if (newSpeed < currentSpeed)
        {
            if (newSpeed < 0.95f * maxRunningSpeed) // gewünschte Geschwindigkeit kleiner als 95% der maximalen Geschwindigkeit?
            {
                newVelocity = newVelocity * Mathf.MoveTowards(currentSpeed, newSpeed, (slowDownSpeed) * Time.deltaTime);
            }
            else
            {
                newVelocity = newVelocity * currentSpeed;
            }
        }
        else
        {
            newVelocity = newVelocity * Mathf.MoveTowards(currentSpeed, newSpeed, (accelerationSpeed) * Time.deltaTime);
        }
        return true;
    }

    /// <summary>
    /// Leaves every velocity and the state as they are; Update uses it for NONE and FREEZING.
    /// </summary>
    bool prProcessMovementStateNone()
    {
        return true;
    }

    /// <summary>
    /// Ground movement: builds speed, acceleration, braking, jump and turn rates from base values
    /// times ground, dynamic and slope factors, then crouch factors, steers internal velocity with
    /// prCalcNewVelocityClassic, starts jumps and picks the animation. The next state is chosen in
    /// priority order: door entry, climbing, swimming, leaving ground, jumping, then sliding.
    /// </summary>
    bool prProcessMovementStateWalking()
    {
        bool bIsJumping = false;
        bool bIsBraking = false;
        bool bIsSliding = false;
        isCrouching = false;
        blockCrouchingInAir = false;

        // Targets maxWalkingSpeed, or maxRunningSpeed with the run button or alwaysRun; the stick
        // scales it later through inputMagnitude.
        float desiredSpeed = maxWalkingSpeed;
        if (alwaysRun || isButtonRun)
        {
            desiredSpeed = maxRunningSpeed;
        }
        if (isButtonCrouch)
        {
            isCrouching = true;
            inputDirection = Vector3.zero;
        }

        float usedSlopeAngle = 0;
        float usedSlopeSpeedFactor = 1;
        float usedSlopeAccelerationFactor = 1;
        float usedSlopeBrakingFactor = 1;
        float usedSlopeJumpingFactor = 1;
        float usedSlopeDirectionChangeFactor = 1;
        Vector3 usedSlopeVelocity = Vector3.zero;

        prCalcSlopeFactors(ref usedSlopeAngle, ref usedSlopeSpeedFactor, ref usedSlopeAccelerationFactor, ref usedSlopeBrakingFactor, 
            ref usedSlopeJumpingFactor, ref usedSlopeDirectionChangeFactor, ref usedSlopeVelocity);

        // Slopes of 90° or more never start a slide here; below that, the ground's automatic angle
        // slides anyone, and the lower manual angle slides only while crouching.
        if (usedSlopeAngle < 90)
        {
            if (usedSlopeAngle >= groundAutomaticSlidingAngle) // material is slippery
            {
                bIsSliding = true;
            }
            else if (usedSlopeAngle >= groundManualSlidingAngle && isCrouching) // material is less slippery only sliding if crouching
            {
                bIsSliding = true;
            }
        }

        // use surface properties of current ground to manipulate the controller property values
        float usedSpeed = desiredSpeed * groundSpeedFactor * dynamicSpeedFactor * usedSlopeSpeedFactor;
        float usedAccelerationSpeed = accelerationSpeed * groundAccelerationFactor * dynamicAccelerationFactor * usedSlopeAccelerationFactor;
        float usedBrakingSpeed = brakingSpeed * groundBrakingFactor * dynamicBrakingFactor * usedSlopeBrakingFactor;
        float usedJumpingSpeed = jumpingSpeed * groundJumpingFactor * dynamicJumpingFactor * usedSlopeJumpingFactor;
        float usedDirectionChangeSpeed = directionChangeSpeed * groundDirectionChangeFactor * dynamicDirectionChangeFactor * usedSlopeDirectionChangeFactor;

        // Crouch factors stack on top of the ground and slope ones: running at 24 with input along
        // a slope giving speed factor 1.5 targets 36, halved to 18 when crouching.
        if (isCrouching)
        {
            usedSpeed *= crouchingSpeedFactor;
            usedAccelerationSpeed *= crouchingAccelerationFactor;
            usedBrakingSpeed *= crouchingBrakingFactor;
            usedJumpingSpeed *= crouchingJumpingFactor;
            usedDirectionChangeSpeed *= crouchingDirectionChangeFactor;
        }

        // If internal velocity exceeds walking speed but Pushable's real internal velocity is
        // lower, steering starts from the real speed but not below maxWalkingSpeed: internal 20
        // with real 5 restarts from 12 in the same direction.
        float lastSpeed = pushable.internalVelocity.magnitude;
        Vector3 effectiveLastInternalVelocity = pushable.internalVelocity;
        float realLastSpeed = pushable.realInternalVelocity.magnitude;
        if (lastSpeed > maxWalkingSpeed && lastSpeed > realLastSpeed)
        {
            effectiveLastInternalVelocity = pushable.internalVelocity.normalized * Mathf.Max(maxWalkingSpeed, realLastSpeed);
        }
        float newSpeed = inputMagnitude * usedSpeed;

        // usedBrakingSpeed is passed for both slowdown and u-turn braking, so releasing the stick
        // stops as fast as reversing.
        prCalcNewVelocityClassic(ref pushable.internalVelocity, ref bIsBraking, effectiveLastInternalVelocity, inputDirectionNormalized,
                                newSpeed, directionChangeAngleLimit, usedDirectionChangeSpeed, usedAccelerationSpeed, usedBrakingSpeed, usedBrakingSpeed);

        // jumping if pressing jump button now or shortly before landing
        if (timeLeftDelayedJump > 0 && isButtonJump || isButtonDownJump)
        {
            // The condition jumps on a fresh press, or while the buffered press is still valid and
            // jump is held, since && binds before ||. A held jump still in progress blocks a
            // second start, and a slope that drives usedJumpingSpeed to 0 or below prevents
            // jumping.
            if (!isJumpingHeld && usedJumpingSpeed > 0)
            {
                prInitiateJump(usedJumpingSpeed, false);
                bIsJumping = true;
            }
        }

        // Animation priority: braking, pushing against something, running, walking, crouching,
        // standing.
        if (bIsBraking)
        {
            animationState = ANIMATIONSTATE.BRAKING;
        }
        else if (pushable.internalIsHit)
        {
            animationState = ANIMATIONSTATE.PUSHING;
        }
        else if (lastSpeed > minRunningSpeed && animateRunning)
        {
            // Running uses last frame's speed rather than the target, so it shows only once speed
            // has actually passed minRunningSpeed.
            animationState = ANIMATIONSTATE.RUNNING;
        }
        else if (lastSpeed > minWalkingSpeed || inputMagnitude > 0)
        {
            animationState = ANIMATIONSTATE.WALKING;
        }
        else if (isCrouching)
        {
            animationState = ANIMATIONSTATE.CROUCHING;
        }
        else
        {
            animationState = ANIMATIONSTATE.STANDING;
        }


        // The first matching transition wins. Door and climb entry need the unrestricted input
        // within 60° of the door's forward or of the direction into the wall (dot above 0.5 or
        // below -0.5).
        if (isInDoorZone && Vector3.Dot(inputDirectionOriginalNormalized, doorEntranceTransform.forward) > 0.5f)
        {
            movementState = MOVEMENTSTATE.ENTERING;
        }
        else if (isInClimbZone && !isInClimbDownStopZone && !isInClimbUpStopZone && !isInClimbRightStopZone && !isInClimbLeftStopZone &&
                    Vector3.Dot(inputDirectionOriginalNormalized, climbZoneNormal) < -0.5f)
        {
            movementState = MOVEMENTSTATE.CLIMBING;
        }
        else if (isInSwimZone)
        {
            movementState = MOVEMENTSTATE.SWIMMING;
        }
        else if (!isReallyGrounded)
        {
            movementState = MOVEMENTSTATE.AIRING;
        }
        else if (bIsJumping)
        {
            movementState = MOVEMENTSTATE.AIRING;
        }
        else if (bIsSliding)
        {
            // A slide starts only after the condition has held for more than startSlidingTime; the
            // counter grows each qualifying frame.
            if (elapsedStartSlidingTime > startSlidingTime)
            {
                movementState = MOVEMENTSTATE.SLIDING;
                elapsedStartSlidingTime = 0;
            }
            else
            {
                elapsedStartSlidingTime += Time.deltaTime;
            }
        }
        else if (isCrouching && pushable.realInternalVelocity.magnitude > slidingStartSpeed)
        {
            // Crouching while moving faster than slidingStartSpeed slides at once, even on flat
            // ground.
            movementState = MOVEMENTSTATE.SLIDING;
            elapsedStartSlidingTime = 0;
        }

        // Clears the start counter when the slide condition fails or the state has already
        // changed, so an interrupted slope restarts the delay.
        if (!bIsSliding || movementState != MOVEMENTSTATE.WALKING)
        {
            elapsedStartSlidingTime = 0;
        }
        return true;
    }


    /// <summary>
    /// Air counterpart of prCalcNewVelocityClassic with the same early cases; instead of rotating
    /// at a fixed rate, it adds desiredSpeed * deltaTime along the input to the current velocity
    /// and takes the resulting direction, so the heading bends more at low speed.
    /// </summary>
    bool prCalcNewVelocityAir(ref Vector3 newVelocity, ref bool isBraking, Vector3 currentVelocity, 
        Vector3 desiredDirectionNormalized, float desiredSpeed, float maxAllowedDirectionChangeAngle, 
        float directionChangeSpeed, float accelerationSpeed, float slowDownSpeed, float brakingSpeed)
    {
        if (desiredSpeed < 0.001f)
        {
            newVelocity = Vector3.MoveTowards(currentVelocity, Vector3.zero, (slowDownSpeed) * Time.deltaTime);
            return true;
        }
        float currentSpeed = currentVelocity.magnitude;
        if (currentSpeed < 0.001f)
        {
            newVelocity = desiredDirectionNormalized * Mathf.MoveTowards(currentSpeed, desiredSpeed,
                (accelerationSpeed) * Time.deltaTime);
            return true;
        }

        Vector3 currentDirectionNormalized = currentVelocity.normalized;
        float dotProduct = Vector3.Dot(desiredDirectionNormalized, currentDirectionNormalized);
        float currentDirectionChangeAngle = Mathf.Abs(Mathf.Acos(Mathf.Clamp(dotProduct, -1, 1)) * Mathf.Rad2Deg);

        if (currentDirectionChangeAngle == 0)
        {
            if (desiredSpeed < currentSpeed)
            {
                if (desiredSpeed < 0.95f * maxRunningSpeed) // gewünschte Geschwindigkeit kleiner als 95% der maximalen Geschwindigkeit?
                {
                    newVelocity = currentDirectionNormalized * Mathf.MoveTowards(currentSpeed, desiredSpeed, (slowDownSpeed) * Time.deltaTime);
                }
            }
            else
            {
                newVelocity = currentDirectionNormalized * Mathf.MoveTowards(currentSpeed, desiredSpeed, (accelerationSpeed) * Time.deltaTime);
            }
            return true;
        }


        if (currentDirectionChangeAngle > maxAllowedDirectionChangeAngle)
        {
            newVelocity = Vector3.MoveTowards(currentVelocity, Vector3.zero, (brakingSpeed) * Time.deltaTime);
            if (desiredSpeed > uTurnSpeedThreshold)
            {
                isBraking = true;
            }
            return true;
        }

        // Current 10 forward with desired 12 sideways at 60 fps adds 0.2 sideways, bending the
        // heading by about 1.1° this frame; only the direction is kept and the speed is set below.
        newVelocity = currentVelocity + desiredDirectionNormalized * desiredSpeed * Time.deltaTime;
        newVelocity = newVelocity.normalized;
        float newSpeed = Vector3.Dot(newVelocity.normalized, desiredDirectionNormalized) * desiredSpeed;
        if (newSpeed < currentSpeed)
        {
            if (newSpeed < 0.95f * maxRunningSpeed) // gewünschte Geschwindigkeit kleiner als 95% der maximalen Geschwindigkeit?
            {
                newVelocity = newVelocity * Mathf.MoveTowards(currentSpeed, newSpeed, (slowDownSpeed) * Time.deltaTime);
            }
            else
            {
                newVelocity = newVelocity * currentSpeed;
            }
        }
        else
        {
            newVelocity = newVelocity * Mathf.MoveTowards(currentSpeed, newSpeed, (accelerationSpeed) * Time.deltaTime);
        }
        return true;
    }

    /// <summary>
    /// Air control uses the airing factors only, without ground or slope terms, steering from
    /// Pushable's real internal velocity with a 90° brake limit and coasting at a fifth of braking.
    /// It also handles air jumps and air crouch, detects wall contact, and picks the next state:
    /// door, stamp, climb, swim, wall slide or landing.
    /// </summary>
    bool prProcessMovementStateAiring()
    {
        bool bIsBraking = false;
        isCrouching = false;

        float desiredSpeed = maxWalkingSpeed;
        if (alwaysRun || isButtonRun)
        {
            desiredSpeed = maxRunningSpeed;
        }
        // A crouch press while airborne latches the block, so only a crouch held since before
        // leaving ground counts as air crouching.
        if (isButtonDownCrouch)
        {
            blockCrouchingInAir = true;
        }
        if (isButtonCrouch && !blockCrouchingInAir)
        {
            isCrouching = true;
        }

        float usedSpeed = desiredSpeed * dynamicSpeedFactor * airingSpeedFactor;
        float usedAccelerationSpeed = accelerationSpeed * dynamicAccelerationFactor * airingAccelerationFactor;
        float usedBrakingSpeed = brakingSpeed * dynamicBrakingFactor * airingBrakingFactor;
        float usedJumpingSpeed = jumpingSpeed * dynamicJumpingFactor * airingJumpingFactor;
        float usedDirectionChangeSpeed = directionChangeSpeed * dynamicDirectionChangeFactor * airingDirectionChangeFactor;
        float newSpeed = inputMagnitude * usedSpeed;

        prCalcNewVelocityAir(ref pushable.internalVelocity, ref bIsBraking, pushable.realInternalVelocity,
                        inputDirectionNormalized, newSpeed, 90.0f, usedDirectionChangeSpeed, 
                        usedAccelerationSpeed, usedBrakingSpeed * 0.2f, usedBrakingSpeed);


        if (allowAirJump)
        {
            if (isButtonDownJump && !isJumpingHeld)
            {
                prInitiateJump(usedJumpingSpeed, false);
            }
        }
        if (isCrouching)
        {
            animationState = ANIMATIONSTATE.CROUCHING;
        }
        // Rising or falling follows the sign of last frame's velocity along up; exactly 0 counts
        // as falling.
        if (Vector3.Dot(pushable.lastVelocity, pushable.upDirection) > 0)
        {
            animationState = ANIMATIONSTATE.AIRING; // raising
        }
        else
        {
            animationState = ANIMATIONSTATE.FALLING; // falling
        }

        // Wall contact: a side hit with absolute horizontal angle below maxWallHitAngleSide,
        // internalHitAngleVertical at most 90, on a collider not tagged Border.
        isWallSlideHit = (pushable.internalIsHit && pushable.internalHitCollider && Mathf.Abs(pushable.internalHitAngleHorizontal) < maxWallHitAngleSide
                            && pushable.internalHitAngleVertical <= 90 && !pushable.internalHitCollider.CompareTag("Border"));
        if (isWallSlideHit)
        {
            wallHitNormalInMovementPlane = pushable.internalHitNormal - Vector3.Dot(pushable.internalHitNormal, pushable.upDirection) * pushable.upDirection;
        }

        if (isInDoorZone && Vector3.Dot(inputDirectionOriginalNormalized, doorEntranceTransform.forward) > 0.5f)
        {
            movementState = MOVEMENTSTATE.ENTERING;
        }
        else if (isButtonDownCrouch && pushable.hitDistanceGround > minStampingHeight)
        {
            // Stamping needs a fresh crouch press with more than minStampingHeight of ground
            // distance below.
            movementState = MOVEMENTSTATE.STAMPING;
        }
        else if (elapsedMovementStateTime > climbingMinAiringTime && isInClimbZone && !isInClimbDownStopZone && !isInClimbUpStopZone && !isInClimbRightStopZone && !isInClimbLeftStopZone &&
                    Vector3.Dot(inputDirectionOriginalNormalized, climbZoneNormal) < -0.5f)
        {
            // Climbing from the air waits climbingMinAiringTime after airing began, so with
            // defaults a jump off a climb cannot re-enter climbing in the first 0.25 s.
            movementState = MOVEMENTSTATE.CLIMBING;
        }
        else if (isInSwimZone)
        {
            movementState = MOVEMENTSTATE.SWIMMING;
        }
        else if (!isInClimbZone && isWallSlideHit && Vector3.Dot(pushable.lastVelocity, pushable.upDirection) < 0 &&
                    Vector3.Dot(wallHitNormalInMovementPlane, inputDirectionNormalized) < -0.5f)
        {
            // Wall sliding starts only outside climb zones, while falling, and with input pressing
            // into the wall.
            movementState = MOVEMENTSTATE.WALLSLIDING;
        }
        else if (isReallyGrounded)
        {
            movementState = MOVEMENTSTATE.WALKING;
        }
        return true;
    }
    
    /// <summary>
    /// Slide velocity: adds this frame's slope pull to the current velocity, plus a sideways steer
    /// scaled by tan(slopeSteeringMaxAngle) and by how aligned current motion is with the pull,
    /// none when moving against it. Speed is kept while under a cap of maxAllowedSpeed ±20%
    /// depending on input along the slope; beyond it, speeding up is eased toward the cap. Braking
    /// is then subtracted on every path.
    /// </summary>
    bool prAdjustVelocitySliding(ref Vector3 newVelocity, Vector3 currentVelocity, 
        Vector3 slopeVelocity, float maxAllowedSpeed, float brakingSpeed)
    {
        // Perpendicular to the pull within the movement plane: the cross product of the pull
        // direction and down.
        Vector3 slopeSpeedDirection = Vector3.Cross(slopeVelocity.normalized, -pushable.upDirection);
        Vector3 steerDirection = Vector3.Dot(inputDirectionNormalized, slopeSpeedDirection) * slopeSpeedDirection;
        Vector3 addedSteeredVelocity = steerDirection * slopeVelocity.magnitude * Mathf.Tan(slopeSteeringMaxAngle * Mathf.Deg2Rad);

        // steering only if old internal direction and new slope velocity are more or less approximately the same
        float dotInternalSlope = Mathf.Max(0, Vector3.Dot(currentVelocity.normalized, slopeVelocity.normalized));
        // dotInternalSlope is clamped at 0, so steering fades out as current motion turns away
        // from the pull and is gone once it opposes it.
        Vector3 newVelocityPlusSlope = currentVelocity + slopeVelocity + addedSteeredVelocity * dotInternalSlope;

        float lastSpeed = pushable.lastInternalVelocity.magnitude;
        float newSpeed = newVelocityPlusSlope.magnitude;
        // Input along the slope raises the cap by up to 20%, against it lowers it: 32 becomes 38.4
        // or 25.6.
        float maxSpeedUsed = maxAllowedSpeed * (1 + 0.2f * Vector3.Dot(inputDirectionNormalized, slopeVelocity.normalized));

        // From rest, the direction comes from the slope pull alone.
        if (lastSpeed < 0.001f)
        {
            newVelocity = slopeVelocity.normalized;
        }
        else
        {
            newVelocity = newVelocityPlusSlope.normalized;
        }
        if (newSpeed < maxSpeedUsed)
        {
            newVelocity = newVelocity * newSpeed;
        }
        else if (newSpeed < lastSpeed)
        {
            // Above the cap but slower than last frame keeps the new speed; only speeding up past
            // the cap is eased toward it below.
            newVelocity = newVelocity * newSpeed;
        }
        else
        {
            newVelocity = newVelocity * Mathf.MoveTowards(lastSpeed, maxSpeedUsed, (brakingSpeed) * Time.deltaTime);
        }
        // Braking applies every frame, so without slope pull a slide loses brakingSpeed *
        // deltaTime per frame.
        newVelocity = Vector3.MoveTowards(newVelocity, Vector3.zero, brakingSpeed * Time.deltaTime);
        return true;
    }

    /// <summary>
    /// Slide state: recomputes slope angle and factors, moves with prAdjustVelocitySliding, and
    /// leaves in three ways: a jump, with a long-jump boost when fast enough and long enough in the
    /// slide; an automatic side jump when the slope stops qualifying at speed; or losing ground or
    /// the slide condition, both delayed by endSlidingTime.
    /// </summary>
    bool prProcessMovementStateSliding()
    {
        bool bIsJumping = false;
        bool bIsSliding = false;
        isCrouching = false;
        if (isButtonCrouch)
        {
            isCrouching = true;
            inputDirection = Vector3.zero;
        }

        float usedSlopeAngle = 0;
        float usedSlopeSpeedFactor = 1;
        float usedSlopeAccelerationFactor = 1;
        float usedSlopeBrakingFactor = 1;
        float usedSlopeJumpingFactor = 1;
        float usedSlopeDirectionChangeFactor = 1;
        Vector3 usedSlopeVelocity = Vector3.zero;

        prCalcSlopeFactors(ref usedSlopeAngle, ref usedSlopeSpeedFactor, ref usedSlopeAccelerationFactor, 
            ref usedSlopeBrakingFactor, ref  usedSlopeJumpingFactor, ref usedSlopeDirectionChangeFactor, ref usedSlopeVelocity);

        if (usedSlopeAngle < 90)
        {
            if (usedSlopeAngle >= groundAutomaticSlidingAngle) // material is slippery
            {
                bIsSliding = true;
            }
            else if (usedSlopeAngle >= groundManualSlidingAngle && isCrouching) // material is less slippery only sliding if crouching
            {
                bIsSliding = true;
            }
        }

        // use surface properties of current ground to manipulate the controller property values
        float usedMaxOverallSpeed = maxOverallSpeed * dynamicMaxOverallSpeedFactor;
        float usedSlopeBrakingSpeedFactor = groundBrakingFactor * dynamicBrakingFactor * usedSlopeBrakingFactor;
        float usedSlopeJumpingSpeedFactor = groundJumpingFactor * dynamicJumpingFactor * usedSlopeJumpingFactor;

        // With factors 1 this is 128 * 0.25 = 32 units/s of braking per second and 24 for the
        // jump.
        float brakingSpeedSlide = 1 * brakingSpeed * usedSlopeBrakingSpeedFactor * slidingBrakingFactor;
        float jumpingSpeedSlide = 1 * jumpingSpeed * usedSlopeJumpingSpeedFactor * slidingJumpingFactor;

        // sliding logic and decision making
        prAdjustVelocitySliding(ref pushable.internalVelocity, pushable.internalVelocity, usedSlopeVelocity,
                                        usedMaxOverallSpeed, brakingSpeedSlide);

        // jumping if pressing jump button
        if (isButtonDownJump && !isJumpingHeld && jumpingSpeedSlide > 0)
        {
            // The jump also latches blockCrouchingInAir, so crouch still held from the slide does
            // not crouch in the air.
            prInitiateJump(jumpingSpeedSlide, false);
            bIsJumping = true;
            blockCrouchingInAir = true;

            Debug.Log("Sliding Speed: " + pushable.internalVelocity.magnitude);
            Debug.Log("Sliding Time: " + elapsedMovementStateTime);
            // Long jump: with defaults, sliding faster than 16 for more than 0.1 s adds 24 * 0.6 =
            // 14.4 units/s forward and forces forward input for 0.4 s.
            if (pushable.internalVelocity.magnitude > longJumpMinRequiredSlidingSpeed)
            {
                if (longJumpMaxAllowedSlidingTime <= 0 || elapsedMovementStateTime < longJumpMaxAllowedSlidingTime)
                {
                    if (elapsedMovementStateTime > longJumpMinRequiredSlidingTime)
                    {
                        pushable.internalVelocity = pushable.internalVelocity + pushable.internalVelocity.normalized *
                                        jumpingSpeed * longJumpSpeedFactorForward;
                        timeLeftForcedInputDirection = longJumpTimeForcedForward;
                        forcedInputDirection = pushable.internalVelocity.normalized;
                        soundEffect = SOUNDEFFECT.JUMPING_TRIPLE;
                    }
                }
            }
        }

        // side jumping
        if (timeLeftBlockSlidingJump == 0 && !bIsJumping && !bIsSliding
            && pushable.realInternalVelocity.magnitude > slidingJumpMinInternalVelocity
            && Vector3.Dot(pushable.lastSlopeGravityVelocity, pushable.upDirection) > slidingJumpMinSlopeVelocity)
        {
            // Automatic hop when the slope no longer qualifies while real speed is above 12 and
            // the last slope-gravity velocity points up by more than 5. Height scales with speed
            // over maxOverallSpeed: a 24 jump at 16 of 32 gives 12. Further side jumps are then
            // blocked for 1 second.
            prInitiateJump(jumpingSpeedSlide * (pushable.realInternalVelocity.magnitude) / maxOverallSpeed, false);
            timeLeftBlockSlidingJump = 1;
            bIsJumping = true;
        }

        animationState = ANIMATIONSTATE.SLIDING;

        if (bIsJumping)
        {
            movementState = MOVEMENTSTATE.AIRING; // change actual movement type
        }
        else if (!isReallyGrounded)
        {
            // Losing ground leaves sliding only after more than endSlidingTime of continuous
            // airborne frames, so shorter bumps stay in the slide.
            if (elapsedEndSlidingTime > endSlidingTime)
            {
                movementState = MOVEMENTSTATE.AIRING; // change actual movement type
                elapsedEndSlidingTime = 0;
            }
            else
            {
                elapsedEndSlidingTime += Time.deltaTime;
            }
        }
        else if (!bIsSliding && (pushable.realInternalVelocity.magnitude < slidingStopSpeed || !isButtonCrouch))
        {
            // Back to walking when the slope no longer slides and either speed fell below
            // slidingStopSpeed or crouch was released, again after the delay.
            if (elapsedEndSlidingTime > endSlidingTime)
            {
                movementState = MOVEMENTSTATE.WALKING; // change actual movement type
                elapsedEndSlidingTime = 0;
            }
            else
            {
                elapsedEndSlidingTime += Time.deltaTime;
            }
        }

        if (bIsSliding || movementState != MOVEMENTSTATE.SLIDING)
        {
            // Clears the end counter while the slide still qualifies or once the state has
            // changed.
            elapsedEndSlidingTime = 0;
        }
        return true;
    }

    /// <summary>
    /// Climbing switches gravity off, maps input into the zone's axes, chooses among overlapping
    /// zones, clamps input by stop zones and zone type, sets internal velocity along the wall and
    /// pulls the character toward the zone center through external velocity. Exits: swimming,
    /// jumping off, leaving the zone, or walking away from the wall on ground.
    /// </summary>
    bool prProcessMovementStateClimbing()
    {
        bool bIsJumping = false;

        pushable.skipGravityThisFrame = true;
        pushable.gravityVelocity = Vector3.zero;

        // Horizontal input runs along the side axis; vertical is input pushing into the wall, so
        // pressing toward the wall climbs up.
        float inputHorizontal = Vector3.Dot(inputDirectionOriginal, climbDirectionSide);
        float inputVertical = -Vector3.Dot(inputDirectionOriginal, climbZoneNormal);
        float usedInputHorizontal = inputHorizontal;
        float usedInputVertical = inputVertical;

        // handle multiple, overlapping climbzones
        if (aClimbZone.Count > 1)
        {
            // With several zones, the one whose center lies furthest along the combined input from
            // the character wins; if no dot is positive, index 0, the earliest remaining entry, is
            // used.
            Vector3 inputDirectionCombined = climbDirectionUp * inputVertical + climbDirectionSide * inputHorizontal;
            int bestId = 0;
            float bestDot = 0.0f;
            for (int i = 0; i < aClimbZone.Count; i++)
            {
                CClimbZone ccz = (CClimbZone)aClimbZone[i];
                Vector3 zoneDirection = (ccz.climbZoneCenter - transform.position).normalized;
                float dot = Vector3.Dot(zoneDirection, inputDirectionCombined);
                if (dot > bestDot)
                {
                    bestId = i;
                    bestDot = dot;
                }
            }
            CClimbZone cz = (CClimbZone)aClimbZone[bestId];
            climbZoneProps = cz.climbZoneProps;
            climbZoneNormal = cz.climbZoneNormal;
            climbDirectionUp = cz.climbDirectionUp;
            climbDirectionSide = cz.climbDirectionSide;
            climbZoneCenter = cz.climbZoneCenter;
        }

        // Each stop zone clamps input in one direction only: an up-stop still allows climbing
        // down.
        if (isInClimbUpStopZone)
        {
            usedInputVertical = Mathf.Min(0, usedInputVertical);
        }
        if (isInClimbDownStopZone)
        {
            usedInputVertical = Mathf.Max(0, usedInputVertical);
        }
        if (isInClimbRightStopZone)
        {
            usedInputHorizontal = Mathf.Min(0, usedInputHorizontal);
        }
        if (isInClimbLeftStopZone)
        {
            usedInputHorizontal = Mathf.Max(0, usedInputHorizontal);
        }

        // VERTICAL zones allow only up and down, and a strong sideways push (absolute dot above
        // 0.7) stops vertical motion too; HORIZONTAL zones mirror this for sideways motion.
        const float inputMinDot = 0.7f;
        if (climbZoneProps.type == ClimbZoneProperties.CLIMBZONE_TYPE.VERTICAL)
        {
            if (Mathf.Abs(inputHorizontal) > inputMinDot)
            {
                usedInputVertical = 0;
            }
            usedInputHorizontal = 0;
        }
        else if (climbZoneProps.type == ClimbZoneProperties.CLIMBZONE_TYPE.HORIZONTAL)
        {
            if (Mathf.Abs(inputVertical) > inputMinDot)
            {
                usedInputHorizontal = 0;
            }
            usedInputVertical = 0;
        }

        // Full upward input with speedFactor 1 gives 8 units/s along climbDirectionUp.
        pushable.internalVelocity = climbDirectionUp * climbSpeed * climbZoneProps.speedFactor * usedInputVertical + 
            climbDirectionSide * climbSpeed * climbZoneProps.speedFactor * usedInputHorizontal;
        lastClimbingSpeed = pushable.internalVelocity.magnitude;

        // Jumps off at half jumping speed, 12 up with defaults, plus a sideways kick from the
        // unclamped horizontal input: full side input adds another 12 along the side axis.
        if (isButtonDownJump && !isJumpingHeld)
        {
            prInitiateJump(jumpingSpeed * climbingJumpSpeedFactor, false);
            pushable.internalVelocity += climbDirectionSide * jumpingSpeed * inputHorizontal * climbingJumpSpeedSideFactor;
            bIsJumping = true;
        }

        // pull the character towards the center of the climb zone
        Vector3 zoneVector = climbZoneCenter - transform.position;
        // Centering acts along the normal, plus the side axis in VERTICAL or the up axis in
        // HORIZONTAL zones; it goes into externalVelocity, which Update clears again at the start
        // of the next frame.
        Vector3 fixNormal = Vector3.Dot(climbZoneNormal, zoneVector) * climbZoneNormal;
        pushable.externalVelocity = Vector3.zero;
        pushable.externalVelocity = fixNormal / (Time.deltaTime * climbCorrectionSpeed);
        if (climbZoneProps.type == ClimbZoneProperties.CLIMBZONE_TYPE.VERTICAL)
        {
            Vector3 fixRight = Vector3.Dot(climbDirectionSide, zoneVector) * climbDirectionSide;
            pushable.externalVelocity = pushable.externalVelocity + fixRight / (Time.deltaTime * climbCorrectionSpeed);
        }
        else if (climbZoneProps.type == ClimbZoneProperties.CLIMBZONE_TYPE.HORIZONTAL)
        {
            Vector3 fixUp = Vector3.Dot(climbDirectionUp, zoneVector) * climbDirectionUp;
            pushable.externalVelocity = pushable.externalVelocity + fixUp / (Time.deltaTime * climbCorrectionSpeed);
        }
        if (climbZoneProps.type == ClimbZoneProperties.CLIMBZONE_TYPE.VERTICAL)
        {
            if (inputHorizontal > inputMinDot)
            {
                animationState = ANIMATIONSTATE.CLIMBING_LEAN_RIGHT;
            }
            else if (inputHorizontal < -inputMinDot)
            {
                animationState = ANIMATIONSTATE.CLIMBING_LEAN_LEFT;
            }
            else
            {
                animationState = ANIMATIONSTATE.CLIMBING;
            }
        }
        else
        {
            animationState = ANIMATIONSTATE.CLIMBING;
        }

        if (isInSwimZone)
        {
            movementState = MOVEMENTSTATE.SWIMMING;
        }
        else if (bIsJumping)
        {
            movementState = MOVEMENTSTATE.AIRING;
        }
        else if (!isInClimbZone)
        {
            if (isReallyGrounded)
            {
                movementState = MOVEMENTSTATE.WALKING;
            }
            else
            {
                movementState = MOVEMENTSTATE.AIRING;
            }
        }
        else if (isReallyGrounded && Vector3.Dot(inputDirectionOriginalNormalized, climbZoneNormal) > 0.5f)
        {
            movementState = MOVEMENTSTATE.WALKING;
        }

        // remove vertical internal velocity to prevent explosion at the end of climbing movement
        if (movementState != MOVEMENTSTATE.CLIMBING)
        {
            pushable.internalVelocity = pushable.internalVelocity - Vector3.Dot(pushable.internalVelocity, pushable.upDirection) * pushable.upDirection;
            pushable.externalVelocity = Vector3.zero;
        }
        return true;
    }

    bool prProcessMovementStateCrawling()
    {
        return false;
    }

    /// <summary>
    /// Wall sliding recomputes wall contact every frame, applies wallSlideGravityFactor and offers
    /// a wall jump; it leaves for airing on jump or lost contact, for climbing when pushing into a
    /// free climb zone, and for walking after two grounded frames.
    /// </summary>
    bool prProcessMovementStateWallSliding()
    {
        bool bIsJumping = false;
        isCrouching = false;

        isWallSlideHit = (pushable.internalIsHit && pushable.internalHitCollider && Mathf.Abs(pushable.internalHitAngleHorizontal) < maxWallHitAngleSide
                            && pushable.internalHitAngleVertical <= 90 && !pushable.internalHitCollider.CompareTag("Border"));
        if (isWallSlideHit)
        {
            wallHitNormalInMovementPlane = pushable.internalHitNormal - Vector3.Dot(pushable.internalHitNormal, pushable.upDirection) * pushable.upDirection;
        }
        pushable.dynamicGravityPowerFactor = wallSlideGravityFactor;

        // soundEffect is set after prInitiateJump, so the wall sound replaces the plain or triple
        // jump sound.
        if (isButtonDownJump && !isJumpingHeld)
        {
            prInitiateJump(jumpingSpeed * wallSlideJumpSpeedFactorUp, false);
            bIsJumping = true;
            pushable.internalVelocity = pushable.internalVelocity + wallHitNormalInMovementPlane * jumpingSpeed * wallSlideJumpSpeedFactorAway;
            timeLeftForcedInputDirection = wallSlideTimeForcedAway;
            forcedInputDirection = wallHitNormalInMovementPlane;
            soundEffect = SOUNDEFFECT.JUMPING_WALL;
        }
        animationState = ANIMATIONSTATE.WALLSLIDING;

        if (isInSwimZone)
        {
            movementState = MOVEMENTSTATE.SWIMMING;
        }
        else if (bIsJumping)
        {
            movementState = MOVEMENTSTATE.AIRING;
        }
        else if (!isWallSlideHit)
        {
            movementState = MOVEMENTSTATE.AIRING;
        }
        else if (isInClimbZone && !isInClimbDownStopZone && !isInClimbUpStopZone && !isInClimbRightStopZone && !isInClimbLeftStopZone &&
            Vector3.Dot(inputDirectionOriginalNormalized, climbZoneNormal) < -0.5f)
        {
            movementState = MOVEMENTSTATE.CLIMBING;
        }
        else if (isReallyGrounded && lastIsReallyGrounded)
        {
            // Requires ground this frame and last, so a single contact while sliding down the wall
            // does not end the slide.
            movementState = MOVEMENTSTATE.WALKING;
        }

        // delete internal speed on non sidejump to prevent immediate sliding down vertical wall
        if (movementState != MOVEMENTSTATE.WALLSLIDING && !bIsJumping)
        {
            // Leaving without a jump clears internal velocity; a wall jump keeps its away push.
            pushable.internalVelocity = Vector3.zero;
        }
        return true;
    }

    bool prProcessMovementStateAirSliding()
    {
        return false;
    }

    /// <summary>
    /// Ground pound in three phases: a hover of stampingStartTime with gravity and gravity velocity
    /// zeroed, a drop with gravity scaled by stampingGravityFactor, and after landing a hold of
    /// stampingFinishTime before returning to walking. Internal velocity is zeroed on every
    /// stamping frame.
    /// </summary>
    bool prProcessMovementStateStamping()
    {
        isCrouching = false;

        // The start timer is loaded on the first stamping frame only; Update counts it down at the
        // end of each frame.
        if (!isStampingStarted)
        {
            timeLeftStampingStart = stampingStartTime;
            isStampingStarted = true;
        }

        if (timeLeftStampingStart > 0)
        {
            pushable.gravityVelocity = Vector3.zero;
            pushable.skipGravityThisFrame = true;
        }
        else
        {
            pushable.dynamicGravityPowerFactor = stampingGravityFactor;
        }

        pushable.internalVelocity = Vector3.zero;

        if (isReallyGrounded && !isStampingFinished)
        {
            timeLeftStampingFinish = stampingFinishTime;
            isStampingFinished = true;
        }

        if (timeLeftStampingStart > 0)
        {
            animationState = ANIMATIONSTATE.STAMPING_START;
        }
        else if (timeLeftStampingFinish > 0)
        {
            animationState = ANIMATIONSTATE.STAMPING_FINISH;
        }
        else
        {
            animationState = ANIMATIONSTATE.STAMPING;
        }

        if (isInSwimZone)
        {
            isStampingFinished = false;
            isStampingStarted = false;
            movementState = MOVEMENTSTATE.SWIMMING;
        }
        else if (isStampingFinished && timeLeftStampingFinish == 0)
        {
            // Leaves only after landing and once the finish hold has reached exactly 0, which the
            // clamped countdown produces; entering water aborts stamping at any phase.
            isStampingFinished = false;
            isStampingStarted = false;
            movementState = MOVEMENTSTATE.WALKING;
        }
        return true;
    }

    bool prProcessMovementStateFlying()
    {
        return false;
    }

    /// <summary>
    /// True until the first swimming frame, which damps the incoming gravity velocity once to a
    /// tenth; set again whenever swimming is left.
    /// </summary>
    private bool swimEntering = true;
    /// <summary>
    /// Swimming reuses the airing speed factors and air steering with a 90° brake limit, weak
    /// gravity and reduced jumps, and leaves for a door, for a climb zone after the airing delay,
    /// or for ground or air once outside the swim zone.
    /// </summary>
    bool prProcessMovementStateSwimming()
    {
        bool bIsBraking = false;
        isCrouching = false;

        float desiredSpeed = maxWalkingSpeed;
        if (alwaysRun || isButtonRun)
        {
            desiredSpeed = maxRunningSpeed;
        }

        if (swimEntering)
        {
            pushable.gravityVelocity = pushable.gravityVelocity * 0.1f;
        }
        swimEntering = false;

        // Gravity at a twentieth of normal power on every swimming frame.
        pushable.dynamicGravityPowerFactor = 0.05f;

        float usedSpeed = desiredSpeed * dynamicSpeedFactor * airingSpeedFactor;
        float usedAccelerationSpeed = accelerationSpeed * dynamicAccelerationFactor * airingAccelerationFactor;
        float usedBrakingSpeed = brakingSpeed * dynamicBrakingFactor * airingBrakingFactor;
        float usedJumpingSpeed = jumpingSpeed * dynamicJumpingFactor * airingJumpingFactor;
        float usedDirectionChangeSpeed = directionChangeSpeed * dynamicDirectionChangeFactor * airingDirectionChangeFactor;
        float newSpeed = inputMagnitude * usedSpeed;

        prCalcNewVelocityAir(ref pushable.internalVelocity, ref bIsBraking, pushable.realInternalVelocity,
                        inputDirectionNormalized, newSpeed, 90.0f,
                        usedDirectionChangeSpeed, usedAccelerationSpeed, usedBrakingSpeed * 0.2f, usedBrakingSpeed);

        // Swim jump at 0.75 of the airing jump speed inside a SwimJumpZone (18 with defaults),
        // otherwise 0.25 (6).
        if (isButtonDownJump && !isJumpingHeld)
        {
            if (isInSwimJumpZone)
            {
                prInitiateJump(usedJumpingSpeed*0.75f, false);
            }
            else
            {
                prInitiateJump(usedJumpingSpeed*0.25f, false);
            }
        }

        if (Vector3.Dot(pushable.lastVelocity, pushable.upDirection) > 0)
        {
            animationState = ANIMATIONSTATE.SWIMMING; // raising
        }
        else
        {
            animationState = ANIMATIONSTATE.SWIMMING; // falling
        }

        if (isInDoorZone && Vector3.Dot(inputDirectionOriginalNormalized, doorEntranceTransform.forward) > 0.5f)
        {
            movementState = MOVEMENTSTATE.ENTERING;
        }
        else if (elapsedMovementStateTime > climbingMinAiringTime && isInClimbZone && !isInClimbDownStopZone && !isInClimbUpStopZone && !isInClimbRightStopZone && !isInClimbLeftStopZone &&
            Vector3.Dot(inputDirectionOriginalNormalized, climbZoneNormal) < -0.5f)
        {
            movementState = MOVEMENTSTATE.CLIMBING;
        }
        else if (!isInSwimZone)
        {
            // Outside the swim zone the character walks when grounded and airs otherwise.
            if (isReallyGrounded)
            {
                movementState = MOVEMENTSTATE.WALKING;
            }
            else
            {
                movementState = MOVEMENTSTATE.AIRING;
            }
        }

        if (movementState != MOVEMENTSTATE.SWIMMING)
        {
            swimEntering = true;
        }

        return true;
    }


    /// <summary>
    /// Plays aMoveInstructions: each step sets internal velocity to direction times speed and the
    /// gravity skip, advances once its time is exceeded, and may add a side correction. When the
    /// index passes the end, the state returns to walking and the counters reset; an empty list
    /// finishes on the first frame.
    /// </summary>
    bool prProcessMovementStateScripted()
    {
        if (currentMoveInstructionStep > aMoveInstructions.Count - 1)
        {
            moveInstructionsFinished = true;
        }
        else
        {
            moveInstructionsFinished = false;
        }

        if (!moveInstructionsFinished)
        {
            CMoveInstruction mi = (CMoveInstruction)aMoveInstructions[currentMoveInstructionStep];
            pushable.skipGravityThisFrame = mi.skipGravity;
            pushable.internalVelocity = mi.direction * mi.speed;
            currentMoveInstructionTime += Time.deltaTime;
            // The step advances after this frame's velocity was set, so each step runs at least
            // one frame and slightly past its time.
            if (currentMoveInstructionTime > mi.time)
            {
                currentMoveInstructionStep = currentMoveInstructionStep + 1;
                currentMoveInstructionTime = 0;
            }

            // Pulls along mi.side toward idealSide at the same rate as climb centering; only the
            // offset along side is corrected.
            if (mi.doCorrectSide)
            {
                Vector3 zoneVector = mi.idealSide - transform.position;
                Vector3 fixSide = Vector3.Dot(mi.side, zoneVector) * mi.side;
                pushable.externalVelocity = fixSide / (Time.deltaTime * climbCorrectionSpeed);
            }
        }
        animationState = ANIMATIONSTATE.WALKING;

        if (moveInstructionsFinished)
        {
            movementState = MOVEMENTSTATE.WALKING;
            moveInstructionsStarted = false;
            moveInstructionsFinished = false;
            currentMoveInstructionStep = 0;
            currentMoveInstructionTime = 0;
        }

        if (movementState != MOVEMENTSTATE.SCRIPTED)
        {
            pushable.externalVelocity = Vector3.zero;
        }
        return true;
    }

    /// <summary>
    /// Door entrance: gravity off, walking along the door transform's forward at doorEntranceSpeed
    /// for doorEntranceTime while centering the feet, half the standing height below the position,
    /// onto the door along its right and up axes; then back to walking.
    /// </summary>
    bool prProcessMovementStateEntering()
    {
        pushable.skipGravityThisFrame = true;
        pushable.gravityVelocity = Vector3.zero;

        // The elapsed-time check comes before this frame's move, so ENTER keeps moving until its
        // accumulated time exceeds doorEntranceTime.
        if (doorState == DOOR_STATE.NONE)
        {
            Debug.Log("doorEntranceTransform.position: " + doorEntranceTransform.position);
            doorState = DOOR_STATE.ENTER;
        }
        else if (doorState == DOOR_STATE.ENTER && elapsedDoorEntranceTime > doorEntranceTime)
        {
            elapsedDoorEntranceTime = 0;
            doorState = DOOR_STATE.FINISH;
        }

        if (doorState == DOOR_STATE.ENTER)
        {
            pushable.internalVelocity = doorEntranceTransform.forward * doorEntranceSpeed;
            elapsedDoorEntranceTime += Time.deltaTime;

            Vector3 zoneVector = doorEntranceTransform.position - (transform.position - heightStanding / 2 * transform.up);
            Vector3 fixRight = Vector3.Dot(doorEntranceTransform.right, zoneVector) * doorEntranceTransform.right;
            pushable.externalVelocity = fixRight / (Time.deltaTime * climbCorrectionSpeed);
            Vector3 fixUp = Vector3.Dot(doorEntranceTransform.up, zoneVector) * doorEntranceTransform.up;
            pushable.externalVelocity = pushable.externalVelocity + fixUp / (Time.deltaTime * climbCorrectionSpeed);
        }

        animationState = ANIMATIONSTATE.WALKING;

        if (doorState == DOOR_STATE.FINISH)
        {
            movementState = MOVEMENTSTATE.WALKING;
            doorState = DOOR_STATE.NONE;
        }

        if (movementState != MOVEMENTSTATE.ENTERING)
        {
            // Any exit from entering, including FINISH, drops the centering push and resets the
            // door phase for the next door.
            pushable.externalVelocity = Vector3.zero;
            doorState = DOOR_STATE.NONE;
        }
        return true;
    }

    /// <summary>
    /// Starts a jump: skips gravity this frame, sets the jump sound, updates the triple-jump chain,
    /// marks the jump as started and held, keeps the horizontal part of last frame's velocity and
    /// sets upward gravity velocity. With inGroundNormalDirection the launch tilts along the ground
    /// normal, scaled by the squared up-component of the normal. It finally clears the jump buffer,
    /// records the direction and loads the held time.
    /// </summary>
    bool prInitiateJump(float desiredJumpingSpeed, bool inGroundNormalDirection=false)
    {
        pushable.skipGravityThisFrame = true;
        

        soundEffect = SOUNDEFFECT.JUMPING;

        if (allowTripleJump)
        {
            // With a zero lastJumpDirection the dot is 0, giving 90°, which exceeds the default
            // 30° limit and restarts the chain.
            float angleToLastJump = Mathf.Abs(Mathf.Acos(Vector3.Dot(pushable.lastInternalVelocity.normalized, lastJumpDirection))) * Mathf.Rad2Deg;
            // Only non-crouching walking jumps faster than jumpsInRowMinSpeed count; the chain
            // grows only within jumpsInRowTime of entering walking and at a similar direction,
            // otherwise it restarts at 1, and any other jump resets it to 0.
            if (movementState == MOVEMENTSTATE.WALKING && !isCrouching && pushable.lastInternalVelocity.magnitude > jumpsInRowMinSpeed)
            {
                if (elapsedMovementStateTime < jumpsInRowTime && angleToLastJump < jumpsInRowMaxAngleChange)
                {
                    jumpsInRow++;
                }
                else
                {
                    jumpsInRow = 1;
                }
            }
            else
            {
                jumpsInRow = 0;
            }
            if (jumpsInRow == 3)
            {
                soundEffect = SOUNDEFFECT.JUMPING_TRIPLE;
                desiredJumpingSpeed *= tripleJumpSpeedFactor;
                jumpsInRow = 0;
            }
        }
        isJumpingStarted = true;
        isJumpingHeld = true;

        if (!inGroundNormalDirection)
        {
            pushable.internalVelocity = pushable.lastVelocity - Vector3.Dot(pushable.lastVelocity, pushable.upDirection) * pushable.upDirection;
            pushable.gravityVelocity = desiredJumpingSpeed * pushable.upDirection;

        }
        else // in ground normal direction
        {
            // A normal with up component 0.9 gives dotUp 0.81: upward speed 0.81 * 24 ≈ 19.4, plus
            // a push along the normal's right and forward parts.
            float dotUp = Vector3.Dot(pushable.hitNormalGround, pushable.upDirection);
            dotUp = Mathf.Pow(dotUp,2); // reduce square to reduce effect when underground is steep against normal up (strange effects)

            pushable.internalVelocity = pushable.lastVelocity - Vector3.Dot(pushable.lastVelocity, pushable.upDirection) * pushable.upDirection;
            pushable.internalVelocity = pushable.internalVelocity + desiredJumpingSpeed * dotUp *
                Vector3.Dot(pushable.hitNormalGround, pushable.rightDirection) * pushable.rightDirection;
            pushable.internalVelocity = pushable.internalVelocity + desiredJumpingSpeed * dotUp *
                Vector3.Dot(pushable.hitNormalGround, pushable.forwardDirection) * pushable.forwardDirection;

            pushable.gravityVelocity = dotUp * desiredJumpingSpeed * pushable.upDirection;
        }
        timeLeftDelayedJump = 0;
        lastJumpDirection = pushable.internalVelocity.normalized;
        timeLeftJumpHeld = maxJumpHeldTime;
        return true;
    }

    /// <summary>
    /// Coroutine form of the variable jump: while within maxJumpHeldTime, still rising and holding
    /// jump, it adds jumpingSpeedIncrease (plus jumpingSpeedBonus above a quarter of
    /// maxWalkingSpeed) spread over maxJumpHeldTime, 40 / 0.325 ≈ 123 units/s per second. Releasing
    /// jump ends it, and isJumpingHeld is cleared either way.
    /// </summary>
    IEnumerator prCoroutineJumpIncrease()
    {
        float elapsedTime = 0;
        while (elapsedTime < maxJumpHeldTime && Vector3.Dot(pushable.gravityVelocity, -pushable.upDirection) < -0.001f)
        {
            // The last step is clipped to the remaining time, so the total added never exceeds the
            // full increase.
            float newJumpTime = Mathf.Min(Time.deltaTime, maxJumpHeldTime - elapsedTime);
            if (isButtonJump)
            {
                float speedIncreaseUsed = jumpingSpeedIncrease;
                if (pushable.internalVelocity.sqrMagnitude > maxWalkingSpeed * maxWalkingSpeed / 16.0f)
                {
                    speedIncreaseUsed += jumpingSpeedBonus;
                }
                float speedPerSec = speedIncreaseUsed / maxJumpHeldTime;
                pushable.gravityVelocity = pushable.gravityVelocity + speedPerSec * newJumpTime * pushable.upDirection;
                elapsedTime += Time.deltaTime;
            }
            else
            {
                break;
            }
            yield return null;
        }
        isJumpingHeld = false;
    }

    void LateUpdate()
    {

    }

    /// <summary>
    /// The Trigger methods only record a request; prApplyTriggeredMovements acts on it during the
    /// next Update pass after the state handler.
    /// </summary>
    public void TriggerFreezing()
    {
        triggeredMovement = TRIGGEREDMOVEMENT.FREEZING;
    }

    public void TriggerDying()
    {
        triggeredMovement = TRIGGEREDMOVEMENT.DYING;
    }

    public void TriggerCheering()
    {
        triggeredMovement = TRIGGEREDMOVEMENT.CHEERING; 
    }

    public void TriggerJumping()
    {
        triggeredMovement = TRIGGEREDMOVEMENT.JUMPING;
    }

    /// <summary>
    /// Starts the blinking timer as well; the movement request itself has no effect in
    /// prApplyTriggeredMovements.
    /// </summary>
    public void TriggerLosingHeart(float timeInvulnarable)
    {
        triggeredMovement = TRIGGEREDMOVEMENT.LOSING_HEART;
        timeLeftBlinking = timeInvulnarable;
    }

    /// <summary>
    /// Teleports at once: both current and last state become walking, velocities and any pending
    /// request are cleared, and pushable.lastPosition is moved together with the transform.
    /// </summary>
    public void TriggerRespawn(Vector3 position)
    {
        Debug.Log("UniversalController3D: TriggerRespawn(): " + position + " " + gameObject.layer);
        lastMovementState = MOVEMENTSTATE.WALKING;
        movementState = MOVEMENTSTATE.WALKING;
        pushable.gravityVelocity = Vector3.zero;
        pushable.internalVelocity = Vector3.zero;
        pushable.lastVelocity = Vector3.zero;
        
        triggeredMovement = TRIGGEREDMOVEMENT.NONE; // reset in same frame because used immediately
        transform.position = position;
        pushable.lastPosition = position;
    }

	/// <summary>
	/// The tag decides the zone, and the checks are exclusive, so one collider counts as one zone
	/// type. A ClimbZone with ClimbZoneProperties gets its climb frame computed from its transform
	/// and snapshotted into aClimbZone; the last entered zone becomes current.
	/// </summary>
	void OnTriggerEnter(Collider other)
    {
        if (other.CompareTag("SwimZone"))
        {
            isInSwimZone = true;
        }
        else if (other.CompareTag("SwimJumpZone"))
        {
            isInSwimJumpZone = true;
        }
        else if (other.CompareTag("ClimbZone"))
        {
            climbZoneProps = other.gameObject.GetComponent<ClimbZoneProperties>();
            if (climbZoneProps)
            {
                // For a zone facing +z with up +y, up stays +y and side is the cross of +z and +y,
                // which is -x.
                climbZoneNormal = other.transform.forward;
                climbDirectionUp = pushable.upDirection - Vector3.Dot(pushable.upDirection, climbZoneNormal) * climbZoneNormal;
                climbDirectionUp = climbDirectionUp.normalized;
                climbDirectionSide = Vector3.Cross(climbZoneNormal, climbDirectionUp);
                climbZoneCenter = other.transform.position;
                isInClimbZone = true;
            }
            if (isInClimbZone)
            {
                CClimbZone ccz = new CClimbZone();
                ccz.climbZoneId = other.gameObject.GetInstanceID();
                ccz.climbZoneProps = climbZoneProps;
                ccz.climbZoneNormal = climbZoneNormal;
                ccz.climbDirectionUp = climbDirectionUp;
                ccz.climbDirectionSide = climbDirectionSide;
                ccz.climbZoneCenter = climbZoneCenter;
                aClimbZone.Add(ccz);
            }
        }
        else if (other.CompareTag("DoorZone"))
        {
            // Entering a door zone takes over its transform, time and speed, replacing the
            // previous door's values.
            doorZoneProps = other.gameObject.GetComponent<DoorZoneProperties>();
            if (doorZoneProps)
            {
                isInDoorZone = true;
                doorEntranceTransform = doorZoneProps.transform;
                doorEntranceTime = doorZoneProps.time;
                doorEntranceSpeed = doorZoneProps.speed;
            }
        }
    }

    void OnCollisionEnter(Collision collision)
    {
    }

    /// <summary>
    /// While overlapping, the stop-zone flags are set again on every physics step, so they recover
    /// if another stop zone's exit cleared them.
    /// </summary>
    void OnTriggerStay(Collider other)
    {
        if (other.CompareTag("ClimbUpStopZone"))
        {
            isInClimbUpStopZone = true;
        }
        if (other.CompareTag("ClimbDownStopZone"))
        {
            isInClimbDownStopZone = true;
        }
        if (other.gameObject.CompareTag("ClimbRightStopZone"))
        {
            isInClimbRightStopZone = true;
        }
        if (other.gameObject.CompareTag("ClimbLeftStopZone"))
        {
            isInClimbLeftStopZone = true;
        }        
        if (other.CompareTag("ClimbZone"))
        {
        }
    }

    /// <summary>
    /// Each tag is checked on its own except climb and door; leaving a climb zone removes its
    /// snapshot by instance id and makes the first remaining entry current.
    /// </summary>
    void OnTriggerExit(Collider other)
    {
        if (other.CompareTag("SwimZone"))
        {
            isInSwimZone = false;
        }
        if (other.CompareTag("SwimJumpZone"))
        {
            isInSwimJumpZone = false;
        }
        if (other.CompareTag("ClimbUpStopZone"))
        {
            isInClimbUpStopZone = false;
        }
        if (other.CompareTag("ClimbDownStopZone"))
        {
            isInClimbDownStopZone = false;
        }
        if (other.gameObject.CompareTag("ClimbRightStopZone"))
        {
            isInClimbRightStopZone = false;
        }
        if (other.gameObject.CompareTag("ClimbLeftStopZone"))
        {
            isInClimbLeftStopZone = false;
        }
        if (other.CompareTag("ClimbZone"))
        {
            for (int i = 0; i < aClimbZone.Count; i++)
            {
                CClimbZone cz = (CClimbZone)aClimbZone[i];
                if (cz.climbZoneId == other.gameObject.GetInstanceID())
                {
                    aClimbZone.RemoveAt(i);
                    if (aClimbZone.Count < 1)
                    {
                        isInClimbZone = false;
                    }
                    else
                    {
                        CClimbZone ccz = (CClimbZone)aClimbZone[0];
                        climbZoneProps = ccz.climbZoneProps;
                        climbZoneNormal = ccz.climbZoneNormal;
                        climbDirectionUp = ccz.climbDirectionUp;
                        climbDirectionSide = ccz.climbDirectionSide;
                        climbZoneCenter = ccz.climbZoneCenter;
                    }


                    break;
                }
            }
        }
        else if (other.CompareTag("DoorZone"))
        {
            isInDoorZone = false;
        }
    }

    /// <summary>
    /// Marks every gathered input as ignored and forgets them; with none left, prGetUserInputDebug
    /// falls back to the default Unity axes until ReinitControllerInputs runs.
    /// </summary>
    public bool DestroyControllerInputs() // disables all UniversalControllerInput3D components that were found on the same game object
    {
        // avoid using defunct references on component
        for (int i = 0; i < numControllerInputs; i++)
        {
            aControllerInputs[i].doIgnore = true;
        }
        numControllerInputs = 0;
        return true;
    }

    public bool ReinitControllerInputs() // collects all UniversalControllerInput3D components on the same game object
    {
        aControllerInputs = this.GetComponents<UniversalControllerInput3D>();
        numControllerInputs = aControllerInputs.Length;
        return true;
    }

    /// <summary>
    /// Zeroes axes and buttons so later sources can be summed and OR-ed in.
    /// </summary>
    bool prResetInputs()
    {
        horizontal = 0;
        vertical = 0;
        isButtonDownRun = false;
        isButtonRun = false;
        isButtonDownJump = false;
        isButtonJump = false;
        isButtonDownCrouch = false;
        isButtonCrouch = false;
        isButtonDownAction = false;
        isButtonAction = false;
        return true;
    }

    /// <summary>
    /// Combines every non-ignored UniversalControllerInput3D (analog axes or key pairs) with
    /// InputManager touch input by summing axes and OR-ing buttons, then clamps: left and right
    /// keys together cancel to 0, and stick 0.8 plus touch 1 clamps to 1. Any touch movement also
    /// forces run.
    /// </summary>
    bool prGetUserInputDebug()
    {
        if (numControllerInputs == 0) // no controller inputs attached use the standard axes
        {
            return prGetUserInputDefault();
        }

        prResetInputs();

        for (int i = 0; i < numControllerInputs; i++)
        {
            if (aControllerInputs[i].doIgnore)
            {
                continue;
            }
            if (aControllerInputs[i].doUseAnalogAxis)
            {
                horizontal += aControllerInputs[i].GetAxisHorizontal_1();
                vertical += aControllerInputs[i].GetAxisVertical_1();
            }
            else
            {
                horizontal += (Input.GetKey(aControllerInputs[i].keyLeft) ? -1 : 0) + 
                              (Input.GetKey(aControllerInputs[i].keyRight) ? 1 : 0);
                vertical += (Input.GetKey(aControllerInputs[i].keyUp) ? 1 : 0) + 
                            (Input.GetKey(aControllerInputs[i].keyDown) ? -1 : 0);
            }
            isButtonDownRun |= Input.GetKeyDown(aControllerInputs[i].keyRun);
            isButtonRun |= Input.GetKey(aControllerInputs[i].keyRun);
            isButtonDownJump |= Input.GetKeyDown(aControllerInputs[i].keyJump);
            isButtonJump |= Input.GetKey(aControllerInputs[i].keyJump);
            isButtonDownCrouch |= Input.GetKeyDown(aControllerInputs[i].keyCrouch);
            isButtonCrouch |= Input.GetKey(aControllerInputs[i].keyCrouch);
            isButtonDownAction |= Input.GetKeyDown(aControllerInputs[i].keyAction);
            isButtonAction |= Input.GetKey(aControllerInputs[i].keyAction);
        }

        if (InputManager.instance)
        {
            isButtonJump |= InputManager.instance.touchInputJump;
            isButtonDownJump |= InputManager.instance.touchInputDownJump;
            isButtonCrouch |= InputManager.instance.touchInputCrouch;
            isButtonDownCrouch |= InputManager.instance.touchInputDownCrouch;
            horizontal += (InputManager.instance.touchInputLeft ? -1 : 0) + (InputManager.instance.touchInputRight ? 1 : 0);
            vertical += (InputManager.instance.touchInputDown ? -1 : 0) + (InputManager.instance.touchInputUp ? 1 : 0);
            horizontal += InputManager.instance.touchInputHorizontal;
            vertical += InputManager.instance.touchInputVertical;
            if (InputManager.instance.touchInputLeft || InputManager.instance.touchInputRight || 
                    InputManager.instance.touchInputDown|| InputManager.instance.touchInputUp || 
                    InputManager.instance.touchInputHorizontal!=0 || InputManager.instance.touchInputVertical!=0)
            {
                isButtonDownRun = true;
                isButtonRun = true;
            }
        }

        horizontal = Mathf.Clamp(horizontal, -1, 1);
        vertical = Mathf.Clamp(vertical, -1, 1);

        return true;
    }

    /// <summary>
    /// Reads the player slot inputIndex from InputDeviceManager when it exists, otherwise falls
    /// back to the per-object inputs; touch input is merged and clamped the same way as there.
    /// </summary>
    bool prGetUserInput()
    {
        if (!InputDeviceManager.instance)
        {
            return prGetUserInputDebug();
        }

        prResetInputs();

        horizontal = InputDeviceManager.instance.GetAxisPlayer("horizontal", inputIndex);
        vertical = InputDeviceManager.instance.GetAxisPlayer("vertical", inputIndex);
        isButtonDownJump = InputDeviceManager.instance.GetButtonDownPlayer("jump", inputIndex);
        isButtonJump = InputDeviceManager.instance.GetButtonPlayer("jump", inputIndex);
        isButtonDownCrouch = InputDeviceManager.instance.GetButtonDownPlayer("crouch", inputIndex);
        isButtonCrouch = InputDeviceManager.instance.GetButtonPlayer("crouch", inputIndex);        
        isButtonDownRun = InputDeviceManager.instance.GetButtonDownPlayer("run", inputIndex);
        isButtonRun = InputDeviceManager.instance.GetButtonPlayer("run", inputIndex);
        isButtonDownAction = InputDeviceManager.instance.GetButtonDownPlayer("action", inputIndex);
        isButtonAction = InputDeviceManager.instance.GetButtonPlayer("action", inputIndex);

        if (InputManager.instance)
        {
            isButtonJump |= InputManager.instance.touchInputJump;
            isButtonDownJump |= InputManager.instance.touchInputDownJump;
            isButtonCrouch |= InputManager.instance.touchInputCrouch;
            isButtonDownCrouch |= InputManager.instance.touchInputDownCrouch;
            horizontal += (InputManager.instance.touchInputLeft ? -1 : 0) + 
                          (InputManager.instance.touchInputRight ? 1 : 0);
            vertical += (InputManager.instance.touchInputDown ? -1 : 0) + 
                          (InputManager.instance.touchInputUp ? 1 : 0);
            horizontal += InputManager.instance.touchInputHorizontal;
            vertical += InputManager.instance.touchInputVertical;
            if (InputManager.instance.touchInputLeft || InputManager.instance.touchInputRight ||
                    InputManager.instance.touchInputDown|| InputManager.instance.touchInputUp ||
                    InputManager.instance.touchInputHorizontal!=0 || InputManager.instance.touchInputVertical!=0)
            {
                isButtonDownRun = true;
                isButtonRun = true;
            }
        }

        horizontal = Mathf.Clamp(horizontal, -1, 1);
        vertical = Mathf.Clamp(vertical, -1, 1);

        return true;
    }

    /// <summary>
    /// Player-one Unity axes and buttons, used when there is neither an InputDeviceManager nor any
    /// gathered input component; no touch merge or clamp is applied.
    /// </summary>
    bool prGetUserInputDefault()
    {
        horizontal = Input.GetAxisRaw("Horizontal_P1");
        vertical = Input.GetAxisRaw("Vertical_P1");
        isButtonDownRun = Input.GetButtonDown("Run_P1");
        isButtonRun = Input.GetButton("Run_P1");
        isButtonDownJump = Input.GetButtonDown("Jump_P1");
        isButtonJump = Input.GetButton("Jump_P1");
        isButtonDownCrouch = Input.GetButtonDown("Crouch_P1");
        isButtonCrouch = Input.GetButton("Crouch_P1");
        isButtonDownAction = Input.GetButtonDown("Action_P1");
        isButtonAction = Input.GetButton("Action_P1");
        return true;
    }


    /// <summary>
    /// Standing on a collider tagged Player bounces at full jumpingSpeed along the ground normal on
    /// every frame the contact lasts, after the handler has run; movementState is left unchanged.
    /// </summary>
    bool prApplySpecialMovements()
    {
        // bounce off when standing on top of another player
        if (isReallyGrounded && pushable.hitColliderGround && pushable.hitColliderGround.gameObject.CompareTag("Player"))
        {
            prInitiateJump(jumpingSpeed, true);
        }

        return true;
    }


    /// <summary>
    /// Applies the pending request after the handler: JUMPING starts a normal jump; DYING launches
    /// up and backward at twice jumpingSpeed, switches to NONE and disables Pushable's colliders;
    /// FREEZING switches to NONE and disables Pushable. The request is cleared in the same call.
    /// </summary>
    bool prApplyTriggeredMovements()
    {
        lastTriggeredMovement = triggeredMovement;

        if (triggeredMovement == TRIGGEREDMOVEMENT.JUMPING)
        {
            prInitiateJump(jumpingSpeed, false);
        }
        if (triggeredMovement == TRIGGEREDMOVEMENT.DYING)
        {
            pushable.gravityVelocity = 2 * jumpingSpeed * (pushable.upDirection - pushable.forwardDirection);
            movementState = MOVEMENTSTATE.NONE;
            animationState = ANIMATIONSTATE.CROUCHING;

            if (pushable.capsuleCollider)
                pushable.capsuleCollider.enabled = false;
            if (pushable.boxCollider)
                pushable.boxCollider.enabled = false;
            if (pushable.sphereCollider)
                pushable.sphereCollider.enabled = false;
        }
        else if (triggeredMovement == TRIGGEREDMOVEMENT.FREEZING)
        {
            movementState = MOVEMENTSTATE.NONE;
            pushable.enabled = false;
        }
        
        triggeredMovement = TRIGGEREDMOVEMENT.NONE; // reset in same frame because used immediately
        return true;
    }

    /// <summary>
    /// Shrinks the capsule toward heightCrouching at 12 units/s while stamping, sliding or
    /// crouching and grows it back at 10, then lifts the child Animation object by half the height
    /// lost: standing 5 and current 3 lifts it by 1.
    /// </summary>
    bool prAdaptCharacterSize()
    {
        if (heightCrouching == heightStanding)
        {
            return true;
        }
        bool bSizeDown = movementState == MOVEMENTSTATE.STAMPING || movementState == MOVEMENTSTATE.SLIDING || isCrouching;
        Animation ani = GetComponentInChildren<Animation>();
        if (bSizeDown)
        {
            const float growthSpeedInPerSec = 12; // speed of size changing
            capsuleCollider.height = Mathf.MoveTowards(capsuleCollider.height, heightCrouching, growthSpeedInPerSec * Time.deltaTime);
        }
        else
        {
            const float growthSpeedInPerSec = 10; // speed of size changing
            capsuleCollider.height = Mathf.MoveTowards(capsuleCollider.height, heightStanding, growthSpeedInPerSec * Time.deltaTime);
        }
        float scaleDown = (heightStanding - capsuleCollider.height) / 2;
        ani.gameObject.transform.position = transform.position + pushable.upDirection * scaleDown;
        return true;
    }

    /// <summary>
    /// Turns raw input into inputDirection, inputMagnitude and the normalized vectors every handler
    /// reads. Forced input bypasses deadzone, camera mapping and restriction and applies the run
    /// and crouch overrides; otherwise the overrides are reset and the stick passes through the
    /// deadzone and world mapping.
    /// </summary>
    bool prPreprocessInput()
    {
        if (inputEnabled)
        {
            prGetUserInput();
        }
        else
        {
            prResetInputs();
        }
        if (timeLeftForcedInputDirection > 0)
        {
            inputDirection = forcedInputDirection;
            inputDirectionOriginal = inputDirection;
            if (triggerButtonRun == TRIGGER_BUTTON.TRUE)
            {
                isButtonRun = true;
            }
            else if (triggerButtonRun == TRIGGER_BUTTON.FALSE)
            {
                isButtonRun = false;
            }
            if (triggerButtonCrouch == TRIGGER_BUTTON.TRUE)
            {
                isButtonCrouch = true;
            }
            else if (triggerButtonCrouch == TRIGGER_BUTTON.FALSE)
            {
                isButtonCrouch = false;
            }
        }
        else
        {
            triggerButtonRun = TRIGGER_BUTTON.UNDEFINED;
            triggerButtonCrouch = TRIGGER_BUTTON.UNDEFINED;
            prApplyDeadZoneToInput();
            prCalcInputDirection();
        }

        inputMagnitude = inputDirection.magnitude;
        inputDirectionNormalized = inputDirection.normalized;
        inputDirectionOriginalNormalized = inputDirectionOriginal.normalized;
        
        return true;
    }

    /// <summary>
    /// Inside ±deadzone becomes 0; beyond it values are shifted and stretched so the zone edge maps
    /// to 0 and full tilt to 1.
    /// </summary>
    void prApplyDeadZoneToInput()
    {
        if (horizontal > horizontalDeadZone)
        {
            horizontal = (horizontal - horizontalDeadZone) / (1 - horizontalDeadZone);
        }
        else if (horizontal < -horizontalDeadZone)
        {
            horizontal = (horizontal + horizontalDeadZone) / (1 - horizontalDeadZone);
        }
        else
        {
            horizontal = 0;
        }

        if (vertical > verticalDeadZone)
        {
            vertical = (vertical - verticalDeadZone) / (1 - verticalDeadZone);
        }
        else if (vertical < -verticalDeadZone)
        {
            vertical = (vertical + verticalDeadZone) / (1 - verticalDeadZone);
        }
        else
        {
            vertical = 0;
        }
    }

    void prCalcInputDirection() // transform input move directions to real move directions
    {
        if (horizontal == 0 && vertical == 0)
        {
            inputDirection = Vector3.zero;
        }
        else if (movementInputMode == MOVEMENT_INPUTMODE.RELATIVE_TO_CAMERA)
        {
            // Camera axes are flattened onto the plane perpendicular to upDirection, and vertical
            // input uses camera up plus forward, signed by whether camera up leans with gravity
            // up. For a camera looking straight down, flattened forward is zero and camera up
            // alone gives the vertical direction.
            if (cameraTransform)
            {
                float dotRight = Vector3.Dot(cameraTransform.right, pushable.upDirection);
                float dotUp = Vector3.Dot(cameraTransform.up, pushable.upDirection);
                float dotForward = Vector3.Dot(cameraTransform.forward, pushable.upDirection);
                Vector3 cameraRight = cameraTransform.right - dotRight * pushable.upDirection;
                Vector3 cameraUp =    cameraTransform.up - dotUp * pushable.upDirection;
                Vector3 cameraForward = cameraTransform.forward - dotForward * pushable.upDirection;
                Vector3 inputRight = horizontal * cameraRight.normalized;
                Vector3 inputUp = vertical * (cameraUp + Mathf.Sign(dotUp) * cameraForward).normalized;
                inputDirection = inputRight + inputUp;
            }
        }
        else if (movementInputMode == MOVEMENT_INPUTMODE.RELATIVE_TO_CHARACTER)
        {
            inputDirection = transform.forward * vertical + transform.right * horizontal;
        }
        else
        {
            inputDirection = absoluteVertical * vertical + absoluteHorizontal * horizontal;
        }
        // Small components are cut per world axis after mapping, so a diagonal can lose its minor
        // axis.
        if (Mathf.Abs(inputDirection.x) < minInputDirectionComponent)
        {
            inputDirection.x = 0;
        }
        if (Mathf.Abs(inputDirection.y) < minInputDirectionComponent)
        {
            inputDirection.y = 0;
        }
        if (Mathf.Abs(inputDirection.z) < minInputDirectionComponent)
        {
            inputDirection.z = 0;
        }
        // The unrestricted copy is taken before restriction and normalization, keeping the raw
        // intent for door, climb and facing checks.
        inputDirectionOriginal = inputDirection;
        if (restrictMovement && forbiddenMovement != Vector3.zero)
        {
            inputDirection -= Vector3.Dot(inputDirection, forbiddenMovement.normalized) * forbiddenMovement.normalized;
        }
        // Restriction is applied before normalization, so input along forbiddenMovement leaves
        // only its allowed part, which keeps its reduced length.
        if (!analogInput || inputDirection.magnitude > 1)
        {
            inputDirection = inputDirection.normalized;
        }
    }


}
