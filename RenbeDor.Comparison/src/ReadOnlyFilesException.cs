/*
 * Exception type for failures to modify project files, with the usual constructors plus one that
 * wraps a cause under a fixed message.
 */
using System;
using System.Runtime.Serialization;

namespace RenbeDor.Comparison
{
    [Serializable]
    public class ReadOnlyFilesException : Exception
    {
        public ReadOnlyFilesException()
        {
        }

        public ReadOnlyFilesException(string message) : base(message)
        {
        }

        public ReadOnlyFilesException(Exception e) : base("RenbeDor could not modify some project files.", e) { }

        public ReadOnlyFilesException(string message, Exception inner) : base(message, inner)
        {
        }

        /// <summary>
        /// Lets the exception be rebuilt from serialized data, which the [Serializable] attribute
        /// requires.
        /// </summary>
        protected ReadOnlyFilesException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }
    }
}
