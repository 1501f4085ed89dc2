/*
 * Gives product code 13 an implicit licensed state with core and free features when the
 * environment reports the Visual Studio Enterprise product id. For any other product or
 * environment it returns null. The registry manager passed to the constructor is used only by the
 * single advertise-trial mutator.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Zalrilio.Client.Common.Domain;
using Zalrilio.Client.Common.Providers;
using ZalriLio.Client.ActivationPlugin.Shared;
using ZalriLio.Client.ActivationPluginShim.Domain;
using ZalriLio.Client.ActivationPluginShim.Providers;

namespace ZalriLio.Client.ActivationPluginShim.Vsix.Products.SqlPrompt
{
	/// <summary>
	/// This class provides licensing information for SQL Prompt when running in Visual Studio Enterprise.
	/// This means it is licence-free for the users.
	/// </summary>
	public class SqlPromptLicenceInformationProvider : ILicenceInformationProvider
	{
		#region Constructors

		public SqlPromptLicenceInformationProvider(IRegistryManager registryManager)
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

			// Because this reuses the public check, the result is non-null exactly when
			// CanGetLicenceInformation is true.
			if (!CanGetLicenceInformation(productInformation))
			{
				return null;
			}

			// The free feature lets the advertise-trial mutator treat this licence as one that may
			// still show the trial offer.
			return new ImplicitLicenceInformation(LicenceState.Licensed,
				c_SqlPromptDisplayVersion,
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
		/// Both conditions must hold: code 13, and an MsProductId entry that exactly matches the
		/// Enterprise id (case-sensitive). A missing entry gives false instead of a lookup
		/// exception.
		/// </summary>
		public bool CanGetLicenceInformation(ProductInformation productInformation)
		{
			if (productInformation.ProductCode != c_SqlPromptProductCode)
			{
				return false;
			}

			return productInformation.EnvironmentData.ContainsKey(c_MsProductId) &&
				(productInformation.EnvironmentData[c_MsProductId] == "Microsoft.VisualStudio.Product.Enterprise");
		}

		public IEnumerable<ILicenceMutator> GetLicenceMutators()
		{
			// Because this is an iterator, each enumeration creates a new mutator instance.
			yield return new SqlPromptAdvertiseTrialLicenceMutator(m_RegistryManager);
		}

		#endregion // Interface Implementations (ILicenceInformationProvider)
		
		#region Private Members

		private readonly IRegistryManager m_RegistryManager;

		private const int c_SqlPromptProductCode = 13;
		private const string c_SqlPromptDisplayVersion = "Visual Studio Enterprise";
		private const string c_CoreFeatureName = @"core";
		private const string c_FreeFeatureName = @"free";

		private const string c_MsProductId = @"MsProductId";

		#endregion // Private Members
	}
}
