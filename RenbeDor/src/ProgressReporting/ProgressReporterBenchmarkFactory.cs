/*
 * Creates a timestamp-named file in the temp folder, attaches a benchmark to the reporter and
 * starts it from the reporter's current stage and status; the caller must dispose the benchmark to
 * close the file.
 */
using System;
using System.IO;

namespace RenbeDor.ProgressReporting
{
    public static class ProgressReporterBenchmarkFactory
    {
        public static ProgressReporterBenchmark StartMonitoringStatus(ProgressReporter progressReporter)
        {
            var targetStream = File.Create(Path.Combine(Path.GetTempPath(), @"RenbeDorProgressReporter-" + _getDateStringISO8601(DateTime.Now)));

            var benchmark = new ProgressReporterBenchmark(targetStream, progressReporter);
            benchmark.Start(progressReporter.CurrentStage, progressReporter.CurrentStatus);
            return benchmark;
        }

        private static string _getDateStringISO8601(DateTime dateTime)
        {
            return dateTime.ToString(@"yyyyMMddTHHmmss");
        }
    }
}
