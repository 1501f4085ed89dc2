/*
 * Adds a Pressed state to the Normal and Hot states, giving the three looks a button moves
 * between. Four shared instances are provided, one for each button appearance family, and
 * StyleProvider chooses among them.
 */
using System;
using ZalriLio.Client.ActivationPluginShim.Vsix.UI.Styles.Appearances;
using ZalriLio.Client.ActivationPluginShim.Vsix.UI.Styles.Appearances.Buttons;

namespace ZalriLio.Client.ActivationPluginShim.Vsix.UI.Styles.AppearanceSets
{
    internal sealed class ButtonAppearanceSet : HotTrackAppearanceSet
    {
        /// <summary>
        /// The base constructors check the normal and hot appearances before this body runs. When
        /// several arguments are null, the first one checked is the one reported.
        /// </summary>
        public ButtonAppearanceSet(
            Appearance normalAppearance,
            Appearance hotAppearance,
            Appearance pressedAppearance) :
                base(normalAppearance, hotAppearance)
        {
            if (pressedAppearance == null)
            {
                throw new ArgumentNullException("pressedAppearance");
            }

            Pressed = pressedAppearance;
        }

        public Appearance Pressed { get; private set; }

        public static readonly ButtonAppearanceSet DefaultButtonAppearanceSet = new ButtonAppearanceSet(
            DefaultAppearance.Normal,
            DefaultAppearance.Hot,
            DefaultAppearance.Pressed);

        public static readonly ButtonAppearanceSet HeaderButtonAppearanceSet = new ButtonAppearanceSet(
            HeaderAppearance.Normal,
            HeaderAppearance.Hot,
            HeaderAppearance.Pressed);

        public static readonly ButtonAppearanceSet PrimaryButtonAppearanceSet = new ButtonAppearanceSet(
            PrimaryAppearance.Normal,
            PrimaryAppearance.Hot,
            PrimaryAppearance.Pressed);

        /// <summary>
        /// When high contrast is on, StyleProvider returns this set for every button style.
        /// </summary>
        public static readonly ButtonAppearanceSet HighContrastButtonAppearanceSet = new ButtonAppearanceSet(
            HighContrastAppearance.Normal,
            HighContrastAppearance.Hot,
            HighContrastAppearance.Pressed);
    }
}
