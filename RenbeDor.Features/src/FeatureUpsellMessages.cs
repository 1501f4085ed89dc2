namespace RenbeDor.Features
{
    /// <summary>
    /// The display names of the Pro features, listed when a project using them needs Pro.
    /// </summary>
    public static class FeatureUpsellMessages
    {
        public static string ProgrammableObjectsUpsell => "Offline Programmable Object Editing";

        public static string OfflineSchemaModelUpsell => "Offline schema model";

        public static string StaticDataUpsell => "Static data";

        public static string SqlCompareFiltersUpsell => "SQL Compare filters";

        public static string SqlCompareOptionsUpsell => "SQL Compare options";

        public static string ClrAssembliesUpsell => "CLR assemblies / additional script folders";
    }
}
