/*
 * Creates an IFurReporter whose events are prefixed with the given component name.
 */
namespace RenbeDor.Analytics
{
    public interface IFurReporterFactory
    {
        IFurReporter Create(string component);
    }
}
