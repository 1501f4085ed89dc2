/*
 * Wraps a project's ProjectBackupOptions for saving, comparing and copying. Setting Project passes
 * the same project down to the backup options so their changes mark it dirty. Equality, hashing,
 * text and cloning all delegate to the backup options. Serialization registers the "BackupOptions"
 * type with the formatter, then writes or reads the nested object under that key.
 */
using ZalriLio.Shared.Utils.IO.Serialization;

namespace ZalriLio.SQLCompare.Engine
{
	/// <summary>
	/// Optimised for serialization
	/// </summary>
	public sealed class SC_DeploymentOptions : IZalriLioSerializable
	{
		#region Options

		/// <summary>
		/// Starts as a fresh instance, and Deserialize substitutes a new one when the stored value
		/// is missing or of another type.
		/// </summary>
		private ProjectBackupOptions m_BackupOptions = new ProjectBackupOptions();

		public ProjectBackupOptions BackupOptions
		{
			get => m_BackupOptions;

			// Assigning a new object here does not attach the current Project to it; only the
			// Project setter does that.
			set => m_BackupOptions = value;
		}

		#endregion
        private Project m_Project;

		internal Project Project
		{
            get
            {
                return m_Project;
            }
            set
            {
                m_Project = value;
                BackupOptions.Project = value;
            }
		}

        #region IZalriLioSerializable Members

		private static void AddTypes(ISerializeFormatter formatter)
		{
			formatter.AddType("BackupOptions", typeof (ProjectBackupOptions));
		}

		/// <summary>
		/// Accepts any version of 1 or above; a lower version returns false and keeps the current
		/// options. The freshly read options have no Project until Project is assigned again.
		/// </summary>
		public bool Deserialize(int versionId, ISerializeFormatter formatter)
		{
			var ok = false;
			AddTypes(formatter);
			if(versionId >= 1)
			{
				m_BackupOptions = (formatter.ReadObject("BackupOptions") as ProjectBackupOptions) ?? new ProjectBackupOptions();
				ok = true;
			}
			return ok;
		}

		public void Serialize(ISerializeFormatter formatter)
		{
			// set the 'type' context
			AddTypes(formatter);
			// The nested object's own Version is written with it, so it is paired with the version
			// number used when reading the nested object back.
			formatter.Write("BackupOptions", m_BackupOptions.GetType(), m_BackupOptions, m_BackupOptions.Version);
		}

		public int Version{
			get { return 1; }
		}


		#endregion IZalriLioSerializable Members

		#region Equality

		public bool Equals(SC_DeploymentOptions other)
		{
			if (other == null)
			{
				return false;
			}
			if (ReferenceEquals(this, other))
			{
				return true;
			}
			return
				m_BackupOptions.Equals(other.m_BackupOptions);
		}

		public override bool Equals(object obj)
		{
			if (obj == null)
			{
				return false;
			}
			if (ReferenceEquals(this, obj))
			{
				return true;
			}
			return (obj.GetType() == GetType()) && Equals((SC_DeploymentOptions) obj);
		}

		public override int GetHashCode()
		{
			return BackupOptions.GetHashCode();
		}

		public override string ToString()
		{
			return $"Backup {BackupOptions} ";
		}

		/// <summary>
		/// The backup options are copied through ProjectBackupOptions.Clone, and the copy has no
		/// Project attached.
		/// </summary>
		public SC_DeploymentOptions Clone()
		{
			return new SC_DeploymentOptions
				{
					m_BackupOptions = BackupOptions.Clone(),
				};
		}

		#endregion
	}
}
