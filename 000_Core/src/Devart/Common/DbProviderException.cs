using System;

namespace Devart.Common
{
  /// <summary>An error that a data provider reports about its own work (not one the server returned).</summary>
  public class DbProviderException : Exception
  {
    public DbProviderException(string message)
      : base(message)
    {
    }

    public DbProviderException(string message, Exception innerException)
      : base(message, innerException)
    {
    }
  }
}
