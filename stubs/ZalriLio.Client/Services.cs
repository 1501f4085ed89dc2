// Stand-in for the maker's client library services: the ZalriLio Client information, the sign-in endpoints (from a setting pointing at this machine), the clock, the licence-state report and the token types.
using System;
using System.Collections.Generic;
using System.Linq;
using ZalriLio.Client.ActivationPlugin.Shared;
using ZalriLio.Client.Shims.Common;
using Zalrilio.Client.Common;
using Zalrilio.Client.Common.Domain;

namespace ZalriLio.Client.ActivationPluginShim.Providers
{
    public interface ILicenceInformationProvider
    {
        LicenceInformation GetLicenceInformation(ProductInformation productInformation);
        bool CanGetLicenceInformation(ProductInformation productInformation);
        IEnumerable<ILicenceMutator> GetLicenceMutators();
    }

    public interface IZalrilioClientInformationProvider
    {
        bool IsClientInstalled();
        AuthorizationInformation GetAuthorizationInformation();
    }

    public class ZalrilioClientInformationProvider : IZalrilioClientInformationProvider
    {
        private readonly Func<AuthorizationInformation> m_AuthorizationInformation;

        public ZalrilioClientInformationProvider(ProductInformation productInformation, LicensingClient licensingClient,
            Func<AuthorizationInformation> authorizationInformation, IZalriLioClientLogger log)
        {
            m_AuthorizationInformation = authorizationInformation;
        }

        public bool IsClientInstalled()
        {
            return new ClientFinder().FindClientEndpoint() != null;
        }

        public AuthorizationInformation GetAuthorizationInformation()
        {
            return m_AuthorizationInformation();
        }
    }

    public interface IUtcNowProvider
    {
        DateTime UtcNow { get; }
    }

    public class UtcNowProvider : IUtcNowProvider
    {
        public DateTime UtcNow => DateTime.UtcNow;
    }
}

namespace ZalriLio.Client.ActivationPluginShim.Licensing
{
    public class LicenceStateInformation
    {
        public IDictionary<string, object> IdentifiableInformation { get; set; }
        public IDictionary<string, object> NonIdentifiableInformation { get; set; }
    }

    public static class LicenceUpdatedInformationProvider
    {
        public static LicenceStateInformation GetLicenceStateInformation(string authorizationToken, LicenceInformation licenceInformation)
        {
            return new LicenceStateInformation
            {
                IdentifiableInformation = new Dictionary<string, object> { { "authorizationToken", authorizationToken } },
                NonIdentifiableInformation = new Dictionary<string, object>
                {
                    { "licenceState", licenceInformation == null ? null : licenceInformation.State.ToString() },
                    { "features", licenceInformation == null ? new string[0] : licenceInformation.Products.SelectMany(p => p.Features).Select(f => f.Name).ToArray() }
                }
            };
        }
    }
}

namespace Zalrilio.Client.Common.Configuration
{
    public interface IProductLoginEndpointProvider
    {
        string GetPingEndpoint();
        string GetHoldingEndpoint();
        string GetRegisterEndpoint();
        string GetLoginEndpoint();
    }

    /// <summary>
    /// The sign-in service's addresses, under the base URL in the ZALRILIO_PRODUCT_LOGIN_URL environment variable
    /// (default: a port on this machine, where nothing answers unless a service is started there).
    /// </summary>
    public class ProductLoginEndpointProvider : IProductLoginEndpointProvider
    {
        private readonly string m_BaseUrl = (Environment.GetEnvironmentVariable("ZALRILIO_PRODUCT_LOGIN_URL") ?? "http://localhost:48613/product-login").TrimEnd('/');

        public string GetPingEndpoint() => m_BaseUrl + "/ping";
        public string GetHoldingEndpoint() => m_BaseUrl + "/holding";
        public string GetRegisterEndpoint() => m_BaseUrl + "/register";
        public string GetLoginEndpoint() => m_BaseUrl + "/login";
    }
}

namespace Zalrilio.Client.Common.TokenRepository
{
    public class Token
    {
        public string Value { get; set; }
        public string DisplayName { get; set; }
    }

    public interface ITokenRepository
    {
        void Store(string value, string displayName, RegistrationInformation registrationInformation);
        void Delete(RegistrationInformation registrationInformation);
        Token Get(RegistrationInformation registrationInformation);
    }
}
