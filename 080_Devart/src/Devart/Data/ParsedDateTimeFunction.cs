/*
 * One-argument SQLite function that parses its text argument as a date, passes the DateTime to the
 * stored converter and returns the converter's T0 result.
 */
using Devart.Common;
using Devart.Data.SQLite;
using System;

namespace Devart.Data
{
  internal class ParsedDateTimeFunction<T0> : TypedScalarFunction<string, T0>
  {
    private DateTimeConverter<T0> converter;

    internal ParsedDateTimeFunction(string name, DateTimeConverter<T0> converter)
      : base(name)
    {
      this.converter = converter;
    }

    protected override T0 InvokeTyped(string value, SQLiteConnection connection)
    {
      // Null or empty text skips parsing and yields default(T0), which is null for reference types
      // or 0 for int.
      if (string.IsNullOrEmpty(value))
        return default (T0);
      return this.ConvertDate(SQLiteDateTime.Parse(value).ToDateTime());
    }

    protected T0 ConvertDate(DateTime value)
    {
      return this.converter.Convert(value);
    }
  }
}
