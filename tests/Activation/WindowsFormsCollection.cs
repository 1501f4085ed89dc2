using System.Windows.Forms;
using Xunit;

namespace RenbeDor.Tests.Activation
{
    /// <summary>
    /// Runs the tests that draw one at a time, after Windows Forms has opened the X display: Mono's
    /// System.Drawing, opening it first, now and then fails to while other threads run.
    /// </summary>
    [CollectionDefinition("Windows Forms")]
    public class WindowsFormsCollection : ICollectionFixture<WindowsFormsCollection.Display>
    {
        public sealed class Display
        {
            public Display()
            {
                new Form().Dispose();
            }
        }
    }
}
