/*
 * Translates between several type vocabularies: the DB2Type enum, the IBM driver's own structures
 * and enum, wrapper classes nested in DB2Types, SQL type names and System.Data.DbType. Values read
 * from the IBM driver pass through WrapValue, which turns each driver structure into its matching
 * wrapper. Values sent back pass through UnwrapValue, which takes the driver value out again.
 * ToSystemType and ToDevartType give the wrapper type for an enum member or a driver type, so
 * reported column types match what WrapValue produces. All members are static and keep no state.
 */
namespace Devart.Data.DB2
{
	using System;
	using System.Data;

	using IBM.Data.DB2;
	using IBM.Data.DB2Types;
	using DBNull = System.DBNull;
	
	/// <summary>
	/// DB2 type system classes' converter.
	/// </summary>
	internal class DB2TypeMapper
	{
		#region Converting from Devart's types

		/// <summary>
		/// Gives the wrapper class for an enum member. Members without a case, such as Float,
		/// Numeric, Graphic, VarGraphic and Datalink, fall out of the switch and get null.
		/// </summary>
		public static Type ToSystemType(DB2Type type)
		{
			switch (type)
			{
				case DB2Type.BigInt:
					return typeof(DB2Types.Int64Value);
				case DB2Type.Integer:
					return typeof(DB2Types.Int32Value);
				case DB2Type.SmallInt:
					return typeof(DB2Types.Int16Value);

				// All three binary kinds share one wrapper, so the fixed, varying and long
				// distinction is not kept in the returned type.
				case DB2Type.Binary:
				case DB2Type.VarBinary:
				case DB2Type.LongVarBinary:
					return typeof(DB2Types.BinaryValue);
				case DB2Type.Blob:
					return typeof(DB2Types.BlobValue);
				case DB2Type.Clob:
				case DB2Type.DbClob:
					return typeof(DB2Types.ClobValue);
				case DB2Type.Date:
					return typeof(DB2Types.DateValue);
				case DB2Type.Decimal:
					return typeof(DB2Types.DecimalValue);
				case DB2Type.DecimalFloat:
					return typeof(DB2Types.DecimalFloatValue);
				case DB2Type.Double:
					return typeof(DB2Types.DoubleValue);
				case DB2Type.Real:
					return typeof(DB2Types.RealValue);
				case DB2Type.Real370:
					return typeof(DB2Types.Real370Value);
				case DB2Type.RowId:
					return typeof(DB2Types.RowIdValue);
				case DB2Type.Char:
				case DB2Type.VarChar:
				case DB2Type.LongVarChar:
					return typeof(DB2Types.Db2StringValue);
				case DB2Type.Time:
					return typeof(DB2Types.Db2TimeValue);
				case DB2Type.Timestamp:
					return typeof(DB2Types.Db2TimeStampValue);
				case DB2Type.TimeStampWithTimeZone:
					return typeof(DB2Types.Db2TimeStampOffsetValue);
				case DB2Type.Xml:
				case DB2Type.BinaryXml:
					return typeof(DB2Types.Db2XmlValue);
			}
			return null;
		}
		
		#endregion Converting from Devart's types

		#region Converting to Devart's types

		#region Converting provider-specific to Devart's types

		/// <summary>
		/// Matches by exact type equality, not assignability, so a derived type is not matched and
		/// comes back unchanged. The pairs here must stay in step with WrapValue, or the reported
		/// type will differ from the type of the wrapped value.
		/// </summary>
		internal static Type ToDevartType(Type providerType)
		{
			if (providerType == null)
				return null;

			if (providerType == typeof(DB2Binary))
				return typeof(DB2Types.BinaryValue);
			if (providerType == typeof(DB2Blob))
				return typeof(DB2Types.BlobValue);
			if (providerType == typeof(DB2Clob))
				return typeof(DB2Types.ClobValue);
			if (providerType == typeof(DB2Date))
				return typeof(DB2Types.DateValue);
			if (providerType == typeof(DB2Decimal))
				return typeof(DB2Types.DecimalValue);
			if (providerType == typeof(DB2DecimalFloat))
				return typeof(DB2Types.DecimalFloatValue);
			if (providerType == typeof(DB2Double))
				return typeof(DB2Types.DoubleValue);
			if (providerType == typeof(DB2Int16))
				return typeof(DB2Types.Int16Value);
			if (providerType == typeof(DB2Int32))
				return typeof(DB2Types.Int32Value);
			if (providerType == typeof(DB2Int64))
				return typeof(DB2Types.Int64Value);
			if (providerType == typeof(DB2Real))
				return typeof(DB2Types.RealValue);
			if (providerType == typeof(DB2Real370))
				return typeof(DB2Types.Real370Value);
			if (providerType == typeof(DB2RowId))
				return typeof(DB2Types.RowIdValue);
			if (providerType == typeof(DB2String))
				return typeof(DB2Types.Db2StringValue);
			if (providerType == typeof(DB2Time))
				return typeof(DB2Types.Db2TimeValue);
			if (providerType == typeof(DB2TimeStamp))
				return typeof(DB2Types.Db2TimeStampValue);
			if (providerType == typeof(DB2TimeStampOffset))
				return typeof(DB2Types.Db2TimeStampOffsetValue);
			if (providerType == typeof(DB2Xml))
				return typeof(DB2Types.Db2XmlValue);
			if (providerType == typeof(DB2XsrObjectId))
				return typeof(DB2Types.Db2XsrObjectIdValue);
			// Types with no wrapper, such as System.Int32 or System.String, are returned as they
			// are, so callers always get a usable type for non-null input.
			return providerType;
		}
		
		#endregion Converting provider-specific to Devart's types

		#region Converting provider-specific to managed types

		/// <summary>
		/// Wraps one driver value in the wrapper class that ToDevartType reports for its type. The
		/// type is read once with GetType, and each branch compares it exactly before casting. This
		/// means the cast in the matching branch cannot fail.
		/// </summary>
		internal static object WrapValue(object value)
		{
			// Null and DBNull are returned as they are, so a database null stays DBNull and never
			// becomes an empty wrapper.
			if (value == null || value == DBNull.Value)
				return value;

			Type valueType = value.GetType();

			if (valueType == typeof(DB2Binary))
				return new DB2Types.BinaryValue((DB2Binary)value);
			if (valueType == typeof(DB2Blob))
				return new DB2Types.BlobValue((DB2Blob)value);
			if (valueType == typeof(DB2Clob))
				return new DB2Types.ClobValue((DB2Clob)value);
			if (valueType == typeof(DB2Date))
				return new DB2Types.DateValue((DB2Date)value);
			if (valueType == typeof(DB2Decimal))
				return new DB2Types.DecimalValue((DB2Decimal)value);
			if (valueType == typeof(DB2DecimalFloat))
				return new DB2Types.DecimalFloatValue((DB2DecimalFloat)value);
			if (valueType == typeof(DB2Double))
				return new DB2Types.DoubleValue((DB2Double)value);
			if (valueType == typeof(DB2Int16))
				return new DB2Types.Int16Value((DB2Int16)value);
			if (valueType == typeof(DB2Int32))
				return new DB2Types.Int32Value((DB2Int32)value);
			if (valueType == typeof(DB2Int64))
				return new DB2Types.Int64Value((DB2Int64)value);
			if (valueType == typeof(DB2Real))
				return new DB2Types.RealValue((DB2Real)value);
			if (valueType == typeof(DB2Real370))
				return new DB2Types.Real370Value((DB2Real370)value);
			if (valueType == typeof(DB2RowId))
				return new DB2Types.RowIdValue((DB2RowId)value);
			if (valueType == typeof(DB2String))
				return new DB2Types.Db2StringValue((DB2String)value);
			if (valueType == typeof(DB2Time))
				return new DB2Types.Db2TimeValue((DB2Time)value);
			if (valueType == typeof(DB2TimeStamp))
				return new DB2Types.Db2TimeStampValue((DB2TimeStamp)value);
			if (valueType == typeof(DB2TimeStampOffset))
				return new DB2Types.Db2TimeStampOffsetValue((DB2TimeStampOffset)value);
			if (valueType == typeof(DB2Xml))
				return new DB2Types.Db2XmlValue((DB2Xml)value);
			if (valueType == typeof(DB2XsrObjectId))
				return new DB2Types.Db2XsrObjectIdValue((DB2XsrObjectId)value);

			// Values of any other type, for example a plain string, are passed through unchanged.
			return value;
		}
		
		#endregion Converting provider-specific to managed types

		#region Converting Clr value to Db Value

		/// <summary>
		/// Reverses WrapValue. Any object that implements IProviderValue yields what its GetValue
		/// returns. Everything else, including null and DBNull, is returned unchanged, because the
		/// is test is false for null.
		/// </summary>
		internal static object UnwrapValue(object value)
		{
			if (value is DB2Types.IProviderValue)
				return ((DB2Types.IProviderValue)value).GetValue();

			return value;
		}
		
		#endregion Converting Clr value to Db Value

		#endregion Converting to Devart's types

		#region Converting between SQL types and DB2Types:

		#region Defining Types by SQL Names

		/// <summary>
		/// A plain numeric cast with no check. It gives the right member only while members with
		/// the same meaning have the same underlying value in both enums. An unmatched value
		/// becomes an undefined enum value instead of raising an error.
		/// </summary>
		public static DB2Type FromIbmType(IBM.Data.DB2.DB2Type type)
		{
			return (DB2Type)type;
		}

		public static IBM.Data.DB2.DB2Type ToIbmType(DB2Type type)
		{
			return (IBM.Data.DB2.DB2Type)type;
		}
		
		/// <summary>
		/// Null or empty input gives Invalid without an exception.
		/// </summary>
		public static DB2Type ParseTypeName(string datatypeName)
		{
			if (string.IsNullOrEmpty(datatypeName))
			{
				return DB2Type.Invalid;
			}
			
			// Upper-casing and trimming make the match case-insensitive and ignore outer spaces.
			// For example, " int " becomes "INT" and then Integer. Inner spaces are not collapsed,
			// so "DOUBLE  PRECISION" with two spaces matches nothing and gives Invalid.
			string sqlDatatypeName = datatypeName.ToUpperInvariant().Trim();
			switch (sqlDatatypeName)
			{
				case "SMALLINT":
					return DB2Type.SmallInt;
				case "INTEGER":
				case "INT":
					return DB2Type.Integer;
				case "BIGINT":
					return DB2Type.BigInt;
				case "REAL":
					return DB2Type.Real;
				case "FLOAT":
					return DB2Type.Float;
				case "DOUBLE":
				case "DOUBLE PRECISION":
					return DB2Type.Double;
				case "NUMERIC":
					return DB2Type.Numeric;
				case "DECIMAL":
					return DB2Type.Decimal;
				case "DECFLOAT":
					return DB2Type.DecimalFloat;
				case "CHAR":
				case "CHARACTER":
					return DB2Type.Char;
				// The FOR BIT DATA spellings map to the same members as their character forms, so
				// the result does not show whether the column holds bit data.
				case "CHAR FOR BIT DATA":
				case "CHARACTER FOR BIT DATA":
					return DB2Type.Char;
				case "VARCHAR":
					return DB2Type.VarChar;
				case "LONG VARCHAR":
					return DB2Type.LongVarChar;
				case "VARCHAR FOR BIT DATA":
					return DB2Type.VarChar;
				case "LONG VARCHAR FOR BIT DATA":
					return DB2Type.LongVarChar;
				case "GRAPHIC":
					return DB2Type.Graphic;
				case "VARGRAPHIC":
					return DB2Type.VarGraphic;
				case "LONG VARGRAPHIC":
					return DB2Type.LongVarGraphic;
				case "CLOB":
					return DB2Type.Clob;
				case "DBCLOB":
					return DB2Type.DbClob;
				case "BINARY":
					return DB2Type.Binary;
				case "VARBINARY":
					return DB2Type.VarBinary;
				case "LONG VARBINARY":
					return DB2Type.LongVarBinary;
				case "BLOB":
					return DB2Type.Blob;
				case "XML":
					return DB2Type.Xml;
				case "BINARYXML":
					return DB2Type.BinaryXml;
				case "ROWID":
					return DB2Type.RowId;
				case "TIME":
					return DB2Type.Time;
				case "DATE":
					return DB2Type.Date;
				case "TIMESTAMP":
					return DB2Type.Timestamp;
				case "DATALINK":
					return DB2Type.Datalink;
				// Three spellings of the time-zone timestamp are accepted and lead to one member.
				case "TIMESTAMP WITH TIMEZONE":
				case "TIMESTAMP WITH TIME ZONE":
				case "TIMESTAMPTZ":
					return DB2Type.TimeStampWithTimeZone;
				// Any name with a length or precision, such as "VARCHAR(10)", matches no case and
				// gives Invalid.
				default:
					return DB2Type.Invalid;
			}
		}

		#endregion Defining Types by SQL Names

		#region Converting to DbType

		/// <summary>
		/// Maps an enum member to the general ADO.NET DbType. Invalid gives Object, while any
		/// member without a case throws. A new enum member therefore needs a case here. For
		/// example, ParseTypeName("VARCHAR(10)") yields Invalid, which becomes Object here instead
		/// of an exception.
		/// </summary>
		public static System.Data.DbType DB2TypeToDbType(DB2Type fieldType)
		{
			switch (fieldType)
			{
				// Only Char is treated as fixed length. The varying, long and Graphic kinds all
				// become String.
				case DB2Type.Char:
					return System.Data.DbType.StringFixedLength;
				case DB2Type.VarChar:
				case DB2Type.LongVarChar:
				case DB2Type.Graphic:
				case DB2Type.VarGraphic:
				case DB2Type.LongVarGraphic:
					return System.Data.DbType.String;

				case DB2Type.SmallInt:
					return System.Data.DbType.Int16;
				case DB2Type.Integer:
					return System.Data.DbType.Int32;
				case DB2Type.BigInt:
					return System.Data.DbType.Int64;

				case DB2Type.Real:
					return System.Data.DbType.Single;
				// Float is double precision in DB2, so it maps to Double, not to Single as Real does.
				case DB2Type.Float:
				case DB2Type.Double:
				case DB2Type.Real370:
					return System.Data.DbType.Double;

				case DB2Type.Decimal:
				case DB2Type.Numeric:
				case DB2Type.DecimalFloat:
					return System.Data.DbType.Decimal;

				case DB2Type.Date:
					return System.Data.DbType.Date;
				case DB2Type.Time:
					return System.Data.DbType.Time;
				case DB2Type.Timestamp:
					return System.Data.DbType.DateTime;
				case DB2Type.TimeStampWithTimeZone:
					return System.Data.DbType.DateTimeOffset;

				case DB2Type.Clob:
				case DB2Type.DbClob:
					return System.Data.DbType.String;

				case DB2Type.Blob:
					return System.Data.DbType.Binary;

				case DB2Type.Binary:
				case DB2Type.VarBinary:
				case DB2Type.LongVarBinary:
					return System.Data.DbType.Binary;
				case DB2Type.Xml:
					return System.Data.DbType.Xml;

				// BinaryXml is reported as Binary, while Xml keeps the Xml DbType.
				case DB2Type.BinaryXml:
					return System.Data.DbType.Binary;

				case DB2Type.RowId:
					return System.Data.DbType.Binary;

				case DB2Type.Datalink:
					return System.Data.DbType.String;

				case DB2Type.DynArray:
					return System.Data.DbType.String;

				case DB2Type.Cursor:
					return System.Data.DbType.Int32;

				case DB2Type.Invalid:
					return System.Data.DbType.Object;
				// Reached by members listed in neither this switch nor the Invalid case, such as
				// values cast from the IBM enum that have no member here.
				default:
					throw new System.InvalidOperationException();
			}
		}
		#endregion Converting to DbType

		#endregion Converting between SQL types and DB2Types
	}
}
