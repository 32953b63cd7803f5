/*
 * Drives a legacy Animation component from the state of the UniversalController3D on the same
 * object, choosing one clip per frame and cross-fading to it. Start caches the controller, the
 * child Animation and the child SkinnedMeshRenderer, disables the component if any of them is
 * missing, sets each clip's base playback speed and begins on the idle clip. LateUpdate runs after
 * every Update of the frame, reads the controller's crouch flag and animationState, scales some
 * clip speeds by measured motion and records the chosen name in currentClip. Several states share
 * one clip name, so a speed written by one state stays on the clip when another state plays it.
 */
using UnityEngine;

[RequireComponent(typeof(UniversalController3D))]
public class UniversalAnimator3D : MonoBehaviour {
	
	/// <summary>
	/// Filled once in Start; the mesh renderer is only checked for presence and never used
	/// afterwards.
	/// </summary>
	UniversalController3D universalController;
	Animation characterAnimation;
	SkinnedMeshRenderer meshRenderer;
	
	/// <summary>
	/// Holds the clip name last passed to CrossFade, rewritten every frame; it stays empty until
	/// Start succeeds.
	/// </summary>
	public string currentClip = string.Empty;
	
	[HideInInspector]
	string clipNameWalking = "Walking";
	float crossFadeTimeWalking = 0.25f;
	float clipSpeedWalking = 0.15f;
	
	string clipNameRunning = "Running";
	float crossFadeTimeRunning = 0.25f;
	float clipSpeedRunning = 0.15f;
	
	string clipNamePushing = "Pushing";
	float crossFadeTimePushing = 0.25f;
	float clipSpeedPushing = 0.15f;

	string clipNameJumping = "Jumping_Forward";
	float crossFadeTimeJumping = 0.15f;
	float clipSpeedJumping = 2f;

	string clipNameIdle = "Idle";
	float crossFadeTimeIdle = 0.25f;
	float clipSpeedIdle = 0.25f;

	string clipNameAiring = "Airing";
	float crossFadeTimeAiring = 0.15f;
	float clipSpeedAiring = 0.25f;

	string clipNameFalling = "Falling";
	float crossFadeTimeFalling = 0.15f;
	float clipSpeedFalling = 0.25f;
	
	string clipNameStampingStart = "Jumping_Forward";
	float crossFadeTimeStampingStart = 0.25f;
	float clipSpeedStampingStart = 1f;
	
	string clipNameStamping = "Sliding";
	float crossFadeTimeStamping = 0.25f;
	float clipSpeedStamping = 1f;
	
	string clipNameStampingFinish = "Sliding";
	float crossFadeTimeStampingFinish = 0.25f;
	float clipSpeedStampingFinish = 1f;
	
	string clipNameClimbing = "Climbing";
	float crossFadeTimeClimbing = 0.15f;
	float clipSpeedClimbing = 0.15f;
	
	string clipNameClimbing90Left = "Climbing_90_Left";
	float crossFadeTimeClimbing90Left = 0.15f;
	float clipSpeedClimbing90Left = 1f;
	
	string clipNameClimbing90Right = "Climbing_90_Right";
	float crossFadeTimeClimbing90Right = 0.15f;
	float clipSpeedClimbing90Right = 1f;
	
	string clipNameBraking = "Breaking_180_Left";
	float crossFadeTimeBraking = 0.15f;
	float clipSpeedBraking = 1f;
	
	string clipNameCrouching = "Sliding";
	float crossFadeTimeCrouching = 0.25f;
	float clipSpeedCrouching = 1f;
	
	string clipNameSliding = "Sliding";
	float crossFadeTimeSliding = 0.25f;
	float clipSpeedSliding = 1f;
	
	/// <summary>
	/// Wall sliding and slipping have no speed fields of their own, so they play at whatever speed
	/// their shared clip already has (1 for the braking clip, 0.25 for idle).
	/// </summary>
	string clipNameWallSlidingRight = "Breaking_180_Left";
	float crossFadeTimeWallSlidingRight = 0.15f;
	
	string clipNameSlipping = "Idle";
	float crossFadeTimeSlipping = 0.25f;
	
	string clipNameSwimming = "Swimming";
	float crossFadeTimeSwimming = 0.25f;
	float clipSpeedSwimming = .5f;
	
	// Use this for initialization
	void Start () {
		
		universalController = GetComponent<UniversalController3D>();
		characterAnimation = GetComponentInChildren<Animation>();
		meshRenderer = GetComponentInChildren<SkinnedMeshRenderer>();
		
		// Disabling here stops LateUpdate from ever running, so the per-frame code can use these
		// references without null checks.
		if (characterAnimation == null || universalController == null || meshRenderer == null)
			this.enabled = false;
		else
		{
			// Each clip name must exist on the Animation: the indexer returns null for an unknown
			// name and setting speed on it throws.
			characterAnimation[clipNameWalking].speed = clipSpeedWalking;
			characterAnimation[clipNameRunning].speed = clipSpeedRunning;
			characterAnimation[clipNamePushing].speed = clipSpeedPushing;
			characterAnimation[clipNameJumping].speed = clipSpeedJumping;
			characterAnimation[clipNameIdle].speed = clipSpeedIdle;
			characterAnimation[clipNameAiring].speed = clipSpeedAiring;
			characterAnimation[clipNameFalling].speed = clipSpeedFalling;
			
			// Jumping_Forward is also the jumping clip, so this overwrites the 2 set above; after
			// Start it plays at 1 until the JUMPING branch sets it again.
			characterAnimation[clipNameStampingStart].speed = clipSpeedStampingStart;
			characterAnimation[clipNameStampingFinish].speed = clipSpeedStampingFinish;
			characterAnimation[clipNameStamping].speed = clipSpeedStamping;
			
			characterAnimation[clipNameBraking].speed = clipSpeedBraking;
			
			characterAnimation[clipNameCrouching].speed = clipSpeedCrouching;
			characterAnimation[clipNameSliding].speed = clipSpeedSliding;
			characterAnimation[clipNameClimbing].speed = clipSpeedClimbing;
			characterAnimation[clipNameClimbing90Left].speed = clipSpeedClimbing90Left;
			characterAnimation[clipNameClimbing90Right].speed = clipSpeedClimbing90Right;
			
			characterAnimation[clipNameSwimming].speed = clipSpeedSwimming;
			
			// Uses the default fade length, as no time is given.
			characterAnimation.CrossFade(clipNameIdle);
			currentClip = clipNameIdle;
		}
			
	}
	
	// Update is called once per frame
	void LateUpdate () {
		// Shared by the walking, running and pushing branches to make stride speed follow actual
		// movement.
		float runSpeed = universalController.pushable.lastInternalVelocity.magnitude;
		// Only upward gravity velocity counts, since Max clamps a downward dot product to 0; e.g.
		// a dot of 5 and runSpeed 2 give 0.2*5 + 0.1*2 = 1.2.
		float swimSpeed = 0.2f * Mathf.Max(0f, Vector3.Dot(universalController.pushable.gravityVelocity, universalController.pushable.upDirection)) + 0.1f * runSpeed;
		// Absolute value so climbing down plays the clip forward at the same rate as climbing up.
		float climbSpeed = Mathf.Abs(universalController.lastClimbingSpeed );
		
		bool isCrouching = universalController.isCrouching;
		
		// The crouch flag is tested first, so it overrides every other animation state.
		if (isCrouching || universalController.animationState == UniversalController3D.ANIMATIONSTATE.CROUCHING)
		{
			characterAnimation.CrossFade(clipNameCrouching, crossFadeTimeCrouching);
			currentClip = clipNameCrouching;
		}
		else if (universalController.animationState == UniversalController3D.ANIMATIONSTATE.SWIMMING)
		{
			// Base 0.5 times swimSpeed; with swimSpeed 1.2 the clip plays at 0.6, and with no
			// motion at all it freezes at speed 0.
			characterAnimation[clipNameSwimming].speed = clipSpeedSwimming * swimSpeed;
			characterAnimation.CrossFade(clipNameSwimming, crossFadeTimeSwimming);
			currentClip = clipNameSwimming;
		}
		else if (universalController.animationState == UniversalController3D.ANIMATIONSTATE.WALLSLIDING)
		{
			// Reuses the braking clip, at the speed Start gave it.
			characterAnimation.CrossFade(clipNameWallSlidingRight, crossFadeTimeWallSlidingRight);
			currentClip = clipNameWallSlidingRight;
		}
		else if (universalController.animationState == UniversalController3D.ANIMATIONSTATE.CLIMBING)
		{
			// A lastClimbingSpeed of 0 gives speed 0, so the climb pose holds still while the
			// character does not move.
			characterAnimation[clipNameClimbing].speed = clipSpeedClimbing * climbSpeed;
			characterAnimation.CrossFade(clipNameClimbing, crossFadeTimeClimbing);
			currentClip = clipNameClimbing;
		}
		else if (universalController.animationState == UniversalController3D.ANIMATIONSTATE.CLIMBING_LEAN_RIGHT)
		{
			// Set every frame, though nothing else changes this clip's speed.
			characterAnimation[clipNameClimbing90Right].speed = clipSpeedClimbing90Right;
			characterAnimation.CrossFade(clipNameClimbing90Right, crossFadeTimeClimbing90Right);
			currentClip = clipNameClimbing90Right;
		}
		else if (universalController.animationState == UniversalController3D.ANIMATIONSTATE.CLIMBING_LEAN_LEFT)
		{
			characterAnimation[clipNameClimbing90Left].speed = clipSpeedClimbing90Left;
			characterAnimation.CrossFade(clipNameClimbing90Left, crossFadeTimeClimbing90Left);
			currentClip = clipNameClimbing90Left;
		}
		else if (universalController.animationState == UniversalController3D.ANIMATIONSTATE.STANDING)
		{
			characterAnimation.CrossFade(clipNameIdle, crossFadeTimeIdle);
			currentClip = clipNameIdle;
		}
		else if (universalController.animationState == UniversalController3D.ANIMATIONSTATE.JUMPING)
		{
			// Restores 2 here because STAMPING_START plays the same clip at 1.
			characterAnimation[clipNameJumping].speed = clipSpeedJumping;
			characterAnimation.CrossFade(clipNameJumping, crossFadeTimeJumping);
			currentClip = clipNameJumping;
		}
		else if (universalController.animationState == UniversalController3D.ANIMATIONSTATE.SLIDING)
		{
			// Sliding, crouching, stamping and stamping finish all share this clip at speed 1, so
			// switching among them needs no speed reset.
			characterAnimation.CrossFade(clipNameSliding, crossFadeTimeSliding);
			currentClip = clipNameSliding;
		}
		else if (universalController.animationState == UniversalController3D.ANIMATIONSTATE.SLIPPING)
		{
			characterAnimation.CrossFade(clipNameSlipping, crossFadeTimeSlipping);
			currentClip = clipNameSlipping;
		}
		else if (universalController.animationState == UniversalController3D.ANIMATIONSTATE.BRAKING)
		{
			characterAnimation.CrossFade(clipNameBraking, crossFadeTimeBraking);
			currentClip = clipNameBraking;
		}
		else if (universalController.animationState == UniversalController3D.ANIMATIONSTATE.RUNNING)
		{
			// E.g. runSpeed 4 gives 0.15*4 = 0.6; standing still in this state freezes the clip.
			characterAnimation[clipNameRunning].speed = clipSpeedRunning * runSpeed;
			characterAnimation.CrossFade(clipNameRunning, crossFadeTimeRunning);
			currentClip = clipNameRunning;
		}
		else if (universalController.animationState == UniversalController3D.ANIMATIONSTATE.WALKING)
		{
			// Same scaling as running, so both clips keep pace with the same velocity.
			characterAnimation[clipNameWalking].speed = clipSpeedWalking * runSpeed;
			characterAnimation.CrossFade(clipNameWalking, crossFadeTimeWalking);
			currentClip = clipNameWalking;
		}
		else if (universalController.animationState == UniversalController3D.ANIMATIONSTATE.PUSHING)
		{
			// Pushing follows velocity too, so a blocked push with no movement stops the clip.
			characterAnimation[clipNamePushing].speed = clipSpeedPushing * runSpeed;
			characterAnimation.CrossFade(clipNamePushing, crossFadeTimePushing);
			currentClip = clipNamePushing;
		}
		else if (universalController.animationState == UniversalController3D.ANIMATIONSTATE.STAMPING_FINISH)
		{
			characterAnimation.CrossFade(clipNameStampingFinish, crossFadeTimeStampingFinish);
			currentClip = clipNameStampingFinish;
		}
		else if (universalController.animationState == UniversalController3D.ANIMATIONSTATE.STAMPING_START)
		{
			// Undoes the jumping speed of 2 left on this shared clip.
			characterAnimation[clipNameStampingStart].speed = clipSpeedStampingStart;
			characterAnimation.CrossFade(clipNameStampingStart, crossFadeTimeStampingStart);
			currentClip = clipNameStampingStart;
		}
		else if (universalController.animationState == UniversalController3D.ANIMATIONSTATE.STAMPING)
		{
			// No speed is set; the shared sliding clip keeps its speed of 1.
			characterAnimation.CrossFade(clipNameStamping, crossFadeTimeStamping);
			currentClip = clipNameStamping;
		}        
		else if (universalController.animationState == UniversalController3D.ANIMATIONSTATE.AIRING)
        {
            // Airing and falling keep the speed of 0.25 set in Start, as nothing else in this
            // component changes these clips.
            characterAnimation.CrossFade(clipNameAiring, crossFadeTimeAiring);
            currentClip = clipNameAiring;
        }
		else if (universalController.animationState == UniversalController3D.ANIMATIONSTATE.FALLING)
        {
            characterAnimation.CrossFade(clipNameFalling, crossFadeTimeFalling);
            currentClip = clipNameFalling;
        }
        else 
        {
            // Any state not matched above, including ones added to the enum later, falls back to
            // idle.
            characterAnimation.CrossFade(clipNameIdle, crossFadeTimeIdle);
            currentClip = clipNameIdle;
        }
	}
}
