/*
 * Treats product code 45 as licensed under a single free feature. There is no environment check,
 * no usage constraints and no licence mutators.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Zalrilio.Client.Common.Domain;
using ZalriLio.Client.ActivationPlugin.Shared;
using ZalriLio.Client.ActivationPluginShim.Domain;
using ZalriLio.Client.ActivationPluginShim.Providers;

namespace ZalriLio.Client.ActivationPluginShim.Vsix.Products.SqlSearch
{
	public class SqlSearchLicenceInformationProvider : ILicenceInformationProvider
	{
		public LicenceInformation GetLicenceInformation(ProductInformation productInformation)
		{
			if (productInformation == null)
			{
				throw new ArgumentNullException("productInformation");
			}

			// Returns null for every product code other than 45.
			if (!CanGetLicenceInformation(productInformation))
			{
				return null;
			}

			return new ImplicitLicenceInformation(
				LicenceState.Licensed,
				"Free product license",
				new[]
				{
					new LicensedProduct(
						productInformation,
						new[]
						{
							new ProductFeature("free")
						})
				},
				Enumerable.Empty<IUsageConstraint>());
		}

		public bool CanGetLicenceInformation(ProductInformation productInformation)
		{
			// Only the product code is compared. EnvironmentData is not consulted, so product 45
			// qualifies in any host.
			return productInformation.ProductCode.Equals(45);
		}

		public IEnumerable<ILicenceMutator> GetLicenceMutators()
		{
			yield break;
		}
	}
}
