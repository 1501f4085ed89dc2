using System;

namespace Zalrilio.Client.Common
{
    /// <summary>
    /// The logger the licensing client writes to; hosts adapt it to their own logging.
    /// </summary>
    public interface IZalriLioClientLogger
    {
        void Info(string message);
        void Warn(string message, Exception exception);
        void Error(string message);
        void Error(string message, Exception exception);
    }
}
