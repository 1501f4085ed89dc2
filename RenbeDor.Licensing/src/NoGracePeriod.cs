namespace RenbeDor.Licensing
{
    /// <summary>
    /// Used outside Enterprise: always over, never approaching the end, zero days left, and End
    /// does nothing.
    /// </summary>
    public class NoGracePeriod : IGracePeriod
    {
        public bool IsOver { get { return true;} }
        public bool IsApproachingEnd {get { return false; } }
        public int DetermineDaysRemaining() { return 0; }
        public void End() {}
    }
}
