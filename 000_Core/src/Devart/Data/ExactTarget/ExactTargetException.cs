using System;
using System.Data.Common;
using System.Runtime.Serialization;

namespace Devart.Data.ExactTarget
{
  /// <summary>
  /// An error reported by the ExactTarget service (a failed status, a SOAP fault) or met while
  /// calling it; with the service's numeric error code where the answer gives one.
  /// </summary>
  [Serializable]
  internal sealed class ExactTargetException : DbException
  {
    internal ExactTargetException(string message)
      : base(message)
    {
    }

    internal ExactTargetException(string message, Exception innerException)
      : base(message, innerException)
    {
    }

    internal ExactTargetException(string message, int errorCode)
      : base(message, errorCode)
    {
    }

    private ExactTargetException(SerializationInfo info, StreamingContext context)
      : base(info, context)
    {
    }
  }
}
