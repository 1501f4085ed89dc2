/*
 * Forwards the percentage from a StatusEventArgs handler to an IProgress<double>, dropping events
 * whose percentage is -1 so they never reach upstream.
 */
using System;
using RenbeDor.Comparison;

namespace RenbeDor.ProgressReporting
{
    public class SharedUtilsProgressAdapter
    {
        private readonly IProgress<double> _upstream;

        public SharedUtilsProgressAdapter(IProgress<double> upstream)
        {
            _upstream = upstream;
        }


        public void StatusEventHandler(object sender, StatusEventArgs e)
        {
            if (e.Percentage == -1)
            {
                return;
            }

            _upstream.Report(e.Percentage);
        }
    }
}
