/*
 * Direction of synchronization between the first and second data sources.
 */
namespace ZalriLio.SQLCompare.Engine
{
    public enum SynchronizationDirection
    {
        From1To2,
        From2To1
    }
}
