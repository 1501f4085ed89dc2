/*
 * Gives controls consecutive tab indexes in argument order and returns the next unused index, so
 * several calls can be chained.
 */
using System.Windows.Forms;

namespace ZalriLio.Client.ActivationPluginShim.Vsix.UI.Navigation
{
    internal static class TabIndexHelper
    {
        /// <summary>
        /// Starting at 3 with two controls assigns 3 and 4 and returns 5. With no controls, the
        /// starting value is returned unchanged.
        /// </summary>
        public static int AssignTabIndexes(int nextTabIndex, params Control[] controls)
        {
            foreach (var control in controls)
            {
                control.TabIndex = nextTabIndex++;
            }

            return nextTabIndex;
        }
    }
}
