using System;

namespace Devart.SytaTor
{
  /// <summary>The named database object (or database) no longer exists on the server.</summary>
  [Serializable]
  public class NotExistedException : Exception
  {
    public NotExistedException(string objectName)
      : base(objectName)
    {
      ObjectName = objectName;
    }

    public string ObjectName { get; private set; }
  }
}
