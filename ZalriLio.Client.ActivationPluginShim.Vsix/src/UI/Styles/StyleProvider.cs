/*
 * Selects the shared appearance sets and status colors according to whether Windows high contrast
 * is on. Each public method reads SystemInformation.HighContrast at call time and forwards to an
 * internal overload that takes the flag explicitly. Code in the same assembly can therefore choose
 * the mode without changing the system setting. The returned sets are shared static instances, and
 * unknown enum values fall back to the default button set or to ControlText.
 */
using System.Drawing;
using System.Windows.Forms;
using ZalriLio.Client.ActivationPluginShim.Vsix.UI.Styles.AppearanceSets;

namespace ZalriLio.Client.ActivationPluginShim.Vsix.UI.Styles
{
    internal static class StyleProvider
    {
        /// <summary>
        /// A null control yields the Normal background of the control set for the current mode:
        /// HoneycombColors.White with high contrast off, and SystemColors.Window with it on.
        /// Otherwise the control's own BackColor is returned.
        /// </summary>
        public static Color ControlBackgroundColorOrFallback(Control control)
        {
            if (control == null)
            {
                return GetControlAppearanceSet().Normal.BackColor;
            }

            return control.BackColor;
        }

        /// <summary>
        /// The flag is read on every call, so the result follows a change to the high-contrast
        /// setting made while the program runs.
        /// </summary>
        public static Color GetStyleColor(HoneycombStyleColor honeycombStyleColor)
        {
            return GetStyleColor(SystemInformation.HighContrast, honeycombStyleColor);
        }

        internal static Color GetStyleColor(bool isHighContrastEnvironment, HoneycombStyleColor honeycombStyleColor)
        {
            // With high contrast off the regular palette is used, and with it on the system-based
            // palette is used.
            return !isHighContrastEnvironment 
                ? GetRegularStyleColor(honeycombStyleColor) 
                : GetHighContrastStyleColor(honeycombStyleColor);
        }

        public static ButtonAppearanceSet GetButtonAppearanceSet(HoneycombButtonStyle buttonStyle)
        {
            // Reads the current high-contrast flag on every call.
            return GetButtonAppearanceSet(SystemInformation.HighContrast, buttonStyle);
        }

        internal static ButtonAppearanceSet GetButtonAppearanceSet(
            bool isHighContrastEnvironment, 
            HoneycombButtonStyle buttonStyle)
        {
            // High contrast takes priority over the requested style, so every style gets the same
            // high-contrast set.
            if (isHighContrastEnvironment)
            {
                return ButtonAppearanceSet.HighContrastButtonAppearanceSet;
            }

            switch (buttonStyle)
            {
                case HoneycombButtonStyle.Default:
                    return ButtonAppearanceSet.DefaultButtonAppearanceSet;
                case HoneycombButtonStyle.Primary:
                    return ButtonAppearanceSet.PrimaryButtonAppearanceSet;
                case HoneycombButtonStyle.Header:
                    return ButtonAppearanceSet.HeaderButtonAppearanceSet;
                // Any unlisted style value is treated as Default.
                default:
                    return ButtonAppearanceSet.DefaultButtonAppearanceSet;
            }
        }

        public static AppearanceSet GetControlAppearanceSet()
        {
            return GetControlAppearanceSet(SystemInformation.HighContrast);
        }

        internal static AppearanceSet GetControlAppearanceSet(bool isHighContrastEnvironment)
        {
            // Picks between the two shared control sets according to the flag.
            return isHighContrastEnvironment
                ? AppearanceSet.HighContrastControlAppearanceSet
                : AppearanceSet.NormalControlAppearanceSet;
        }

        public static AppearanceSet GetFrameAppearanceSet()
        {
            return GetFrameAppearanceSet(SystemInformation.HighContrast);
        }

        internal static AppearanceSet GetFrameAppearanceSet(bool isHighContrastEnvironment)
        {
            // Picks between the two shared frame sets according to the flag.
            return isHighContrastEnvironment
                ? AppearanceSet.HighContrastFrameAppearanceSet
                : AppearanceSet.NormalFrameAppearanceSet;
        }

        public static HotTrackAppearanceSet GetLinkAppearanceSet()
        {
            return GetLinkAppearanceSet(SystemInformation.HighContrast);
        }

        internal static HotTrackAppearanceSet GetLinkAppearanceSet(bool isHighContrastEnvironment)
        {
            // In high contrast the returned set has identical Normal and Hot appearances, so
            // hovering does not change the color.
            return isHighContrastEnvironment
                ? HotTrackAppearanceSet.HighContrastLinkAppearanceSet
                : HotTrackAppearanceSet.NormalLinkAppearanceSet;
        }

        public static AppearanceSet GetFooterAppearanceSet()
        {
            return GetFooterAppearanceSet(SystemInformation.HighContrast);
        }

        internal static AppearanceSet GetFooterAppearanceSet(bool isHighContrastEnvironment)
        {
            // Picks between the two shared footer sets according to the flag.
            return isHighContrastEnvironment
                ? AppearanceSet.HighContrastFooterAppearanceSet
                : AppearanceSet.NormalFooterAppearanceSet;
        }

        /// <summary>
        /// BrandRed, Success and Error map to fixed palette colors, and any other value gets the
        /// system ControlText color.
        /// </summary>
        private static Color GetRegularStyleColor(HoneycombStyleColor honeycombStyleColor)
        {
            switch (honeycombStyleColor)
            {
                case HoneycombStyleColor.BrandRed:
                    return HoneycombColors.ZalrilioRed;
                case HoneycombStyleColor.Success:
                    return HoneycombColors.Green4;
                case HoneycombStyleColor.Error:
                    return HoneycombColors.Red4;
                default:
                    return SystemColors.ControlText;
            }
        }

        /// <summary>
        /// Only BrandRed gets its own system color, ActiveCaption. Success and Error both fall to
        /// ControlText, so in high contrast they share one color.
        /// </summary>
        private static Color GetHighContrastStyleColor(HoneycombStyleColor honeycombStyleColor)
        {
            switch (honeycombStyleColor)
            {
                case HoneycombStyleColor.BrandRed:
                    return SystemColors.ActiveCaption;
                default:
                    return SystemColors.ControlText;
            }
        }
    }
}
