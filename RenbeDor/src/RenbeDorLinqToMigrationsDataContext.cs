/*
 * Gives LINQ to SQL access to the __MigrationLog table in a database mapped as AdventureWorks.
 * Each constructor passes a connection and a mapping source to DataContext, then calls the
 * OnCreated hook.
 */
using System.Data.Linq;
using System.Data.Linq.Mapping;
using System.Reflection;

namespace RenbeDor
{
	[global::System.Data.Linq.Mapping.DatabaseAttribute(Name="AdventureWorks")]
    [Obfuscation(Feature = "renaming", ApplyToMembers = true)]
	public partial class RenbeDorLinqToMigrationsDataContext : System.Data.Linq.DataContext
	{
		/// <summary>
		/// Static, so every instance built without an explicit mapping source shares one
		/// attribute-based mapping.
		/// </summary>
		private static System.Data.Linq.Mapping.MappingSource mappingSource = new AttributeMappingSource();
		#region Extensibility Method Declarations
		/// <summary>
		/// If no other part of the partial class implements this hook, the compiler removes the
		/// calls to it.
		/// </summary>
		partial void OnCreated();
		#endregion
		#region RenbeDor GetTable, GetQuerySource Methods
		public System.Data.Linq.Table<__MigrationLog> __MigrationLogs
		{
			get
			{
				// Queries built on this table run only when enumerated.
				return this.GetTable<__MigrationLog>();
			}
		}
		#endregion
		#region RenbeDor Constructor Overloads
		/// <summary>
		/// Reads its connection string from the application settings.
		/// </summary>
		public RenbeDorLinqToMigrationsDataContext() : 
				base(global::RenbeDor.Properties.Settings.Default.AdventureWorksConnectionString, mappingSource)
		{
			OnCreated();
		}
		
		public RenbeDorLinqToMigrationsDataContext(string connection) : 
				base(connection, mappingSource)
		{
			OnCreated();
		}
		
		public RenbeDorLinqToMigrationsDataContext(System.Data.IDbConnection connection) : 
				base(connection, mappingSource)
		{
			OnCreated();
		}
		
		/// <summary>
		/// This parameter shadows the static field, so the caller's mapping is used instead.
		/// </summary>
		public RenbeDorLinqToMigrationsDataContext(string connection, System.Data.Linq.Mapping.MappingSource mappingSource) : 
				base(connection, mappingSource)
		{
			OnCreated();
		}
		
		public RenbeDorLinqToMigrationsDataContext(System.Data.IDbConnection connection, System.Data.Linq.Mapping.MappingSource mappingSource) : 
				base(connection, mappingSource)
		{
			OnCreated();
		}
		#endregion
	}
}
#pragma warning restore 1591
