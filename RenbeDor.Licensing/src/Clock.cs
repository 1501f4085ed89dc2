using System;

namespace RenbeDor.Licensing
{
    /// <summary>
    /// Returns UTC, so stored start times and comparisons do not depend on the time zone.
    /// </summary>
    public class Clock : IClock
    {
        public DateTime Now()
        {
            return DateTime.UtcNow;
        }
    }
}
