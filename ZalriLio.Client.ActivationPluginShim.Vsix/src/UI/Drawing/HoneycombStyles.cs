/*
 * Styles a LinkLabel so its plain text uses a given color and its link text uses the link
 * appearance for the current contrast mode. The link switches to the Hot color while the mouse is
 * over it and back to Normal when the mouse leaves.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using ZalriLio.Client.ActivationPluginShim.Vsix.UI.Styles;
using ZalriLio.Client.ActivationPluginShim.Vsix.UI.Styles.AppearanceSets;

namespace ZalriLio.Client.ActivationPluginShim.Vsix.UI.Drawing
{
    internal static class HoneycombStyles
    {
        public static void StyleTextWithHyperlink(LinkLabel linkLabel, Color basicTextColor)
        {
            if (linkLabel == null)
            {
                throw new ArgumentNullException("linkLabel");
            }

            linkLabel.ForeColor = basicTextColor;
            linkLabel.LinkBehavior = LinkBehavior.NeverUnderline;

            // The set is chosen once, when this method runs. The handlers below keep using that
            // set even if the contrast mode changes later.
            var linkAppearance = StyleProvider.GetLinkAppearanceSet();
            
            linkLabel.LinkColor = linkAppearance.Normal.ForeColor;
            // Active and visited links use the Normal color too, so clicking or following a link
            // does not change its color.
            linkLabel.ActiveLinkColor = linkAppearance.Normal.ForeColor;
            linkLabel.VisitedLinkColor = linkAppearance.Normal.ForeColor;
            
            // Each call adds a new handler pair, so styling the same label twice attaches two
            // pairs.
            linkLabel.MouseEnter += (sender, args) => linkLabel.LinkColor = linkAppearance.Hot.ForeColor;
            linkLabel.MouseLeave += (sender, args) => linkLabel.LinkColor = linkAppearance.Normal.ForeColor;
        }
    }
}
