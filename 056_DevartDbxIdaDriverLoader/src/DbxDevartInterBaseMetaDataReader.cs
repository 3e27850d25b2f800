/*
 * Supplies database metadata for this driver by running the context's SQL for columns and
 * procedure parameters and wrapping each result in a filtering cursor that rewrites the type
 * columns. The reader takes vendor settings in SetContext (Unicode default charset, identifier
 * quoting, product version) and lazily builds a fixed table of data type descriptions. For each
 * source row, the cursor maps the raw field type, subtype and scale to an index in that table. It
 * then serves the type name, the DBX type, the flags, the cleaned default and the absolute scale
 * from a private row. Because the table is cached on first use, SetContext must run before any
 * type lookup.
 */
using System;
using System.ComponentModel;
using System.Runtime.InteropServices;
using Borland.Data;
using Borland.Data.Units;
using Borland.Delphi;
using Borland.Vcl.Units;

namespace Devart.DbxIda.DriverLoader
{
	[TUnitName("Devart.DbxIda.DriverLoader.DbxDevartInterBaseMetaDataReader")]
	public class TDBXDevartInterBaseCustomMetaDataReader : TDBXBaseMetaDataReader
	{
		/// <summary>
		/// Fixes the string type chosen for CHAR and VARCHAR when the type table is first built;
		/// also consulted per row for charset 0.
		/// </summary>
		public Boolean FDefaultCharSetIsUnicode;
		/// <summary>
		/// Lazily built type table indexed by the type constants below; null until GetAllDataTypes
		/// first runs.
		/// </summary>
		internal TDBXDataTypeDescription[] FAlltypes;
		/// <summary>
		/// Either a double quote or empty, returned as prefix, suffix and quote char alike.
		/// </summary>
		internal String FQuoteChar;
		internal String FProductVersion;

		/// <summary>
		/// The type constants are indexes into FAlltypes and are also the values GetIBType returns,
		/// so they must stay in 0..TypesCount-1.
		/// </summary>
		public const Byte CharType = (Byte) 0;

		public const Byte VarcharType = (Byte) 1;

		public const Byte IntegerType = (Byte) 2;

		public const Byte SmallintType = (Byte) 3;

		public const Byte FloatType = (Byte) 4;

		public const Byte DoubleType = (Byte) 5;

		public const Byte NumericType = (Byte) 6;

		public const Byte DecimalType = (Byte) 7;

		public const Byte DateType = (Byte) 8;

		public const Byte TimeType = (Byte) 9;

		public const Byte TimestampType = (Byte) 10;

		public const Byte BlobType = (Byte) 11;

		public const Byte BooleanType = (Byte) 12;

		public const Byte BigintType = (Byte) 13;

		/// <summary>
		/// Charset ids compared against the source charset column in ComputeUnicode; 0 defers to
		/// the vendor Unicode setting.
		/// </summary>
		public const Byte DefaultCharset = (Byte) 0;

		public const Byte CharsetUnicodeFss = (Byte) 3;

		public const Byte CharsetSjis208 = (Byte) 5;

		public const Byte CharsetEucj208 = (Byte) 6;

		/// <summary>
		/// Array length for the type table; it must be one more than the highest type constant
		/// (BigintType is 13).
		/// </summary>
		internal const Byte TypesCount = (Byte) 14;
		internal const String DefaultStringStart = "DEFAULT ";

		internal const String DefaultCharsetIsUnicode = "UnicodeEncoding";

		internal const String QuoteCharacterEnabled = "QuoteCharEnabled";

		internal const String ProductVersion = "ProductVersion";

		/// <summary>
		/// Source-cursor ordinals passed to the filter cursor; the subtype ordinal also fixes the
		/// charset ordinal (subtype + 1) and the base of the flag columns written in Next.
		/// </summary>
		internal const Byte ColumnsFieldType = (Byte) 4;

		internal const Byte ColumnsSubtype = (Byte) 12;

		internal const Byte ParametersFieldType = (Byte) 5;

		internal const Byte ParametersSubtype = (Byte) 10;

		/// <summary>
		/// The Disposed_ guard makes a second call a no-op, so the type table is freed at most
		/// once.
		/// </summary>
		public override void Destroy()
		{
			if (!Disposed_)
			{
				DBXPlatform.FreeObjectArray(FAlltypes);
				base.Destroy();
				Disposed_ = true;
			}
		}

		/// <summary>
		/// Null arguments are passed straight through as query parameter values; their effect
		/// depends on SqlForColumns.
		/// </summary>
		public override TDBXTable FetchColumns([In] String Catalog, [In] String Schema, [In] String Table)
		{
			TDBXTable __result;
			String[] Parameters = new String[] 
			            {
				"CATALOG_NAME", 
				"SCHEMA_NAME", 
				"TABLE_NAME"
			};
			String[] ParameterValues = new String[] 
			            {
				Catalog, 
				Schema, 
				Table
			};
			__result = Context.ExecuteQuery(SqlForColumns, Parameters, ParameterValues);
			TDBXValueType[] ColumnsColumns0 = TDBXMetaDataCollectionColumns.CreateColumnsColumns();
			// Type name and field type share ordinal 4, so the output replaces the numeric field
			// type with the type name string. Scale is read at 6 and the default at 8.
			TDBXTable __result1 = new TDBXDevartInterbaseTypeFilterCursor(this, "Columns", ColumnsColumns0, __result, ColumnsFieldType, ColumnsFieldType, ColumnsSubtype, 6, 8);
			return __result1;
		}

		public override TDBXTable FetchProcedureParameters([In] String Catalog, [In] String Schema, [In] String Procedure, [In] String Parameter)
		{
			TDBXTable __result;
			String[] Parameters = new String[] 
			            {
				"CATALOG_NAME", 
				"SCHEMA_NAME", 
				"PROCEDURE_NAME", 
				"PARAMETER_NAME"
			};
			String[] ParameterValues = new String[] 
			            {
				Catalog, 
				Schema, 
				Procedure, 
				Parameter
			};
			__result = Context.ExecuteQuery(SqlForProcedureParameters, Parameters, ParameterValues);
			TDBXValueType[] ProcedureParametersColumns0 = TDBXMetaDataCollectionColumns.CreateProcedureParametersColumns();
			// A default ordinal of -1 tells the cursor that parameters carry no default column, so
			// Next skips that step.
			TDBXTable __result1 = new TDBXDevartInterbaseTypeFilterCursor(this, "ProcedureParameters", ProcedureParametersColumns0, __result, ParametersFieldType, ParametersFieldType, ParametersSubtype, 7, -1);
			return __result1;
		}

		/// <summary>
		/// The base context is set first because the vendor properties are read through it.
		/// </summary>
		protected internal override void SetContext([In] TDBXProviderContext Context)
		{
			base.SetContext(Context);
			// The compare is ordinal and exact, so only the lowercase string "true" enables the
			// flag; "True" or a null property leaves it false.
			FDefaultCharSetIsUnicode = System.String.Compare(Context.GetVendorProperty(DefaultCharsetIsUnicode), "true", StringComparison.Ordinal) == 0;
			FQuoteChar = DBXPlatform.C_Conditional(System.String.Compare(Context.GetVendorProperty(QuoteCharacterEnabled), "true", StringComparison.Ordinal) == 0, 
				"\"", 
				"");
			// Kept raw; GetIsFirebird parses it on each call.
			FProductVersion = Context.GetVendorProperty(ProductVersion);
		}

		[Browsable(false)]
		public Boolean DefaultCharSetUnicode
		{
			get
			{
				return IsDefaultCharSetUnicode();
			}
		}

		protected internal virtual Boolean IsDefaultCharSetUnicode()
		{
			return FDefaultCharSetIsUnicode;
		}

		[Browsable(false)]
		public TDBXDataTypeDescription[] AllDataTypes
		{
			get
			{
				return GetAllDataTypes();
			}
		}

		protected internal override String GetSqlIdentifierQuotePrefix()
		{
			return FQuoteChar;
		}

		protected internal override String GetSqlIdentifierQuoteSuffix()
		{
			return FQuoteChar;
		}

		protected internal override String GetSqlIdentifierQuoteChar()
		{
			return FQuoteChar;
		}

		/// <summary>
		/// Reading AllDataTypes forces the lazy build, so FAlltypes is non-null before it is
		/// copied. Each entry is then passed to the description constructor to fill a new array of
		/// the same length.
		/// </summary>
		protected internal override TDBXDataTypeDescription[] GetDataTypeDescriptions()
		{
			TDBXDataTypeDescription[] LAllDataTypes = AllDataTypes;
			Int32 NewSourceDescCount = FAlltypes != null ? FAlltypes.Length : 0;
			TDBXDataTypeDescription[] NewSourceDesc = new TDBXDataTypeDescription[NewSourceDescCount];
			for (int i = 0; i <= NewSourceDesc.Length - 1; ++i)
			{
				NewSourceDesc[i] = new TDBXDataTypeDescription(FAlltypes[i]);
			}
			return NewSourceDesc;
		}

		/// <summary>
		/// Builds the table once and returns the same array afterwards, so a later change to
		/// FDefaultCharSetIsUnicode does not alter the cached string types.
		/// </summary>
		protected internal virtual TDBXDataTypeDescription[] GetAllDataTypes()
		{
			TDBXDataTypeDescription[] __result = null;
			if (FAlltypes == null)
			{
				TDBXDataTypeDescription[] CreateTypes = new TDBXDataTypeDescription[TypesCount];
				Int32 StringType = TDBXDataTypes.AnsiStringType;
				if (FDefaultCharSetIsUnicode)
				{
					StringType = TDBXDataTypes.WideStringType;
				}
				CreateTypes[CharType] = new TDBXDataTypeDescription("CHAR", StringType, 32768L, "CHAR({0})", "Precision", -1, -1, null, null, null, null, 9158);
				CreateTypes[VarcharType] = new TDBXDataTypeDescription("VARCHAR", StringType, 32678L, "VARCHAR({0})", "Precision", -1, -1, null, null, null, null, 9154);
				CreateTypes[IntegerType] = new TDBXDataTypeDescription("INTEGER", TDBXDataTypes.Int32Type, 10L, "INTEGER", null, -1, -1, null, null, null, null, 214);
				CreateTypes[SmallintType] = new TDBXDataTypeDescription("SMALLINT", TDBXDataTypes.Int16Type, 5L, "SMALLINT", null, -1, -1, null, null, null, null, 214);
				CreateTypes[FloatType] = new TDBXDataTypeDescription("FLOAT", TDBXDataTypes.SingleType, 53L, "FLOAT({0})", "Precision", -1, -1, null, null, null, null, 196);
				CreateTypes[DoubleType] = new TDBXDataTypeDescription("DOUBLE PRECISION", TDBXDataTypes.DoubleType, 53L, "DOUBLE PRECISION", null, -1, -1, null, null, null, null, 196);
				CreateTypes[NumericType] = new TDBXDataTypeDescription("NUMERIC", TDBXDataTypes.BcdType, 18L, "NUMERIC({0}, {1})", "Precision, Scale", 18, 0, null, null, null, null, 212);
				CreateTypes[DecimalType] = new TDBXDataTypeDescription("DECIMAL", TDBXDataTypes.BcdType, 18L, "DECIMAL({0}, {1})", "Precision, Scale", 18, 0, null, null, null, null, 726);
				CreateTypes[DateType] = new TDBXDataTypeDescription("DATE", TDBXDataTypes.DateType, 0L, "DATE", null, -1, -1, "'", "'", null, null, 198);
				CreateTypes[TimeType] = new TDBXDataTypeDescription("TIME", TDBXDataTypes.TimeType, 0L, "TIME", null, -1, -1, "'", "'", null, null, 196);
				CreateTypes[TimestampType] = new TDBXDataTypeDescription("TIMESTAMP", TDBXDataTypes.TimeStampType, 0L, "TIMESTAMP", null, -1, -1, "'", "'", null, null, 198);
				CreateTypes[BlobType] = new TDBXDataTypeDescription("BLOB", TDBXDataTypes.BlobType, 2147483647L, "BLOB", "Precision", -1, -1, "'", "'", null, null, 41570);
				CreateTypes[BooleanType] = new TDBXDataTypeDescription("BOOLEAN", TDBXDataTypes.BooleanType, 1L, "BOOLEAN", null, -1, -1, null, null, null, null, 710);
				CreateTypes[BigintType] = new TDBXDataTypeDescription("BIGINT", TDBXDataTypes.Int64Type, 19L, "BIGINT", null, -1, -1, null, null, null, null, 214);
				FAlltypes = CreateTypes;
			}
			__result = FAlltypes;
			return __result;
		}

		[Browsable(false)]
		public Boolean IsFirebird
		{
			get
			{
				return GetIsFirebird();
			}
		}

		/// <summary>
		/// Takes the text before the first dot as the major version and treats anything below 6 as
		/// Firebird. For example, "7.5.1" gives 7 and false, while "2.5" gives 2 and true. A null
		/// or non-numeric version falls back to 0 and so yields true.
		/// </summary>
		protected internal Boolean GetIsFirebird()
		{
			Boolean __result;
			String s = FProductVersion;
			Int32 DotPos = s != null ? s.IndexOf('.') : -1;
			if (DotPos >= 0)
			{
				s = s.Substring(0, DotPos);
			}
			__result = SysUtils.StrToIntDef(s, 0) < 6;
			return __result;
		}
	}

	[TUnitName("Devart.DbxIda.DriverLoader.DbxDevartInterBaseMetaDataReader")]
	public class TDBXDevartInterbaseTypeFilterCursor : TDBXCustomMetaDataTable
	{
		/// <summary>
		/// Raw field type codes read from the source field type column and matched in GetIBType.
		/// </summary>
		public class Tibase_const
		{
			public const Byte FBlr_text = (Byte) 14;

			public const Byte FBlr_text2 = (Byte) 15;

			public const Byte FBlr_short = (Byte) 7;

			public const Byte FBlr_long = (Byte) 8;

			public const Byte FBlr_quad = (Byte) 9;

			public const Byte FBlr_int64 = (Byte) 16;

			public const Byte FBlr_float = (Byte) 10;

			public const Byte FBlr_double = (Byte) 27;

			public const Byte FBlr_d_float = (Byte) 11;

			public const Byte FBlr_timestamp = (Byte) 35;

			public const Byte FBlr_varying = (Byte) 37;

			public const Byte FBlr_varying2 = (Byte) 38;

			/// <summary>
			/// Wider than a byte, so GetIBType casts it to Int16 to use it as a case label.
			/// </summary>
			public const UInt16 FBlr_blob = (UInt16) 261;

			public const Byte FBlr_cstring = (Byte) 40;

			public const Byte FBlr_cstring2 = (Byte) 41;

			public const Byte FBlr_blob_id = (Byte) 45;

			public const Byte FBlr_sql_date = (Byte) 12;

			public const Byte FBlr_sql_time = (Byte) 13;

			public const Byte FBlr_boolean_dtype = (Byte) 17;
		}
		/// <summary>
		/// Gives the cursor the type table, the Unicode default and the Firebird check.
		/// </summary>
		internal TDBXDevartInterBaseCustomMetaDataReader FCustomProvider;
		internal Int32 FOrdinalTypeName;

		internal Int32 FOrdinalFieldType;

		internal Int32 FOrdinalSubType;

		/// <summary>
		/// Read from the source cursor only, one column after the subtype.
		/// </summary>
		internal Int32 FOrdinalCharSet;

		internal Int32 FOrdinalScale;

		internal Int32 FOrdinalDefaultValue;

		/// <summary>
		/// Type matched for the current row; null when the raw codes map to no entry.
		/// </summary>
		internal TDBXDataTypeDescription FDataType;

		/// <summary>
		/// Holds the rewritten values for the current row; GetWritableValue routes the replaced
		/// ordinals here instead of to the source cursor.
		/// </summary>
		internal TDBXSingleValueRow FRow;
		internal const String DefaultStringStart = "DEFAULT ";

		public override void Destroy()
		{
			if (!Disposed_)
			{
				// FreeAndNil takes an Object by reference, so the field goes through a local and
				// is assigned back (null) afterwards.
				Object v = FRow;
				SysUtils.FreeAndNil(ref v);
				FRow = v as TDBXSingleValueRow;
				base.Destroy();
				Disposed_ = true;
			}
		}

		protected internal TDBXDevartInterbaseTypeFilterCursor([In] TDBXDevartInterBaseCustomMetaDataReader Provider, [In] String MetadataCollectionName, [In] TDBXValueType[] Columns, [In] TDBXTable Cursor, [In] Int32 OrdinalTypeName, [In] Int32 OrdinalFieldType, [In] Int32 OrdinalSubType, [In] Int32 OrdinalScale, [In] Int32 OrdinalDefaultValue)
		:base(Provider.Context, MetadataCollectionName, Columns, Cursor)
		{
			FCustomProvider = Provider;
			FOrdinalTypeName = OrdinalTypeName;
			FOrdinalFieldType = OrdinalFieldType;
			FOrdinalSubType = OrdinalSubType;
			// Assumes the source lays out the charset directly after the subtype column.
			FOrdinalCharSet = OrdinalSubType + 1;
			FOrdinalScale = OrdinalScale;
			FOrdinalDefaultValue = OrdinalDefaultValue;
			FRow = new TDBXSingleValueRow();
			// The row gets the same column layout as this table, so any output ordinal can be
			// written into it.
			FRow.Columns = CopyColumns();
		}

		protected internal override Int32 FindStringSize([In] Int32 Ordinal, [In] TDBXValueType[] SourceColumns)
		{
			Int32 __result;
			// The computed type name column reports a string size of 32 regardless of the source
			// column size.
			if (Ordinal == FOrdinalTypeName)
			{
				__result = 32;
			}
			else
			{
				__result = base.FindStringSize(Ordinal, SourceColumns);
			}
			return __result;
		}

		protected internal override TDBXWritableValue GetWritableValue([In] Int32 Ordinal)
		{
			TDBXWritableValue __result;
			// Every ordinal from the subtype onward comes from FRow, along with type name,
			// default, scale and field type. For Columns (subtype 12) that covers 12 and above,
			// plus 4, 6 and 8.
			if (Ordinal >= FOrdinalSubType || Ordinal == FOrdinalTypeName || Ordinal == FOrdinalDefaultValue || Ordinal == FOrdinalScale || Ordinal == FOrdinalSubType || Ordinal == FOrdinalFieldType)
			{
				__result = FRow.get_Value(Ordinal);
			}
			else
			{
				__result = base.GetWritableValue(Ordinal);
			}
			return __result;
		}

		public override Boolean Next()
		{
			// Cleared first so a row that matches no type never reuses the previous row's
			// description.
			FDataType = null;
			if (!base.Next())
			{
			return false;
			}
			ComputeDataType();
			if (FDataType == null)
			{
				// On an unknown type the name and every column from the subtype to the last are
				// nulled, so stale flags from a previous row are not served.
				FRow.get_Value(FOrdinalTypeName).SetNull();
				for (int i = FOrdinalSubType; i <= (FColumns != null ? FColumns.Length : 0) - 1; ++i)
				{
					FRow.get_Value(i).SetNull();
				}
			}
			else
			{
				FRow.get_Value(FOrdinalTypeName).AsString = ComputeTypeName();
				FRow.get_Value(FOrdinalSubType).AsInt32 = FDataType.DbxDataType;
				// Flag ordinals follow the subtype: for Columns (subtype 12) they are 13..16, and
				// for procedure parameters (subtype 10) they are 11..14.
				FRow.get_Value(13 + FOrdinalSubType - TDBXDevartInterBaseCustomMetaDataReader.ColumnsSubtype).AsBoolean = FDataType.FixedLength;
				FRow.get_Value(14 + FOrdinalSubType - TDBXDevartInterBaseCustomMetaDataReader.ColumnsSubtype).AsBoolean = ComputeUnicode();
				FRow.get_Value(15 + FOrdinalSubType - TDBXDevartInterBaseCustomMetaDataReader.ColumnsSubtype).AsBoolean = FDataType.Long;
				FRow.get_Value(16 + FOrdinalSubType - TDBXDevartInterBaseCustomMetaDataReader.ColumnsSubtype).AsBoolean = FDataType.Unsigned;
			}
			if (FOrdinalDefaultValue >= 0)
			{
				FRow.get_Value(FOrdinalDefaultValue).AsString = ComputeDefaultValue();
			}
			// Scale is always written, even for unknown types, as the absolute source value; a
			// stored scale of -2 is reported as 2.
			FRow.get_Value(FOrdinalScale).AsInt32 = System.Math.Abs(FCursor.get_Value(FOrdinalScale).AsInt32);
		return true;
		}

		internal void ComputeDataType()
		{
			Int16 xsqlda_type = FCursor.get_Value(FOrdinalFieldType).AsInt16;
			Int16 subtype = FCursor.get_Value(FOrdinalSubType).AsInt16;
			Int16 scale = FCursor.get_Value(FOrdinalScale).AsInt16;
			Int32 i;
			// A result of -1 or an index past the table end leaves FDataType null.
			i = GetIBType(xsqlda_type, subtype, scale);
			TDBXDataTypeDescription[] TheTypes = FCustomProvider.AllDataTypes;
			if (i >= 0)
			{
				if (i < (TheTypes != null ? TheTypes.Length : 0))
				{
					FDataType = TheTypes[i];
				}
			}
		}

		internal String ComputeTypeName()
		{
			return FDataType.TypeName;
		}

		/// <summary>
		/// A null charset counts as not Unicode. Charsets 3, 5 and 6 are Unicode, charset 0 follows
		/// the vendor setting, and any other charset is not Unicode.
		/// </summary>
		internal Boolean ComputeUnicode()
		{
			if (FCursor.get_Value(FOrdinalCharSet).IsNull())
			{
				return false;
			}
			Int16 v = FCursor.get_Value(FOrdinalCharSet).AsInt16;
			
			switch (v) 
			{
				case TDBXDevartInterBaseCustomMetaDataReader.CharsetUnicodeFss:
					{
						return true;
					}
				case TDBXDevartInterBaseCustomMetaDataReader.DefaultCharset:
					{
						return FCustomProvider.FDefaultCharSetIsUnicode;
					}
				case TDBXDevartInterBaseCustomMetaDataReader.CharsetEucj208:
				case TDBXDevartInterBaseCustomMetaDataReader.CharsetSjis208:
					{
						return true;
					}
				
				default:
					{
						return false;
					}
			}
		}

		/// <summary>
		/// Returns null for a null source value. Otherwise it trims and drops a leading "DEFAULT "
		/// prefix, so "  DEFAULT 0 " becomes "0".
		/// </summary>
		internal String ComputeDefaultValue()
		{
			String __result;
			String AResult = null;
			if (!FCursor.get_Value(FOrdinalDefaultValue).IsNull())
			{
				AResult = SysUtils.Trim(FCursor.get_Value(FOrdinalDefaultValue).AsString);
				if (DBXPlatform.StringStartsWith(AResult, DefaultStringStart))
				{
					AResult = AResult.Substring(DefaultStringStart.Length);
				}
			}
			__result = AResult;
			return __result;
		}

		/// <summary>
		/// Returns an index into the type table, or -1 when the field type has no entry.
		/// </summary>
		internal Int32 GetIBType([In] Int16 FieldType, [In] Int16 FieldSubType, [In] Int16 FieldScale)
		{
			Int32 IType;
			// A negative scale marks a scaled number. Short and double then map to NUMERIC, and
			// long or int64 map to DECIMAL when the subtype is 2, else NUMERIC. Other field types
			// fall through to the plain mapping below.
			if (FieldScale < 0)
			{
				switch (FieldType) 
				{
					case Tibase_const.FBlr_short:
						{
							IType = TDBXDevartInterBaseCustomMetaDataReader.NumericType;
							return IType;
						}
					case Tibase_const.FBlr_long:
						{
							if (FieldSubType == 2)
							{
								IType = TDBXDevartInterBaseCustomMetaDataReader.DecimalType;
							} 
							else
							{
								IType = TDBXDevartInterBaseCustomMetaDataReader.NumericType;
							}
							return IType;
						}
					case Tibase_const.FBlr_int64:
						{
							if (FieldSubType == 2)
							{
								IType = TDBXDevartInterBaseCustomMetaDataReader.DecimalType;
							} 
							else
							{
								IType = TDBXDevartInterBaseCustomMetaDataReader.NumericType;
							}
							return IType;
						}
					case Tibase_const.FBlr_double:
						{
							IType = TDBXDevartInterBaseCustomMetaDataReader.NumericType;
							return IType;
						}
				}
			}
			switch (FieldType) 
			{
				case Tibase_const.FBlr_short:
					{
						IType = TDBXDevartInterBaseCustomMetaDataReader.SmallintType;
						break;
					}
				case Tibase_const.FBlr_long:
					{
						IType = TDBXDevartInterBaseCustomMetaDataReader.IntegerType;
						break;
					}
				case Tibase_const.FBlr_d_float:
				case Tibase_const.FBlr_double:
					{
						IType = TDBXDevartInterBaseCustomMetaDataReader.DoubleType;
						break;
					}
				case Tibase_const.FBlr_float:
					{
						IType = TDBXDevartInterBaseCustomMetaDataReader.FloatType;
						break;
					}
				case Tibase_const.FBlr_text:
					{
						IType = TDBXDevartInterBaseCustomMetaDataReader.CharType;
						break;
					}
				case Tibase_const.FBlr_varying:
					{
						IType = TDBXDevartInterBaseCustomMetaDataReader.VarcharType;
						break;
					}
				case Tibase_const.FBlr_timestamp:
					{
						IType = TDBXDevartInterBaseCustomMetaDataReader.TimestampType;
						break;
					}
				// With no negative scale, subtype 2 still gives DECIMAL. Otherwise a server that
				// GetIsFirebird reports as not Firebird gets NUMERIC. For Firebird, subtype 1
				// gives NUMERIC and any other subtype gives BIGINT.
				case Tibase_const.FBlr_int64:
					{
						if (FieldSubType == 2)
						{
							IType = TDBXDevartInterBaseCustomMetaDataReader.DecimalType;
						}
						else if (!FCustomProvider.IsFirebird)
						{
							IType = TDBXDevartInterBaseCustomMetaDataReader.NumericType;
						}
						else if (FieldSubType == 1)
						{
							IType = TDBXDevartInterBaseCustomMetaDataReader.NumericType;
						}
						else
						{
							IType = TDBXDevartInterBaseCustomMetaDataReader.BigintType;
						}
						break;
					}
				case Tibase_const.FBlr_sql_time:
					{
						IType = TDBXDevartInterBaseCustomMetaDataReader.TimeType;
						break;
					}
				case Tibase_const.FBlr_sql_date:
					{
						IType = TDBXDevartInterBaseCustomMetaDataReader.DateType;
						break;
					}
				case Tibase_const.FBlr_boolean_dtype:
					{
						IType = TDBXDevartInterBaseCustomMetaDataReader.BooleanType;
						break;
					}
				case (Int16) Tibase_const.FBlr_blob:
					{
						IType = TDBXDevartInterBaseCustomMetaDataReader.BlobType;
						break;
					}
				// Quad fields get no entry and so end up with null type columns in Next.
				case Tibase_const.FBlr_quad:
					{
						IType = -1;
						break;
					}
				default:
					{
						IType = -1;
						break;
					}
			}
			return IType;
		}
	}
}
