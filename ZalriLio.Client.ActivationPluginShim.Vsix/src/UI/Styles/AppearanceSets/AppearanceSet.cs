/*
 * Groups the appearance of a control family by state. This base class holds only the Normal state.
 * The static instances pair each family's normal look with its high-contrast look, and
 * StyleProvider picks between them.
 */
using System;
using ZalriLio.Client.ActivationPluginShim.Vsix.UI.Styles.Appearances;

namespace ZalriLio.Client.ActivationPluginShim.Vsix.UI.Styles.AppearanceSets
{
    internal class AppearanceSet
    {
        /// <summary>
        /// A null appearance is rejected, so Normal is never null.
        /// </summary>
        public AppearanceSet(Appearance normalAppearance)
        {
            if (normalAppearance == null)
            {
                throw new ArgumentNullException("normalAppearance");
            }

            Normal = normalAppearance;
        }

        /// <summary>
        /// Fixed after construction. Subclasses add further states in the same way.
        /// </summary>
        public Appearance Normal { get; private set; }

        /// <summary>
        /// These shared instances are built once from the appearance classes and are handed out by
        /// StyleProvider to every caller.
        /// </summary>
        public static readonly AppearanceSet NormalControlAppearanceSet = new AppearanceSet(ControlAppearance.Normal);

        public static readonly AppearanceSet HighContrastControlAppearanceSet = 
            new AppearanceSet(ControlAppearance.HighContrast);

        public static readonly AppearanceSet NormalFrameAppearanceSet = new AppearanceSet(FrameAppearance.Normal);

        public static readonly AppearanceSet HighContrastFrameAppearanceSet =
            new AppearanceSet(FrameAppearance.HighContrast);

        public static readonly AppearanceSet NormalFooterAppearanceSet = new AppearanceSet(FooterAppearance.Normal);

        public static readonly AppearanceSet HighContrastFooterAppearanceSet =
            new AppearanceSet(FooterAppearance.HighContrast);
    }
}
