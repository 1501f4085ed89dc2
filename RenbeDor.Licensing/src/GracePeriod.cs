using System;

namespace RenbeDor.Licensing
{
    /// <summary>
    /// A 28-day window, counted from the first check, during which login is not enforced.
    /// </summary>
    public class GracePeriod : IGracePeriod
    {
        private const string RegistryPath = @"HKEY_CURRENT_USER\SOFTWARE\ZalriLio\RenbeDor";
        private const string RegistryKey = "GracePeriodStart";

        public const int Length = 28;

        private readonly IRegistry _registry;
        private readonly IClock _clock;

        public GracePeriod(IRegistry registry, IClock clock)
        {
            _registry = registry;
            _clock = clock;
        }

        public bool IsOver
        {
            // DetermineDaysRemaining never returns below 0, so 0 means over.
            get { return DetermineDaysRemaining() <= 0; }
        }

        public bool IsApproachingEnd
        {
            // True for 1 to 14 days remaining.
            get { return !IsOver && DetermineDaysRemaining() <= 14; }
        }

        public int DetermineDaysRemaining()
        {
            var now = _clock.Now();

            var startDate = DetermineStartDate(now);
            // Start minus now is negative, and Days truncates toward zero. Started 3.5 days ago:
            // -3 + 28 = 25.
            var daysRemaining = startDate.Subtract(now).Days + Length;

            return daysRemaining <= 0 ? 0 : daysRemaining;
        }

        private DateTime DetermineStartDate(DateTime now)
        {
            DateTime startTime;

            // The first call with no stored value writes now, which starts the period.
            if (_registry.TryReadDateTime(RegistryPath, RegistryKey, out startTime))
            {
                return startTime;
            }

            _registry.Write(RegistryPath, RegistryKey, now);

            return now;
        }

        public void End()
        {
            // MinValue makes the remaining days hugely negative, so they clamp to 0 and the period
            // stays over for good.
            _registry.Write(RegistryPath, RegistryKey, DateTime.MinValue);
        }
    }
}
