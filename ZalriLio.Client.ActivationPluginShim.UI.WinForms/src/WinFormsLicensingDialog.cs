/*
 * Hosts a web browser in a fixed-size dialog that opens either a starting URL or a supplied HTML
 * string. On every navigation the dialog decides whether to let it proceed, close itself, swap in
 * a static client-not-contactable page, or hand the link to the system's default handler. Both
 * public constructors chain to a private one that builds the controls, hooks the Navigating event,
 * exposes a script callback object and resizes the form so the browser area matches the requested
 * size. The public constructors then store the content source and helpers, and the content itself
 * is loaded only when the form's Load event fires.
 */
using System;
using System.Windows.Forms;
using ZalriLio.Client.ActivationPluginShim.UI.Common;
using Zalrilio.Client.Common;

namespace ZalriLio.Client.ActivationPluginShim.UI.WinForms
{
    public partial class WinFormsLicensingDialog : Form, IDisposableShimDialog
    {
        /// <summary>
        /// Null when the HTML-string constructor is used, and it is passed to the URL processor as
        /// the reference URL for each navigation.
        /// </summary>
        private readonly Uri m_InitialUrl;
        /// <summary>
        /// Used only when no initial URL is set, because Load checks the URL first.
        /// </summary>
        private readonly string m_HtmlBody;
        private readonly IStaticPageProvider m_StaticPageProvider;
        private readonly IClientUrlProcessor m_ClientUrlProcessor;
        private readonly IZalriLioClientLogger m_Log;
        /// <summary>
        /// Optional owner; when null, the dialog is shown without an owner.
        /// </summary>
        private readonly IWin32Window m_OwningWindow;

        /// <summary>
        /// Exposed to page script through ObjectForScripting, so scripts in the loaded page can
        /// call into it.
        /// </summary>
        private IBrowserCallback m_BrowserCallback;

        public sealed override string Text
        {
            get
            {
                return base.Text;
            }
            set
            {
                base.Text = value;
            }
        }

        /// <summary>
        /// Width and height go to the private constructor, which treats them as the size of the
        /// browser area rather than the outer window.
        /// </summary>
        public WinFormsLicensingDialog(IWin32Window owningForm, Uri initialUrl, int width, int height, IStaticPageProvider staticPageProvider, IClientUrlProcessor clientUrlProcessor, IZalriLioClientLogger log)
            : this(owningForm, width, height, log)
        {
            if (staticPageProvider == null)
            {
                throw new ArgumentNullException("staticPageProvider");
            }
            m_InitialUrl = initialUrl;
            m_StaticPageProvider = staticPageProvider;
            m_ClientUrlProcessor = clientUrlProcessor;
        }

        public WinFormsLicensingDialog(IWin32Window owningForm, string htmlBody, int width, int height, IStaticPageProvider staticPageProvider, IClientUrlProcessor clientUrlProcessor, IZalriLioClientLogger log)
            : this(owningForm, width, height, log)
        {
            if (staticPageProvider == null)
            {
                throw new ArgumentNullException("staticPageProvider");
            }
            m_HtmlBody = htmlBody;
            m_StaticPageProvider = staticPageProvider;
            m_ClientUrlProcessor = clientUrlProcessor;
        }

        /// <summary>
        /// InitializeComponent has to run first, because the browser control it creates is
        /// configured immediately afterwards.
        /// </summary>
        private WinFormsLicensingDialog(IWin32Window owningForm, int width, int height, IZalriLioClientLogger log)
        {
            if (log == null)
            {
                throw new ArgumentNullException("log");
            }

            InitializeComponent();

            m_Log = log;
            m_BrowserCallback = new BrowserCallback(log);

            ShowInTaskbar = false;

            m_OwningWindow = owningForm;

            m_Browser.IsWebBrowserContextMenuEnabled = false;
            m_Browser.AllowWebBrowserDrop = false;
            m_Browser.Navigating += new WebBrowserNavigatingEventHandler(browser_Navigation);
            m_Browser.ObjectForScripting = m_BrowserCallback;

            // Shifts the outer form size by the gap between the requested and designed browser
            // size, so borders and caption keep their size. For example, with the designed 284x402
            // browser and a requested 400x500, the form grows by 116 and 98, and the docked
            // browser fills the new 400x500 area.
            Width = Width + (width - m_Browser.Width);
            Height = Height + (height - m_Browser.Height);
        }

        protected override bool ProcessDialogKey(Keys keyData)
        {
            // Escape closes the dialog, and returning true stops the key from being processed
            // further.
            if (keyData == Keys.Escape)
            {
                Close();
                return true;
            }
            else
            {
                return base.ProcessDialogKey(keyData);
            }
        }

        private WinFormsLicensingDialog()
        {
            InitializeComponent();
            m_Browser.Navigating += new WebBrowserNavigatingEventHandler(browser_Navigation);
        }

        /// <summary>
        /// If neither a URL nor an HTML body was set, the browser is left empty.
        /// </summary>
        private void LicensingClientUI_Load(object sender, EventArgs e)
        {
            if (m_InitialUrl != null)
            {
                m_Browser.Navigate(m_InitialUrl);
            }
            else if (m_HtmlBody != null)
            {
                m_Browser.DocumentText = m_HtmlBody;
            }
        }

        void browser_Navigation(object sender, WebBrowserNavigatingEventArgs e)
        {
            // When the dialog was built from an HTML string, the reference URL passed here is
            // null.
            var urlType = m_ClientUrlProcessor.IdentifyUrlType(e.Url, m_InitialUrl);

            switch (urlType)
            {
                case ClientUrlType.SpecialUrlCloseBrowser:
                    // Setting DialogResult on a modal form ends ShowDialog, while a modeless form
                    // has to be closed explicitly.
                    if (Modal)
                    {
                        DialogResult = DialogResult.Cancel;
                    }
                    else
                    {
                        Close();
                    }

                    // Cancelling keeps the browser from requesting the special URL.
                    e.Cancel = true;
                    break;
                case ClientUrlType.SpecialUrlNoClient:
                    // The static page replaces the current content instead of the requested URL.
                    m_Browser.DocumentText = m_StaticPageProvider.ProvideClientNotContactablePage();
                    e.Cancel = true;
                    break;
                case ClientUrlType.NormalUrlNewWindow:
                    // Special query keys are stripped before the URL leaves the dialog. Only
                    // absolute http or https results are passed to Process.Start, and anything
                    // else is dropped without a message.
                    var externalUrl = m_ClientUrlProcessor.RemoveQueryStringSpecialKeys(e.Url);
                    if (IsWebUrl(externalUrl))
                    {
                        System.Diagnostics.Process.Start(externalUrl);
                    }
                    e.Cancel = true;
                    break;
                // Ordinary URLs are left to load inside the dialog.
                case ClientUrlType.NormalUrl:
                    break;
                default:
                    // Reached only for a value outside the four enum members.
                    throw new ArgumentOutOfRangeException("Unrecognised ClientUrlType " + urlType);
            }
        }

        private static bool IsWebUrl(string url)
        {
            Uri parsed;
            return Uri.TryCreate(url, UriKind.Absolute, out parsed)
                && (parsed.Scheme == Uri.UriSchemeHttp || parsed.Scheme == Uri.UriSchemeHttps);
        }

        /// <summary>
        /// Blocks until the dialog closes, and the owner is used only when one was supplied.
        /// </summary>
        public void DisplayModal()
        {
            if (m_OwningWindow == null)
            {
                ShowDialog();
            }
            else
            {
                ShowDialog(m_OwningWindow);
            }
        }

        /// <summary>
        /// Returns at once, leaving the dialog open alongside its owner.
        /// </summary>
        public void DisplayModeless()
        {
            if (m_OwningWindow == null)
            {
                Show();
            }
            else
            {
                Show(m_OwningWindow);
            }
        }

        public void GiveFocus()
        {
            Focus();
        }

        /// <summary>
        /// Each call adds another handler, so registering twice runs the action twice, and the
        /// action ignores the sender and event arguments.
        /// </summary>
        public void OnClosed(Action action)
        {
            if (action == null)
            {
                throw new ArgumentNullException("action");
            }
            Closed += (sender, args) => action();
        }
    }
}
