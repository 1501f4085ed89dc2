/*
 * Holds observable progress state (range, current value, text, status, stage, indeterminate flag)
 * and raises PropertyChanged on every set, so listeners such as a UI or the logger wiring react to
 * changes. It also owns a cancellation source. Cancel marks it cancelled, after which any further
 * CurrentStatus update throws, so work that keeps reporting status is halted at its next update.
 * Reset swaps in a fresh source and restores the defaults for another run.
 */
using System;
using System.ComponentModel;
using System.Threading;
using Microsoft.Build.Utilities;
using RenbeDor.Entities;
using RenbeDor.Extensions;

namespace RenbeDor.ProgressReporting
{
    public class ProgressReporter : INotifyPropertyChanged
    {
        private int _min;
        private int _max;
        private int _to;
        private string _text = string.Empty;
        private bool _isIndeterminate = true;
        private string _currentStatus = DEFAULT_STATUS;
        private const string DEFAULT_STATUS = "Initializing...";
        private const ProgressStage DEFAULT_STAGE = ProgressStage.None;
        private ProgressStage _currentStage;

        /// <summary>
        /// Replaced by Reset, so a token read before Reset keeps pointing at the old source.
        /// </summary>
        private CancellationTokenSource _cancellationTokenSource = new CancellationTokenSource();
        public CancellationToken CancellationToken
        {
            get { return _cancellationTokenSource.Token; }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Handlers run synchronously inside each setter, so a handler that throws aborts the set
        /// after the field has already changed.
        /// </summary>
        void NotifyPropertyChanged(string info)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(info));
            }
        }
        public int Min
        {
            get { return _min; }
            set
            {
                _min = value;
                NotifyPropertyChanged(Entities.Constants.PropertyNames.Min);
            }
        }
        public int Max
        {
            get { return _max; }
            set
            {
                _max = value;
                NotifyPropertyChanged(Entities.Constants.PropertyNames.Max);
            }
        }

        public int To
        {
            get { return _to; }
            set
            {
                _to = value;
                NotifyPropertyChanged(Entities.Constants.PropertyNames.To);
            }
        }

        public void Reset()
        {
            // The new source comes first so that the CurrentStatus assignment below does not throw
            // after a previous Cancel.
            _cancellationTokenSource = new CancellationTokenSource();
            CurrentStatus = DEFAULT_STATUS;
            CurrentStage = ProgressStage.None;
            To = 0;
            Min = 0;
            Max = 0;
            IsIndeterminate = true;
        }

        public string Text
        {
            get { return _text; }
            set
            {
                _text = value;
                NotifyPropertyChanged(Entities.Constants.PropertyNames.Text);
            }
        }
        public bool IsIndeterminate
        {
            get { return _isIndeterminate; }
            set
            {
                _isIndeterminate = value;
                NotifyPropertyChanged(Entities.Constants.PropertyNames.IsIndeterminate);
            }
        }
        public string CurrentStatus
        {
            get { return _currentStatus; }
            set
            {
                // Status updates are the cancellation checkpoint: once Cancel has run, the next
                // status change throws instead of being stored.
                if (_cancellationTokenSource.Token.IsCancellationRequested)
                {
                    throw new OperationCanceledException("Operation cancelled, unable to continue");
                }
                _currentStatus = value;
                NotifyPropertyChanged(Entities.Constants.PropertyNames.CurrentStatus);
            }
        }

        public ProgressStage CurrentStage
        {
            get { return _currentStage; }
            set
            {
                // Notifies only on a real change, and also raises CurrentStageText because that
                // text is derived from the stage.
                if (_currentStage != value)
                {
                    _currentStage = value;
                    NotifyPropertyChanged(Entities.Constants.PropertyNames.CurrentStage);
                    NotifyPropertyChanged(Entities.Constants.PropertyNames.CurrentStageText);
                }
            }
        }

        public string CurrentStageText
        {
            get { return _currentStage.GetDescription(); }
        }

        public static ProgressReporter CreateFromLogger(TaskLoggingHelper Log)
        {
            var progressReporter = new ProgressReporter();
         
            // A change to a real stage prints a blank line and then the stage text indented four
            // spaces. Status changes during EnsuringShadowDatabaseUpdated log the status indented
            // eight spaces, and other status changes print a dot. A stage change back to None
            // falls to the else branch and prints nothing.
            progressReporter.PropertyChanged += (sender, e) =>
            {
                if (e.PropertyName == Constants.PropertyNames.CurrentStage & progressReporter.CurrentStage != ProgressStage.None)
                {
                    Console.WriteLine();
                    Log.LogMessageFromText("    " + progressReporter.CurrentStageText, Microsoft.Build.Framework.MessageImportance.High);
                }
                else if (e.PropertyName == Constants.PropertyNames.CurrentStage || e.PropertyName == Constants.PropertyNames.CurrentStatus)
                {
                    if (progressReporter.CurrentStage == ProgressStage.EnsuringShadowDatabaseUpdated)
                    {
                        Log.LogMessageFromText("        " + progressReporter.CurrentStatus, Microsoft.Build.Framework.MessageImportance.High);
                    }
                    else if ((progressReporter.CurrentStage != ProgressStage.None))
                    {
                        Console.Write(".");
                    }
                }
            };
            return progressReporter;
        }

        public void Cancel()
        {
            // Status is set before cancelling because setting it afterwards would throw; repeated
            // calls do nothing.
            if (!_cancellationTokenSource.IsCancellationRequested)
            {
                CurrentStatus = "Cancelling...";
                _cancellationTokenSource.Cancel();
            }
        }
    }
}
