namespace Devart.Common
{
  /// <summary>How grave an error a connection's provider traces is.</summary>
  internal enum ErrorLevel
  {
    ExecuteError
  }
}
