using System;
using System.Data.Common;
using System.Runtime.Serialization;

namespace Devart.Data.Sugar
{
  /// <summary>
  /// The Sugar provider's error (105 SugarConnection.WrapException, SugarCommand.ConvertException):
  /// the service's error_message, or the failure's own text, with the exception it came from.
  /// </summary>
  [Serializable]
  internal sealed class SugarException : DbException
  {
    internal SugarException(string message)
      : base(message)
    {
    }

    internal SugarException(string message, Exception innerException)
      : base(message, innerException)
    {
    }

    internal SugarException(SerializationInfo info, StreamingContext context)
      : base(info, context)
    {
    }
  }
}
