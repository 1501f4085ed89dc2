/*
 * Shows the sign-out page: a title with an account icon, body text naming the log-out button, an
 * optional read-only email address, the log-out button and an account footer. The constructor
 * fills text, fonts and styles from resources and the style provider, then wires the handlers. The
 * button click and the footer's account-link click are forwarded unchanged through
 * OnLogoutBtnClick and OnAccountLinkClick. SetUsersEmailAddress decides whether the address row is
 * shown.
 */
using System;
using System.Windows.Forms;
using ZalriLio.Client.ActivationPluginShim.Vsix.UI.Drawing;
using ZalriLio.Client.ActivationPluginShim.Vsix.UI.Events;
using ZalriLio.Client.ActivationPluginShim.Vsix.UI.Navigation;
using ZalriLio.Client.ActivationPluginShim.Vsix.UI.Styles;
using ZalriLio.Client.ActivationPluginShim.Vsix.UI.Styles.Appearances;
using ZalriLio.Client.ActivationPluginShim.Vsix.Properties;

namespace ZalriLio.Client.ActivationPluginShim.Vsix.UI.Components
{
    internal sealed partial class LogoutPage : UserControl, INavigatableControl, IStyledControl
    {
        #region " Public Events "

        public EventHandler                                                 OnLogoutBtnClick;
        public EventHandler<AuthenticationDialogHyperlinkClickedEventArgs>  OnAccountLinkClick;

        #endregion

        public LogoutPage()
        {
            InitializeComponent();
            SetText();
            SetFonts();
            SetStyles();
            RegisterEventHandlers();
        }

        /// <summary>
        /// A <see cref="System.Windows.Forms.IButtonControl"/> for the <see cref="HoneycombButton"/>.
        /// </summary>
        /// <seealso cref="INavigatableControl"/>
        public IButtonControl LogoutButton { get { return m_LogoutBtn; } }

        /// <inheritDoc/>
        public int AssignTabIndexes(Int32 nextTabIndex)
        {
            // Turned on here so the footer, the address box and the button take part in keyboard
            // navigation once they are numbered.
            m_AccountFooter.TabStop = true;
            m_EmailAddress.TabStop  = true;
            m_LogoutBtn.TabStop     = true;

            // Numbering runs through the layout, the title and its children, the footer and its
            // children, then the body controls and the button. Tab order therefore reaches the
            // footer before the body, even though the footer sits at the bottom.
            m_PageLayout.TabIndex = nextTabIndex++;
            nextTabIndex = m_PageTitle.AssignTabIndexes(nextTabIndex);
            m_AccountFooter.TabIndex = nextTabIndex++;
            nextTabIndex = m_AccountFooter.AssignTabIndexes(nextTabIndex);

            Control[] controls = {
                m_BodyLayout,
                m_BodyText,
                m_EmailAddressLbl,
                m_EmailAddress,
                m_LogoutBtn
            };

            return TabIndexHelper.AssignTabIndexes(nextTabIndex, controls);
        }

        #region " Public Methods "

        public void
        RefreshStyle()
        {
            // The footer and the button restyle themselves. The title is not refreshed here, but
            // its icon is reset by SetStyles.
            SetStyles();
            m_AccountFooter.RefreshStyle();
            m_LogoutBtn.RefreshStyle();
        }

        public void
        SetUsersEmailAddress(String emailAddress)
        {
            // Null is rejected. An empty string is accepted and hides both the label and the
            // address box, though the empty text is still stored.
            if (emailAddress == null)
            {
                throw new ArgumentNullException("emailAddress");
            }

            m_EmailAddress.Text = emailAddress;

            var emailAddressWasSupplied = (emailAddress != String.Empty);
            m_EmailAddressLbl.Visible = emailAddressWasSupplied;
            m_EmailAddress.Visible    = emailAddressWasSupplied;
        }

        #endregion

        #region " Event Handlers "

        private void
        LogoutBtn_Click(Object sender, EventArgs args)
        {
            if (OnLogoutBtnClick!=null)
            {
                OnLogoutBtnClick(sender, args);
            }
        }

        private void
        AccountLink_Click(Object sender, AuthenticationDialogHyperlinkClickedEventArgs args)
        {
            if (OnAccountLinkClick != null)
            {
                OnAccountLinkClick(sender, args);
            }
        }

        #endregion 

        #region " Private Methods "

        private void
        SetText()
        {
            m_PageTitle.SetTitle(Resources.AuthLogoutHeaderText);

            string logoutButtonText = Resources.AuthLogoutBtnText;            
            // The body embeds the plain button label. The '&' is added only to the button text,
            // because the body label shows '&' literally.
            m_BodyText.Text = String.Format(Resources.AuthLogoutBodyTextTemplate, logoutButtonText);
            m_EmailAddressLbl.Text = Resources.EndUserEmailAddressLabelText;
            // The leading '&' makes the label's first character the button's keyboard access key.
            m_LogoutBtn.Text = String.Format("&{0}", logoutButtonText);
        }

        private void
        SetFonts()
        {
            m_BodyText.Font          = HoneycombFonts.GetNormalFont(HoneycombFonts.ParagraphFontSize);
            m_EmailAddressLbl.Font   = HoneycombFonts.GetNormalFont(HoneycombFonts.ParagraphFontSize);
            m_EmailAddress.Font      = HoneycombFonts.GetBoldFont(HoneycombFonts.SubHeadingFontSize);
        }

        private void
        SetStyles()
        {
            var logoutFormStyle       = StyleProvider.GetControlAppearanceSet().Normal;

            // The account icon is drawn in black whatever the style; only the backgrounds follow
            // the control appearance set.
            m_PageTitle.SetIcon(ImageProvider.CreateImage(Resources.logo_user_account_96, HoneycombColors.Black));

            m_PageLayout.BackColor    = logoutFormStyle.BackColor;
            // Matching the page color lets the borderless address box read as plain text.
            m_EmailAddress.BackColor  = logoutFormStyle.BackColor;
        }

        private void
        RegisterEventHandlers()
        {
            // Focusing, clicking or double-clicking the box selects the whole address, so it can
            // be copied in one step.
            m_EmailAddress.Enter       += (sender, args) => m_EmailAddress.SelectAll();
            m_EmailAddress.Click       += (sender, args) => m_EmailAddress.SelectAll();
            m_EmailAddress.DoubleClick += (sender, args) => m_EmailAddress.SelectAll();

            m_AccountFooter.OnAccountLinkClick += AccountLink_Click;
        }
        
        #endregion
    }
}
