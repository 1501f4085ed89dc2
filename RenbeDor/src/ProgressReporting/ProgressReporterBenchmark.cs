/*
 * Logs how long each progress status lasted by subscribing to a ProgressReporter and writing one
 * comma-separated line per status change to the given stream. Start seeds the remembered stage and
 * status, subscribes and starts the stopwatch. Dispose unsubscribes and disposes the writer.
 */
using System;
using System.Diagnostics;
using System.IO;
using RenbeDor.Entities;

namespace RenbeDor.ProgressReporting
{
    public class ProgressReporterBenchmark:IDisposable
    {
        private readonly ProgressReporter _progressReporter;
        private readonly StreamWriter _streamWriter;
        private readonly Stopwatch _stopWatch = new Stopwatch();
        private ProgressStage _currentStage;
        private string _currentStatus;

        public ProgressReporterBenchmark(Stream stream, ProgressReporter progressReporter)
        {
            _progressReporter = progressReporter;
            _streamWriter = new StreamWriter(stream);
        }

        public void Start(ProgressStage currentStage, string currentStatus)
        {
            _setStatus(currentStage,currentStatus);
            _progressReporter.PropertyChanged += _notifyPropertyChanged;
            _stopWatch.Start();
        }

        private void _recordStatusChange(ProgressStage currentStage, string currentStatus)
        {
            // Each line holds the outgoing stage and status with the elapsed seconds since Start.
            // A status seeded at Start and replaced at 2.5 s yields stage,status,2.5, so the times
            // are cumulative, not per status.
            _streamWriter.WriteLine("{0},{1},{2}",_currentStage, _currentStatus, _stopWatch.Elapsed.TotalSeconds);
            _setStatus(currentStage, currentStatus);
            // Flushing per line keeps the file current while the run continues.
            _streamWriter.Flush();
        }

        private void _setStatus(ProgressStage currentStage, string currentStatus)
        {
            _currentStage = currentStage;
            _currentStatus = currentStatus;
        }

        private void _notifyPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs args)
        {
            if (args.PropertyName == Entities.Constants.PropertyNames.CurrentStatus)
            {
                _recordStatusChange(_progressReporter.CurrentStage, _progressReporter.CurrentStatus);
            }
        }

        public void Dispose()
        {
            _progressReporter.PropertyChanged -= _notifyPropertyChanged;
            _streamWriter.Dispose();
        }
    }
}
