using System.Collections.Generic;
using System.Linq;
using RenbeDor.Comparison;

namespace RenbeDor.ProgressReporting
{
    public class ProgressReporterWrapper
    {
        private ProgressReporter _progressReporter;
        private Dictionary<object, int> _callers = new Dictionary<object, int>();

        public ProgressReporterWrapper(ProgressReporter progressReporter)
        {
            _progressReporter = progressReporter;
        }

        internal ProgressReporter ProgressReporter
        {
            get { return _progressReporter; }
        }

        /// <summary>
        /// Text follows every message even when the percentage is ignored.
        /// </summary>
        internal void StatusCallback(object sender, StatusEventArgs e)
        {
            if (e.Message != null)
            {
                _progressReporter.Text = e.Message;
            }

            // this code is dependent on the particular implementation used by the feature
            // imported from the Comparison.Feature. If SharedUtilities.Compare is ever replaced with
            // a different method, this code will need to be changed. We need some sort of interface here.
            if (sender != null && e.Percentage != 0 && e.Percentage != -1)
            {
                // Serializes updates to the per-sender table and To.
                lock (_callers)
                {
                    if (!_callers.Keys.Contains(sender))
                    {
                        _callers.Add(sender, -1 == e.Percentage? 0 : e.Percentage);
                    }
                    else
                    {
                        _callers[sender] = -1 == e.Percentage ? 0 : e.Percentage;
                    }

                    // To takes the sum across senders once the sum reaches it, and otherwise only
                    // creeps up by one, so the bar never goes back. With senders at 30 and 40 and
                    // To at 70, a drop to 10 gives 50, and To becomes 71.
                    var currentBar = _callers.Values.Sum();

                    if (currentBar >= _progressReporter.To)
                    {
                        _progressReporter.To = currentBar;
                    }
                    else
                    {
                        _progressReporter.To++;
                    }
                }
            }
        }
    }
}
