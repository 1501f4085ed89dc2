/*
 * Stores and reads sign-in tokens in the current user's registry. TokenRepositoryFactory builds a
 * UserTokenRepository for one Windows account. That repository keeps each token beside its display
 * name, both named from the machine hash and product code. DualModeTokenRepository wraps a
 * per-user repository: Store and Delete always go to the wrapped store. Get first asks the
 * ZalriLio Client for an authorization, so a token stored by this code is read back only when the
 * client is not found or gives no authorization.
 */
using System;
using Microsoft.Win32;
using ZalriLio.Client.ActivationPluginShim.Providers;
using Zalrilio.Client.Common.Domain;

namespace Zalrilio.Client.Common.TokenRepository
{
    public class TokenRepositoryFactory
    {
        private readonly IZalriLioClientLogger m_Log;

        public TokenRepositoryFactory(IZalriLioClientLogger log)
        {
            m_Log = log;
        }

        /// <summary>The token store of one Windows account, kept in the current user's registry.</summary>
        public ITokenRepository GetUserRepository(string userName, string domainName)
        {
            return new UserTokenRepository(string.Format(@"SOFTWARE\ZalriLio\Client\Tokens\{0}\{1}", domainName, userName), m_Log);
        }
    }

    /// <summary>
    /// Keeps one token per machine and product under the account's key: the value "&lt;key&gt;" holds the
    /// token and "&lt;key&gt;.DisplayName" the name it was issued to.
    /// </summary>
    internal sealed class UserTokenRepository : ITokenRepository
    {
        private readonly string m_KeyPath;
        private readonly IZalriLioClientLogger m_Log;

        public UserTokenRepository(string keyPath, IZalriLioClientLogger log)
        {
            m_KeyPath = keyPath;
            m_Log = log;
        }

        public void Store(string value, string displayName, RegistrationInformation registrationInformation)
        {
            // CreateSubKey creates the key and any missing parents on the first store. The token
            // is written first and the display name second; RegistryKey.SetValue throws on a null
            // value, so a null displayName fails after the token is already stored.
            using (var key = Registry.CurrentUser.CreateSubKey(m_KeyPath))
            {
                key.SetValue(ValueName(registrationInformation), value);
                key.SetValue(ValueName(registrationInformation) + ".DisplayName", displayName);
            }
            m_Log.Info("Stored the sign-in token.");
        }

        public void Delete(RegistrationInformation registrationInformation)
        {
            // The key is opened writable because DeleteValue needs write access. A missing key
            // gives null, and the null-conditional calls then make Delete do nothing.
            using (var key = Registry.CurrentUser.OpenSubKey(m_KeyPath, true))
            {
                // Passing false means a value that is already gone is no error, so Delete can be
                // called repeatedly.
                key?.DeleteValue(ValueName(registrationInformation), false);
                key?.DeleteValue(ValueName(registrationInformation) + ".DisplayName", false);
            }
        }

        public Token Get(RegistrationInformation registrationInformation)
        {
            using (var key = Registry.CurrentUser.OpenSubKey(m_KeyPath))
            {
                // A value of a non-string registry type reads as no token.
                var value = key?.GetValue(ValueName(registrationInformation)) as string;
                // Only the token value decides whether a Token is returned; a missing display name
                // gives a Token whose DisplayName is null.
                return value == null ? null : new Token { Value = value, DisplayName = key.GetValue(ValueName(registrationInformation) + ".DisplayName") as string };
            }
        }

        private static string ValueName(RegistrationInformation registrationInformation)
        {
            // A hash of "AB12" and product code 56 give "AB12-56". A null ProductInformation
            // throws here, so every Store, Delete and Get needs it set.
            return string.Format("{0}-{1}", registrationInformation.MachineHash, registrationInformation.ProductInformation.ProductCode);
        }
    }

    /// <summary>
    /// Reads the sign-in of the ZalriLio Client app when it is installed and signed in; otherwise,
    /// and for every change, the plug-in's own per-user store.
    /// </summary>
    public class DualModeTokenRepository : ITokenRepository
    {
        private readonly ITokenRepository m_UserRepository;
        private readonly IZalrilioClientInformationProvider m_ClientInformationProvider;

        public DualModeTokenRepository(ITokenRepository userRepository, IZalrilioClientInformationProvider clientInformationProvider)
        {
            m_UserRepository = userRepository;
            m_ClientInformationProvider = clientInformationProvider;
        }

        public void Store(string value, string displayName, RegistrationInformation registrationInformation)
        {
            m_UserRepository.Store(value, displayName, registrationInformation);
        }

        public void Delete(RegistrationInformation registrationInformation)
        {
            m_UserRepository.Delete(registrationInformation);
        }

        public Token Get(RegistrationInformation registrationInformation)
        {
            if (m_ClientInformationProvider.IsClientInstalled())
            {
                var authorization = m_ClientInformationProvider.GetAuthorizationInformation();
                // A null or unauthorized answer falls through to the stored token rather than
                // returning nothing.
                if (authorization != null && authorization.IsAuthorized)
                {
                    // The client's token takes priority, and the per-user store is not read at
                    // all.
                    return new Token { Value = authorization.AuthorizationToken, DisplayName = authorization.AuthorizationDisplayName };
                }
            }
            return m_UserRepository.Get(registrationInformation);
        }
    }
}
