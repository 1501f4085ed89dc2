using System;
using System.Windows.Forms;
using Zalrilio.Client.Common.Domain;
using ZalriLio.Client.ActivationPluginShim;
using ZalriLio.Client.ActivationPluginShim.UI.WinForms;
using RenbeDor.Analytics;

namespace RenbeDor.Licensing.Zalrilio
{
	public partial class LicensingClientWrapper
	{
		private static readonly log4net.ILog Log = log4net.LogManager.GetLogger(typeof (LicensingClientWrapper));

		private const int ProductCode = 56;
		private const string ProductName = "RenbeDor";
		private const int MajorVersion = 1;

		private readonly ILicensingClient _licensingClient;

		/// <summary>
		/// Subscribes to the client's update event for as long as the client lives; nothing here
		/// unsubscribes, so the client keeps this wrapper reachable.
		/// </summary>
		public LicensingClientWrapper(IFurReportingService reportingService, IWin32Window parentWindow = null)
		{
			_licensingClient = GetLicensingClient(parentWindow);
			_licensingClient.LicenceUpdated += InvokeLicensingChanged;
			// License state can get changed by things we don't/can't know, so best to poll
			_licensingClient.AddLicenseStateCheckedCallback(reportingService.ReportLicenceInformation);
		}

		/// <summary>
		/// Each read fetches the licence afresh from the client, so the trial flag and message may
		/// come from two different fetches.
		/// </summary>
		public bool IsTrialInProgress => _licensingClient.GetLicence().IsTrial;

		public string TrialMessage => _licensingClient.GetLicence().LicenceStateDescription;

		public ZalrilioLicence GetLicence()
		{
			return new ZalrilioLicence(_licensingClient.GetLicence());
		}

		public void ShowManagementUi()
		{
			(_licensingClient as ILicensingClientGui)?.ShowManagementUi(true);

			//The ManageLicence ward calls this to change licensing. This triggers the events which tell reporting things have changed.
			InvokeLicensingChanged(_licensingClient.GetLicence());
		}

		public void RefreshLicensing()
		{
			InvokeLicensingChanged(_licensingClient.GetLicence());
		}

		public event EventHandler LicenceChanged;

		public event EventHandler TrialChanged;

		/// <summary>
		/// The licence argument is ignored; both events always fire together, licence first,
		/// whatever actually changed.
		/// </summary>
		private void InvokeLicensingChanged(Licence licence)
		{
			LicenceChanged?.Invoke(this, EventArgs.Empty);
			TrialChanged?.Invoke(this, EventArgs.Empty);
		}

		private static ProductInformation GetRenbeDorProductInformation()
		{
			// We need to set up our product information so that we can figure out the product listing and
			// get the edition that the hook will use to determine what edition of Visual Studio is running.
			var renbeDorProductInformation =
				new ProductInformation
				{
					ProductCode = ProductCode,
					ProductName = ProductName,
					MajorVersion = MajorVersion,
					
					MinorVersion = 0,
					ProductDisplayName = ProductName,
					ProductTrialBlurb = "",

					BuyNowUrl = "https://www.vendor.example/dynamic/purchase/product/renbedor",
					FindOutMoreUrl = "https://www.vendor.example/renbedor",
				};

			// Without an edition ID the product information is returned as is, not tied to a
			// Visual Studio edition.
			var editionId = VisualStudio.EditionId;
			if (editionId != null)
			{
				// The InMicrosoftProduct result is used in place of the original object, so the
				// reassignment is needed.
				renbeDorProductInformation = 
					renbeDorProductInformation.InMicrosoftProduct(editionId);
			}
			return renbeDorProductInformation;
		}
	}
}
