using System;

namespace Devart.Common
{
  /// <summary>Where a copy stream's errors go; the default (a) throws them.</summary>
  internal class ErrorSink
  {
    public static readonly ErrorSink a = new ErrorSink();

    public virtual void HandleError(Exception e)
    {
      throw e;
    }
  }
}
