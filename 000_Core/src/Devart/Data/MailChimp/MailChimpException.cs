using System;
using System.Data.Common;
using System.Runtime.Serialization;

namespace Devart.Data.MailChimp
{
  /// <summary>
  /// The MailChimp provider's error (the counterpart of Bigcommerce's BigcommerceException): the
  /// service's error text with the exception it came from. The connections wrap every failure in it
  /// and the commands let it through unchanged.
  /// </summary>
  [Serializable]
  internal sealed class MailChimpException : DbException
  {
    internal MailChimpException(string message, Exception innerException)
      : base(message, innerException)
    {
    }

    internal MailChimpException(SerializationInfo info, StreamingContext context)
      : base(info, context)
    {
    }
  }
}
