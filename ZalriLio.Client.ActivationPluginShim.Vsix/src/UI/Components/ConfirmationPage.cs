/*
 * Builds the success page shown after authentication: a title with a tick icon tinted in the
 * success style color, a body message, the user's email when one is known, a continue button and
 * an account footer. The constructor creates the child controls first and only then sets text,
 * fonts, styles and event wiring, because each of those steps writes to controls that exist only
 * after InitializeComponent. Clicks on the button and on the footer link are not handled here but
 * passed on to whoever subscribed to the two public handler fields. RefreshStyle reapplies the
 * theme-dependent parts after construction.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using ZalriLio.Client.ActivationPluginShim.Vsix.Properties;
using ZalriLio.Client.ActivationPluginShim.Vsix.UI.Drawing;
using ZalriLio.Client.ActivationPluginShim.Vsix.UI.Events;
using ZalriLio.Client.ActivationPluginShim.Vsix.UI.Navigation;
using ZalriLio.Client.ActivationPluginShim.Vsix.UI.Styles;

namespace ZalriLio.Client.ActivationPluginShim.Vsix.UI.Components {
    internal sealed class ConfirmationPage : UserControl, INavigatableControl, IStyledControl {
        #region API

        public EventHandler OnContinueBtnClick;
        public EventHandler<AuthenticationDialogHyperlinkClickedEventArgs> OnAccountLinkClick;

        public ConfirmationPage() {
            InitializeComponent();
            SetText();
            SetFonts();
            SetStyles();
            RegisterEventHandlers();
        }

        public IButtonControl ContinueButton => m_ContinueBtn;

        /// <summary>
        /// Turns on tab stops for the button and footer. It then numbers the layout, the title, the
        /// body controls with the button, and the footer in that order. It returns the first unused
        /// index so a container can keep numbering after this page.
        /// </summary>
        public int AssignTabIndexes(int nextTabIndex) {
            m_ContinueBtn.TabStop = true;
            m_AccountFooter.TabStop = true;
            m_PageLayout.TabIndex = nextTabIndex++;
            nextTabIndex = m_PageTitle.AssignTabIndexes(nextTabIndex);
            nextTabIndex = TabIndexHelper.AssignTabIndexes(nextTabIndex, m_BodyLayout, m_BodyText, m_EmailAddressLbl, m_UsersEmailAddress, m_ContinueBtn);
            nextTabIndex = m_AccountFooter.AssignTabIndexes(nextTabIndex);
            return nextTabIndex;
        }

        public void RefreshStyle() {
            SetStyles();
            // Refresh child components with styles
            m_AccountFooter.RefreshStyle();
            m_ContinueBtn.RefreshStyle();
        }

        /// <summary>
        /// Null throws, but an empty string hides both the caption and the address so the page
        /// shows no blank email line. Both labels start hidden, so nothing appears until this is
        /// called with a non-empty value.
        /// </summary>
        public void SetUsersEmailAddress(string emailAddress) {
            if (emailAddress == null) {
                throw new ArgumentNullException(nameof(emailAddress));
            }
            m_UsersEmailAddress.Text = emailAddress;
            var isVisible = emailAddress != string.Empty;
            m_EmailAddressLbl.Visible = isVisible;
            m_UsersEmailAddress.Visible = isVisible;
        }

        #endregion

        #region Events

        private void ContinueBtn_Click(object sender, EventArgs args) {
            OnContinueBtnClick?.Invoke(sender, args);
        }

        private void AccountLink_Click(object sender, AuthenticationDialogHyperlinkClickedEventArgs args) {
            OnAccountLinkClick?.Invoke(sender, args);
        }

        #endregion

        #region Private

        private void SetText() {
            m_PageTitle.SetTitle(Resources.AuthSuccessHeaderText);
            // The body text embeds the plain button text, while the button gets a leading '&' so
            // its first character becomes the Alt-key mnemonic. The labels turn mnemonics off, so
            // text containing '&' shows as written.
            var continueButtonText = Resources.AuthSuccessBtnText;
            m_BodyText.Text = string.Format(Resources.AuthSuccessBodyTextTemplate, continueButtonText);
            m_EmailAddressLbl.Text = Resources.EndUserEmailAddressLabelText;
            m_ContinueBtn.Text = $"&{continueButtonText}";
        }

        private void SetFonts() {
            m_BodyText.Font = HoneycombFonts.GetNormalFont(HoneycombFonts.ParagraphFontSize);
            m_EmailAddressLbl.Font = HoneycombFonts.GetNormalFont(HoneycombFonts.ParagraphFontSize);
            m_UsersEmailAddress.Font = HoneycombFonts.GetBoldFont(HoneycombFonts.SubHeadingFontSize);
        }

        /// <summary>
        /// Holds only the color-dependent settings, so RefreshStyle can run it again. The tick icon
        /// is rebuilt in the current success color on each call.
        /// </summary>
        private void SetStyles() {
            m_PageTitle.SetIcon(ImageProvider.CreateImage(Resources.tick_circle_96, StyleProvider.GetStyleColor(HoneycombStyleColor.Success)));
            var styleSet = StyleProvider.GetControlAppearanceSet();
            var normalState = styleSet.Normal;
            m_PageLayout.BackColor = normalState.BackColor;
        }

        private void RegisterEventHandlers() {
            m_AccountFooter.OnAccountLinkClick += AccountLink_Click;
        }

        #endregion

        #region Component Designer

        private IContainer components;
        private TableLayoutPanel m_PageLayout;
        private PageTitle m_PageTitle;
        private FlowLayoutPanel m_BodyLayout;
        private Label m_BodyText;
        private Label m_UsersEmailAddress;
        private AccountFooter m_AccountFooter;
        private HoneycombButton m_ContinueBtn;
        private Label m_EmailAddressLbl;

        protected override void Dispose(bool disposing) {
            if (disposing && components != null) {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent() {
            m_PageLayout = new TableLayoutPanel();
            m_PageTitle = new PageTitle();
            m_BodyLayout = new FlowLayoutPanel();
            m_BodyText = new Label();
            m_EmailAddressLbl = new Label();
            m_UsersEmailAddress = new Label();
            m_AccountFooter = new AccountFooter();
            m_ContinueBtn = new HoneycombButton();
            m_PageLayout.SuspendLayout();
            m_BodyLayout.SuspendLayout();
            SuspendLayout();
            // 
            // m_PageLayout
            // 
            m_PageLayout.ColumnCount = 3;
            m_PageLayout.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 40F));
            m_PageLayout.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100F));
            m_PageLayout.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 40F));
            m_PageLayout.Controls.Add(m_PageTitle, 1, 1);
            m_PageLayout.Controls.Add(m_BodyLayout, 1, 3);
            m_PageLayout.Controls.Add(m_AccountFooter, 1, 6);
            m_PageLayout.Controls.Add(m_ContinueBtn, 1, 4);
            m_PageLayout.Dock = DockStyle.Fill;
            m_PageLayout.Location = new Point(0, 0);
            m_PageLayout.Margin = new Padding(0);
            m_PageLayout.Name = "m_PageLayout";
            m_PageLayout.RowCount = 8;
            m_PageLayout.RowStyles.Add(new RowStyle(SizeType.Absolute, 20F));
            m_PageLayout.RowStyles.Add(new RowStyle(SizeType.Absolute, 40F));
            m_PageLayout.RowStyles.Add(new RowStyle(SizeType.Absolute, 20F));
            m_PageLayout.RowStyles.Add(new RowStyle(SizeType.Percent, 100F));
            m_PageLayout.RowStyles.Add(new RowStyle(SizeType.Absolute, 44F));
            m_PageLayout.RowStyles.Add(new RowStyle(SizeType.Absolute, 20F));
            m_PageLayout.RowStyles.Add(new RowStyle(SizeType.Absolute, 42F));
            m_PageLayout.RowStyles.Add(new RowStyle(SizeType.Absolute, 20F));
            m_PageLayout.Size = new Size(396, 614);
            m_PageLayout.TabIndex = 2201;
            // 
            // m_PageTitle
            // 
            m_PageTitle.Dock = DockStyle.Fill;
            m_PageTitle.Location = new Point(40, 20);
            m_PageTitle.Margin = new Padding(0);
            m_PageTitle.Name = "m_PageTitle";
            m_PageTitle.Size = new Size(316, 40);
            m_PageTitle.TabIndex = 2202;
            m_PageTitle.TabStop = false;
            // 
            // m_BodyLayout
            // 
            m_BodyLayout.Controls.Add(m_BodyText);
            m_BodyLayout.Controls.Add(m_EmailAddressLbl);
            m_BodyLayout.Controls.Add(m_UsersEmailAddress);
            m_BodyLayout.Dock = DockStyle.Fill;
            m_BodyLayout.FlowDirection = FlowDirection.TopDown;
            m_BodyLayout.Location = new Point(40, 80);
            m_BodyLayout.Margin = new Padding(0);
            m_BodyLayout.Name = "m_BodyLayout";
            m_BodyLayout.Size = new Size(316, 408);
            m_BodyLayout.TabIndex = 2203;
            // 
            // m_BodyText
            // 
            m_BodyText.AutoSize = true;
            m_BodyText.Dock = DockStyle.Left;
            m_BodyText.Location = new Point(0, 0);
            m_BodyText.Margin = new Padding(0);
            m_BodyText.Name = "m_BodyText";
            m_BodyText.Size = new Size(0, 13);
            m_BodyText.TabIndex = 2204;
            m_BodyText.UseMnemonic = false;
            // 
            // m_EmailAddressLbl
            // 
            m_EmailAddressLbl.AutoSize = true;
            m_EmailAddressLbl.Location = new Point(0, 33);
            m_EmailAddressLbl.Margin = new Padding(0, 20, 0, 0);
            m_EmailAddressLbl.Name = "m_EmailAddressLbl";
            m_EmailAddressLbl.Size = new Size(0, 13);
            m_EmailAddressLbl.TabIndex = 2205;
            m_EmailAddressLbl.UseMnemonic = false;
            m_EmailAddressLbl.Visible = false;
            // 
            // m_UsersEmailAddress
            // 
            m_UsersEmailAddress.AutoSize = true;
            m_UsersEmailAddress.Dock = DockStyle.Left;
            m_UsersEmailAddress.Location = new Point(0, 48);
            m_UsersEmailAddress.Margin = new Padding(0, 2, 0, 0);
            m_UsersEmailAddress.Name = "m_UsersEmailAddress";
            m_UsersEmailAddress.Size = new Size(0, 13);
            m_UsersEmailAddress.TabIndex = 2206;
            m_UsersEmailAddress.UseMnemonic = false;
            m_UsersEmailAddress.Visible = false;
            // 
            // m_AccountFooter
            // 
            m_AccountFooter.Dock = DockStyle.Fill;
            m_AccountFooter.Location = new Point(40, 552);
            m_AccountFooter.Margin = new Padding(0);
            m_AccountFooter.Name = "m_AccountFooter";
            m_AccountFooter.Size = new Size(316, 42);
            m_AccountFooter.TabIndex = 2208;
            m_AccountFooter.TabStop = false;
            // 
            // m_ContinueBtn
            // 
            m_ContinueBtn.ButtonStyle = HoneycombButtonStyle.Primary;
            m_ContinueBtn.Cursor = Cursors.Hand;
            m_ContinueBtn.Dock = DockStyle.Fill;
            m_ContinueBtn.FlatStyle = FlatStyle.Flat;
            m_ContinueBtn.Font = new Font("Segoe UI", 12F, FontStyle.Regular, GraphicsUnit.Point, 0);
            m_ContinueBtn.Location = new Point(40, 488);
            m_ContinueBtn.Margin = new Padding(0);
            m_ContinueBtn.Name = "m_ContinueBtn";
            m_ContinueBtn.Size = new Size(316, 44);
            m_ContinueBtn.TabIndex = 2207;
            m_ContinueBtn.UseVisualStyleBackColor = true;
            m_ContinueBtn.Click += ContinueBtn_Click;
            // 
            // ConfirmationPage
            // 
            AutoScaleDimensions = new SizeF(6F, 13F);
            AutoScaleMode = AutoScaleMode.Font;
            BackColor = SystemColors.Window;
            Controls.Add(m_PageLayout);
            Margin = new Padding(0);
            Name = "ConfirmationPage";
            Size = new Size(396, 614);
            m_PageLayout.ResumeLayout(false);
            m_BodyLayout.ResumeLayout(false);
            m_BodyLayout.PerformLayout();
            ResumeLayout(false);
        }

        #endregion
    }
}
