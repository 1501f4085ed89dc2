/*
 * Supplies the registration information used as the key for stored login data.
 */
using Zalrilio.Client.Common.Domain;

namespace ZalriLio.Client.ActivationPluginShim.Vsix.Login
{
	internal interface IUserDataProvider
    {
		RegistrationInformation GetRegistrationInformation();
    }
}
