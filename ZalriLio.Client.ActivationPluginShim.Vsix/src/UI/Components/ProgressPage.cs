/*
 * Shows one progress image, centered and filling the whole page.
 */
using System.Windows.Forms;

namespace ZalriLio.Client.ActivationPluginShim.Vsix.UI.Components
{
    internal sealed partial class ProgressPage : UserControl
    {
        public ProgressPage()
        {
            InitializeComponent();
        }
    }
}
