/*
 * Builds registration information from the current Windows user name and domain, a machine hash
 * from the injected provider, and the product information passed to the constructor.
 */
using System;
using ZalriLio.Client.ActivationPluginShim.Hashing;
using Zalrilio.Client.Common.Domain;

namespace ZalriLio.Client.ActivationPluginShim.Vsix.Login
{
	internal sealed class UserDataProvider : IUserDataProvider
    {
        private readonly IMachineHashProvider m_MachineHashProvider;
	    private readonly Zalrilio.Client.Common.Domain.ProductInformation m_ProductInformation;

		public UserDataProvider(IMachineHashProvider machineHashProvider, Zalrilio.Client.Common.Domain.ProductInformation productInformation)
	    {
	        if (machineHashProvider == null)
	        {
	            throw new ArgumentNullException("machineHashProvider");
	        }

	        if (productInformation == null)
	        {
	            throw new ArgumentNullException("productInformation");
	        }

	        m_MachineHashProvider = machineHashProvider;
	        m_ProductInformation = productInformation;
	    }

		/// <summary>
		/// Each call creates a new object and asks the hash provider again, and reads the user name
		/// and domain from Environment at call time. LoginManager calls this once and keeps the
		/// result.
		/// </summary>
		public RegistrationInformation GetRegistrationInformation()
        {
            return new RegistrationInformation
            {
                WindowsUser = Environment.UserName,
                WindowsDomain = Environment.UserDomainName,
                MachineHash = m_MachineHashProvider.GetMachineHash(),
                ProductInformation = m_ProductInformation
            };
        }
    }
}
