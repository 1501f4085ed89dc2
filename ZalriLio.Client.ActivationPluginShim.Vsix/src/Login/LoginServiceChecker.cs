/*
 * Decides whether login is possible. In anonymous mode it returns false without any network call.
 * Otherwise it sends a request to the ping endpoint and returns true only if a response comes
 * back. Any exception, including a failed connection or an error status, gives false.
 */
using System;
using System.Net;
using Zalrilio.Client.Common.Configuration;
using Zalrilio.Client.Common.Providers;

namespace ZalriLio.Client.ActivationPluginShim.Vsix.Login
{
	internal class LoginServiceChecker : ILoginServiceChecker
    {
        private readonly IProductLoginEndpointProvider m_ProductLoginEndpointProvider;
	    private readonly IAnonymousStatusProvider m_AnonymousStatusProvider;

		public LoginServiceChecker(IProductLoginEndpointProvider productLoginEndpointProvider, IAnonymousStatusProvider anonymousStatusProvider)
		{
		    if (productLoginEndpointProvider == null)
		    {
		        throw new ArgumentNullException("productLoginEndpointProvider");
		    }

		    if (anonymousStatusProvider == null)
		    {
		        throw new ArgumentNullException("anonymousStatusProvider");
		    }

		    m_ProductLoginEndpointProvider = productLoginEndpointProvider;
		    m_AnonymousStatusProvider = anonymousStatusProvider;
		}

        public bool IsLoginAvailable()
        {
			if (m_AnonymousStatusProvider.IsAnonymous()) return false;

            try
            {
                // The response is disposed at once, because only its arrival matters, not its
                // content.
                using (((HttpWebRequest)WebRequest.Create(m_ProductLoginEndpointProvider.GetPingEndpoint())).GetResponse())
                {
                }
                return true;
            }
            catch
            {
                return false;
            }
        }
    }
}
