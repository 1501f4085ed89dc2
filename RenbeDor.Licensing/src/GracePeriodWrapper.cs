namespace RenbeDor.Licensing
{
    /// <summary>
    /// Only Enterprise 2017 or later gets a real grace period; every other edition behaves as if it
    /// were already over.
    /// </summary>
    public class GracePeriodWrapper : IGracePeriod
    {
        private readonly IGracePeriod _inner;

        public GracePeriodWrapper(IRegistry registry, IClock clock)
        {
            // The edition is read once, at construction.
            if (VisualStudio.IsEnterprise2017OrLater)
            {
                _inner = new GracePeriod(registry, clock);
            }
            else
            {
                _inner = new NoGracePeriod();
            }
        }

        public bool IsOver
        {
            get { return _inner.IsOver; }
        }

        public bool IsApproachingEnd
        {
            get { return _inner.IsApproachingEnd; }
        }

        public int DetermineDaysRemaining()
        {
            return _inner.DetermineDaysRemaining();
        }

        public void End()
        {
            _inner.End();
        }
    }
}
