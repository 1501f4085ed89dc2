/*
 * Builds the failure page: a title with a cross icon in the error style color, a fixed
 * explanation, an optional error description, a support sentence with a clickable hyperlink part,
 * and a close button. The constructor creates the controls before setting text, fonts, styles and
 * handlers, which all write to those controls. SetErrorDescription stores an identifier that
 * CreateSupportUrl appends to the support address when the link is clicked, so the URL uses the
 * last value passed in. Close clicks and support link clicks go out through the two public handler
 * fields.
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
using ZalriLio.Client.ActivationPluginShim.Vsix.UI.Styles.Appearances;

namespace ZalriLio.Client.ActivationPluginShim.Vsix.UI.Components {
    internal sealed class ErrorPage : UserControl, INavigatableControl, IStyledControl {

        private const string c_AuthTokenIdentifierName = "rgcauthtoken";
        /// <summary>
        /// Set by SetErrorDescription; when it is null or empty, the support URL gets no token
        /// parameter.
        /// </summary>
        private string m_AuthenticationIdentifierValue;
        #region API

        public EventHandler OnCloseBtnClick;
        public EventHandler<AuthenticationDialogHyperlinkClickedEventArgs> OnSupportLinkClick;

        public ErrorPage() {
            InitializeComponent();
            SetText();
            SetFonts();
            SetStyles();
            RegisterEventHandlers();
        }

        public IButtonControl CloseBtn => m_CloseBtn;

        /// <summary>
        /// Enables tab stops on the body panel, the support link and the close button. It then
        /// numbers the layout, the title and the body controls in visual order and returns the next
        /// free index. The link's TabStop is set through its Label type.
        /// </summary>
        public int AssignTabIndexes(int nextTabIndex) {
            m_BodyLayout.TabStop = true;
            ((Label)m_SupportLink).TabStop = true;
            m_CloseBtn.TabStop = true;
            m_PageLayout.TabIndex = nextTabIndex++;
            nextTabIndex = m_PageTitle.AssignTabIndexes(nextTabIndex);
            return TabIndexHelper.AssignTabIndexes(nextTabIndex, m_BodyLayout, m_ErrorExplanation, m_ErrorDescription, m_SupportLink, m_CloseBtn);
        }

        public void RefreshStyle() {
            SetStyles();
            m_CloseBtn.RefreshStyle();
        }

        /// <summary>
        /// A null description throws and an empty one hides the description label. The identifier
        /// is replaced on every call, so leaving it out clears any earlier value.
        /// </summary>
        public void SetErrorDescription(string errorDescription, string authenticationIdentifier = null) {
            if (errorDescription == null) {
                throw new ArgumentNullException(nameof(errorDescription));
            }
            var isVisible = errorDescription != string.Empty;
            m_ErrorDescription.Text = errorDescription;
            m_ErrorDescription.Visible = isVisible;
            m_AuthenticationIdentifierValue = authenticationIdentifier;
        }

        #endregion

        #region Events

        private void SupportLink_LinkClicked(object sender, LinkLabelLinkClickedEventArgs args) {
            var eventArgs = new AuthenticationDialogHyperlinkClickedEventArgs(CreateSupportUrl());
            OnSupportLinkClick?.Invoke(sender, eventArgs);
        }

        /// <summary>
        /// Adds the token as a further query parameter joined with '&amp;'. For example, an
        /// identifier "abc" adds "&amp;rgcauthtoken=abc" to the resource URL, while null or empty
        /// adds nothing.
        /// </summary>
        private string CreateSupportUrl() {
            var url = Resources.FreeSupportChannelUrlRedirectWithParams;
            if (!string.IsNullOrEmpty(m_AuthenticationIdentifierValue)) {
                url += $"&{c_AuthTokenIdentifierName}={m_AuthenticationIdentifierValue}";
            }
            return url;
        }

        private void CloseBtn_Click(object sender, EventArgs args) {
            OnCloseBtnClick?.Invoke(sender, args);
        }

        #endregion

        #region Private

        private void SetText() {
            m_PageTitle.SetTitle(Resources.AuthErrorHeaderText);
            m_ErrorExplanation.Text = Resources.AuthErrorExplanationText;
            m_SupportLink.Text = string.Format(Resources.AuthErrorSupportTextTemplate, Resources.AuthErrorSupportHyperlinkText);
            m_CloseBtn.Text = $"&{Resources.AuthErrorBtnText}";
        }

        private void SetFonts() {
            m_ErrorExplanation.Font = HoneycombFonts.GetNormalFont(HoneycombFonts.ParagraphFontSize);
            m_SupportLink.Font = HoneycombFonts.GetNormalFont(HoneycombFonts.ParagraphFontSize);
        }

        private void SetStyles() {
            var styleSet = StyleProvider.GetControlAppearanceSet();
            var normalState = styleSet.Normal;
            m_PageTitle.SetIcon(ImageProvider.CreateImage(Resources.clear_cross_circle_96, StyleProvider.GetStyleColor(HoneycombStyleColor.Error)));

            m_PageLayout.BackColor = normalState.BackColor;

            HoneycombStyles.StyleTextWithHyperlink(m_SupportLink, normalState.ForeColor);
            // The link starts at the first '{' of the template, which is where the hyperlink text
            // is inserted. For a template "Contact {0} today." and link text "support", the area
            // starts at 8 and spans 7 characters. A template without '{' gives -1, which is
            // clamped to 0. The length is capped at the full text length so the area stays inside
            // the text.
            var linkStart = Resources.AuthErrorSupportTextTemplate.IndexOf("{", StringComparison.Ordinal);
            var linkLength = Resources.AuthErrorSupportHyperlinkText.Length;
            var linkArea = new LinkArea(Math.Max(linkStart, 0), Math.Min(linkLength, m_SupportLink.Text.Length));
            m_SupportLink.LinkArea = linkArea;
        }

        private void RegisterEventHandlers() {
            m_SupportLink.LinkClicked += SupportLink_LinkClicked;
        }

        #endregion

        #region Component Designer

        private IContainer components;
        private TableLayoutPanel m_PageLayout;
        private PageTitle m_PageTitle;
        private FlowLayoutPanel m_BodyLayout;
        private Label m_ErrorExplanation;
        private HoneycombButton m_CloseBtn;
        private Label m_ErrorDescription;
        private DialogLinkLabel m_SupportLink;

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
            m_ErrorExplanation = new Label();
            m_ErrorDescription = new Label();
            m_SupportLink = new DialogLinkLabel();
            m_CloseBtn = new HoneycombButton();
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
            m_PageLayout.Controls.Add(m_CloseBtn, 1, 4);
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
            m_PageLayout.TabIndex = 2101;
            // 
            // m_PageTitle
            // 
            m_PageTitle.Dock = DockStyle.Fill;
            m_PageTitle.Location = new Point(40, 20);
            m_PageTitle.Margin = new Padding(0);
            m_PageTitle.Name = "m_PageTitle";
            m_PageTitle.Size = new Size(316, 40);
            m_PageTitle.TabIndex = 2102;
            m_PageTitle.TabStop = false;
            // 
            // m_BodyLayout
            // 
            m_BodyLayout.Controls.Add(m_ErrorExplanation);
            m_BodyLayout.Controls.Add(m_ErrorDescription);
            m_BodyLayout.Controls.Add(m_SupportLink);
            m_BodyLayout.Dock = DockStyle.Fill;
            m_BodyLayout.FlowDirection = FlowDirection.TopDown;
            m_BodyLayout.Location = new Point(40, 80);
            m_BodyLayout.Margin = new Padding(0);
            m_BodyLayout.Name = "m_BodyLayout";
            m_BodyLayout.Size = new Size(316, 408);
            m_BodyLayout.TabIndex = 2103;
            // 
            // m_ErrorExplanation
            // 
            m_ErrorExplanation.AutoSize = true;
            m_ErrorExplanation.Dock = DockStyle.Left;
            m_ErrorExplanation.Location = new Point(0, 0);
            m_ErrorExplanation.Margin = new Padding(0);
            m_ErrorExplanation.Name = "m_ErrorExplanation";
            m_ErrorExplanation.Size = new Size(0, 13);
            m_ErrorExplanation.TabIndex = 2104;
            m_ErrorExplanation.UseMnemonic = false;
            // 
            // m_ErrorDescription
            // 
            m_ErrorDescription.AutoSize = true;
            m_ErrorDescription.Dock = DockStyle.Left;
            m_ErrorDescription.Location = new Point(0, 33);
            m_ErrorDescription.Margin = new Padding(0, 20, 0, 0);
            m_ErrorDescription.Name = "m_ErrorDescription";
            m_ErrorDescription.Size = new Size(0, 13);
            m_ErrorDescription.TabIndex = 2105;
            m_ErrorDescription.UseMnemonic = false;
            // 
            // m_SupportLink
            // 
            m_SupportLink.AutoSize = true;
            m_SupportLink.Cursor = Cursors.Default;
            m_SupportLink.Dock = DockStyle.Top;
            m_SupportLink.Location = new Point(0, 66);
            m_SupportLink.Margin = new Padding(0, 20, 0, 0);
            m_SupportLink.Name = "m_SupportLink";
            m_SupportLink.Size = new Size(0, 13);
            m_SupportLink.TabIndex = 2106;
            // 
            // m_CloseBtn
            // 
            m_CloseBtn.Cursor = Cursors.Hand;
            m_CloseBtn.Dock = DockStyle.Fill;
            m_CloseBtn.FlatStyle = FlatStyle.Flat;
            m_CloseBtn.Location = new Point(40, 488);
            m_CloseBtn.Margin = new Padding(0);
            m_CloseBtn.Name = "m_CloseBtn";
            m_CloseBtn.Size = new Size(316, 44);
            m_CloseBtn.TabIndex = 2107;
            m_CloseBtn.UseVisualStyleBackColor = true;
            m_CloseBtn.Click += CloseBtn_Click;
            // 
            // ErrorPage
            // 
            AutoScaleDimensions = new SizeF(6F, 13F);
            AutoScaleMode = AutoScaleMode.Font;
            BackColor = SystemColors.Window;
            Controls.Add(m_PageLayout);
            Margin = new Padding(0);
            Name = "ErrorPage";
            Size = new Size(396, 614);
            m_PageLayout.ResumeLayout(false);
            m_BodyLayout.ResumeLayout(false);
            m_BodyLayout.PerformLayout();
            ResumeLayout(false);
        }

        #endregion
    }
}
