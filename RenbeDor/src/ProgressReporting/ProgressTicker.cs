/*
 * Turns a known number of discrete steps into floored percentages for an upstream reporter: with
 * count 3, the first Tick reports 33 and the third reports 100.
 */
using System;

namespace RenbeDor.ProgressReporting
{
    public class ProgressTicker
    {
        private readonly IProgress<double> _upstream;
        private readonly int _count;
        private int _soFar;

        public ProgressTicker(IProgress<double> upstream, int count)
        {
            _upstream = upstream;
            _count = count;
        }

        public void Tick()
        {
            _soFar++;

            _upstream.Report(
                Math.Floor(
                    ((double) _soFar/_count)*100)
                );
        }
    }
}
