/*
 * Implements ILicensor by passing management, refresh and licence issuing to a shared
 * LicensingClientWrapper, and forwarding its LicenceChanged event to this licensor's own
 * subscribers.
 */
using System;

namespace RenbeDor.Licensing.Zalrilio
{
	public sealed class ZalrilioLicensor : ILicensor
	{
		private readonly LicensingClientWrapper _licensingClientWrapper;

		public ZalrilioLicensor(LicensingClientWrapper licensingClientWrapper)
		{
			_licensingClientWrapper = licensingClientWrapper;
			_licensingClientWrapper.LicenceChanged += InvokeLicenceChanged;
		}

		public void ManageLicence()
		{
			_licensingClientWrapper.ShowManagementUi();
		}

		public void RefreshLicensing()
		{
			_licensingClientWrapper.RefreshLicensing();
		}

		public PerpetualLicence IssueLicence()
		{
			return _licensingClientWrapper.GetLicence();
		}

		public event EventHandler LicenceChanged;

		private void InvokeLicenceChanged(object sender, EventArgs e)
		{
			// The wrapper's sender and args pass through unchanged, so handlers see the wrapper as
			// sender.
			LicenceChanged?.Invoke(sender, e);
		}
	}
}
