/*
 * Holds per-surface movement tuning: sliding angles and multipliers for speed, acceleration,
 * braking, jumping and direction change. The static defaults differ from the instance defaults
 * only in the sliding angles, 90 against 55 and 35.
 */
using UnityEngine;

public class GroundProperties : MonoBehaviour {
    public static float defaultGroundAutomaticSlidingAngle = 90.0f;
    public static float defaultGroundManualSlidingAngle = 90.0f;
    public static float defaultGroundSpeedFactor = 1.0f;
    public static float defaultGroundAccelerationFactor = 1.0f;
    public static float defaultGroundBrakingFactor = 1.0f;
    public static float defaultGroundJumpingFactor = 1.0f;
    public static float defaultGroundDirectionChangeFactor = 1.0f;

    public float groundAutomaticSlidingAngle = 55.0f;
    public float groundManualSlidingAngle = 35.0f;
    public float groundSpeedFactor = 1.0f;
    public float groundAccelerationFactor = 1.0f;
    public float groundBrakingFactor = 1.0f;
    public float groundJumpingFactor = 1.0f;
    public float groundDirectionChangeFactor = 1.0f;

    /// <summary>
    /// Copies all seven instance values from source; the shared static defaults are not touched,
    /// and a null source throws.
    /// </summary>
    public void CopyFrom(GroundProperties source) {
        groundAutomaticSlidingAngle = source.groundAutomaticSlidingAngle;
        groundManualSlidingAngle = source.groundManualSlidingAngle;
        groundSpeedFactor = source.groundSpeedFactor;
        groundAccelerationFactor = source.groundAccelerationFactor;
        groundBrakingFactor = source.groundBrakingFactor;
        groundJumpingFactor = source.groundJumpingFactor;
        groundDirectionChangeFactor = source.groundDirectionChangeFactor;
    }
}
