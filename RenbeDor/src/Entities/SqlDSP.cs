/*
 * Server versions a connection reports. Azure entries sit between numbered versions, so ordinal
 * order is not version order.
 */
namespace RenbeDor.Entities
{
    public enum SqlDSP
    {
        Sql90,
        SqlAzure,
        Sql100,
        Sql110,
        Sql120,
        SqlAzureV12,
        Sql130
    }
}
