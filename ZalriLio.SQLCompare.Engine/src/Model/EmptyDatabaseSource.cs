/*
 * Stands for an empty database as a data source, with fixed names. It cannot be written to, always
 * reports itself valid, and stores nothing when serialized.
 */
using System;
using ZalriLio.Shared.SQL;
using ZalriLio.Shared.Utils.IO.Serialization;
using ZalriLio.SQLCompare.Engine.Registration.ReadFromFolder;

namespace ZalriLio.SQLCompare.Engine.Model
{
    public class EmptyDatabaseSource : DataSource
    {
        private int m_Version = 1;

        public override bool IsDifferentSource(IDataSource newDataSource)
        {
            // Any other EmptyDatabaseSource counts as the same source, and only a different type
            // counts as different.
            return (newDataSource as EmptyDatabaseSource) == null;
        }

        public override IDataSource Clone()
        {
            // Only the version number is carried over, because the class holds no other state.
            return new EmptyDatabaseSource { m_Version = m_Version };
        }

        public override string ServerName
        {
            get { return ""; }
            // Both name setters throw NotSupportedException, so the names "" and "Empty" cannot be
            // changed.
            set { throw new NotSupportedException(); }
        }

        public override string DatabaseName
        {
            get { return "Empty"; }
            set { throw new NotSupportedException(); }
        }

        public override bool IsWriteable
        {
            get { return false; }
        }

        public override bool IsValid
        {
            get { return true; }
        }

        /// <summary>
        /// Reads nothing and accepts any versionId.
        /// </summary>
        public override bool Deserialize(int versionId, ISerializeFormatter formatter)
        {
            return true;
        }

        public override void Serialize(ISerializeFormatter formatter)
        {
        }

        public override int Version
        {
            get { return m_Version; }
        }
    }
}
