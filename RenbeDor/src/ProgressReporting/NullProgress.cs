/*
 * Implements IProgress by discarding every value, for callers that need a reporter.
 */
using System;

namespace RenbeDor.ProgressReporting
{
    public class NullProgress<T>:IProgress<T>
    {
        public void Report(T value)
        {
        }
    }
}
