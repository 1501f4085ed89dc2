/*
 * Exception type that signals that an expected database does not exist.
 */
using System;

namespace RenbeDor
{
  public class DatabaseDoesNotExistException : Exception
  {
    public DatabaseDoesNotExistException(string message) : base(message)
    {
    }
  }
}
