/*
 * Handler signature for status updates, taking a sender and StatusEventArgs.
 */
namespace RenbeDor.Comparison
{
    public delegate void StatusEventHandler(object sender, StatusEventArgs e);
}
