/*
 * Presents trial state from the shared wrapper, querying it on every read and re-raising its
 * TrialChanged event.
 */
using System;

namespace RenbeDor.Licensing.Zalrilio
{
	public class ZalrilioTrial : Trial
	{
		private readonly LicensingClientWrapper _licensingClientWrapper;

		public ZalrilioTrial(LicensingClientWrapper licensingClientWrapper)
		{
			_licensingClientWrapper = licensingClientWrapper;
			_licensingClientWrapper.TrialChanged += InvokeTrialChanged;
		}

		/// <summary>
		/// Not cached, so each read reflects the current licence even before TrialChanged fires.
		/// </summary>
		public override bool InProgress => _licensingClientWrapper.IsTrialInProgress;

		public override string Message => _licensingClientWrapper.TrialMessage;

		public override event EventHandler TrialChanged;

		private void InvokeTrialChanged(object sender, EventArgs e)
		{
			TrialChanged?.Invoke(sender, e);
		}
	}
}
