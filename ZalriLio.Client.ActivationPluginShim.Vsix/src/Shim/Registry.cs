/*
 * Reads true/false settings from the current user's registry and exposes one of them, the
 * "Anonymous" flag, as the user's anonymous status. AnonymousStatusProvider asks
 * RegistryBooleanFlagRepository for the flag. The repository asks an IRegistryManager for the
 * string value under its key in HKCU and parses it. RegistryManager opens the hive's base key
 * afresh on each call and disposes it before returning, so no registry handle is held between
 * calls.
 */
using System;
using Microsoft.Win32;
using Zalrilio.Client.Common;
using Zalrilio.Client.Common.Providers;

namespace Zalrilio.Client.Common.Providers
{
    public interface IRegistryManager
    {
        bool ExistsKey(RegistryHive hive, string key);
        object GetValue(RegistryHive hive, string key, string valueName);
        void SetValue(RegistryHive hive, string key, string valueName, string value);
    }

    public class RegistryProviderBase
    {
        /// <summary>The path of a key under SOFTWARE, e.g. SOFTWARE\ZalriLio\Client.</summary>
        public static string GetSoftwarePath(string relativePath)
        {
            // Only the prefix is added, so "ZalriLio\Client" becomes "SOFTWARE\ZalriLio\Client".
            return @"SOFTWARE\" + relativePath;
        }
    }

    /// <summary>
    /// Boolean flags stored as "true"/"false" string values under one HKCU key. A missing or
    /// unreadable flag is false.
    /// </summary>
    public class RegistryBooleanFlagRepository
    {
        private readonly string m_KeyPath;
        private readonly IRegistryManager m_RegistryManager;
        private readonly IZalriLioClientLogger m_Log;

        public RegistryBooleanFlagRepository(string keyPath, IRegistryManager registryManager, IZalriLioClientLogger log)
        {
            m_KeyPath = keyPath;
            m_RegistryManager = registryManager;
            m_Log = log;
        }

        public bool GetFlag(string name)
        {
            try
            {
                bool value;
                // A value that is not a string reads as false, because the cast gives null and the
                // parse then fails; a DWORD of 1 is one such value. A missing key or value also
                // gives null and so false. The parse ignores case, so "True" and "TRUE" both read
                // as true.
                return bool.TryParse(m_RegistryManager.GetValue(RegistryHive.CurrentUser, m_KeyPath, name) as string, out value) && value;
            }
            catch (Exception e)
            {
                // Any exception thrown while reading, such as a denied key, is logged as a warning
                // and counted as an unset flag, so it never reaches the caller.
                m_Log.Warn(string.Format("Unable to read the registry flag '{0}'.", name), e);
                return false;
            }
        }
    }

    public interface IAnonymousStatusProvider
    {
        bool IsAnonymous();
    }

    /// <summary>An anonymous user has chosen not to sign in; the "Anonymous" flag records it.</summary>
    public class AnonymousStatusProvider : IAnonymousStatusProvider
    {
        private readonly RegistryBooleanFlagRepository m_Flags;

        public AnonymousStatusProvider(RegistryBooleanFlagRepository flags)
        {
            m_Flags = flags;
        }

        public bool IsAnonymous()
        {
            // Nothing here writes the flag; it is true only when the value "Anonymous" under the
            // repository's key holds a string that parses as true.
            return m_Flags.GetFlag("Anonymous");
        }
    }
}

namespace ZalriLio.Client.ActivationPlugin.Shared
{
    /// <summary>Reads and writes the registry in the default view of the process.</summary>
    public class RegistryManager : IRegistryManager
    {
        public bool ExistsKey(RegistryHive hive, string key)
        {
            // RegistryView.Default follows the process: a 32-bit process on 64-bit Windows sees
            // the 32-bit view of the hive.
            using (var baseKey = RegistryKey.OpenBaseKey(hive, RegistryView.Default))
            using (var subKey = baseKey.OpenSubKey(key))
            {
                // Only whether the key opens is checked; no value under it is read.
                return subKey != null;
            }
        }

        public object GetValue(RegistryHive hive, string key, string valueName)
        {
            using (var baseKey = RegistryKey.OpenBaseKey(hive, RegistryView.Default))
            using (var subKey = baseKey.OpenSubKey(key))
            {
                // A missing key or a missing value both give null, so callers can't tell the two
                // apart.
                return subKey?.GetValue(valueName);
            }
        }

        public void SetValue(RegistryHive hive, string key, string valueName, string value)
        {
            using (var baseKey = RegistryKey.OpenBaseKey(hive, RegistryView.Default))
            using (var subKey = baseKey.CreateSubKey(key))
            {
                // CreateSubKey opens the key, or creates it and any missing parents, so a first
                // write succeeds. The value is stored as a registry string, the form the flag
                // reader expects.
                subKey.SetValue(valueName, value);
            }
        }
    }
}
