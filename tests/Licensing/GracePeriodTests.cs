/*
 * Runs GracePeriod against the real current-user registry key with a controllable clock. It checks
 * that the first call records the start as ticks and that days remaining count down from 28. It
 * also checks that End keeps the period over after the clock is set back. Any existing value is
 * saved first and restored or deleted afterwards.
 */
using System;
using Microsoft.Win32;
using RenbeDor.Licensing;
using Xunit;

namespace RenbeDor.Tests.Licensing
{
    /// <summary>
    /// Tests in the same xUnit collection run one at a time, so nothing else touching this key runs
    /// alongside.
    /// </summary>
    [Collection("Registry")]
    public class GracePeriodTests
    {
        private const string KeyPath = @"SOFTWARE\ZalriLio\RenbeDor";
        private const string ValueName = "GracePeriodStart";

        // The first check stores its start in HKCU; 28 days later the period is over, and End
        // keeps it over even when the clock goes back.
        [Fact]
        public void GracePeriodIsStoredInTheRegistryAndEnds()
        {
            var saved = Microsoft.Win32.Registry.CurrentUser.OpenSubKey(KeyPath)?.GetValue(ValueName);
            try
            {
                Microsoft.Win32.Registry.CurrentUser.OpenSubKey(KeyPath, true)?.DeleteValue(ValueName, false);
                var start = new DateTime(2026, 3, 1, 12, 0, 0, DateTimeKind.Utc);
                var clock = new FakeClock { Time = start };
                var gracePeriod = new GracePeriod(new RenbeDor.Licensing.Registry(), clock);

                Assert.Equal(28, gracePeriod.DetermineDaysRemaining());
                Assert.Equal(start.Ticks, Microsoft.Win32.Registry.CurrentUser.OpenSubKey(KeyPath).GetValue(ValueName));

                clock.Time = start.AddDays(3.5);
                // 3.5 days in gives 25, not 24, so a partly used day still counts as remaining. A
                // fresh instance is used, so the start must be read back from the registry.
                Assert.Equal(25, new GracePeriod(new RenbeDor.Licensing.Registry(), clock).DetermineDaysRemaining());
                clock.Time = start.AddDays(20);
                Assert.True(gracePeriod.IsApproachingEnd);
                clock.Time = start.AddDays(28);
                Assert.True(gracePeriod.IsOver);

                clock.Time = start;
                Assert.False(gracePeriod.IsOver);
                gracePeriod.End();
                Assert.True(gracePeriod.IsOver);
            }
            finally
            {
                // CreateSubKey opens the key or creates it, so restoring works even if the key was
                // missing. QWord matches the long tick count that was stored.
                var key = Microsoft.Win32.Registry.CurrentUser.CreateSubKey(KeyPath);
                if (saved == null)
                    key.DeleteValue(ValueName, false);
                else
                    key.SetValue(ValueName, saved, RegistryValueKind.QWord);
            }
        }

        private class FakeClock : IClock
        {
            public DateTime Time;
            public DateTime Now() => Time;
        }
    }
}
