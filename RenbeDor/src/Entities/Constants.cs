/*
 * Gives property names one shared spelling, so code that raises and code that handles change
 * notifications compare the same string.
 */
namespace RenbeDor.Entities
{
    public static class Constants
    {
        /// <summary>
        /// Names of the ProgressReporter properties raised in PropertyChanged.
        /// </summary>
        public static class PropertyNames
        {
            /// <summary>
            /// Each value equals its constant's name, so renaming a property means changing both
            /// the name and its string.
            /// </summary>
            public const string Min = "Min";
            public const string Max = "Max";
            public const string To = "To";
            public const string Text = "Text";
            public const string IsIndeterminate = "IsIndeterminate";
            public const string CurrentStatus = "CurrentStatus";
            public const string CurrentStage = "CurrentStage";
            public const string CurrentStageText = "CurrentStageText";
        }
    }
}
