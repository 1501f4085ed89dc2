/*
 * Creates licensing dialogs for WinForms, scaling the requested browser size by the screen's DPI.
 * Each dialog gets its own URL processor and, when one was supplied, the product icon. The two
 * CreateDialog overloads differ only in whether the dialog starts from a URI or from an HTML
 * string.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Zalrilio.Client.Common;

namespace ZalriLio.Client.ActivationPluginShim.UI.WinForms
{
    internal sealed class WinFormsLicensingDialogFactory : ILicensingDialogFactory
    {
        /// <summary>
        /// Computed once, when the type is first used, as the screen device's horizontal DPI
        /// relative to 96; at 144 DPI this gives 1.5.
        /// </summary>
        static readonly float Dpi = Graphics.FromHwnd(IntPtr.Zero).DpiX / 96f;

        private readonly IWin32Window m_ParentForm;
        private readonly Icon m_ProductIcon;
        private readonly IZalriLioClientLogger m_Log;

        public WinFormsLicensingDialogFactory(IWin32Window parentForm, Icon productIcon, IZalriLioClientLogger log)
        {
            if (log == null)
            {
                throw new ArgumentNullException("log");
            }
            m_ParentForm = parentForm;
            m_ProductIcon = productIcon;
            m_Log = log;
        }

        #region Implementation of ILicensingDialogFactory

        /// <summary>
        /// Both sizes are scaled before they reach the dialog, which treats them as the size of the
        /// browser area.
        /// </summary>
        public IDisposableShimDialog CreateDialog(Uri uri, int width, int height, IStaticPageProvider staticPageProvider)
        {
            if (uri == null)
            {
                throw new ArgumentNullException("uri");
            }
            if (staticPageProvider == null)
            {
                throw new ArgumentNullException("staticPageProvider");
            }

            // Each dialog gets its own processor instance.
            var urlProcessor = new ClientUrlProcessor();

            var dialog = new WinFormsLicensingDialog(m_ParentForm, uri, Scaled(width), Scaled(height), staticPageProvider, urlProcessor, m_Log);
            // Without a product icon, the dialog keeps the icon loaded from its resources.
            if (m_ProductIcon != null)
            {
                dialog.Icon = m_ProductIcon;
            }
            return dialog;
        }

        public IDisposableShimDialog CreateDialog(String html, Int32 width, Int32 height, IStaticPageProvider staticPageProvider)
        {
            if (html == null)
            {
                throw new ArgumentNullException("html");
            }
            if (staticPageProvider == null)
            {
                throw new ArgumentNullException("staticPageProvider");
            }

            var urlProcessor = new ClientUrlProcessor();

            var dialog = new WinFormsLicensingDialog(m_ParentForm, html, Scaled(width), Scaled(height), staticPageProvider, urlProcessor, m_Log);
            if (m_ProductIcon != null)
            {
                dialog.Icon = m_ProductIcon;
            }
            return dialog;
        }

        #endregion

        /// <summary>
        /// The cast truncates: at 1.25 scaling, 401 becomes 501.25 and then 501. The same method
        /// also scales heights.
        /// </summary>
        static int Scaled(int width)
        {
            return (Int32)(width * Dpi);
        }
    }
}
