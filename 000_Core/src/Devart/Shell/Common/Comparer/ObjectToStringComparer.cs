using System;
using System.Collections;
using System.Globalization;

namespace Devart.Shell.Common.Comparer
{
  /// <summary>
  /// Orders objects by their display text (ToString), in the current culture and ignoring case;
  /// null comes first.
  /// </summary>
  public class ObjectToStringComparer : IComparer
  {
    public int Compare(object x, object y)
    {
      if (ReferenceEquals(x, y))
        return 0;
      if (x == null)
        return -1;
      if (y == null)
        return 1;
      return string.Compare(x.ToString(), y.ToString(), true, CultureInfo.CurrentCulture);
    }
  }
}
