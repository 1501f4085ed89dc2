using System.Linq;
using ZalriLio.Client.ActivationPluginShim.Providers;
using Zalrilio.Client.Common.Domain;

namespace ZalriLio.Client.ActivationPluginShim.Licensing
{
    /// <summary>
    /// Turns licence information into the licence for one product. No information, or a licence whose
    /// constraints fail at the present time, gives an unlicensed licence without features.
    /// </summary>
    public class LicenceFactory
    {
        private readonly IUtcNowProvider m_UtcNowProvider;

        public LicenceFactory(IUtcNowProvider utcNowProvider)
        {
            m_UtcNowProvider = utcNowProvider;
        }

        public Licence CreateLicence(LicenceInformation licenceInformation, ProductInformation productInformation)
        {
            if (licenceInformation == null)
            {
                return new Licence(LicenceState.Unlicensed, "No licence", Enumerable.Empty<ProductFeature>());
            }

            var now = m_UtcNowProvider.UtcNow;
            if (licenceInformation.Constraints.Any(constraint => !constraint.IsSatisfied(now)))
            {
                return new Licence(LicenceState.Unlicensed, "Licence expired", Enumerable.Empty<ProductFeature>());
            }

            var features = licenceInformation.Products
                .Where(product => product.Product.ProductCode == productInformation.ProductCode)
                .SelectMany(product => product.Features);
            return new Licence(licenceInformation.State, licenceInformation.Description, features);
        }
    }
}
