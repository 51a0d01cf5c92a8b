/*
 * Fixed tuning values for car physics, rewards and audio, given as read-only properties. Nested
 * classes hold min/max ranges for braking, suspension height and handling.
 */
using UnityEngine;

#region Constants

public static class Constants

{
    public static int MAX_ENGINE_TORQUE
    {
        get { return 2000; }
    }
    public static int MAX_SPEED
    {
        get { return 400; }
    }
    public static float MAX_ACCELERATION
    {
        // Worked from other constants: 2000 + 2000 * 2.5 gives 7000.
        get { return Constants.MAX_ENGINE_TORQUE + (Constants.MAX_ENGINE_TORQUE * Constants.HANDLING.MAX); }
    }
    public static float CLOSE_OVERTAKE_DISTANCE
    {
        get { return 1.5f; }
    }
    public static float CLOSE_OVERTAKE_REWARD
    {
        get { return 20f; }
    }
    public static float DISTANCE_REWARD
    {
        get { return 0.25f; }
    }
    public static float REBIRTH_TIME_REWARD
    {
        get { return 5f; }
    }
    public static float REBIRTH_TIME
    {
        get { return 5f; }
    }
    public static float MAX_MUSIC_VOLUME
    {
        get { return 0.4f; }
    }

    public static class BRAKE_FORCE
    {
        public static int MAX
        {
            get { return 4000; }
        }
        public static int MIN
        {
            get { return 300; }
        }
    }

    /// <summary>
    /// The suspension setters in Wheels do not clamp their input, so any limit from this range must
    /// be applied by whoever calls them.
    /// </summary>
    public static class SUSPENSION_HEIGHT
    {
        public static float MAX
        {
            get { return 0.2f; }
        }
        public static float MIN
        {
            get { return 0.05f; }
        }
    }

    public static class HANDLING
    {
        public static float MIN
        {
            get { return 0.8f; }
        }

        /// <summary>
        /// MAX_ACCELERATION also reads this value, so changing it changes that result as well.
        /// </summary>
        public static float MAX
        {
            get { return 2.5f; }
        }
    }
}
#endregion
