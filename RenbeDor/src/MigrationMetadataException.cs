/*
 * A serializable exception that also copies the message given to its constructor into a public
 * field, beside the base message and inner exception.
 */
using System;
using System.Runtime.Serialization;

namespace RenbeDor
{
    [Serializable]
    public class MigrationMetadataException : Exception
    {
        /// <summary>
        /// Set only by the message constructors. It stays empty otherwise, including after
        /// deserialization.
        /// </summary>
        public string FullMessage = String.Empty;

        public MigrationMetadataException()
        {
        }

        /// <summary>
        /// Chains to the two-argument constructor with a null inner exception, so FullMessage is
        /// assigned in one place.
        /// </summary>
        public MigrationMetadataException(string message)
            : this(message, null)
        {
        }

        public MigrationMetadataException(string message, Exception inner)
            : base(message, inner)
        {
            FullMessage = message;
        }

        protected MigrationMetadataException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        { }
    }
}
