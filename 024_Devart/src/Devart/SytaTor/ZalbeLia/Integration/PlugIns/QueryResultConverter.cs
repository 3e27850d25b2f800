/*
 * Turns values read through a SQL Server data reader into plain .NET objects for display. The
 * public GetDataValue looks up the column's provider-specific type in the schema table, then
 * either rebuilds spatial values from bytes or unwraps byte containers. Anything not settled there
 * goes to the private overload, which unwraps SqlTypes structs to their CLR values, and values of
 * other types pass through unchanged.
 */
#pragma warning disable CS1591

namespace Devart.SytaTor.ZalbeLia.Integration.PlugIns
{
	using System;
	using System.ComponentModel;
	using System.Data;
	using System.Data.Common;
	using System.Data.SqlTypes;
	using Devart.Shell.Common.Utils;
	using Microsoft.SqlServer.Types;

	/// <summary>
	/// Converts item values in QueryPreview in normal form.
	/// </summary>
	[LicenseProvider(typeof(Devart.SytaTor.Licensing.SytaTorProvider))]
	public static class QueryResultConverter
	{
		/// <summary>
		/// Largest scale System.Decimal can carry; SqlDecimal values beyond it are kept as
		/// SqlDecimal.
		/// </summary>
		private const int DecimalScale = 28;

		static QueryResultConverter()
		{
			LicenseManager.Validate(typeof(QueryResultConverter));
		}

		/// <summary>
		/// Converts a specified provider-specific value to a valid .NET object.
		/// </summary>
		/// <param name="schemaTable">The ADO.NET schema table.</param>
		/// <param name="value">The value to convert.</param>
		/// <param name="columnPosition">The position of the current column in the DataReader.</param>
		/// <returns>Converted value.</returns>
		public static object GetDataValue(DataTable schemaTable, object value, int columnPosition)
		{
			if (MiscUtils.IsNull(value))
            {
				return null;
            }

			// Matches on the full type name stored in the ProviderSpecificDataType schema column
			// for this column's row; a value whose runtime shape doesn't fit its case is returned
			// as is.
			string typeName = (schemaTable.Rows[columnPosition][SchemaTableOptionalColumn.ProviderSpecificDataType] as Type).FullName;
			switch (typeName)
			{
				case "Microsoft.SqlServer.Types.SqlGeometry":
					{
						byte[] val0 = value as byte[];
						if (val0 == null)
						{
							return value;
						}

						return SqlGeometry.Deserialize(new SqlBytes(val0));
					}

				case "Microsoft.SqlServer.Types.SqlGeography":
					{
						byte[] val0 = value as byte[];
						if (val0 == null)
						{
							return value;
						}

						return SqlGeography.Deserialize(new SqlBytes(val0));
					}

				case "System.Data.SqlTypes.SqlBytes":
				// SqlHierarchyId columns are handled like SqlBytes here, yielding the raw byte
				// array.
				case "Microsoft.SqlServer.Types.SqlHierarchyId":
					{
						SqlBytes val0 = value as SqlBytes;
						if (val0 == null)
						{
							return value;
						}

						return val0.Value;
					}

				case "System.Data.SqlTypes.SqlBinary":
					{
						if (value is SqlBinary)
						{
							SqlBinary val0 = (SqlBinary)value;
							if (val0.Value == null)
							{
								return value;
							}

							return val0.Value;
						}

						// A SqlBinary column whose value isn't a SqlBinary falls through to the
						// generic unwrapping below.
						break;
					}
			}

			return GetDataValue(value);
		}

	    private static object GetDataValue(object value)
	    {
		    if (value is SqlBoolean)
			{
				SqlBoolean val0 = (SqlBoolean)value;
				return val0.Value;
			}

			if (value is SqlByte)
			{
				SqlByte val0 = (SqlByte)value;
				return val0.Value;
			}

			if (value is SqlInt32)
			{
				SqlInt32 val0 = (SqlInt32)value;
				return val0.Value;
			}

			if (value is SqlInt64)
			{
				SqlInt64 val0 = (SqlInt64)value;
				return val0.Value;
			}

			if (value is SqlInt16)
			{
				SqlInt16 val0 = (SqlInt16)value;
				return val0.Value;
			}

			if (value is SqlSingle)
			{
				SqlSingle val0 = (SqlSingle)value;
				return val0.Value;
			}

			if (value is SqlDouble)
			{
				SqlDouble val0 = (SqlDouble)value;
				return val0.Value;
			}

			if (value is SqlMoney)
			{
				SqlMoney val0 = (SqlMoney)value;
				return val0.Value;
			}

			if (value is SqlString)
			{
				SqlString val0 = (SqlString)value;
				return val0.Value;
			}

			if (value is SqlDecimal)
			{
				SqlDecimal val0 = (SqlDecimal)value;
				return GetDecimalValue(val0);
			}

			return value;
		}

		private static object GetDecimalValue(SqlDecimal value)
		{
			// System.Decimal holds a 96-bit mantissa, so a nonzero fourth 32-bit word of Data or a
			// scale over 28 keeps the SqlDecimal. A scale of 30 returns the SqlDecimal unchanged,
			// while 12.5 at scale 1 becomes decimal 12.5. Because && binds tighter than ||, the
			// length check guards only the Data[3] test.
			if (value.Data.Length >= 4 && value.Data[3] != 0 || value.Scale > DecimalScale)
			{
				return value;
			}

			return value.Value;
		}
	}
}
