/*
 * Builds a case-normalised key from an object's type, owner and name, so that a comparison
 * difference and a pending change naming the same database object compare equal and can be matched
 * through a dictionary. Owner and name are lower-cased in both factories, but the type string is
 * compared exactly. So a pending change's ObjectType must be spelled as the enum's ToString output
 * for a match.
 */
using JetBrains.Annotations;
using RenbeDor.Comparison;

namespace RenbeDor.PendingChanges
{
    internal class DifferenceSummary
    {
        /// <summary>
        /// These fields are set only by the factory initialisers and never change afterwards, which
        /// keeps the hash code stable while an instance is a dictionary key.
        /// </summary>
        [UsedImplicitly]
        private string _type;
        [UsedImplicitly]
        private string _owner;
        [UsedImplicitly]
        private string _name;


        /// <summary>
        /// Owner and name are lower-cased with the invariant culture and null stays null; e.g.
        /// Owner "DBO", Name "Users" gives "dbo" and "users".
        /// </summary>
        public static DifferenceSummary FromDifference(DatabaseObjectType objectType, IDatabaseObject databaseObject)
        {
            return new DifferenceSummary
            {
                _owner = databaseObject.Owner != null ? databaseObject.Owner.ToLowerInvariant() : null,
                _name = databaseObject.Name != null ? databaseObject.Name.ToLowerInvariant() : null,
                _type = objectType.ToString()
            };
        }

        /// <summary>
        /// Unlike FromDifference, the type is taken verbatim rather than from an enum, so its
        /// casing is not normalised.
        /// </summary>
        public static DifferenceSummary FromPendingChange(PendingChange pc)
        {
            return new DifferenceSummary
            {
                _owner = pc.ObjectOwner != null ? pc.ObjectOwner.ToLowerInvariant() : null,
                _name = pc.ObjectName != null ? pc.ObjectName.ToLowerInvariant() : null,
                _type = pc.ObjectType
            };
        }

        /// <summary>
        /// Private so that instances come only from the two factories.
        /// </summary>
        private DifferenceSummary() { }

        #region Dictionary key requirements

        protected bool Equals(DifferenceSummary other)
        {
            // string.Equals here is ordinal, and two nulls compare equal, so a missing owner on
            // both sides still matches.
            return string.Equals(_type, other._type) && string.Equals(_owner, other._owner) &&
                   string.Equals(_name, other._name);
        }

        public override bool Equals(object obj)
        {
            if (ReferenceEquals(null, obj)) return false;
            if (ReferenceEquals(this, obj)) return true;
            // Exact type check, so an instance of a derived type never equals a base instance.
            if (obj.GetType() != GetType()) return false;
            return Equals((DifferenceSummary) obj);
        }

        public override int GetHashCode()
        {
            unchecked
            {
                // A null field contributes 0, and each step multiplies by 397 before XOR;
                // unchecked lets the multiplication wrap instead of throwing on overflow.
                int hashCode = (_type != null ? _type.GetHashCode() : 0);
                hashCode = (hashCode*397) ^ (_owner != null ? _owner.GetHashCode() : 0);
                hashCode = (hashCode*397) ^ (_name != null ? _name.GetHashCode() : 0);
                return hashCode;
            }
        }

        #endregion
    }
}
