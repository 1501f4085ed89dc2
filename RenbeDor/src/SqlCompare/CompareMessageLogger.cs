/*
 * Writes the warnings and then the messages of a finished comparison to a log4net logger at debug
 * level, each list under its own header line.
 */
using log4net;
using log4net.Config;
using RenbeDor.Comparison;

namespace RenbeDor.SqlCompare
{
    public static class CompareMessageLogger
    {
        private static readonly ILog Log = log4net.LogManager.GetLogger(typeof(DatabaseProject));

        public static void LogCompareMessages(IComparison comparison)
        {
                Log.Debug("WARNINGS");
                foreach (var comparisonMessage in comparison.Warnings)
                {
                    // Each entry shows the qualified name of its database object, or an empty slot
                    // when the message has no object, so messages without an object are still
                    // logged rather than throwing.
                    Log.Debug(string.Format("{0} {1} - {2} - {3}", comparisonMessage.MessageTypeId, comparisonMessage.DatabaseObject != null ? comparisonMessage.DatabaseObject.QualifiedName : string.Empty, comparisonMessage.Text, comparisonMessage.MessageTypeId));
                }

                Log.Debug("MESSAGES");
                foreach (var comparisonMessage in comparison.Messages)
                {
                    Log.Debug(string.Format("{0} - {1} - {2}", (comparisonMessage.DatabaseObject != null ? comparisonMessage.DatabaseObject.QualifiedName : string.Empty), comparisonMessage.Text, comparisonMessage.MessageTypeId));
                }
        }
    }
}
