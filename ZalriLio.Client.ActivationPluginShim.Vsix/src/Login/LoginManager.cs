/*
 * Keeps a user's login as a token in a token repository, keyed by registration information that is
 * read once in the constructor and reused for every store, get and delete. Login checks both
 * strings and stores them, and Logout deletes the entry. IsLoggedIn and
 * GetAuthorizationInformation read the token back and treat it as valid only when its Value is
 * non-empty. Repository failures are caught and logged, so callers get false or an unauthorized
 * result instead of an exception.
 */
using System;
using ZalriLio.Client.ActivationPlugin.Shared;
using Zalrilio.Client.Common;
using Zalrilio.Client.Common.Domain;
using Zalrilio.Client.Common.TokenRepository;

namespace ZalriLio.Client.ActivationPluginShim.Vsix.Login
{
	internal sealed class LoginManager : ILoginManager, ILoginServiceChecker
    {
	    private readonly ITokenRepository m_TokenRepository;
	    private readonly ILoginServiceChecker m_LoginServiceChecker;
	    private readonly IZalriLioClientLogger m_Log;
	    /// <summary>
	    /// Captured once, so later changes to the user or machine details do not change the key
	    /// this manager uses.
	    /// </summary>
	    private readonly RegistrationInformation m_RegistrationInformation;

	    public LoginManager(ITokenRepository tokenRepository, ILoginServiceChecker loginServiceChecker, IUserDataProvider userDataProvider, IZalriLioClientLogger log)
	    {
	        if (tokenRepository == null)
	        {
	            throw new ArgumentNullException("tokenRepository");
	        }

	        if (loginServiceChecker == null)
	        {
	            throw new ArgumentNullException("loginServiceChecker");
	        }

	        if (userDataProvider == null)
	        {
	            throw new ArgumentNullException("userDataProvider");
	        }

	        if (log == null)
	        {
	            throw new ArgumentNullException("log");
	        }

	        m_TokenRepository = tokenRepository;
	        m_LoginServiceChecker = loginServiceChecker;
	        m_Log = log;
	        m_RegistrationInformation = userDataProvider.GetRegistrationInformation();
	    }

        public bool IsLoginAvailable()
        {
            if (m_LoginServiceChecker.IsLoginAvailable()) return true;
            m_Log.Info("Zalrilio Product Login endpoint is not available.");
            return false;
        }

        public bool Login(string loginId, string loginDisplayName)
        {
            if (string.IsNullOrEmpty(loginId))
            {
                // Null and empty both log with an empty quoted value, e.g. "The provided Login ID,
                // '', was not valid."
                m_Log.Error(string.Format("The provided Login ID, '{0}', was not valid.", loginId ?? string.Empty));
                return false;
            }

            if (string.IsNullOrEmpty(loginDisplayName))
            {
                m_Log.Error(string.Format("The provided Login Display Name, '{0}', was not valid.", loginDisplayName ?? string.Empty));
                return false;
            }

            // Any exception from the store is logged and turned into false, so a failed persist
            // never reaches the caller.
            try
            {
                m_TokenRepository.Store(loginId, loginDisplayName, m_RegistrationInformation);
                return true;
            }
            catch (Exception ex)
            {
                m_Log.Error("Failed to persist log in data to the token store.", ex);
            }

            return false;
        }

        public bool Logout()
        {
            try
            {
                // Deletes by registration information, not by login id, so it clears whatever
                // login is stored under that key.
                m_TokenRepository.Delete(m_RegistrationInformation);
                return true;
            }
            catch (Exception ex)
            {
                m_Log.Error("Failed to log out the current user.", ex);
            }

            return false;
        }

        public bool IsLoggedIn()
        {
            try
            {
                // A failed read counts as not logged in.
                return IsValidLoginToken(GetToken());
            }
            catch (Exception ex)
            {
                m_Log.Error("Failed to read the logged in state for the current user.", ex);
            }

            return false;
        }

        public AuthorizationInformation GetAuthorizationInformation()
        {
            // Stays null when the read throws, which gives an unauthorized result with a null
            // token and a null display name.
            Token token = null;
            try
            {
                token = GetToken();
            }
            catch (Exception ex)
            {
                m_Log.Error("Failed to read the logged in state for the current user.", ex);
            }
            return new AuthorizationInformation
            {
                IsAuthorized = IsValidLoginToken(token),
                AuthorizationToken = token?.Value,
                AuthorizationDisplayName = token?.DisplayName
            };
        }

	    /// <summary>
	    /// A null token, or a token whose Value is null or empty, means not logged in.
	    /// </summary>
	    private static bool IsValidLoginToken(Token token)
	    {
            return !string.IsNullOrEmpty(token?.Value);
        }

	    private Token GetToken()
	    {
	        return m_TokenRepository.Get(m_RegistrationInformation);
	    }
    }
}
