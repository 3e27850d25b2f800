using System;

namespace Devart.SytaTor.VersionControl
{
  /// <summary>
  /// The file asked for is not in the repository (or not in the revision asked for).
  /// </summary>
  [Serializable]
  public class RevisionItemNotFoundException : VersionControlException
  {
    public RevisionItemNotFoundException()
    {
    }

    public RevisionItemNotFoundException(string message)
      : base(message)
    {
    }

    public RevisionItemNotFoundException(string message, Exception innerException)
      : base(message, innerException)
    {
    }
  }
}
