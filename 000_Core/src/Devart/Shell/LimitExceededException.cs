using System;

namespace Devart.Shell
{
  /// <summary>
  /// Thrown by a search target when a search over many targets has to stop because a limit was
  /// reached; the find/replace controller ends its loop over the targets on it.
  /// </summary>
  [Serializable]
  public class LimitExceededException : Exception
  {
    public LimitExceededException()
    {
    }

    public LimitExceededException(string message)
      : base(message)
    {
    }
  }
}
