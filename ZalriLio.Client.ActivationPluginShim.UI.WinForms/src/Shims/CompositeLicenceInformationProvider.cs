using System.Collections.Generic;
using System.Linq;
using Zalrilio.Client.Common.Domain;

namespace ZalriLio.Client.ActivationPluginShim.Providers
{
    /// <summary>
    /// Asks its providers in order: the first licence information given wins, any provider that can
    /// give one makes the whole able to, and the mutators of all providers apply.
    /// </summary>
    public class CompositeLicenceInformationProvider : ILicenceInformationProvider
    {
        private readonly ILicenceInformationProvider[] m_Providers;

        public CompositeLicenceInformationProvider(ILicenceInformationProvider[] providers)
        {
            m_Providers = providers;
        }

        public LicenceInformation GetLicenceInformation(ProductInformation productInformation)
        {
            return m_Providers.Select(provider => provider.GetLicenceInformation(productInformation)).FirstOrDefault(information => information != null);
        }

        public bool CanGetLicenceInformation(ProductInformation productInformation)
        {
            return m_Providers.Any(provider => provider.CanGetLicenceInformation(productInformation));
        }

        public IEnumerable<ILicenceMutator> GetLicenceMutators()
        {
            return m_Providers.SelectMany(provider => provider.GetLicenceMutators());
        }
    }
}
