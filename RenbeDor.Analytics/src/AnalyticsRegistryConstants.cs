/*
 * Registry key paths and value names, read by the settings code and by the user-id migration under
 * the current-user hive.
 */
namespace RenbeDor.Analytics
{
    public static class AnalyticsRegistryConstants
    {
        public const string RegistryKeyPath = @"SOFTWARE\ZalriLio\RenbeDor";
        public const string UsageClientKeyPath = @"SOFTWARE\ZalriLio\Usage";
        public const string UserIdentifierKeyName = @"userIdentifier";
        public const string PfurEventLog = @"pfurEventLog";
    }
}
