/*
 * Exception for failed provider operations; its three constructors pass straight through to
 * OracleProviderException and add no state.
 */
using System;
using System.Security.Permissions;
using Devart.Common;

namespace Devart.Data.Oracle
{
  internal class OracleOperationException : OracleProviderException
  {
    internal OracleOperationException()
    {
    }

    internal OracleOperationException(string message)
      : base(message)
    {
    }

    internal OracleOperationException(string message, Exception innerException)
      : base(message, innerException)
    {
    }
  }
}
