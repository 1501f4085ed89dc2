/*
 * Serializable exception for failed deployments that carries the full error message and the
 * migration file name alongside the short message.
 */
using System;
using System.Runtime.Serialization;

namespace RenbeDor
{
    [Serializable]
    public class DeploymentException : Exception
    {
        public string FullMessage = string.Empty;
        public string MigrationFileName = string.Empty;
        
        public DeploymentException()
        { }

        public DeploymentException(string message, string fullMessage, string migrationFileName) : base(message)
        {
            FullMessage = fullMessage;
            MigrationFileName = migrationFileName;
        }

        /// <summary>
        /// With an inner exception, FullMessage repeats the short message and MigrationFileName
        /// stays empty.
        /// </summary>
        public DeploymentException(string message, Exception inner) : base(message, inner)
        {
            FullMessage = message;
        }

        protected DeploymentException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        { }
    }
}
