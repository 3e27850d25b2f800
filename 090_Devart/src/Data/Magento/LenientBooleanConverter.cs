/*
 * Reads booleans leniently: a string is false only when it is "0", "false" in any case, or empty,
 * and true otherwise; non-strings go to Convert.ToBoolean.
 */
using System;

namespace Devart.Data.Magento
{
  internal class LenientBooleanConverter:BooleanConverter
  {
    internal LenientBooleanConverter()
    { }

    internal override bool ToBoolean(object val)
    {
      if (val is String)
      {
        string value = val.ToString().ToLowerInvariant();
        if (value == "0" || value == "false" || value == String.Empty)
          return false;
        return true;
      }
      else
        return System.Convert.ToBoolean(val);
    }
  }
}
