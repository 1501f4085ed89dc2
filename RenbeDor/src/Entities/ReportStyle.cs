/*
 * Picks between a simple and an interactive report style.
 */
namespace RenbeDor.Entities
{
    public enum ReportStyle
    {
        Simple,
        Interactive
    }
}
