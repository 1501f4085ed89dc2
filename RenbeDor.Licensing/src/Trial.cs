using System;

namespace RenbeDor.Licensing
{
    /// <summary>
    /// Abstract, so licensing code can be exercised with a substitute trial.
    /// </summary>
    public abstract class Trial
    {
        public abstract event EventHandler TrialChanged;
        public abstract bool InProgress { get; }
        public abstract string Message { get; }
    }
}
