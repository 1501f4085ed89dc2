namespace ZalriLio.Client.ActivationPluginShim.Vsix.UI.Styles
{
	// ReSharper disable InconsistentNaming

	internal static class HoneycombConstants
	{
		/// <summary>
		/// Read at run time, unlike a const, which the compiler inlines at every use.
		/// </summary>
		public static readonly int ButtonRadius = 5;
	}

	// ReSharper restore InconsistentNaming
}
