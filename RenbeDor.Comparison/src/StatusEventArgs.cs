/*
 * Carries a status message and a percentage, both fixed at construction and read-only afterwards.
 */
namespace RenbeDor.Comparison
{
    public class StatusEventArgs
    {
        public string Message { get; }

        /// <summary>
        /// No range check is made, so any int is stored as given.
        /// </summary>
        public int Percentage { get; }

        public StatusEventArgs(string message, int percentage)
        {
            Message = message;
            Percentage = percentage;
        }
    }
}
