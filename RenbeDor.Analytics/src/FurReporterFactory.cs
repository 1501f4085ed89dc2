/*
 * Hands out a new FurReporter per component name, each sharing the reporting service this factory
 * was given.
 */
namespace RenbeDor.Analytics
{
    public class FurReporterFactory : IFurReporterFactory
    {
        private readonly IFurReportingService _furReportingService;

        public FurReporterFactory(IFurReportingService furReportingService)
        {
            _furReportingService = furReportingService;
        }
        public IFurReporter Create(string component)
        {
            return new FurReporter(_furReportingService, component);
        }
    }
}
