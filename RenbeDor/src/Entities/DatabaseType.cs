/*
 * Target or Shadow database; SqlConnectionException's message includes this value.
 */
namespace RenbeDor.Entities
{
	public enum DatabaseType
	{
        Target,
        Shadow
	}
}
