/*
 * Internal exception whose constructors pass an optional message and inner exception to Exception.
 */
using System;

namespace Devart.Common
{
  internal class CommonException : Exception
  {
    internal CommonException()
    {
    }

    internal CommonException(string message) : base(message)
    {
    }

    /// <summary>
    /// Keeps the causing exception as InnerException.
    /// </summary>
    internal CommonException(string message, Exception ex) : base(message, ex)
    {
    }
  }
}
