/*
 * Defines the provider's DbException, built either from a message with an optional inner exception
 * or from serialized state.
 */
using System;
using System.Data.Common;
using System.Runtime.Serialization;
using System.Security.Permissions;

namespace Devart.Data.BigQuery
{
  [Serializable]
  internal sealed class BigQueryException : DbException
  {
    internal BigQueryException(string message, Exception innerException = null)
      : 
      base(message, innerException)
    {
    }
    internal BigQueryException(SerializationInfo si, StreamingContext context)
      : 
      base(si, context)
    {
    }
  }
}
