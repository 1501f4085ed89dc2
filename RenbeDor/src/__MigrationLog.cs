/*
 * Maps rows of the dbo.[__MigrationLog] table through LINQ to SQL attributes. Each row records a
 * migration's id, script checksum, file name, completion time, who applied it and a deployed flag.
 * Every property setter acts only when the value really changes. It calls a partial Changing hook,
 * raises PropertyChanging, stores the value, raises PropertyChanged with the property name, and
 * then calls the Changed hook. Migration.GetIsModifiedSinceDeployment reads script_checksum from
 * these rows to detect edits made after deployment.
 */
using System;
using System.ComponentModel;
using System.Data.Linq;
using System.Reflection;
using System.Xml.Serialization;
using System.Data;
using System.Data.Linq.Mapping;
using System.Data.SqlClient;
using RenbeDor.Connections;
using System.Collections.Concurrent;
using Microsoft.SqlServer.TransactSql.ScriptDom;

#pragma warning disable 1591

namespace RenbeDor
{
	[global::System.Reflection.ObfuscationAttribute(Feature="renaming", ApplyToMembers=true)]
	[global::System.Data.Linq.Mapping.TableAttribute(Name="dbo.[__MigrationLog]")]
	public partial class __MigrationLog : INotifyPropertyChanging, INotifyPropertyChanged
	{
		private System.Guid _migration_id;
		private string _script_checksum;
		private string _script_filename;
		private System.DateTime _complete_dt;
		private string _applied_by;
		private short _deployed;

		/// <summary>
		/// If no other part of the class implements these hooks, the calls to them are removed, so
		/// they cost nothing.
		/// </summary>
		partial void Onmigration_idChanging(System.Guid value);
		partial void Onmigration_idChanged();
		partial void Onscript_checksumChanging(string value);
		partial void Onscript_checksumChanged();
		partial void Onscript_filenameChanging(string value);
		partial void Onscript_filenameChanged();
		partial void Oncomplete_dtChanging(System.DateTime value);
		partial void Oncomplete_dtChanged();
		partial void Onapplied_byChanging(string value);
		partial void Onapplied_byChanged();
		partial void OndeployedChanging(short value);
		partial void OndeployedChanged();
	
		public __MigrationLog()
		{
		}
		
		/// <summary>
		/// Part of a composite key together with script_checksum and complete_dt. Rows with the
		/// same id can therefore repeat if they differ in checksum or completion time.
		/// </summary>
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_migration_id", DbType="UniqueIdentifier NOT NULL", IsPrimaryKey=true)]
		public System.Guid migration_id
		{
			get
			{
				return this._migration_id;
			}
			set
			{
				if ((this._migration_id != value))
				{
					this.Onmigration_idChanging(value);
					this.SendPropertyChanging();
					this._migration_id = value;
					this.SendPropertyChanged("migration_id");
					this.Onmigration_idChanged();
				}
			}
		}
		
		/// <summary>
		/// Limited to 64 characters in the database and also part of the primary key.
		/// </summary>
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_script_checksum", DbType="NVarChar(64) NOT NULL", CanBeNull=false, IsPrimaryKey=true)]
		public string script_checksum
		{
			get
			{
				return this._script_checksum;
			}
			set
			{
				if ((this._script_checksum != value))
				{
					this.Onscript_checksumChanging(value);
					this.SendPropertyChanging();
					this._script_checksum = value;
					this.SendPropertyChanged("script_checksum");
					this.Onscript_checksumChanged();
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_script_filename", DbType="NVarChar(255) NOT NULL", CanBeNull=false)]
		public string script_filename
		{
			get
			{
				return this._script_filename;
			}
			set
			{
				if ((this._script_filename != value))
				{
					this.Onscript_filenameChanging(value);
					this.SendPropertyChanging();
					this._script_filename = value;
					this.SendPropertyChanged("script_filename");
					this.Onscript_filenameChanged();
				}
			}
		}
		
		/// <summary>
		/// Also part of the key, so each completion time gives its own row.
		/// </summary>
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_complete_dt", DbType="DateTime NOT NULL", IsPrimaryKey=true)]
		public System.DateTime complete_dt
		{
			get
			{
				return this._complete_dt;
			}
			set
			{
				if ((this._complete_dt != value))
				{
					this.Oncomplete_dtChanging(value);
					this.SendPropertyChanging();
					this._complete_dt = value;
					this.SendPropertyChanged("complete_dt");
					this.Oncomplete_dtChanged();
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_applied_by", DbType="NVarChar(100) NOT NULL", CanBeNull=false)]
		public string applied_by
		{
			get
			{
				return this._applied_by;
			}
			set
			{
				if ((this._applied_by != value))
				{
					this.Onapplied_byChanging(value);
					this.SendPropertyChanging();
					this._applied_by = value;
					this.SendPropertyChanged("applied_by");
					this.Onapplied_byChanged();
				}
			}
		}
		
		/// <summary>
		/// Stored as tinyint but exposed as short. Values outside 0 to 255 cannot be saved to the
		/// column.
		/// </summary>
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_deployed", DbType="tinyint NOT NULL")]
		public short deployed
		{
			get
			{
				return this._deployed;
			}
			set
			{
				if ((this._deployed != value))
				{
					this.OndeployedChanging(value);
					this.SendPropertyChanging();
					this._deployed = value;
					this.SendPropertyChanged("deployed");
					this.OndeployedChanged();
				}
			}
		}
		
		public event PropertyChangingEventHandler PropertyChanging;

		public event PropertyChangedEventHandler PropertyChanged;

		protected virtual void SendPropertyChanging()
		{
			if ((this.PropertyChanging != null))
			{
				// Always passes the shared empty-name arguments, so PropertyChanging listeners are
				// not told which property is changing.
				this.PropertyChanging(this, emptyChangingEventArgs);
			}
		}

		protected virtual void SendPropertyChanged(string propertyName)
		{
			if ((this.PropertyChanged != null))
			{
				this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
			}
		}
	
		/// <summary>
		/// One static instance with an empty property name, reused for every PropertyChanging
		/// notification of every row.
		/// </summary>
		static PropertyChangingEventArgs emptyChangingEventArgs = new PropertyChangingEventArgs(String.Empty);
	}
}
#pragma warning restore 1591
