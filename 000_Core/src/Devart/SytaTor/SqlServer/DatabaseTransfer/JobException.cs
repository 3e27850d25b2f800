using System;

namespace Devart.SytaTor.SqlServer.DatabaseTransfer
{
  /// <summary>An agent job of the copy database task could not be made, run or read on its server.</summary>
  [Serializable]
  public class JobException : Exception
  {
    public JobException(string message)
      : base(message)
    {
    }

    public JobException(string message, Exception innerException)
      : base(message, innerException)
    {
    }

    protected JobException(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
      : base(info, context)
    {
    }
  }
}
