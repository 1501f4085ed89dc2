/*
 * For product code 13, this mutator does one of two things. When the licence is a trial, it
 * records in the current user's registry that the version was trialled. When the licence is a
 * non-trial licence that is either free or not licensed, it adds the AdvertiseSqlPromptTrial
 * feature, unless a legacy licence key exists or the user's flag blocks it. SetPreviouslyTrialled
 * and ShouldAdvertiseTrial use the same per-version value name, so a trial seen once stops later
 * advertising.
 */
using System;
using Microsoft.Win32;
using Zalrilio.Client.Common.Domain;
using Zalrilio.Client.Common.Providers;
using ZalriLio.Client.ActivationPlugin.Shared;

namespace ZalriLio.Client.ActivationPluginShim.Vsix.Products.SqlPrompt
{
	public class SqlPromptAdvertiseTrialLicenceMutator : ILicenceMutator
	{
		#region Constructors

		public SqlPromptAdvertiseTrialLicenceMutator(IRegistryManager registryManager)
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

			if (productInformation.ProductCode != c_SqlPromptProductCode)
			{
				return licence;
			}

			// A trial licence is returned unchanged. Its only effect is to write "false", which
			// later non-trial runs read in ShouldAdvertiseTrial.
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

			// A SecurityException while probing a registry view is swallowed. That view then
			// counts as having no legacy key, and the check goes on to the next step.
			try
			{
				// Check for a legacy licence key in the 32-bit registry view
				const bool isWow6432Node = true;
				if (m_RegistryManager.ExistsKey(RegistryHive.LocalMachine, GetLegacyLicKeyName(isWow6432Node,
					productInformation)))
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
				if (m_RegistryManager.ExistsKey(RegistryHive.LocalMachine, GetLegacyLicKeyName(isWow6432Node,
					productInformation)))
				{
					return false;
				}
			}
			catch (System.Security.SecurityException)
			{
			}

			// A value of "true" in any case allows advertising. Any other string stops it,
			// including the "false" written by SetPreviouslyTrialled. A missing or non-string
			// value also allows it. For version 10.2 the value read is
			// AdvertiseSqlPromptTrial10.2.
			var hasTrialledValue = m_RegistryManager.GetValue(RegistryHive.CurrentUser, c_KeyName,
				GetTrialObservedValueName(productInformation)) as string;
			if (hasTrialledValue != null)
			{
				return (hasTrialledValue.ToLowerInvariant().Equals("true"));
			}

			return true;
		}

		private void SetPreviouslyTrialled(ProductInformation productInformation)
		{
			m_RegistryManager.SetValue(RegistryHive.CurrentUser, c_KeyName, GetTrialObservedValueName(productInformation),
				"false");
		}

		private string GetLegacyLicKeyName(bool isWow6432Node, ProductInformation productInformation)
		{
			var platformString = isWow6432Node ? @"WOW6432Node\" : string.Empty;
			var versionString = string.Format("{0}.{1}", productInformation.MajorVersion, productInformation.MinorVersion);
			// For version 10.2 in the 32-bit view, this gives SOFTWARE\WOW6432Node\Thingummy
			// Software\Licensing\SQL Prompt\10.2.
			return string.Format(@"SOFTWARE\{0}Thingummy Software\Licensing\SQL Prompt\{1}", platformString, versionString);
		}

		#endregion // Interface Implementations (ILicenceMutator)

		#region Private Members

		private string GetTrialObservedValueName(ProductInformation productInformation)
		{
			// There is no separator between name and version: version 10.2 gives
			// AdvertiseSqlPromptTrial10.2.
			return string.Format("{0}{1}.{2}", c_ValueName, productInformation.MajorVersion,
				productInformation.MinorVersion);
		}

		private readonly IRegistryManager m_RegistryManager;

		private const int c_SqlPromptProductCode = 13;
		private const string c_KeyName = @"SOFTWARE\ZalriLio\Licensing";
		private const string c_ValueName = @"AdvertiseSqlPromptTrial";
		private const string c_FreeFeatureName = @"free";

		#endregion // Private Members
	}
}
