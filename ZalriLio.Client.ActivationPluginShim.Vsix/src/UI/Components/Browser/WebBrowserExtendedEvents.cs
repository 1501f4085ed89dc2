/*
 * Receives DWebBrowserEvents2 callbacks from the browser control and forwards two of them to an
 * IAuthenticationWebBrowser. BeforeNavigate2 cancels any request whose headers fail the supplied
 * predicate and restarts it through NavigateWithHeaders. NavigateError cancels the control's own
 * error handling and reports the URL and status code.
 */
using System;
using System.Runtime.InteropServices;
using ZalriLio.Client.ActivationPluginShim.Vsix.UI.Events;

namespace ZalriLio.Client.ActivationPluginShim.Vsix.UI.Components.Browser
{
	internal sealed class WebBrowserExtendedEvents : StandardOleMarshalObject, DWebBrowserEvents2
	{
		public WebBrowserExtendedEvents(IAuthenticationWebBrowser webBrowser, Func<string, bool> validHeadersPredicate)
		{
			if (webBrowser == null)
			{
				throw new ArgumentNullException("webBrowser");
			}

			if (validHeadersPredicate == null)
			{
				throw new ArgumentNullException("validHeadersPredicate");
			}

			m_WebBrowser = webBrowser;
			m_ValidHeadersPredicate = validHeadersPredicate;
		}

		#region Interface Implementations (DWebBrowserEvents2)

		public void BeforeNavigate2(
			[In, MarshalAs(UnmanagedType.IDispatch)]
			object pDispatcher,
			[In]
			[MarshalAs(UnmanagedType.Struct)]
			ref object url,
			[In, MarshalAs(UnmanagedType.Struct)]
			ref object flags,
			[In, MarshalAs(UnmanagedType.Struct)]
			ref object targetFrameName,
			[In, MarshalAs(UnmanagedType.Struct)]
			ref object postData,
			[In, MarshalAs(UnmanagedType.Struct)]
			ref object headers,
			[In, Out]
			ref bool cancel)
		{
			// A request with no headers or no URL, or whose headers already pass, goes ahead
			// untouched. A failing request is cancelled, stopped and resent with the same URL and
			// original headers. Post data is passed only when it arrives as a byte array;
			// otherwise null is passed.
			if (headers == null || url == null || m_ValidHeadersPredicate(headers.ToString()))
			{
				return;
			}
			cancel = true;
			m_WebBrowser.StopNavigation();
			m_WebBrowser.NavigateWithHeaders(new Uri(url.ToString()), headers.ToString(), postData as byte[]);
		}

		public void NavigateError(
			[In, MarshalAs(UnmanagedType.IDispatch)]
			object pDispatcher,
			[In, MarshalAs(UnmanagedType.Struct)]
			ref object url,
			[In, MarshalAs(UnmanagedType.Struct)]
			ref object targetFrameName,
			[In, MarshalAs(UnmanagedType.Struct)]
			ref object statusCode,
			[In, Out]
			ref bool cancel)
		{
			// The status code is unboxed as an int. The URL in the event args may be null.
			cancel = true;
			m_WebBrowser.OnNavigationError(new AuthenticationWebBrowserNavigateErrorEventArgs(url?.ToString(),
				(int)statusCode));
		}

		#endregion // Interface Implementations (DWebBrowserEvents2)

		#region Private Members

		private readonly IAuthenticationWebBrowser m_WebBrowser;

		private readonly Func<string, bool> m_ValidHeadersPredicate;

		#endregion // Private Members
	}
}
