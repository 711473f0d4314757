using System;

namespace WelbeVel.TimeTools
{
    /// <summary>
    /// The time daily content is timed by. It never goes back during a session, so turning the
    /// device clock back does not repeat a day.
    /// </summary>
    public static class ProtectedTime
    {
        private static DateTime _lastTime = DateTime.MinValue;

        /// <summary>When set, the UTC time served instead of the device clock (a trusted time source or a test's).</summary>
        public static DateTime? CurrentUTCTime;

        public static DateTime GetUTCTime()
        {
            if (CurrentUTCTime.HasValue)
                return CurrentUTCTime.Value;

            DateTime now = DateTime.UtcNow;
            if (now < _lastTime)
                return _lastTime;

            _lastTime = now;
            return now;
        }
    }
}
