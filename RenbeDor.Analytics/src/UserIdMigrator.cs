/*
 * Copies a user id stored under the RenbeDor registry key into the usage client's featureuser
 * value. This happens only when the old id parses as a GUID and the new value is not already a
 * string. Any failure while reading or writing ends the migration without an error reaching the
 * caller.
 */
using System;
using Microsoft.Win32;

namespace RenbeDor.Analytics
{
    internal static class UserIdMigrator
    {
        public static void TryToMigrateUserIdIfAppropriate()
        {
            try
            {
                using (var hkcu32 = RegistryKey.OpenBaseKey(RegistryHive.CurrentUser, RegistryView.Registry32))
                using (var foundryPortableKey = hkcu32.OpenSubKey(AnalyticsRegistryConstants.RegistryKeyPath, false))
                {
                    // The default of false is not a string, so a missing value also yields null
                    // here.
                    var historicUserId = foundryPortableKey?.GetValue(AnalyticsRegistryConstants.UserIdentifierKeyName, false) as string;
                    if (historicUserId == null)
                    {
                        return;
                    }

                    if (!Guid.TryParse(historicUserId, out var historicUserGuid))
                    {
                        return;
                    }

                    // Rewritten in "D" form, so braced or other accepted GUID layouts are stored
                    // as plain hyphenated digits.
                    WriteUsageClientUserIdIfNotPresent(historicUserGuid.ToString("D"));
                }
            }
            catch (Exception)
            {
                // It's not the end of the world if we can't find the user id - a new one will be generated.
            }
        }

        private static void WriteUsageClientUserIdIfNotPresent(string historicUserId)
        {
            using (var hkcu32 = RegistryKey.OpenBaseKey(RegistryHive.CurrentUser, RegistryView.Registry32))
            using (var usageClientKey = hkcu32.CreateSubKey(AnalyticsRegistryConstants.UsageClientKeyPath, true))
            {
                WriteValueIfNotSet(usageClientKey, "featureuser", historicUserId);
            }
        }

        private static void WriteValueIfNotSet(RegistryKey usageClientKey, string valueName, string historicUserId)
        {
            // An existing string value is left untouched, even one holding a different id.
            if (!(usageClientKey.GetValue(valueName) is string))
            {
                usageClientKey.SetValue(valueName, historicUserId);
            }
        }
    }
}
