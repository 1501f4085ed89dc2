/*
 * Builds the licensing GUI object handed to a WinForms host. It wires a licensing client, a dialog
 * factory, a connection tracker and static pages into one GUI, and pairs that GUI with an embedded
 * GUI built on the product-specific built-in licence providers. Both GUIs sit behind a
 * multiplexer, which is wrapped in a mutating GUI that receives the standard mutators and the
 * built-in provider's mutators. All construction runs on a thread-pool thread while the calling
 * thread waits on an event, so GetClient returns only after the whole object graph exists.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Threading;
using System.Windows.Forms;
using ZalriLio.Client.ActivationPlugin.Shared;
using ZalriLio.Client.ActivationPluginShim.Providers;
using ZalriLio.Client.ActivationPluginShim.Vsix;
using ZalriLio.Client.ActivationPluginShim.Vsix.Products.RenbeDor;
using ZalriLio.Client.ActivationPluginShim.Vsix.Products.SqlPrompt;
using ZalriLio.Client.ActivationPluginShim.Vsix.Products.SqlSearch;
using ZalriLio.Client.Shims.Common;
using Zalrilio.Client.Common;
using Zalrilio.Client.Common.Domain;

namespace ZalriLio.Client.ActivationPluginShim.UI.WinForms
{
    public static class WinFormsLicensingClientFactory
    {
        /// <summary>
        /// Both productInformation and logger are required, while parentForm and productIcon may be
        /// null and are passed on unchanged. The object returned is the mutating wrapper, not
        /// either of the inner GUIs.
        /// </summary>
        public static ILicensingClientGui GetClient(ProductInformation productInformation, IWin32Window parentForm, IZalriLioClientLogger logger, Icon productIcon = null)
        {
            if (productInformation == null)
            {
                throw new ArgumentNullException("productInformation");
            }

            if (logger == null)
            {
                throw new ArgumentNullException("logger");
            }

            // Assigned inside the worker callback just before the event is set, and read only
            // after the wait returns.
            ILicensingClientGui licensingClientGui = null;
            var mre = new ManualResetEvent(false);
            ThreadPool.QueueUserWorkItem(state =>
            {
                var licensingClient = new LicensingClient(productInformation, logger);
                var dialogFactory = new WinFormsLicensingDialogFactory(parentForm, productIcon, logger);
                var tracker = new ClientConnectionTracker(new ClientFinder());
                var staticPageProvider = new StaticPageProvider();
                // The same licensingClient instance backs both this GUI and the information
                // provider below, which also receives its GetAuthorizationInformation method as a
                // delegate.
                var wfLicensingClientGui = new LicensingClientGui(licensingClient, dialogFactory, tracker, productInformation, staticPageProvider, new LicenceEventCache(), logger);
                var zalrilioClientInformationProvider = new ZalrilioClientInformationProvider(productInformation, licensingClient, licensingClient.GetAuthorizationInformation, logger);

                var builtInProvider = CreateBuiltInProvider();
                // The embedded GUI receives the same parent window, product, logger and
                // information provider as the WinForms GUI.
                var embeddedClientGui = EmbeddedLicensingClientFactory.CreateEmbeddedLicensingClient(parentForm, builtInProvider, productInformation, logger, zalrilioClientInformationProvider);

                // The last argument records whether the built-in providers can supply licence
                // information for this product, and it is evaluated once, here, at construction
                // time.
                var multiplexer = new LicensingClientGuiMultiplexer(wfLicensingClientGui, embeddedClientGui, zalrilioClientInformationProvider, builtInProvider.CanGetLicenceInformation(productInformation));
                var mutators = new List<ILicenceMutator>();
                // The standard mutators go first and any that the built-in provider contributes
                // follow, and the list is handed over in that order.
                mutators.AddRange(StandardMutators(productInformation, zalrilioClientInformationProvider));
                mutators.AddRange(builtInProvider.GetLicenceMutators());

                var mutatingLicensingClientGui = new MutatingLicensingClientGui(multiplexer, productInformation, mutators);
                licensingClientGui = mutatingLicensingClientGui;
                // Signalling only after the assignment means the caller cannot read
                // licensingClientGui before it is set.
                mre.Set();
            });

            // Blocks the calling thread, with no timeout, until the worker signals.
            mre.WaitOne();
            return licensingClientGui;
        }

        private static ILicenceInformationProvider CreateBuiltInProvider()
        {
            var registryManager = new RegistryManager();
            // This combines the three product-specific providers. RenbeDor and SQL Prompt share
            // one registry manager.
            return new CompositeLicenceInformationProvider(new ILicenceInformationProvider[]
                                                                {
                                                                    new RenbeDorLicenceInformationProvider(registryManager),
                                                                    new SqlPromptLicenceInformationProvider(registryManager),
                                                                    new SqlSearchLicenceInformationProvider()
                                                                });
        }

        /// <summary>
        /// Returns two new mutators on each call: one built on the information provider and one
        /// that takes no arguments.
        /// </summary>
        private static IEnumerable<ILicenceMutator> StandardMutators(ProductInformation productInformation, IZalrilioClientInformationProvider zalrilioClientInformationProvider)
        {
            return new List<ILicenceMutator>
                       {
                           new AdvertiseZalrilioClientMutator(zalrilioClientInformationProvider),
                           new LoginRequiredLicenceMutator()
                       };
        }
    }
}
