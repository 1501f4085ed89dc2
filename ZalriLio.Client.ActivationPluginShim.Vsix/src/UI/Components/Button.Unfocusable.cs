using System.Windows.Forms;
using ZalriLio.Client.ActivationPluginShim.Vsix.UI.Styles;

namespace ZalriLio.Client.ActivationPluginShim.Vsix.UI.Components
{
	/// <summary>
	/// Created for Activation Dialog.
	/// </summary>
	internal sealed class UnfocusableButton : Button
	{
		public UnfocusableButton()
		{
			InitializeComponent();
		}
		private void InitializeComponent()
		{
			SuspendLayout();
			ResumeLayout(false);
		}
		/// <summary>
		/// Always false, so the base button never draws a focus rectangle.
		/// </summary>
		protected override bool ShowFocusCues => false;
	}
	/// <summary>
	/// Created for Activation Dialog.
	/// </summary>
	internal sealed class DialogLinkLabel : LinkLabel
	{
		/// <summary>
		/// Always true, so keyboard focus on the link stays visible after mouse use.
		/// </summary>
		protected override bool ShowFocusCues => true;
	}
}
