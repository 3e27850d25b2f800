using System;

namespace Devart.SytaTor.VersionControl
{
  /// <summary>
  /// A failure of a version control operation; the clients wrap their libraries' errors in it.
  /// </summary>
  [Serializable]
  public class VersionControlException : Exception
  {
    public VersionControlException()
    {
    }

    public VersionControlException(string message)
      : base(message)
    {
    }

    public VersionControlException(Exception innerException)
      : base(innerException == null ? null : innerException.Message, innerException)
    {
    }

    public VersionControlException(string message, Exception innerException)
      : base(message, innerException)
    {
    }
  }
}
