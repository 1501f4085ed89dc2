/*
 * Gives product code 56 an implicit licensed state with core and free features, but only when the
 * environment reports the Visual Studio Enterprise product id; any other input returns null. The
 * eligibility test is static and internal, so the rosettes mutator applies the same rule. The
 * registry manager is used only to build the advertise-trial mutator.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Zalrilio.Client.Common.Domain;
using Zalrilio.Client.Common.Providers;
using ZalriLio.Client.ActivationPlugin.Shared;
using ZalriLio.Client.ActivationPluginShim.Domain;
using ZalriLio.Client.ActivationPluginShim.Providers;

namespace ZalriLio.Client.ActivationPluginShim.Vsix.Products.RenbeDor
{
	/// <summary>
	/// This class provides licensing information for RenbeDor when running in Visual Studio Enterprise.
	/// This means it is licence-free for the users.
	/// </summary>
	public class RenbeDorLicenceInformationProvider : ILicenceInformationProvider
	{
		#region Constructors

		public RenbeDorLicenceInformationProvider(IRegistryManager registryManager)
		{
			if (registryManager == null)
			{
				throw new ArgumentNullException("registryManager");
			}

			m_RegistryManager = registryManager;
		}

		#endregion // Constructors

		#region Interface Implementations (ILicenceInformationProvider)

		public LicenceInformation GetLicenceInformation(ProductInformation productInformation)
		{
			if (productInformation == null)
			{
				throw new ArgumentNullException("productInformation");
			}

			if (!IsEligibleForFreeEdition(productInformation))
			{
				return null;
			}

			// Both RenbeDor mutators check for the free feature with HasFeature. It lets the
			// advertise-trial mutator treat this licence as one that may still show the trial
			// offer.
			return new ImplicitLicenceInformation(LicenceState.Licensed,
				c_SqlServerInformationalVersion,
				new[]
				{
					new LicensedProduct(
						productInformation,
						new[]
						{
							new ProductFeature(c_CoreFeatureName),
							new ProductFeature(c_FreeFeatureName),
						})
				},
				Enumerable.Empty<IUsageConstraint>());
		}

		/// <summary>
		/// For a non-null argument, this is true exactly when GetLicenceInformation returns a
		/// non-null result.
		/// </summary>
		public bool CanGetLicenceInformation(ProductInformation productInformation)
		{
			return IsEligibleForFreeEdition(productInformation);
		}

		public IEnumerable<ILicenceMutator> GetLicenceMutators()
		{
			// Because this is an iterator, each enumeration builds new mutator instances. The
			// advertise-trial mutator comes before the rosettes mutator.
			yield return new RenbeDorAdvertiseTrialLicenceMutator(m_RegistryManager);
			yield return new RenbeDorRosettesLicenceMutator();
		}

		/// <summary>
		/// Both conditions must hold: product code 56, and an MsProductId entry that exactly
		/// matches the Enterprise id (case-sensitive). A missing entry gives false and does not
		/// throw.
		/// </summary>
		internal static bool IsEligibleForFreeEdition(ProductInformation productInformation)
		{
			if (productInformation.ProductCode != 56)
			{
				return false;
			}

			return productInformation.EnvironmentData.ContainsKey(c_MsProductId) &&
				(productInformation.EnvironmentData[c_MsProductId] == "Microsoft.VisualStudio.Product.Enterprise");
		}

		#endregion // Interface Implementations (ILicenceInformationProvider)

		#region Private Members

		private const string c_SqlServerInformationalVersion = "Visual Studio Enterprise";
		private const string c_MsProductId = @"MsProductId";
		private const string c_CoreFeatureName = @"core";
		private const string c_FreeFeatureName = @"free";

		private readonly IRegistryManager m_RegistryManager;

		#endregion // Private Members
	}
}
