// Stand-in for the maker's licensing client library (Zalrilio.Client.Common.Domain): the licence domain types.
using System.Collections.Generic;
using System.Linq;
using ZalriLio.Client.ActivationPluginShim;

namespace Zalrilio.Client.Common.Domain
{
    public class ProductInformation
    {
        public int ProductCode { get; set; }
        public string ProductName { get; set; }
        public int MajorVersion { get; set; }
        public int MinorVersion { get; set; }
        public string ProductDisplayName { get; set; }
        public string ProductTrialBlurb { get; set; }
        public string BuyNowUrl { get; set; }
        public string FindOutMoreUrl { get; set; }
        public IDictionary<string, string> EnvironmentData { get; set; } = new Dictionary<string, string>();

        /// <summary>A copy of this product tagged with the Microsoft product (Visual Studio edition) it runs in.</summary>
        public ProductInformation InMicrosoftProduct(string msProductId)
        {
            var copy = (ProductInformation)MemberwiseClone();
            copy.EnvironmentData = new Dictionary<string, string>(EnvironmentData) { ["MsProductId"] = msProductId };
            return copy;
        }
    }

    public class ProductFeature
    {
        public ProductFeature(string name)
        {
            Name = name;
        }

        public string Name { get; }
    }

    public enum LicenceState
    {
        Unlicensed,
        Licensed,
        Trial,
        RequiresAuthenticationFailed
    }

    /// <summary>A limit on a licence, such as an expiry date.</summary>
    public interface IUsageConstraint
    {
        bool IsSatisfied(System.DateTime utcNow);
    }

    public class LicensedProduct
    {
        public LicensedProduct(ProductInformation product, IEnumerable<ProductFeature> features)
        {
            Product = product;
            Features = features.ToList();
        }

        public ProductInformation Product { get; }
        public IList<ProductFeature> Features { get; }
    }

    public class LicenceInformation
    {
        public LicenceInformation(LicenceState state, string description, IEnumerable<LicensedProduct> products, IEnumerable<IUsageConstraint> constraints)
        {
            State = state;
            Description = description;
            Products = products.ToList();
            Constraints = constraints.ToList();
        }

        public LicenceState State { get; }
        public string Description { get; }
        public IList<LicensedProduct> Products { get; }
        public IList<IUsageConstraint> Constraints { get; }
    }

    public interface ILicenceMutator
    {
        Licence Mutate(Licence licence, ProductInformation productInformation);
    }

    /// <summary>The key under which a sign-in token is stored.</summary>
    public class RegistrationInformation
    {
        public string WindowsUser { get; set; }
        public string WindowsDomain { get; set; }
        public string MachineHash { get; set; }
        public ProductInformation ProductInformation { get; set; }
    }
}

namespace ZalriLio.Client.ActivationPluginShim.Domain
{
    /// <summary>Licence information granted by the plug-in itself rather than by the licence server.</summary>
    public class ImplicitLicenceInformation : Zalrilio.Client.Common.Domain.LicenceInformation
    {
        public ImplicitLicenceInformation(Zalrilio.Client.Common.Domain.LicenceState state, string description,
            IEnumerable<Zalrilio.Client.Common.Domain.LicensedProduct> products, IEnumerable<Zalrilio.Client.Common.Domain.IUsageConstraint> constraints)
            : base(state, description, products, constraints)
        {
        }
    }
}
