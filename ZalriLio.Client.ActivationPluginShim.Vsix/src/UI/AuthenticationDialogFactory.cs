/*
 * Creates the WinForms authentication dialog, sized from the display's DPI scaling. Each call
 * makes a graphics inspector, reads the horizontal and vertical scale factors, and scales the base
 * size of 400 by 665. Either side that comes out smaller than the base value is raised back to it.
 * The new dialog receives the owning window, controller and browser callback shared by all dialogs
 * from this factory, and the caller owns and disposes it.
 */
using System;
using System.Windows.Forms;
using ZalriLio.Client.ActivationPluginShim.UI.Common;

namespace ZalriLio.Client.ActivationPluginShim.Vsix.UI
{
    internal sealed class AuthenticationDialogFactory : IAuthenticationDialogFactory
    {
        private const int c_DialogBaseWidth = 400;
        private const int c_DialogBaseHeight = 665;

        private readonly IWin32Window m_OwningWindow;
        /// <summary>
        /// A factory rather than one instance, because each inspector is disposed as soon as the
        /// scaling has been read.
        /// </summary>
        private readonly Func<IGraphicsInspector> m_GraphicsInspectorFactory;
        private readonly IAuthenticationDialogController m_AuthenticationDialogController;
        private readonly IBrowserCallback m_BrowserCallback;

        public AuthenticationDialogFactory(IWin32Window owningWindow, Func<IGraphicsInspector> graphicsInspectorFactory,
                                           IAuthenticationDialogController authenticationDialogController, IBrowserCallback browserCallback)
        {
            if (graphicsInspectorFactory == null)
            {
                throw new ArgumentNullException("graphicsInspectorFactory");
            }
            if (authenticationDialogController == null)
            {
                throw new ArgumentNullException("authenticationDialogController");
            }
            if (browserCallback == null)
            {
                throw new ArgumentNullException("browserCallback");
            }

            m_OwningWindow = owningWindow;
            m_GraphicsInspectorFactory = graphicsInspectorFactory;
            m_AuthenticationDialogController = authenticationDialogController;
            m_BrowserCallback = browserCallback;
        }

        public IDisposableShimDialog CreateAuthenticationDialog()
        {
            // The inspector is disposed once the size is computed; the dialog keeps no reference
            // to it.
            using (var graphicsInspector = m_GraphicsInspectorFactory())
            {
                var horizontalScale = graphicsInspector.GetHorizontalDpiAwareScaling();
                var verticalScale = graphicsInspector.GetVerticalDpiAwareScaling();
                // At a scale of 1.5 the width is 600 and the height is 997 (665 × 1.5 = 997.5,
                // truncated). At 0.8 the width would be 320, so Math.Max raises it back to 400.
                var width = Math.Max(ScaleDimension(horizontalScale, c_DialogBaseWidth), c_DialogBaseWidth);
                var height = Math.Max(ScaleDimension(verticalScale, c_DialogBaseHeight), c_DialogBaseHeight);

                return new WinformsAuthenticationDialog(m_OwningWindow, width, height, m_AuthenticationDialogController, m_BrowserCallback);
            }
        }

        private static int ScaleDimension(float factor, int dimension)
        {
            // The cast truncates toward zero, so any fractional pixel is dropped, not rounded.
            return (int) (factor*dimension);
        }
    }
}
