/*
 * Converts Binary column values by decoding Base64 strings into byte arrays.
 */
using System;
using System.Data;

namespace Devart.Data
{
  internal sealed class BinaryConverter : ValueConverter
  {
    internal BinaryConverter()
      : base(DbType.Binary)
    {
    }

    protected override object ParseValue(object value)
    {
      return Convert.FromBase64String((string)value);
    }
  }
}
