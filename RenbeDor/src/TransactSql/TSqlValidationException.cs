/*
 * Carries a validation failure message; the reference finder throws it when it has no logger.
 */
using System;
using System.Security.Cryptography;

namespace RenbeDor.TransactSql
{
    public class TSqlValidationException : Exception
    {
        public TSqlValidationException(string message) : base(message)
        {                
        }
    }

}
