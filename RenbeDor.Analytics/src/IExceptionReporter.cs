/*
 * Sends an exception to a crash reporting service.
 */
using System;

namespace RenbeDor.Analytics
{
    public interface IExceptionReporter
    {
        void Report(Exception exception);
    }
}
