/*
 * Converts raw column values into typed results, keyed by DbType. ValueConverter.Convert passes
 * null straight through and hands anything else to the subclass's ConvertCore. Each typed To*
 * method throws unless a subclass overrides it, while ToStringValue falls back to
 * System.Convert.ToString. ConverterRegistry builds one instance per DbType once, in its static
 * constructor, and GetConverter returns those same instances to every caller, so any state a
 * converter keeps is shared by all of them.
 */
using System;
using System.Collections.Generic;
using System.Data;
using Devart.Data.Magento;

namespace Devart.Data
{
	abstract class ValueConverter
	{
		/// <summary>
		/// Example: a converter built for DbType.String and asked for ToGuid reports "Cannot
		/// convert object of type 'String' to object of type 'System.Guid'.", because the enum
		/// formats by name and the Type formats by full name.
		/// </summary>
		private const string ConvertIsNotSupported = "Cannot convert object of type '{0}' to object of type '{1}'.";
		/// <summary>
		/// Set once by the constructor; in this class it is read only to name the source type in
		/// conversion error messages.
		/// </summary>
		protected DbType dbType;

		protected abstract object ConvertCore(object value);

		internal ValueConverter(DbType dbType)
		{
			this.dbType = dbType;
		}

		internal virtual bool ToBoolean(object value)
		{
			throw new InvalidOperationException(String.Format(ConvertIsNotSupported, dbType, typeof(Boolean)));
		}

		internal virtual byte ToByte(object value)
		{
			throw new InvalidOperationException(String.Format(ConvertIsNotSupported, dbType, typeof(Byte)));
		}

		internal virtual char ToChar(object value)
		{
			throw new InvalidOperationException(String.Format(ConvertIsNotSupported, dbType, typeof(Char)));
		}

		internal virtual DateTime ToDateTime(object value)
		{
			throw new InvalidOperationException(String.Format(ConvertIsNotSupported, dbType, typeof(DateTime)));
		}

		internal virtual decimal ToDecimal(object value)
		{
			throw new InvalidOperationException(String.Format(ConvertIsNotSupported, dbType, typeof(Decimal)));
		}

		internal virtual double ToDouble(object value)
		{
			throw new InvalidOperationException(String.Format(ConvertIsNotSupported, dbType, typeof(Double)));
		}

		internal virtual float ToSingle(object value)
		{
			throw new InvalidOperationException(String.Format(ConvertIsNotSupported, dbType, typeof(float)));
		}

		internal virtual Guid ToGuid(object value)
		{
			throw new InvalidOperationException(String.Format(ConvertIsNotSupported, dbType, typeof(Guid)));
		}

		internal virtual short ToInt16(object value)
		{
			throw new InvalidOperationException(String.Format(ConvertIsNotSupported, dbType, typeof(Int16)));
		}

		internal virtual int ToInt32(object value)
		{
			throw new InvalidOperationException(String.Format(ConvertIsNotSupported, dbType, typeof(Int32)));
		}

		internal virtual long ToInt64(object value)
		{
			throw new InvalidOperationException(String.Format(ConvertIsNotSupported, dbType, typeof(Int64)));
		}

		internal virtual string ToStringValue(object value)
		{
			return System.Convert.ToString(value);
		}

		internal object Convert(object value)
		{
			// DBNull.Value is not null, so it still reaches ConvertCore; only a true null skips
			// it.
			if (value == null)
				return null;
			return ConvertCore(value);
		}
	}

	static class ConverterRegistry
	{
		static private Dictionary<DbType, ValueConverter> converters;

		static ConverterRegistry()
		{
			// This one StringConverter instance is registered under both String and
			// StringFixedLength, so both lookups return the same object.
			var sc1 = new StringConverter();
			converters = new Dictionary<DbType, ValueConverter>();
			converters.Add(DbType.Binary, new DeleteCommand2());
			converters.Add(DbType.Boolean, new BooleanConverter());
			converters.Add(DbType.Byte, new ByteConverter());
			// Date, Time and DateTime each get their own GeneralDateTimeConverter carrying that
			// DbType, so error messages name the right source type.
			converters.Add(DbType.Date, new GeneralDateTimeConverter(DbType.Date));
			converters.Add(DbType.Time, new GeneralDateTimeConverter(DbType.Time));
			converters.Add(DbType.DateTime, new GeneralDateTimeConverter(DbType.DateTime));
			converters.Add(DbType.Guid, new GuidConverter());
			converters.Add(DbType.Double, new DoubleConverter());
			converters.Add(DbType.Decimal, new DecimalConverter());
			converters.Add(DbType.Single, new SingleConverter());
			converters.Add(DbType.Int16, new Int16Converter());
			converters.Add(DbType.Int32, new Int32Converter());
			converters.Add(DbType.Int64, new Int64Converter());
			converters.Add(DbType.String, sc1);
			converters.Add(DbType.StringFixedLength, sc1);
		}

		static internal ValueConverter GetConverter(DbType fromType)
		{
			ValueConverter aVal;
			// Any DbType missing from the fifteen entries above, such as AnsiString or Currency,
			// fails here with an InvalidOperationException naming the type, rather than returning
			// null.
			if (!converters.TryGetValue(fromType, out aVal))
				throw new InvalidOperationException(String.Format("Converter for type '{0}' is not registered.", fromType));
			return aVal;
		}
	}

}
