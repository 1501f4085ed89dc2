using Zalrilio.Client.Common.Domain;
using ZalriLio.Client.ActivationPlugin.Shared;

namespace ZalriLio.Client.ActivationPluginShim.Vsix.Products.RenbeDor
{
	/// <summary>
	/// Adds the ShowRenbeDorProRosettes feature to trial or free licences for RenbeDor in Visual
	/// Studio Enterprise. Any other licence is returned unchanged.
	/// </summary>
	public class RenbeDorRosettesLicenceMutator : ILicenceMutator
	{
		#region Interface Implementations (ILicenceMutator)

		public Licence Mutate(Licence licence, ProductInformation productInformation)
		{
			// Unlike the advertise mutator, there is no null check here, so productInformation and
			// licence must not be null.
			if (!RenbeDorLicenceInformationProvider.IsEligibleForFreeEdition(productInformation))
			{
				return licence;
			}

			if (licence.IsTrial || licence.HasFeature(c_FreeFeatureName))
			{
				return licence.WithAdditionalFeature(new ProductFeature(c_WizardRosettesFeatureName));
			}

			return licence;
		}

		#endregion // Interface Implementations (ILicenceMutator)

		#region Private Members

		private const string c_FreeFeatureName = @"free";
		private const string c_WizardRosettesFeatureName = @"ShowRenbeDorProRosettes";

		#endregion // Private Members
	}
}
