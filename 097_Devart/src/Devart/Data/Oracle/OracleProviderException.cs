/*
 * Oracle-specific base for provider exceptions; it adds nothing to ProviderException except three
 * pass-through constructors.
 */
using System;
using System.Security.Permissions;

using Devart.Common;

namespace Devart.Data.Oracle
{
  internal class OracleProviderException : ProviderException
  {
    internal OracleProviderException() { }
    internal OracleProviderException(string message) : base(message) { }
    internal OracleProviderException(string message, Exception innerException) : base(message, innerException) { }
  }
}
