using System;

namespace RenbeDor.Events
{
    /// <summary>
    /// Raised when deploying a database of the project failed.
    /// </summary>
    public class DeploymentErrorEventArgs : EventArgs
    {
        public DeploymentErrorEventArgs(string message, DeploymentException exception)
        {
            Message = message;
            Exception = exception;
        }

        public string Message { get; }
        public DeploymentException Exception { get; }
    }
}
