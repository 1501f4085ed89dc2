using ZalriLio.Client.ActivationPluginShim;
using ZalriLio.Client.ActivationPluginShim.Providers;
using Zalrilio.Client.Common.Domain;

namespace ZalriLio.Client.Shims.Common
{
    /// <summary>
    /// Adds AdvertiseZalrilioClient to a licence that is neither licensed nor a trial while the
    /// ZalriLio Client app, which gives licences and trials, is not installed.
    /// </summary>
    public class AdvertiseZalrilioClientMutator : ILicenceMutator
    {
        private readonly IZalrilioClientInformationProvider m_ClientInformationProvider;

        public AdvertiseZalrilioClientMutator(IZalrilioClientInformationProvider clientInformationProvider)
        {
            m_ClientInformationProvider = clientInformationProvider;
        }

        public Licence Mutate(Licence licence, ProductInformation productInformation)
        {
            if (licence.IsLicensed || licence.IsTrial || m_ClientInformationProvider.IsClientInstalled())
            {
                return licence;
            }
            return licence.WithAdditionalFeature(new ProductFeature("AdvertiseZalrilioClient"));
        }
    }

    /// <summary>
    /// Marks a licence refused for want of sign-in with the LoginRequired feature, once.
    /// </summary>
    public class LoginRequiredLicenceMutator : ILicenceMutator
    {
        public Licence Mutate(Licence licence, ProductInformation productInformation)
        {
            if (licence.State != LicenceState.RequiresAuthenticationFailed || licence.HasFeature("LoginRequired"))
            {
                return licence;
            }
            return licence.WithAdditionalFeature(new ProductFeature("LoginRequired"));
        }
    }
}
