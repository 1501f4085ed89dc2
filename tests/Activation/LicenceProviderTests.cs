/*
 * Checks two licensing behaviours of the activation shim for RenbeDor: which licence a WinForms
 * licensing client returns depending on the Visual Studio edition the product runs inside, and
 * whether the trial-advertising mutator stops advertising once it has seen a trial licence. The
 * mutator is given an in-memory registry, so its state never reaches the real registry, and the
 * logger discards everything.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Win32;
using Xunit;
using ZalriLio.Client.ActivationPluginShim;
using ZalriLio.Client.ActivationPluginShim.Vsix.Products.RenbeDor;
using ZalriLio.Client.ActivationPluginShim.UI.WinForms;
using Zalrilio.Client.Common;
using Zalrilio.Client.Common.Domain;
using Zalrilio.Client.Common.Providers;

namespace RenbeDor.Tests.Activation
{
    [Collection("Windows Forms")]
    public class LicenceProviderTests
    {
        /// <summary>
        /// Builds the product description both clients share (product code 56, major version 1) and
        /// places it inside the Visual Studio product named by msProductId, so the edition id is
        /// the only thing that differs between the two clients.
        /// </summary>
        private static ProductInformation RenbeDorIn(string msProductId)
        {
            return new ProductInformation { ProductCode = 56, ProductName = "RenbeDor", MajorVersion = 1 }.InMicrosoftProduct(msProductId);
        }

        [Fact]
        public void RenbeDorGetsTheFreeLicenceInsideVisualStudioEnterpriseOnly()
        {
            // Each client is built with a null second argument and a discarding logger, so the two
            // licences differ only by edition: Enterprise is expected to be licensed with a "free"
            // feature, Professional to be neither.
            var enterprise = WinFormsLicensingClientFactory.GetClient(RenbeDorIn("Microsoft.VisualStudio.Product.Enterprise"), null, new NullLogger()).GetLicence();
            var professional = WinFormsLicensingClientFactory.GetClient(RenbeDorIn("Microsoft.VisualStudio.Product.Professional"), null, new NullLogger()).GetLicence();

            Assert.True(enterprise.IsLicensed);
            Assert.Contains("free", enterprise.Features.Select(f => f.Name));
            Assert.False(professional.IsLicensed);
            Assert.DoesNotContain("free", professional.Features.Select(f => f.Name));
        }

        [Fact]
        public void OnceATrialLicenceIsSeenTheTrialIsNoLongerAdvertised()
        {
            // A fresh MemoryRegistry means no trial has been seen yet, so the first free licence
            // still gets AdvertiseRenbeDorTrial.
            var mutator = new RenbeDorAdvertiseTrialLicenceMutator(new MemoryRegistry());
            var product = new ProductInformation { ProductCode = 56, MajorVersion = 1 };
            var free = new Licence(LicenceState.Licensed, "Free", new[] { new ProductFeature("free") });

            Assert.True(mutator.Mutate(free, product).HasFeature("AdvertiseRenbeDorTrial"));
            // Order matters: the Trial licence is mutated only so the mutator sees it and its
            // result is discarded; afterwards the same free licence no longer gets the advertising
            // feature.
            mutator.Mutate(new Licence(LicenceState.Trial, "Trial", new ProductFeature[0]), product);
            Assert.False(mutator.Mutate(free, product).HasFeature("AdvertiseRenbeDorTrial"));
        }

        /// <summary>
        /// Values are keyed by hive, key and value name joined into one string; a value never set
        /// reads back as null, and ExistsKey reports false whatever has been set.
        /// </summary>
        private sealed class MemoryRegistry : IRegistryManager
        {
            private readonly Dictionary<string, string> m_Values = new Dictionary<string, string>();

            public bool ExistsKey(RegistryHive hive, string key) => false;

            public object GetValue(RegistryHive hive, string key, string valueName)
            {
                string value;
                return m_Values.TryGetValue(hive + key + valueName, out value) ? value : null;
            }

            public void SetValue(RegistryHive hive, string key, string valueName, string value) => m_Values[hive + key + valueName] = value;
        }

        /// <summary>
        /// Discards every message so that the tests produce no log output.
        /// </summary>
        private sealed class NullLogger : IZalriLioClientLogger
        {
            public void Info(string message) { }
            public void Warn(string message, Exception exception) { }
            public void Error(string message) { }
            public void Error(string message, Exception exception) { }
        }
    }
}
