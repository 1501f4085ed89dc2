using System;
using System.Linq;
using System.Windows.Forms;
using ZalriLio.Client.ActivationPluginShim.UI.WinForms;
using Zalrilio.Client.Common;
using Zalrilio.Client.Common.Domain;

// Builds the licensing client for RenbeDor and opens its licence management UI. No Visual Studio
// edition is claimed: the sign-in dialog serves only the free edition inside Visual Studio
// Enterprise, so here the licence is refused and the activation dialog opens.
static class Program
{
    [STAThread]
    static void Main()
    {
        var product = new ProductInformation
        {
            ProductCode = 56,
            ProductName = "RenbeDor",
            MajorVersion = 1,
            MinorVersion = 0,
            ProductDisplayName = "RenbeDor",
            ProductTrialBlurb = "",
            BuyNowUrl = "https://www.vendor.example/dynamic/purchase/product/renbedor",
            FindOutMoreUrl = "https://www.vendor.example/renbedor",
        };

        var client = WinFormsLicensingClientFactory.GetClient(product, null, new ConsoleLogger());
        var licence = client.GetLicence();
        Console.WriteLine("Licence: {0} (licensed: {1}, features: {2})", licence.LicenceStateDescription, licence.IsLicensed,
            string.Join(", ", licence.Features.Select(f => f.Name)));
        client.ShowManagementUi(true);
    }

    private sealed class ConsoleLogger : IZalriLioClientLogger
    {
        public void Info(string message) => Console.WriteLine("INFO  " + message);
        public void Warn(string message, Exception exception) => Console.WriteLine("WARN  " + message + " " + exception.Message);
        public void Error(string message) => Console.WriteLine("ERROR " + message);
        public void Error(string message, Exception exception) => Console.WriteLine("ERROR " + message + " " + exception.Message);
    }
}
