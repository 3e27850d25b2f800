using System;
using System.Collections.Generic;
using System.Globalization;

namespace Devart.Shell.Utils
{
  /// <summary>
  /// Orders strings that hold numbers by their value ("2" before "10"); strings that are not numbers follow the
  /// numbers, in ordinal order.
  /// </summary>
  public class StringToIntComparer : IComparer<string>
  {
    public int Compare(string x, string y)
    {
      long first, second;
      bool firstIsNumber = long.TryParse(x, NumberStyles.Integer, CultureInfo.InvariantCulture, out first);
      bool secondIsNumber = long.TryParse(y, NumberStyles.Integer, CultureInfo.InvariantCulture, out second);
      if (firstIsNumber && secondIsNumber)
        return first.CompareTo(second);
      if (firstIsNumber != secondIsNumber)
        return firstIsNumber ? -1 : 1;
      return string.CompareOrdinal(x, y);
    }
  }
}
