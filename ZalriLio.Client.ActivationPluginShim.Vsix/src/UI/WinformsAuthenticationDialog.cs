/*
 * A borderless WinForms form that runs an authentication flow: a fixed header above a body panel
 * that stacks five full-size pages, only one visible at a time. Callers fill in the browser URI,
 * user descriptor or error text, then display the form modal or modeless. Browser navigation, link
 * clicks, logout and first display are all forwarded to the controller, which can veto each
 * navigation. The constructor's order matters: controls must exist before the view map, tab order,
 * styles and handlers use them.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using ZalriLio.Client.ActivationPluginShim.UI.Common;
using ZalriLio.Client.ActivationPluginShim.Vsix.UI.Components;
using ZalriLio.Client.ActivationPluginShim.Vsix.UI.Events;
using ZalriLio.Client.ActivationPluginShim.Vsix.UI.Navigation;
using ZalriLio.Client.ActivationPluginShim.Vsix.UI.Styles;
using View = ZalriLio.Client.ActivationPluginShim.Vsix.UI.Navigation.View;

namespace ZalriLio.Client.ActivationPluginShim.Vsix.UI
{
	internal sealed class WinformsAuthenticationDialog : Form, IAuthenticationDialog, IDisposableShimDialog
	{
		/// <summary>
		/// Filled once by PopulateDialogViewMap and read by ShowViewControl and HideOtherViews.
		/// </summary>
		private readonly IDictionary<View, Control> m_DialogViewControlMap = new Dictionary<View, Control>();
		private readonly IWin32Window m_OwningWindow;
		private readonly IAuthenticationDialogController m_AuthenticationDialogController;
		private readonly IBrowserCallback m_BrowserCallback;
		/// <summary>
		/// These are the Win32 WM_NCLBUTTONDOWN and HTCAPTION values. Sending them tells Windows
		/// the caption was pressed, so it starts a window move.
		/// </summary>
		private const int c_WmNclbuttondown = 0xA1;
		private const int c_HtCaption = 0x2;
		private IContainer components;
		private TableLayoutPanel m_MainTableLayout;
		private Header m_Header;
		private Panel m_BodyPanel;
		private Components.Browser.AuthenticationWebBrowser m_WebBrowser;
		private ProgressPage m_ProgressPage;
		private ConfirmationPage m_ConfirmationPage;
		private ErrorPage m_ErrorPage;
		private LogoutPage m_LogoutPage;

		[DllImport("user32.dll")]
		public static extern int SendMessage(IntPtr hWnd, int msg, int wParam, int lParam);

		[DllImport("user32.dll")]
		public static extern bool ReleaseCapture();

		/// <summary>
		/// The owner may be null, and the form is then shown without one. Width and height also
		/// become MinimumSize, so the form cannot shrink below its starting size.
		/// </summary>
		public WinformsAuthenticationDialog(IWin32Window owningWindow, int width, int height,
		                                    IAuthenticationDialogController authenticationDialogController,
		                                    IBrowserCallback browserCallback)
		{
			if (authenticationDialogController == null) throw new ArgumentNullException("authenticationDialogController");
			if (browserCallback == null) throw new ArgumentNullException("browserCallback");

			m_OwningWindow = owningWindow;
			m_AuthenticationDialogController = authenticationDialogController;
			m_BrowserCallback = browserCallback;

			InitializeComponent();

			// Defers layout while sizes and styles change. ResumeLayout(false) then resumes
			// without forcing an immediate layout pass.
			SuspendLayout();

			PopulateDialogViewMap();
			SetupNavigation();
			SetStyles();
			RegisterEventHandlers();

			Size = new Size(width, height);
			MinimumSize = new Size(width, height);

			ResumeLayout(false);
		}

		public View CurrentView { get; private set; }

		public void SetAuthenticationUri(Uri uri)
		{
			if (uri == null) throw new ArgumentNullException("uri");
			m_WebBrowser.NavigateWithHeaders(uri);
		}

		public void ShowView(View view)
		{
			// Clears any Enter-key button left by the previous view. The Authentication and
			// Progress views get none.
			SetFormAcceptButton(null);

			switch (view)
			{
				case View.Authentication:
					ShowViewControl(view);
					break;

				case View.Confirmation:
					ShowViewControl(view);
					SetFormAcceptButton(m_ConfirmationPage.ContinueButton);
					break;

				case View.Error:
					ShowViewControl(view);
					SetFormAcceptButton(m_ErrorPage.CloseBtn);
					break;

				case View.Logout:
					ShowViewControl(view);
					SetFormAcceptButton(m_Header.CloseButton);
					break;

				case View.Progress:
					ShowViewControl(view);
					break;

				default:
					throw new ArgumentOutOfRangeException("view", view, "A non-standard authentication view was requested.");
			}
		}

		public void SetAuthenticatedUserDescriptor(string descriptor)
		{
			if (descriptor == null) throw new ArgumentNullException("descriptor");
			m_ConfirmationPage.SetUsersEmailAddress(descriptor);
			m_LogoutPage.SetUsersEmailAddress(descriptor);
		}

		public void SetLastErrorDescription(string errorDescription, string authenticationIdentifier = null)
		{
			if (errorDescription == null) throw new ArgumentNullException("errorDescription");
			m_ErrorPage.SetErrorDescription(errorDescription, authenticationIdentifier);
		}

		public void DisplayModal()
		{
			if (m_OwningWindow == null) ShowDialog();
			else ShowDialog(m_OwningWindow);
		}

		public void DisplayModeless()
		{
			if (m_OwningWindow == null) Show();
			else Show(m_OwningWindow);
		}

		public void GiveFocus()
		{
			Focus();
		}

		public void OnClosed(Action action)
		{
			if (action == null) throw new ArgumentNullException("action");
			// Each call adds one more handler, so several registered actions all run on close.
			Closed += (sender, args) => action();
		}

		protected override void OnResize(EventArgs e)
		{
			base.OnResize(e);
			// Any resize snaps the window back to Normal state, which undoes maximise or minimise.
			WindowState = FormWindowState.Normal;
		}

		private void RegisterEventHandlers()
		{
			SystemColorsChanged += OnSystemColorsChanged;

			m_Header.MouseDown += Dialog_MouseDown;

			m_Header.OnCloseBtnClick += delegate { Close(); };

			m_WebBrowser.ObjectForScripting = m_BrowserCallback;
			// Navigation is cancelled whenever the controller returns false for the target URL.
			m_WebBrowser.Navigating += (sender, args) => args.Cancel = !m_AuthenticationDialogController.OnNavigation(this, args.Url);
			m_WebBrowser.Navigated += (sender, args) => m_AuthenticationDialogController.OnNavigated(this, args.Url);
			m_WebBrowser.OnNavigateError += (sender, args) => m_AuthenticationDialogController.OnNavigationError(this, args);

			m_ConfirmationPage.OnContinueBtnClick += delegate { Close(); };
			m_ConfirmationPage.OnAccountLinkClick += (sender, args) => m_AuthenticationDialogController.OnHyperlinkClick(args.Address);

			m_ErrorPage.OnSupportLinkClick += (sender, args) => m_AuthenticationDialogController.OnHyperlinkClick(args.Address);
			m_ErrorPage.OnCloseBtnClick += delegate { Close(); };

			m_LogoutPage.OnLogoutBtnClick += delegate { m_AuthenticationDialogController.OnLogout(this); };
			m_LogoutPage.OnAccountLinkClick += (sender, args) => m_AuthenticationDialogController.OnHyperlinkClick(args.Address);

			// Shown fires on first display, so the controller starts only after the form is
			// visible.
			Shown += (sender, args) => m_AuthenticationDialogController.OnInitialised(this);
		}

		private void OnSystemColorsChanged(object sender, EventArgs args)
		{
			SetStyles();
			m_Header.RefreshStyle();
			m_ErrorPage.RefreshStyle();
			m_ConfirmationPage.RefreshStyle();
			m_LogoutPage.RefreshStyle();
		}

		private void SetFormAcceptButton(IButtonControl buttonControl)
		{
			AcceptButton = buttonControl;
		}

		private void ShowViewControl(View view)
		{
			var viewControl = m_DialogViewControlMap[view];

			// The new view is shown and focused before the others are hidden, and CurrentView
			// changes only when the map lookup succeeds.
			viewControl.Show();
			viewControl.Focus();

			CurrentView = view;
			HideOtherViews(view);
		}

		private void HideOtherViews(View view)
		{
			foreach (var viewControlMapping in m_DialogViewControlMap.Where(viewControlMapping => viewControlMapping.Key != view))
			{
				viewControlMapping.Value.Hide();
			}
		}

		private void SetStyles()
		{
			var frameAppearance = StyleProvider.GetFrameAppearanceSet().Normal;
			var controlAppearance = StyleProvider.GetControlAppearanceSet().Normal;

			// The body panel has padding (1,0,1,1), so its back colour shows as a one-pixel frame
			// on the left, right and bottom of the docked page.
			m_BodyPanel.BackColor = frameAppearance.BorderColor;
			BackColor = controlAppearance.BackColor;
			ForeColor = controlAppearance.ForeColor;
		}

		private void SetupNavigation()
		{
			// Pressing Escape clicks the header's close button.
			CancelButton = m_Header.CloseButton;

			m_Header.TabStop = false;
			m_ErrorPage.TabStop = true;
			m_ConfirmationPage.TabStop = true;
			m_LogoutPage.TabStop = true;
			m_ProgressPage.TabStop = false;
			m_WebBrowser.TabStop = true;

			// These indexes and TabStop values overwrite the designer's 1000, 2000 and similar
			// values. For example, the layout gets 0 and the header gets 1. The header's own
			// controls are numbered from 2, and its return value becomes the counter for the body
			// panel.
			var tabIndex = 0;

			m_MainTableLayout.TabIndex = tabIndex++;
			m_Header.TabIndex = tabIndex++;
			tabIndex = m_Header.AssignTabIndexes(tabIndex);
			m_BodyPanel.TabIndex = tabIndex++;
			m_ErrorPage.TabIndex = tabIndex++;
			tabIndex = m_ErrorPage.AssignTabIndexes(tabIndex);
			m_ConfirmationPage.TabIndex = tabIndex++;
			tabIndex = m_ConfirmationPage.AssignTabIndexes(tabIndex);
			m_LogoutPage.TabIndex = tabIndex++;
			tabIndex = m_LogoutPage.AssignTabIndexes(tabIndex);
			m_ProgressPage.TabIndex = tabIndex++;
			m_WebBrowser.TabIndex = tabIndex;
		}

		private void PopulateDialogViewMap()
		{
			m_DialogViewControlMap.Add(View.Authentication, m_WebBrowser);
			m_DialogViewControlMap.Add(View.Confirmation, m_ConfirmationPage);
			m_DialogViewControlMap.Add(View.Logout, m_LogoutPage);
			m_DialogViewControlMap.Add(View.Error, m_ErrorPage);
			m_DialogViewControlMap.Add(View.Progress, m_ProgressPage);
		}

		private void Dialog_MouseDown(object sender, MouseEventArgs e)
		{
			// Only a left-button press on the header starts a drag.
			if (!sender.Equals(m_Header) || (e.Button != MouseButtons.Left))
				return;
			// Releases the capture the header took on mouse-down, so the system can take over the
			// move.
			ReleaseCapture();
			SendMessage(Handle, c_WmNclbuttondown, c_HtCaption, 0);
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// The header row is a fixed 50 pixels and the body fills the rest. Every page except the
		/// progress page starts hidden.
		/// </summary>
		private void InitializeComponent()
		{
            this.m_MainTableLayout = new System.Windows.Forms.TableLayoutPanel();
            this.m_Header = new Header();
            this.m_BodyPanel = new System.Windows.Forms.Panel();
            this.m_ErrorPage = new ErrorPage();
            this.m_ConfirmationPage = new ConfirmationPage();
            this.m_LogoutPage = new LogoutPage();
            this.m_ProgressPage = new ProgressPage();
            this.m_WebBrowser = new ZalriLio.Client.ActivationPluginShim.Vsix.UI.Components.Browser.AuthenticationWebBrowser();
            this.m_MainTableLayout.SuspendLayout();
            this.m_BodyPanel.SuspendLayout();
            this.SuspendLayout();
            // 
            // m_MainTableLayout
            // 
            this.m_MainTableLayout.ColumnCount = 1;
            this.m_MainTableLayout.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.m_MainTableLayout.Controls.Add(this.m_Header, 0, 0);
            this.m_MainTableLayout.Controls.Add(this.m_BodyPanel, 0, 1);
            this.m_MainTableLayout.Dock = System.Windows.Forms.DockStyle.Fill;
            this.m_MainTableLayout.Location = new System.Drawing.Point(0, 0);
            this.m_MainTableLayout.Margin = new System.Windows.Forms.Padding(0);
            this.m_MainTableLayout.Name = "m_MainTableLayout";
            this.m_MainTableLayout.RowCount = 2;
            this.m_MainTableLayout.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 50F));
            this.m_MainTableLayout.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.m_MainTableLayout.Size = new System.Drawing.Size(400, 665);
            this.m_MainTableLayout.TabIndex = 0;
            // 
            // m_Header
            // 
            this.m_Header.BackColor = System.Drawing.SystemColors.ControlDarkDark;
            this.m_Header.Dock = System.Windows.Forms.DockStyle.Fill;
            this.m_Header.Location = new System.Drawing.Point(0, 0);
            this.m_Header.Margin = new System.Windows.Forms.Padding(0);
            this.m_Header.Name = "m_Header";
            this.m_Header.Size = new System.Drawing.Size(400, 50);
            this.m_Header.TabIndex = 1000;
            // 
            // m_BodyPanel
            // 
            this.m_BodyPanel.Controls.Add(this.m_ErrorPage);
            this.m_BodyPanel.Controls.Add(this.m_ConfirmationPage);
            this.m_BodyPanel.Controls.Add(this.m_LogoutPage);
            this.m_BodyPanel.Controls.Add(this.m_ProgressPage);
            this.m_BodyPanel.Controls.Add(this.m_WebBrowser);
            this.m_BodyPanel.Dock = System.Windows.Forms.DockStyle.Fill;
            this.m_BodyPanel.Location = new System.Drawing.Point(0, 50);
            this.m_BodyPanel.Margin = new System.Windows.Forms.Padding(0);
            this.m_BodyPanel.Name = "m_BodyPanel";
            this.m_BodyPanel.Padding = new System.Windows.Forms.Padding(1, 0, 1, 1);
            this.m_BodyPanel.Size = new System.Drawing.Size(400, 615);
            this.m_BodyPanel.TabIndex = 2000;
            // 
            // m_ErrorPage
            // 
            this.m_ErrorPage.BackColor = System.Drawing.SystemColors.Window;
            this.m_ErrorPage.Dock = System.Windows.Forms.DockStyle.Fill;
            this.m_ErrorPage.Location = new System.Drawing.Point(1, 0);
            this.m_ErrorPage.Margin = new System.Windows.Forms.Padding(0);
            this.m_ErrorPage.Name = "m_ErrorPage";
            this.m_ErrorPage.Size = new System.Drawing.Size(398, 614);
            this.m_ErrorPage.TabIndex = 2100;
            this.m_ErrorPage.TabStop = false;
            this.m_ErrorPage.Visible = false;
            // 
            // m_ConfirmationPage
            // 
            this.m_ConfirmationPage.BackColor = System.Drawing.SystemColors.Window;
            this.m_ConfirmationPage.Dock = System.Windows.Forms.DockStyle.Fill;
            this.m_ConfirmationPage.Location = new System.Drawing.Point(1, 0);
            this.m_ConfirmationPage.Margin = new System.Windows.Forms.Padding(0);
            this.m_ConfirmationPage.Name = "m_ConfirmationPage";
            this.m_ConfirmationPage.Size = new System.Drawing.Size(398, 614);
            this.m_ConfirmationPage.TabIndex = 2200;
            this.m_ConfirmationPage.TabStop = false;
            this.m_ConfirmationPage.Visible = false;
            // 
            // m_LogoutPage
            // 
            this.m_LogoutPage.BackColor = System.Drawing.SystemColors.Window;
            this.m_LogoutPage.Dock = System.Windows.Forms.DockStyle.Fill;
            this.m_LogoutPage.Location = new System.Drawing.Point(1, 0);
            this.m_LogoutPage.Margin = new System.Windows.Forms.Padding(0);
            this.m_LogoutPage.Name = "m_LogoutPage";
            this.m_LogoutPage.Size = new System.Drawing.Size(398, 614);
            this.m_LogoutPage.TabIndex = 2300;
            this.m_LogoutPage.TabStop = false;
            this.m_LogoutPage.Visible = false;
            // 
            // m_ProgressPage
            // 
            this.m_ProgressPage.BackColor = System.Drawing.SystemColors.Window;
            this.m_ProgressPage.Dock = System.Windows.Forms.DockStyle.Fill;
            this.m_ProgressPage.Location = new System.Drawing.Point(1, 0);
            this.m_ProgressPage.Margin = new System.Windows.Forms.Padding(0);
            this.m_ProgressPage.Name = "m_ProgressPage";
            this.m_ProgressPage.Size = new System.Drawing.Size(398, 614);
            this.m_ProgressPage.TabIndex = 2400;
            this.m_ProgressPage.TabStop = false;
            // 
            // m_WebBrowser
            // 
            this.m_WebBrowser.AllowWebBrowserDrop = false;
            this.m_WebBrowser.Dock = System.Windows.Forms.DockStyle.Fill;
            this.m_WebBrowser.IsWebBrowserContextMenuEnabled = false;
            this.m_WebBrowser.Location = new System.Drawing.Point(1, 0);
            this.m_WebBrowser.Margin = new System.Windows.Forms.Padding(0);
            this.m_WebBrowser.MinimumSize = new System.Drawing.Size(20, 20);
            this.m_WebBrowser.Name = "m_WebBrowser";
            this.m_WebBrowser.ScriptErrorsSuppressed = true;
            this.m_WebBrowser.ScrollBarsEnabled = false;
            this.m_WebBrowser.Size = new System.Drawing.Size(398, 614);
            this.m_WebBrowser.TabIndex = 2500;
            this.m_WebBrowser.TabStop = false;
            this.m_WebBrowser.Visible = false;
            // 
            // WinformsAuthenticationDialog
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(400, 665);
            this.ControlBox = false;
            this.Controls.Add(this.m_MainTableLayout);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "WinformsAuthenticationDialog";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Zalrilio Authentication";
            this.m_MainTableLayout.ResumeLayout(false);
            this.m_BodyPanel.ResumeLayout(false);
            this.ResumeLayout(false);

		}
	}
}
