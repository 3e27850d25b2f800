/*
 * Defines a sealed exception for command-line usage errors, with the standard constructors and a
 * serialization constructor.
 */
using System;
using System.Runtime.Serialization;

namespace Devart.Shell {

  [Serializable]
  public sealed class CommandLineUsageException : Exception {

    public CommandLineUsageException() { }

    public CommandLineUsageException(string message) : base(message) { }

    public CommandLineUsageException(string message, Exception innerException)
      : base(message, innerException) { }

    /// <summary>
    /// Used only by serialization to rebuild the exception from stored data.
    /// </summary>
    private CommandLineUsageException(SerializationInfo info, StreamingContext context)
      : base(info, context) { }
  }
}
