using System;
using System.Globalization;

namespace Devart.SytaTor
{
  /// <summary>
  /// A connection string that could not be parsed; it carries the text that was given.
  /// </summary>
  [Serializable]
  public class InvalidConnectionStringException : Exception
  {
    public InvalidConnectionStringException(Exception innerException, string connectionString)
      : base(string.Format(CultureInfo.CurrentCulture, "The connection string is not valid: {0}", innerException == null ? string.Empty : innerException.Message), innerException)
    {
      ConnectionString = connectionString;
    }

    public string ConnectionString { get; private set; }
  }
}
