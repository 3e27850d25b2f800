using System;

namespace Devart.Shell
{
  /// <summary>
  /// Thrown where a run asks for a feature that the product does not have.
  /// </summary>
  public class NotSupportedFeatureException : Exception
  {
    public NotSupportedFeatureException(string message)
      : base(message)
    {
    }
  }
}
