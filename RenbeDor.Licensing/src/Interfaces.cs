using System;

namespace RenbeDor.Licensing
{
    /// <summary>
    /// Questions the UI asks to decide which licensing prompt to show.
    /// </summary>
    public interface IAdmitter
    {
        bool SwitchToProNeeded();
        bool TrialExpired();
        bool IsRgcInstallRequired();
        bool IsLoginRequired();
        bool IsLoggedIn();
    }

    /// <summary>
    /// Implemented by LicensingSentry for real checks and by OpenSentry for unrestricted use.
    /// </summary>
    public interface ISentry
    {
        Changeable<bool> ShouldShowRosettes { get; }
        bool GrantsAccess();
        bool CanUseProFeatures();
        bool CanAdvertiseTrial();
    }

    /// <summary>
    /// Other types call IssueLicence on every check and react to LicenceChanged.
    /// </summary>
    public interface ILicensor
    {
        void ManageLicence();
        void RefreshLicensing();
        PerpetualLicence IssueLicence();
        event EventHandler LicenceChanged;
    }

    /// <summary>
    /// Lets GracePeriod be exercised without touching the real registry.
    /// </summary>
    public interface IRegistry
    {
        void Write(string path, string key, DateTime dateTime);
        void Write(string path, string key, bool value);
        bool TryReadDateTime(string registryPath, string registryKey, out DateTime dateTime);
        bool TryReadBoolean(string registryPath, string registryKey, out bool value);
    }

    /// <summary>
    /// Lets the grace period be computed against a controlled time.
    /// </summary>
    public interface IClock
    {
        DateTime Now();
    }

    /// <summary>
    /// End must make IsOver true from then on.
    /// </summary>
    public interface IGracePeriod
    {
        bool IsOver { get; }
        bool IsApproachingEnd { get; }
        int DetermineDaysRemaining();
        void End();
    }
}
