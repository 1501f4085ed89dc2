/*
 * Draws the window's top strip: a logo on a brand-colored panel and a flat close button whose
 * colors follow the current style set. Clicking the button raises OnCloseBtnClick with the Header
 * as sender. Mouse presses on the layout, logo panel or logo are raised as the Header's own
 * MouseDown. Styles are read at construction and again on each RefreshStyle, and the hover and
 * press handlers reuse the appearance fields those calls store.
 */
using System;
using System.Windows.Forms;
using ZalriLio.Client.ActivationPluginShim.Vsix.UI.Drawing;
using ZalriLio.Client.ActivationPluginShim.Vsix.UI.Navigation;
using ZalriLio.Client.ActivationPluginShim.Vsix.UI.Styles;
using ZalriLio.Client.ActivationPluginShim.Vsix.UI.Styles.AppearanceSets;
using ZalriLio.Client.ActivationPluginShim.Vsix.UI.Styles.Appearances;
using ZalriLio.Client.ActivationPluginShim.Vsix.Properties;
using Appearance = ZalriLio.Client.ActivationPluginShim.Vsix.UI.Styles.Appearances.Appearance;

namespace ZalriLio.Client.ActivationPluginShim.Vsix.UI.Components
{
    internal sealed partial class Header : UserControl, INavigatableControl, IStyledControl
    {
        /// <summary>
        /// Set by SetStyles and read by the mouse handlers, so hover and press colors reflect the
        /// style current at the last refresh.
        /// </summary>
        private ButtonAppearanceSet m_ButtonAppearanceSet;
        private Appearance m_FrameAppearance;

        #region " Public Events "

        public EventHandler OnLogoBtnClick;
        public EventHandler OnCloseBtnClick;

        #endregion

        public Header()
        {
            InitializeComponent();

            SetupNavigation();
            InitializeStyles();
            RegisterEventHandlers();
        }

        /// <summary>
        /// A <see cref="System.Windows.Forms.IButtonControl"/> for the close <see cref="Button"/>.
        /// </summary>
        /// <seealso cref="INavigatableControl"/>
        public IButtonControl CloseButton { get { return m_CloseBtn; } }

        /// <inheritdoc/>
        public int AssignTabIndexes(int nextTabIndex)
        {
            // Set again here so that assigning indexes keeps the close button out of keyboard
            // tabbing, though it is still numbered below.
            m_CloseBtn.TabStop = false;

            var controls = new Control[]
            {
                m_MainTableLayout,
                m_LogoPanel,
                m_Logo,
                m_CloseBtn
            };

            // The helper's result is handed back as the next index for the caller to continue
            // numbering from.
            return TabIndexHelper.AssignTabIndexes(nextTabIndex, controls);
        }

        #region " Public Methods "

        public void RefreshStyle()
        {
            SetStyles();
        }

        #endregion

        #region " Event Handlers "

        /// <summary>
        /// The sender is replaced by this control, so subscribers see the Header rather than the
        /// inner button.
        /// </summary>
        private void
        CloseBtn_Click(Object sender, EventArgs e)
        {
            if (OnCloseBtnClick != null)
            {
                OnCloseBtnClick(this, e);
            }
        }


        #endregion

        #region " Private Methods "

        private void
        SetupNavigation()
        {
            m_CloseBtn.TabStop = false;
        }

        private void
        InitializeStyles()
        {
            // Styles are applied before the mouse handlers are attached, so the appearance fields
            // are filled before any handler can read them.
            SetStyles();

            m_CloseBtn.MouseEnter += OnCloseBtnMouseEnter;
            m_CloseBtn.MouseLeave += OnCloseBtnMouseLeave;
            m_CloseBtn.MouseDown  += OnCloseBtnMouseDown;
        }

        private void
        SetStyles()
        {
            m_FrameAppearance = StyleProvider.GetFrameAppearanceSet().Normal;
            m_ButtonAppearanceSet = StyleProvider.GetButtonAppearanceSet(HoneycombButtonStyle.Header);

            m_LogoPanel.BackColor = StyleProvider.GetStyleColor(HoneycombStyleColor.BrandRed);
            m_MainTableLayout.BackColor = m_FrameAppearance.BackColor;

            // Both images are built from resources with the style's fore colors, replacing the
            // logo image set in the designer.
            m_Logo.Image = ImageProvider.CreateImage(Resources.logo_zalrilio_main_horiz_851_204, m_FrameAppearance.ForeColor);
            m_CloseBtn.Image = ImageProvider.CreateImage(Resources.clear_cross_16, m_ButtonAppearanceSet.Normal.ForeColor);
            m_CloseBtn.BackColor = m_ButtonAppearanceSet.Normal.BackColor;
            m_CloseBtn.FlatStyle = FlatStyle.Flat;
            // Setting the border to the frame background hides the button's edge until hovering
            // changes it.
            m_CloseBtn.FlatAppearance.BorderColor = m_FrameAppearance.BackColor;
        }

        private void
        OnCloseBtnMouseEnter(Object sender, EventArgs e)
        {
            m_CloseBtn.BackColor = m_ButtonAppearanceSet.Hot.BackColor;
            m_CloseBtn.FlatAppearance.BorderColor = m_ButtonAppearanceSet.Normal.BorderColor;
        }

        private void
        OnCloseBtnMouseLeave(Object sender, EventArgs e)
        {
            m_CloseBtn.BackColor = m_ButtonAppearanceSet.Normal.BackColor;
            // Restores the resting colors set by SetStyles, undoing both hover and press colors.
            m_CloseBtn.FlatAppearance.BorderColor = m_FrameAppearance.BackColor;
        }

        private void
        OnCloseBtnMouseDown(Object sender, EventArgs e)
        {
            m_CloseBtn.BackColor = m_ButtonAppearanceSet.Pressed.BackColor;
        }

        private void
        RegisterEventHandlers()
        {
            // Forwarding to OnMouseDown raises this control's MouseDown, so listeners on the
            // Header also receive presses that land on these child controls. The close button is
            // not included.
            m_MainTableLayout.MouseDown += (sender, args) => OnMouseDown(args);
            m_LogoPanel.MouseDown += (sender, args) => OnMouseDown(args);
            m_Logo.MouseDown += (sender, args) => OnMouseDown(args);
        }


        #endregion
    }
}
