/*
 * Adds a Hot state, shown while the mouse is over the control, to the Normal state. The two shared
 * instances serve links.
 */
using System;
using ZalriLio.Client.ActivationPluginShim.Vsix.UI.Styles.Appearances;

namespace ZalriLio.Client.ActivationPluginShim.Vsix.UI.Styles.AppearanceSets
{
    internal class HotTrackAppearanceSet : AppearanceSet
    {
        public HotTrackAppearanceSet(Appearance normalAppearance, Appearance hotAppearance) : base(normalAppearance)
        {
            if (hotAppearance == null)
            {
                throw new ArgumentNullException("hotAppearance");
            }

            Hot = hotAppearance;
        }

        public Appearance Hot { get; private set; }

        public static readonly HotTrackAppearanceSet NormalLinkAppearanceSet =
            new HotTrackAppearanceSet(LinkAppearance.Normal,
                LinkAppearance.Hot);

        /// <summary>
        /// Uses the same appearance for Normal and Hot, so the MouseEnter handler in
        /// HoneycombStyles leaves a high-contrast link's color unchanged.
        /// </summary>
        public static readonly HotTrackAppearanceSet HighContrastLinkAppearanceSet =
            new HotTrackAppearanceSet(LinkAppearance.HighContrast,
                LinkAppearance.HighContrast);
    }
}
