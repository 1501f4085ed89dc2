/*
 * Extends the WinForms WebBrowser so that navigations carry headers from an
 * AuthenticationHeaderProvider. CreateSink attaches a WebBrowserExtendedEvents sink, which checks
 * each request's headers and reroutes failing requests through NavigateWithHeaders. Navigation
 * errors come back through OnNavigationError and are raised as OnNavigateError.
 */
using System;
using System.Windows.Forms;
using ZalriLio.Client.ActivationPluginShim.UI.Common;
using ZalriLio.Client.ActivationPluginShim.Vsix.UI.Events;

namespace ZalriLio.Client.ActivationPluginShim.Vsix.UI.Components.Browser
{
	internal sealed class AuthenticationWebBrowser
		: WebBrowserEx, IAuthenticationWebBrowser
	{
		#region Constructors

		public AuthenticationWebBrowser()
		{
			m_AuthenticationHeaderProvider = new AuthenticationHeaderProvider();
		}

		#endregion // Constructors

		#region (Overrides of Base class)

		protected override void CreateSink()
		{
			// The validator closes over the same provider that sanitizes headers in
			// NavigateWithHeaders, so both use one rule.
			Func<string, bool> headersValidator = headers => m_AuthenticationHeaderProvider.IsValidRequestHeaders(headers);

			base.CreateSink();

			m_Events = new WebBrowserExtendedEvents(this, headersValidator);
			// The cookie subscribes the sink to the ActiveX control's DWebBrowserEvents2 events.
			// It is kept so that DetachSink can disconnect it.
			m_Cookie = new AxHost.ConnectionPointCookie(base.ActiveXInstance, m_Events, typeof(DWebBrowserEvents2));
		}

		protected override void DetachSink()
		{
			// The cookie is disconnected and cleared before the base detaches. The null check
			// makes a repeated call do nothing.
			if (m_Cookie != null)
			{
				m_Cookie.Disconnect();
				m_Cookie = null;
			}
			base.DetachSink();
		}

		#endregion // (Overrides of Base class)

		#region Interface Implementations (IAuthenticationWebBrowser)

		public void NavigateWithHeaders(Uri uri, string existingHeaders = null, byte[] postData = null)
		{
			if (uri == null)
			{
				throw new ArgumentNullException("uri");
			}

			var requestHeaders = m_AuthenticationHeaderProvider.SanitizeHeaders(existingHeaders);

			base.Navigate(uri, null, postData, requestHeaders);
		}

		public void OnNavigationError(AuthenticationWebBrowserNavigateErrorEventArgs eventArgs)
		{
			OnNavigateError?.Invoke(this, eventArgs);
		}

		public void StopNavigation()
		{
			base.Stop();
		}

		#endregion // Interface Implementations (IAuthenticationWebBrowser)

		#region Private Members

		private AxHost.ConnectionPointCookie m_Cookie;
		private WebBrowserExtendedEvents m_Events;
		private readonly AuthenticationHeaderProvider m_AuthenticationHeaderProvider;

		public EventHandler<AuthenticationWebBrowserNavigateErrorEventArgs> OnNavigateError;

		#endregion // Private Members
	}
}
