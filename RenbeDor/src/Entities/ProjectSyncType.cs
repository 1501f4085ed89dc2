/*
 * Two project sync types: deploy changes and offline schema model.
 */
namespace RenbeDor.Entities
{
	public enum ProjectSyncType
	{
		DeployChanges,
		OfflineSchemaModel
	}
}
