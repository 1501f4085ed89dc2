/*
 * Where a change applies: the project, the sandbox, the shadow, or none.
 */
namespace RenbeDor.Entities
{
	public enum ChangeTarget
	{
		Project,
		Sandbox,
		Shadow,
		None
	}
}
