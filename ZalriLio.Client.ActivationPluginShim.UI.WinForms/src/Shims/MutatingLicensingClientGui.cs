/*
 * Wraps a licensing GUI so that each licence it returns from GetLicence, Activate or Deactivate,
 * and each licence in its update event, first goes through the mutator chain. The other calls go
 * straight to the inner client.
 */
using System.Collections.Generic;
using System.Linq;
using ZalriLio.Client.ActivationPlugin.Shared;
using ZalriLio.Client.ActivationPluginShim;
using Zalrilio.Client.Common.Domain;

namespace ZalriLio.Client.Shims.Common
{
    /// <summary>
    /// Passes every licence the inner client gives, including updates, through the mutators in list
    /// order.
    /// </summary>
    public class MutatingLicensingClientGui : ILicensingClientGui
    {
        private readonly ILicensingClientGui m_Inner;
        private readonly ProductInformation m_ProductInformation;
        private readonly List<ILicenceMutator> m_Mutators;

        public MutatingLicensingClientGui(ILicensingClientGui inner, ProductInformation productInformation, List<ILicenceMutator> mutators)
        {
            m_Inner = inner;
            m_ProductInformation = productInformation;
            m_Mutators = mutators;
            // This subscription is the only place the wrapper's event is raised, so its listeners
            // see mutated licences and not the inner client's raw ones.
            m_Inner.LicenceUpdated += licence => LicenceUpdated?.Invoke(Mutate(licence));
        }

        public event LicensingClient.LicenceUpdatedHandler LicenceUpdated;

        public Licence GetLicence() => Mutate(m_Inner.GetLicence());

        public Licence Activate(string token = null) => Mutate(m_Inner.Activate(token));

        public Licence Deactivate() => Mutate(m_Inner.Deactivate());

        public AuthorizationInformation GetAuthorizationInformation() => m_Inner.GetAuthorizationInformation();

        public void ShowManagementUi(bool modal = true) => m_Inner.ShowManagementUi(modal);

        public void AddLicenseStateCheckedCallback(LicenseStateCallback licenseStateStateCallback)
        {
            m_Inner.AddLicenseStateCheckedCallback(licenseStateStateCallback);
        }

        public void Dispose()
        {
            m_Inner.Dispose();
        }

        private Licence Mutate(Licence licence)
        {
            // Each mutator gets the previous one's result, so the list order decides what later
            // mutators see. With two mutators m1 and m2 the result is m2(m1(licence)), and an
            // empty list returns the inner licence unchanged.
            return m_Mutators.Aggregate(licence, (current, mutator) => mutator.Mutate(current, m_ProductInformation));
        }
    }
}
