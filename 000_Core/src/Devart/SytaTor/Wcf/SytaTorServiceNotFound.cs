using System;

namespace Devart.SytaTor.Wcf
{
  /// <summary>
  /// Raised by the studio's COM service when the studio program that does the work can't be found or started; the
  /// compare add-in (029) shows its message.
  /// </summary>
  public class SytaTorServiceNotFound : Exception
  {
    public SytaTorServiceNotFound(string message)
      : base(message)
    {
    }
  }
}
