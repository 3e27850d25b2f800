/*
 * Converts loosely typed values to bool, int or string. Null is rejected through Guard.CheckNull,
 * and conversion failures are wrapped in InvalidOperationException with a catalog message naming
 * the source and target types.
 */
using System;
using System.Text;

namespace Devart.Common.Devart.Data266441
{
  internal sealed class ValueConverter
  {
    private ValueConverter()
    {
    }

    internal static bool ToBoolean2(object value)
    {
      Guard.CheckNull(value, "value");

      string str = value as string;
      if (str != null)
      {
        if (Guard.Equals(str, "true") || Guard.Equals(str, "yes"))
          return true;
        else
        if (Guard.Equals(str, "false") || Guard.Equals(str, "no"))
          return false;
        else
        {
          // The string is trimmed and tested again only when the raw text matches none of the four
          // words, so " yes " gives true. Anything else goes to bool.Parse, whose FormatException
          // is outside the try and propagates unwrapped.
          string s = str.Trim();
          if (Guard.Equals(s, "true") || Guard.Equals(s, "yes"))
            return true;
          else
          if (Guard.Equals(s, "false") || Guard.Equals(s, "no"))
            return false;
          else
            return bool.Parse(str);
        }
      }

      try
      {
        return Convert.ToBoolean(value);
      }
      catch (Exception exception)
      {
        throw new InvalidOperationException(MessageCatalog.GetString("ConvertFailed", value.GetType(), typeof(bool)), exception);
      }
    }

    internal static int ToInteger(object value)
    {
      Guard.CheckNull(value, "value");

      try
      {
        // Convert.ToInt32 rounds fractional numbers to the nearest even integer, so 2.5 gives 2
        // and 3.5 gives 4. Out-of-range values throw OverflowException, which is wrapped.
        return Convert.ToInt32(value);
      }
      catch (Exception exception)
      {
        throw new InvalidOperationException(MessageCatalog.GetString("ConvertFailed", value.GetType(), typeof(int)), exception);
      }
    }

    internal static string ToText(object value)
    {
      Guard.CheckNull(value, "value");

      try
      {
        // A value that is not IConvertible throws InvalidCastException here, and it is wrapped
        // like any other failure.
        return ((IConvertible)value).ToString(null);
      }
      catch (Exception exception)
      {
        throw new InvalidOperationException(MessageCatalog.GetString("ConvertFailed", value.GetType(), typeof(string)), exception);
      }
    }
  }
}
