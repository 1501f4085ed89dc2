// Stand-in for the maker's ZalriLio.Shared.ComparisonInterfaces: the shared shapes of differences, objects and deployment messages.
using ZalriLio.SQLCompare.Engine;

namespace ZalriLio.Shared.ComparisonInterfaces
{
	public interface IDatabaseObjectDifference<out T>
	{
		string Name { get; }
		bool Selected { get; set; }
		DifferenceType Type { get; }
		ObjectType DatabaseObjectType { get; }
		T ObjectIn1 { get; }
		T ObjectIn2 { get; }
	}
}

namespace ZalriLio.Shared.ComparisonInterfaces.TSql
{
	public interface ITSqlObject
	{
		string FullyQualifiedName { get; }
		string QualifiedName { get; }
		string Owner { get; }
		string Name { get; }
		ObjectType ObjectType { get; }
	}
}

namespace ZalriLio.Shared.ComparisonInterfaces.Deployment
{
	using ZalriLio.Shared.ComparisonInterfaces.TSql;

	public interface IDeploymentMessage
	{
		string Text { get; }
		string MessageTypeID { get; }
		ITSqlObject DatabaseObject { get; }
		string WarningSeverity { get; }
	}
}

namespace ZalriLio.SOCCompareInterface
{
	public interface ISOCCompareLocation
	{
	}

	public interface ISOCCompareLocationProvider
	{
		bool TryGetSOCCompareLocation(string xml, out ISOCCompareLocation location);
	}
}

namespace ZalriLio.SQLCompare.Engine.Migrations
{
	public enum VersionType
	{
		LatestVersion,
		SpecificVersion
	}

	public interface IVersionedDatasource
	{
		VersionType VersionType { get; set; }
		string SpecificVersion { get; set; }
	}
}
