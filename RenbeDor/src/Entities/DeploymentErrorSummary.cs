namespace RenbeDor.Entities
{
    /// <summary>
    /// The first SQL Server error found in a deployment log.
    /// </summary>
    public class DeploymentErrorSummary
    {
        public string Description { get; set; }

        public int? FileLine { get; set; }

        public int? LogLine { get; set; }
    }
}
