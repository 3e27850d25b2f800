/*
 * A Redshift source adapter built on the common source base, with RedshiftComponent as its helper.
 * While reader ordinals are resolved it tags TIMETZ, INTERVAL and TIMESTAMPTZ columns with a Flags
 * code, and when reading a value it uses that code to call the matching PgSqlDataReader getter;
 * bit values come back as strings of '0' and '1'.
 */
using System;
using System.ComponentModel;
using System.Data.Common;
using System.Text;
using System.Collections;
using Microsoft.SqlServer.Dts.Pipeline;
using Devart.SSIS.Common;

namespace Devart.SSIS.Redshift
{
	[DtsPipelineComponent(
		 DisplayName = "Devart Redshift Source",
		 ComponentType = ComponentType.SourceAdapter,
		 Description = "Extracts data from the Redshift database.",
		 LocalizationType = typeof(RedshiftSource),
		 UITypeName = "Devart.SSIS.Redshift.Design.RedshiftSourceComponentUI,Devart.SSIS.Redshift.120, Version=1.0.0.0, Culture=Neutral, PublicKeyToken=09af7300eec23701",
		 IconResource = "Devart.SSIS.Redshift.Images.source.ico",
		 CurrentVersion = 0)]
	[EditorBrowsable(EditorBrowsableState.Never)]
	public class RedshiftSource : SourceComponentBase
	{
		#region Properties

		internal override Common.ComponentHelperBase Helper
		{
			get { return RedshiftComponent.Instance; }
		}

		#endregion // Properties

		#region Execution

		/// <summary>
		/// Type names are compared case-insensitively; TIMETZ and INTERVAL are tagged only when the
		/// output column expects a string, while TIMESTAMPTZ is tagged regardless.
		/// </summary>
		protected override void InitializeColumnInfo(DbDataReader reader, ColumnInfo column)
		{
			base.InitializeColumnInfo(reader, column);

			String typeName = reader.GetDataTypeName(column.Ordinal);
			if (typeName.ToUpper() == "TIMETZ" && column.RecordType == typeof(string))
			{
				column.Flags = 1;
				return;
			}
			if (typeName.ToUpper() == "INTERVAL" && column.RecordType == typeof(string))
			{
				column.Flags = 2;
				return;
			}
			if (typeName.ToUpper() == "TIMESTAMPTZ")
			{
				column.Flags = 3;
				return;
			}
		}

		/// <summary>
		/// Flags 1 and 2 return the provider value's text, and 3 returns a DateTimeOffset; these
		/// calls need the reader to be a PgSqlDataReader.
		/// </summary>
		protected override object ReadValue(DbDataReader reader, ColumnInfo column)
		{
			if (column.Flags == 1)
				return ((Devart.Data.PostgreSql.PgSqlDataReader)reader).GetPgSqlTime(column.Ordinal).ToString();
			if (column.Flags == 2)
				return ((Devart.Data.PostgreSql.PgSqlDataReader)reader).GetPgSqlInterval(column.Ordinal).ToString();
			if (column.Flags == 3)
				return ((Devart.Data.PostgreSql.PgSqlDataReader)reader).GetDateTimeOffset(column.Ordinal);

			object val = base.ReadValue(reader, column);
			if (val is BitArray)
				return SerializeBitArray((BitArray)val);
			return val;
		}

		/// <summary>
		/// Writes one character per bit from index 0 upward, so bits true, false, true give "101".
		/// </summary>
		private static string SerializeBitArray(BitArray val)
		{
			StringBuilder res = new StringBuilder(val.Length);
			for (int i = 0; i < val.Length; i++)
				res.Append(val[i] == true ? "1" : "0");
			return res.ToString();
		}

		#endregion // Execution
	}
}
