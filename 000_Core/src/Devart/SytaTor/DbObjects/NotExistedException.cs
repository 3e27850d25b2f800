using System;
using System.Globalization;

namespace Devart.SytaTor.DbObjects
{
  /// <summary>
  /// A database object that was asked for by name and is not on the server.
  /// </summary>
  [Serializable]
  public class NotExistedException : Exception
  {
    public NotExistedException(string objectName)
      : base(string.Format(CultureInfo.CurrentCulture, "Object '{0}' does not exist.", objectName))
    {
      ObjectName = objectName;
    }

    public string ObjectName { get; private set; }
  }
}
