using System.Drawing;

namespace ZalriLio.Client.ActivationPluginShim.Vsix.UI.Styles
{
	// ReSharper disable InconsistentNaming

	internal static class HoneycombColors
	{
		// Yellow color values
		public static Color Yellow1 = Color.FromArgb(255, 249, 215);
		/// <summary>
		/// In each family, higher numbers are darker. For example, Gray1 is 242,242,242 and Gray7
		/// is 34,34,34.
		/// </summary>
		public static Color Yellow2 = Color.FromArgb(255, 244, 174);
		public static Color Yellow3 = Color.FromArgb(255, 238, 134);
		public static Color Yellow4 = Color.FromArgb(255, 227, 53);

		// Orange color values
		public static Color Orange1 = Color.FromArgb(255, 235, 204);
		public static Color Orange2 = Color.FromArgb(255, 214, 153);
		public static Color Orange3 = Color.FromArgb(254, 194, 103);
		public static Color Orange4 = Color.FromArgb(254, 153, 1);

		// Red color values
		public static Color Red1 = Color.FromArgb(245, 204, 204);
		public static Color Red2 = Color.FromArgb(235, 153, 153);
		public static Color Red3 = Color.FromArgb(224, 102, 102);
		public static Color Red4 = Color.FromArgb(204, 0, 0);
		public static Color Red5 = Color.FromArgb(163, 0, 0);
		public static Color Red6 = Color.FromArgb(122, 0, 0);

		// Green color values
		public static Color Green1 = Color.FromArgb(209, 238, 210);
		public static Color Green2 = Color.FromArgb(163, 222, 165);
		public static Color Green3 = Color.FromArgb(118, 205, 120);
		public static Color Green4 = Color.FromArgb(26, 172, 30);
		public static Color Green5 = Color.FromArgb(21, 138, 24);
		public static Color Green6 = Color.FromArgb(14, 91, 16);

		// Blue color values
		public static Color Blue1 = Color.FromArgb(216, 231, 249);
		public static Color Blue2 = Color.FromArgb(177, 206, 242);
		public static Color Blue3 = Color.FromArgb(138, 182, 236);
		public static Color Blue4 = Color.FromArgb(60, 133, 223);
		public static Color Blue5 = Color.FromArgb(53, 118, 198);
		public static Color Blue6 = Color.FromArgb(42, 94, 157);
		public static Color Blue7 = Color.FromArgb(24, 53, 89);

		// Gray color values
		public static Color Gray1 = Color.FromArgb(242, 242, 242);
		public static Color Gray2 = Color.FromArgb(235, 235, 235);
		/// <summary>
		/// A named colour, unlike its neighbours. System.Drawing.Color equality also compares the
		/// name, so this is not equal to the same RGB built with FromArgb.
		/// </summary>
		public static Color Gray3 = Color.Gainsboro;
		public static Color Gray4 = Color.FromArgb(182, 182, 182);
		public static Color Gray5 = Color.FromArgb(118, 118, 118);
		public static Color Gray6 = Color.FromArgb(55, 55, 55);
		public static Color Gray7 = Color.FromArgb(34, 34, 34);

		// Semantic color values
		// These colors provide a more meaningful, semantic way to describe most colors.
		// They will generally reference one of the colors found in the focused range
		// above. However, if it is later found that one of these colors is not meaningful,
		// it should be broken out into a separate color value separate from the rest.
		// This will provide additional flexibility in theming at a later time.

		// Red semantic color
		public static Color ZalrilioRed = Red4;

		// Blue semantic color
		public static Color PrimaryBlue = Blue4;

		// Gray semantic color
		public static Color PrimaryGray = Gray6;

		/// <summary>
		/// Color is a struct, so each alias copies its source when the type is initialised. These
		/// fields are not readonly, and reassigning Gray6 later would not change DefaultText or
		/// PrimaryGray.
		/// </summary>
		public static Color DefaultText = Gray6;
		/// <summary>
		/// Copies Blue4 on its own, separate from PrimaryBlue.
		/// </summary>
		public static Color PrimaryButtonBackground = Blue4;
		public static Color DefaultButtonBackground = Gray3;

		/// <summary>
		/// Named colours, so the same equality rule as Gray3 applies.
		/// </summary>
		public static Color White = Color.White;
		public static Color Black = Color.Black;
	}

	// ReSharper restore InconsistentNaming
}
