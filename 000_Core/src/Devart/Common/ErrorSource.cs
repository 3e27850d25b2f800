namespace Devart.Common
{
  /// <summary>Where an error a connection's provider traces came from.</summary>
  internal enum ErrorSource
  {
    Internal
  }
}
