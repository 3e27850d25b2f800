using System;
using System.Data.Common;
using System.Runtime.Serialization;

namespace Devart.Data.Zoho
{
  /// <summary>
  /// The Zoho provider's error (the counterpart of MailChimpException): the service's error text
  /// with the exception it came from. Both API connections wrap every failure in it.
  /// </summary>
  [Serializable]
  internal sealed class ZohoException : DbException
  {
    internal ZohoException(string message)
      : base(message)
    {
    }

    internal ZohoException(string message, Exception innerException)
      : base(message, innerException)
    {
    }

    internal ZohoException(SerializationInfo info, StreamingContext context)
      : base(info, context)
    {
    }
  }
}
