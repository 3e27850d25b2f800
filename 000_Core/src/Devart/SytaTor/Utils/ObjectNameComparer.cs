using System;
using System.Collections.Generic;

namespace Devart.SytaTor.Utils
{
  /// <summary>
  /// Orders object names as a list shows them: without regard to case, names that differ only in
  /// case staying apart (ordinal order between them).
  /// </summary>
  public sealed class ObjectNameComparer : IComparer<string>
  {
    private ObjectNameComparer()
    {
    }

    public static IComparer<string> Create()
    {
      return new ObjectNameComparer();
    }

    public int Compare(string x, string y)
    {
      int result = StringComparer.OrdinalIgnoreCase.Compare(x, y);
      return result != 0 ? result : StringComparer.Ordinal.Compare(x, y);
    }
  }
}
