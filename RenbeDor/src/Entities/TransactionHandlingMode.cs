/*
 * Chooses automatic or custom transaction handling.
 */
namespace RenbeDor.Entities
{
   
    public enum TransactionHandlingMode
    {
        Auto,
        Custom
    }
}
