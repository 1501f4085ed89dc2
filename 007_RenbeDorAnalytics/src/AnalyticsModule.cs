using Autofac;
using RenbeDor.Analytics;

// ReSharper disable once CheckNamespace
namespace RenbeDor.Analytics
{
    /// <summary>
    /// Autofac module that registers nothing yet; the constructor holds no setup.
    /// </summary>
    public class AnalyticsModule : Module
    {
        public AnalyticsModule()
        {
        }
    }
}
