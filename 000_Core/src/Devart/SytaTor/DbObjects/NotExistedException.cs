using System;

namespace Devart.SytaTor.DbObjects
{
  /// <summary>The named database object does not exist on the server.</summary>
  [Serializable]
  public class NotExistedException : Exception
  {
    public NotExistedException(string objectName)
      : base(string.Format(System.Globalization.CultureInfo.CurrentCulture, DbErrorsRes.ObjectNotExists, objectName))
    {
      ObjectName = objectName;
    }

    public string ObjectName { get; private set; }
  }
}
