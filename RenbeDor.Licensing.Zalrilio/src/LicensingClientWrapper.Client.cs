/*
 * Creates the WinForms licensing client from the product information and a parent window. It also
 * adapts log4net to the client's logger interface, so the client's messages reach Log.
 */
using System;
using System.Windows.Forms;
using ZalriLio.Client.ActivationPluginShim;
using ZalriLio.Client.ActivationPluginShim.UI.WinForms;
using Zalrilio.Client.Common;

namespace RenbeDor.Licensing.Zalrilio
{
	public partial class LicensingClientWrapper
	{
		private static ILicensingClient GetLicensingClient(IWin32Window parentWindow)
		{
			// Each call wraps Log in a new adapter for the client it creates.
			return WinFormsLicensingClientFactory.GetClient(GetRenbeDorProductInformation(), parentWindow, new LicensingClientLogger(Log));
		}

		/// <summary>
		/// Hands the licensing client's log messages to log4net.
		/// </summary>
		private sealed class LicensingClientLogger : IZalriLioClientLogger
		{
			private readonly log4net.ILog _log;

			public LicensingClientLogger(log4net.ILog log)
			{
				_log = log;
			}

			public void Info(string message) => _log.Info(message);

			/// <summary>
			/// Warnings and errors keep their exception, so log4net records it with the message.
			/// </summary>
			public void Warn(string message, Exception exception) => _log.Warn(message, exception);

			public void Error(string message) => _log.Error(message);

			public void Error(string message, Exception exception) => _log.Error(message, exception);
		}
	}
}
