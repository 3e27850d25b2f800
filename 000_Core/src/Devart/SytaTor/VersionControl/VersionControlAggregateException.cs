using System;
using System.Collections.Generic;
using System.Linq;

namespace Devart.SytaTor.VersionControl
{
  /// <summary>
  /// Several version control failures of one operation (an error and the failed rollback after
  /// it); the message joins theirs unless one is given.
  /// </summary>
  [Serializable]
  public class VersionControlAggregateException : VersionControlException
  {
    public VersionControlAggregateException(IEnumerable<Exception> exceptions)
      : this(exceptions, null)
    {
    }

    public VersionControlAggregateException(IEnumerable<Exception> exceptions, string message)
      : base(message ?? string.Join(Environment.NewLine, (exceptions ?? Enumerable.Empty<Exception>()).Where(e => e != null).Select(e => e.Message)),
             (exceptions ?? Enumerable.Empty<Exception>()).FirstOrDefault(e => e != null))
    {
      InnerExceptions = (exceptions ?? Enumerable.Empty<Exception>()).Where(e => e != null).ToList().AsReadOnly();
    }

    public IList<Exception> InnerExceptions { get; private set; }
  }
}
