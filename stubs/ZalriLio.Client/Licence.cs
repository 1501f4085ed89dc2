// Stand-in for the maker's licensing client library (ZalriLio.Client.ActivationPluginShim): the licence and client contracts.
using System;
using System.Collections.Generic;
using System.Linq;
using ZalriLio.Client.ActivationPlugin.Shared;
using Zalrilio.Client.Common.Domain;

namespace ZalriLio.Client.ActivationPluginShim
{
    public class Licence
    {
        public Licence(LicenceState state, string licenceStateDescription, IEnumerable<ProductFeature> features, string legacySerial = null)
        {
            State = state;
            LicenceStateDescription = licenceStateDescription;
            Features = features.ToList();
            LegacySerial = legacySerial;
        }

        public LicenceState State { get; }
        public bool IsLicensed => State == LicenceState.Licensed;
        public bool IsTrial => State == LicenceState.Trial;
        public string LicenceStateDescription { get; }
        public IEnumerable<ProductFeature> Features { get; }
        public string LegacySerial { get; }

        public bool HasFeature(string name)
        {
            return Features.Any(f => string.Equals(f.Name, name, StringComparison.OrdinalIgnoreCase));
        }

        public Licence WithAdditionalFeature(ProductFeature feature)
        {
            return new Licence(State, LicenceStateDescription, Features.Concat(new[] { feature }), LegacySerial);
        }
    }

    public delegate void LicenseStateCallback(IDictionary<string, object> identifiableInformation, IDictionary<string, object> nonIdentifiableInformation);

    public interface ILicensingClient : IDisposable
    {
        Licence GetLicence();
        Licence Activate(string token = null);
        Licence Deactivate();
        AuthorizationInformation GetAuthorizationInformation();
        void AddLicenseStateCheckedCallback(LicenseStateCallback licenseStateStateCallback);
        event LicensingClient.LicenceUpdatedHandler LicenceUpdated;
    }

    public interface ILicensingClientGui : ILicensingClient
    {
        void ShowManagementUi(bool modal = true);
    }

    public interface IDisposableShimDialog : IDisposable
    {
        void DisplayModal();
        void DisplayModeless();
        void GiveFocus();
        void OnClosed(Action action);
    }

    public interface IStaticPageProvider
    {
        string ProvideClientNotContactablePage();
    }

    public interface ILicensingDialogFactory
    {
        IDisposableShimDialog CreateDialog(Uri uri, int width, int height, IStaticPageProvider staticPageProvider);
        IDisposableShimDialog CreateDialog(string html, int width, int height, IStaticPageProvider staticPageProvider);
    }
}

namespace ZalriLio.Client.ActivationPlugin.Shared
{
    public class AuthorizationInformation
    {
        public bool IsAuthorized { get; set; }
        public string AuthorizationToken { get; set; }
        public string AuthorizationDisplayName { get; set; }
    }
}
