/*
 * Splits one upstream progress bar into weighted stages ordered by key, so each stage reports 0 to
 * 100 for itself and the upstream sees the overall percentage. The constructor builds one
 * decorator per stage up front, and StartNextStage hands out the decorator for a key after pushing
 * that stage's zero point upstream.
 */
using System.Collections.Generic;
using System;
using System.Linq;
namespace RenbeDor.ProgressReporting
{
    public class MultipleStageProgressDecoratorFactory<T> where T: System.IComparable
    {
        private readonly IDictionary<T, IProgress<double>> _stages;

        public MultipleStageProgressDecoratorFactory(IProgress<double> upstream, SortedDictionary<T, double> stagesAndWeights)
        {
            var totalWeight = stagesAndWeights.Values.Sum();
            // A stage's offset is the summed weight of all stages whose key compares lower, so
            // keys A=1, B=3 give B an offset of 1 out of a total of 4.
            _stages = stagesAndWeights.Select(x => new {
                Stage = x.Key,
                Weight = x.Value,
                WeightOfStagesCompleted = stagesAndWeights.Where(y => y.Key.CompareTo(x.Key) < 0).Sum(y => y.Value)
            }).ToDictionary(x => x.Stage, x => new MultipleStageProgressDecorator(upstream, x.Weight, x.WeightOfStagesCompleted, totalWeight) as IProgress<double>);
        }

        public IProgress<double> StartNextStage(T stage)
        {
            // Unknown stage keys throw KeyNotFoundException from the dictionary lookup.
            var progress = _stages[stage];
            progress.Report(0);
            return progress;
        }


        private class MultipleStageProgressDecorator : IProgress<double>
        {
            private readonly IProgress<double> _upstream;
            private readonly double _weight;
            private readonly double _weightOfStagesCompleted;
            private readonly double _totalWeight;

            public MultipleStageProgressDecorator(IProgress<double> upstream, double weight, double weightOfStagesCompleted, double totalWeight)
            {
                _upstream = upstream;
                _weight = weight;
                _weightOfStagesCompleted = weightOfStagesCompleted;
                _totalWeight = totalWeight;
            }

            public void Report(double percentage)
            {
                if (percentage > 100)
                {
                    percentage = 100;
                }
                var percentageOfThisStageCompleted = percentage/100.0;
                // Example with that split: B reporting 50 gives (1 + 0.5*3)/4 = 0.625, floored
                // upstream to 62.
                var percentageOfAllStagesCompleted = (_weightOfStagesCompleted + (percentageOfThisStageCompleted*_weight))/_totalWeight;
                _upstream.Report(Math.Floor(percentageOfAllStagesCompleted*100));
            }
        }
    }
}
