using System;
using Microsoft.Win32;
using Zalrilio.Client.Common.Domain;
using Zalrilio.Client.Common.Providers;
using ZalriLio.Client.ActivationPlugin.Shared;

namespace ZalriLio.Client.ActivationPluginShim.Vsix.Products.RenbeDor
{
	/// <summary>
	/// Adds the AdvertiseRenbeDorTrial feature for product code 56 when a trial should be offered,
	/// and records in the user's registry once a trial licence has been seen.
	/// </summary>
	public class RenbeDorAdvertiseTrialLicenceMutator : ILicenceMutator
	{
		#region Constructors

		public RenbeDorAdvertiseTrialLicenceMutator(IRegistryManager registryManager)
		{
			if (registryManager == null)
			{
				throw new ArgumentNullException("registryManager");
			}

			m_RegistryManager = registryManager;
		}

		#endregion // Constructors

		#region Interface Implementations (ILicenceMutator)

		public Licence Mutate(Licence licence, ProductInformation productInformation)
		{
			if (licence == null)
			{
				throw new ArgumentNullException("licence");
			}

			if (productInformation == null)
			{
				throw new ArgumentNullException("productInformation");
			}

			// Other products pass through unchanged, so this mutator can run for every product.
			if (productInformation.ProductCode != c_RenbeDorProductCode)
			{
				return licence;
			}

			// A trial licence is returned unchanged but marks the trial as taken, so later
			// non-trial licences stop advertising it.
			if (licence.IsTrial)
			{
				SetPreviouslyTrialled(productInformation);
			}
			else if (ShouldAdvertiseTrial(licence, productInformation))
			{
				return licence.WithAdditionalFeature(new ProductFeature(c_ValueName));
			}

			return licence;
		}

		private bool ShouldAdvertiseTrial(Licence licence, ProductInformation productInformation)
		{
			if (licence.IsLicensed && !licence.HasFeature(c_FreeFeatureName))
			{
				// Current licence is not free and is not a trial, so we should show the standard licence UI.
				return false;
			}

			// Legacy keys are checked in both the 32-bit and 64-bit views. A SecurityException
			// only skips that view, and the check carries on.
			try
			{
				// Check for a legacy licence key in the 32-bit registry view
				const bool isWow6432Node = true;
				if (m_RegistryManager.ExistsKey(RegistryHive.LocalMachine, GetLegacyLicKeyName(isWow6432Node, productInformation)))
				{
					return false;
				}
			}
			catch (System.Security.SecurityException)
			{
			}
			try
			{
				// Check for a legacy licence key in the 64-bit registry view
				const bool isWow6432Node = false;
				if (m_RegistryManager.ExistsKey(RegistryHive.LocalMachine, GetLegacyLicKeyName(isWow6432Node, productInformation)))
				{
					return false;
				}
			}
			catch (System.Security.SecurityException)
			{
			}

			// Per-user flag, for example AdvertiseRenbeDorTrial3.1 for version 3.1. Any string
			// other than "true" (case ignored) stops advertising; a missing value allows it.
			var hasTrialledValue = m_RegistryManager.GetValue(RegistryHive.CurrentUser, c_KeyName, GetTrialObservedValueName(productInformation)) as string;
			if (hasTrialledValue != null)
			{
				return (hasTrialledValue.ToLowerInvariant().Equals("true"));
			}

			return true;
		}

		private void SetPreviouslyTrialled(ProductInformation productInformation)
		{
			m_RegistryManager.SetValue(RegistryHive.CurrentUser, c_KeyName, GetTrialObservedValueName(productInformation), "false");
		}

		private string GetLegacyLicKeyName(bool isWow6432Node, ProductInformation productInformation)
		{
			var platformString = isWow6432Node ? @"WOW6432Node\" : string.Empty;
			var versionString = string.Format("{0}.{1}", productInformation.MajorVersion, productInformation.MinorVersion);
			// For version 3.1 in the 32-bit view this gives SOFTWARE\WOW6432Node\Thingummy
			// Software\Licensing\RenbeDor\3.1.
			return string.Format(@"SOFTWARE\{0}Thingummy Software\Licensing\RenbeDor\{1}", platformString, versionString);
		}

		#endregion // Interface Implementations (ILicenceMutator)

		#region Private Members

		private string GetTrialObservedValueName(ProductInformation productInformation)
		{
			return c_ValueName + string.Format("{0}.{1}", productInformation.MajorVersion, productInformation.MinorVersion);
		}

		private readonly IRegistryManager m_RegistryManager;

		private const int c_RenbeDorProductCode = 56;
		private const string c_KeyName = @"SOFTWARE\ZalriLio\Licensing";
		private const string c_ValueName = @"AdvertiseRenbeDorTrial";
		private const string c_FreeFeatureName = @"free";

		#endregion // Private Members
	}
}
