/*
 * Declares, for COM interop, a dispatch interface that holds only two of the browser control's
 * navigation events, so that a sink can receive them.
 */
using System.Runtime.InteropServices;

namespace ZalriLio.Client.ActivationPluginShim.Vsix.UI.Components.Browser
{
	/// <summary>
	/// The two events of the browser's DWebBrowserEvents2 source interface that the extra sink handles.
	/// </summary>
	[ComImport, Guid("34A715A0-6587-11D0-924A-0020AFC7AC4D"), InterfaceType(ComInterfaceType.InterfaceIsIDispatch), TypeLibType(TypeLibTypeFlags.FHidden)]
	internal interface DWebBrowserEvents2
	{
		/// <summary>
		/// The DispId must equal the event's dispatch id, because calls reach the sink by that
		/// number. Setting cancel to true stops the navigation.
		/// </summary>
		[DispId(250)]
		void BeforeNavigate2([In, MarshalAs(UnmanagedType.IDispatch)] object pDispatcher, [In] ref object url, [In] ref object flags,
			[In] ref object targetFrameName, [In] ref object postData, [In] ref object headers, [In, Out] ref bool cancel);

		/// <summary>
		/// Raised when navigation fails; statusCode carries the error code the browser reports.
		/// </summary>
		[DispId(271)]
		void NavigateError([In, MarshalAs(UnmanagedType.IDispatch)] object pDispatcher, [In] ref object url, [In] ref object targetFrameName,
			[In] ref object statusCode, [In, Out] ref bool cancel);
	}
}
