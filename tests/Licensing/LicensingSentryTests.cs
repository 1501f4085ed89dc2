/*
 * Drives LicensingSentry through fakes of the trial, licensor, usage session and grace period. It
 * checks the access rule, the pro-feature and trial-advertising checks, and the rosette flag
 * recomputed when the licensor raises LicenceChanged. The fake licence reads activation and
 * features from its licensor. Adding to the licensor's Features list and raising the event
 * therefore changes what the same sentry sees.
 */
using System;
using System.Collections.Generic;
using RenbeDor.Analytics;
using RenbeDor.Licensing;
using Xunit;

namespace RenbeDor.Tests.Licensing
{
    public class LicensingSentryTests
    {
        // Usage reporting must be on; then the grace period, a running trial or an activated
        // licence each grant access on its own.
        [Theory]
        [InlineData(null, false, false, true, false)]
        [InlineData(true, false, false, false, true)]
        [InlineData(true, true, true, false, true)]
        [InlineData(true, true, false, true, true)]
        [InlineData(true, true, false, false, false)]
        public void GrantsAccessOverItsRule(bool? purEnabled, bool graceOver, bool trial, bool activated, bool granted)
        {
            // Row by row: a null reporting flag refuses access even with an activated licence, and
            // a running grace period grants access alone. Once the grace period is over, a running
            // trial or an activated licence each grants access, and with neither, access is
            // refused.
            var sentry = new LicensingSentry(new FakeTrial(trial), new FakeLicensor(activated), new FakeSession(purEnabled), new FakeGracePeriod(graceOver));

            Assert.Equal(granted, sentry.GrantsAccess());
        }

        // Pro features need a running trial or the "standard" feature; rosettes show only inside
        // VS Enterprise (never here) and are recomputed on each licence change.
        [Fact]
        public void TrialOrStandardUnlocksProAndRosettesFollowLicenceChanges()
        {
            var licensor = new FakeLicensor(true);
            // The grace period is over but the trial is running, so pro features are allowed
            // before any feature has been added.
            Assert.True(new LicensingSentry(new FakeTrial(true), licensor, new FakeSession(true), new FakeGracePeriod(true)).CanUseProFeatures());
            var sentry = new LicensingSentry(new FakeTrial(false), licensor, new FakeSession(true), new FakeGracePeriod(true));
            Assert.False(sentry.CanUseProFeatures());
            Assert.False(sentry.CanAdvertiseTrial());

            licensor.Features.Add("standard");
            licensor.Features.Add("AdvertiseRenbeDorTrial");
            var changes = 0;
            // The handler is attached before the event is raised, so one licence change must
            // produce exactly one change notification.
            sentry.ShouldShowRosettes.PropertyChanged += (_, __) => changes++;
            licensor.RaiseLicenceChanged();

            Assert.True(sentry.CanUseProFeatures());
            Assert.True(sentry.CanAdvertiseTrial());
            Assert.Equal(1, changes);
            Assert.False(sentry.ShouldShowRosettes.Value);
        }

        private class FakeTrial : Trial
        {
            private readonly bool _inProgress;
            public FakeTrial(bool inProgress) { _inProgress = inProgress; }
            /// <summary>
            /// Trial requires the event, but these fakes never raise it; only licence changes are
            /// driven here.
            /// </summary>
            public override event EventHandler TrialChanged;
            public override bool InProgress => _inProgress;
            public override string Message => "";
        }

        private class FakeLicence : PerpetualLicence
        {
            private readonly FakeLicensor _licensor;
            public FakeLicence(FakeLicensor licensor) { _licensor = licensor; }
            public override bool IsActivated => _licensor.Activated;
            /// <summary>
            /// Reads the licensor's live list, so features added after the licence was issued still
            /// count.
            /// </summary>
            public override bool HasFeature(string featureName) => _licensor.Features.Contains(featureName);
            public override string SerialNumber => "";
        }

        private class FakeLicensor : ILicensor
        {
            public readonly bool Activated;
            public readonly List<string> Features = new List<string>();
            public FakeLicensor(bool activated) { Activated = activated; }
            public event EventHandler LicenceChanged;
            public void RaiseLicenceChanged() => LicenceChanged?.Invoke(this, EventArgs.Empty);
            public void ManageLicence() { }
            public void RefreshLicensing() { }
            /// <summary>
            /// Every issued licence wraps the same licensor and so reflects its current state.
            /// </summary>
            public PerpetualLicence IssueLicence() => new FakeLicence(this);
        }

        private class FakeSession : IAnalyticsUsageSession
        {
            public FakeSession(bool? purEnabled) { IsPurEnabled = purEnabled; }
            public bool? IsPurEnabled { get; }
            public void ReportProductUsage(string eventType) { }
            public void ReportFeatureUsage(string eventType, object payload) { }
            public void ReportLicenceInfomation(IDictionary<string, object> identifiableLicenceInformation, IDictionary<string, object> nonIdentifiableLicenceInformation) { }
            public void Dispose() { }
        }

        private class FakeGracePeriod : IGracePeriod
        {
            public FakeGracePeriod(bool isOver) { IsOver = isOver; }
            public bool IsOver { get; }
            public bool IsApproachingEnd => false;
            /// <summary>
            /// Reports zero days once over and the full GracePeriod.Length otherwise.
            /// </summary>
            public int DetermineDaysRemaining() => IsOver ? 0 : GracePeriod.Length;
            public void End() { }
        }
    }
}
