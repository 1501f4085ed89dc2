/*
 * What a diff compares: files, directories or text.
 */
namespace RenbeDor.Entities
{
	public enum DiffType
	{
        File,
        Directory,
        Text,
	}
}
