using System;

namespace Devart.SytaTor
{
  /// <summary>An error of the studio's tools that is shown to the user as it is (a bad option value, a failed formatting).</summary>
  [Serializable]
  public class DbToolsException : Exception
  {
    public DbToolsException(string message)
      : base(message)
    {
    }

    public DbToolsException(string message, Exception innerException)
      : base(message, innerException)
    {
    }
  }
}
