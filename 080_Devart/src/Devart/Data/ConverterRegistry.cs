/*
 * Maps each supported DbType to one shared ValueConverter instance, built once in the static
 * constructor, and looks converters up by type.
 */
using System;
using System.Collections.Generic;
using System.Data;

namespace Devart.Data
{
  internal static class ConverterRegistry
  {
    #region Constants

    private const string STR_CONVERTER_NOT_REGISTERED = "Converter for type '{0}' is not registered.";

    #endregion

    #region Fields

    /// <summary>
    /// Filled once by the static constructor and afterwards only read by GetConverter.
    /// </summary>
    private static Dictionary<DbType, ValueConverter> converters;

    #endregion

    #region Constructors & Destructors

    static ConverterRegistry()
    {
      // String and StringFixedLength share this single instance, and every caller of GetConverter
      // gets the same converter objects.
      StringConverter stringConverter = new StringConverter();
      converters = new Dictionary<DbType, ValueConverter>();
      converters.Add(DbType.Binary, new BinaryConverter());
      converters.Add(DbType.Boolean, new BooleanConverter());
      converters.Add(DbType.Byte, new ByteConverter());
      // Date, Time and DateTime use one converter class but separate instances, each constructed
      // with its own DbType.
      converters.Add(DbType.Date, new DateTimeConverter2(DbType.Date));
      converters.Add(DbType.Time, new DateTimeConverter2(DbType.Time));
      converters.Add(DbType.DateTime, new DateTimeConverter2(DbType.DateTime));
      converters.Add(DbType.Guid, new GuidConverter());
      converters.Add(DbType.Double, new DoubleConverter());
      converters.Add(DbType.Decimal, new DecimalTypeHandler());
      converters.Add(DbType.Single, new SingleTypeHandler());
      converters.Add(DbType.Int16, new Int32Converter());
      converters.Add(DbType.Int32, new Int32Converter());
      converters.Add(DbType.Int64, new Int64Converter());
      converters.Add(DbType.String, stringConverter);
      converters.Add(DbType.StringFixedLength, stringConverter);
    }

    #endregion

    #region Methods

    internal static ValueConverter GetConverter(DbType dbType)
    {
      ValueConverter converter;
      // Any DbType not added above, such as AnsiString, throws InvalidOperationException naming
      // the type rather than returning null.
      if (!converters.TryGetValue(dbType, out converter))
        throw new InvalidOperationException(string.Format(STR_CONVERTER_NOT_REGISTERED, dbType));
      return converter;
    }

    #endregion
  }
}
