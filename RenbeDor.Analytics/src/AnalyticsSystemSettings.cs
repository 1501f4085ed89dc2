using Microsoft.Win32;

namespace RenbeDor.Analytics
{
    public static class AnalyticsSystemSettings
    {
        /// <summary>
        /// Returns null when the key or the value is absent, or when the value is not a string.
        /// </summary>
        public static string PfurEventLog()
        {
            return ReadStringValue(AnalyticsRegistryConstants.PfurEventLog);
        }

        private static string ReadStringValue(string keyName)
        {
            // Opens the current user hive in the 32-bit view, so the path resolves the same way
            // from 32- and 64-bit processes.
            using (var hkcu32 = RegistryKey.OpenBaseKey(RegistryHive.CurrentUser, RegistryView.Registry32))
            using (var rrKey = hkcu32.OpenSubKey(AnalyticsRegistryConstants.RegistryKeyPath, false))
            {
                return rrKey?.GetValue(keyName) as string;
            }
        }
    }
}
