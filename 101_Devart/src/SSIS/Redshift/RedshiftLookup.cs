/*
 * Provides the Redshift-specific parts of a data-flow lookup transform. For each key column it
 * builds one SQL predicate, binding non-null values as parameters on the command. Column names are
 * quoted by the shared Redshift helper, and a default batch size is set.
 */
using System;
using System.Data;
using Devart.SSIS.Common;
using Microsoft.SqlServer.Dts.Pipeline;

namespace Devart.SSIS.Redshift
{

	[DtsPipelineComponent(ComponentType = ComponentType.Transform, DisplayName = RedshiftLookup.ComponentDisplayName, Description = RedshiftLookup.ComponentDescription, IconResource = RedshiftLookup.IconResourceName, UITypeName = RedshiftLookup.UiTypeName, CurrentVersion = 0)]
	public class RedshiftLookup : LookupComponent
	{
		internal const string ComponentDisplayName = "Devart Redshift Lookup";
		internal const string ComponentDescription = "Joins additional columns to the data flow by looking up values in a object of the Redshift.";
		internal const string IconResourceName = "Devart.SSIS.Redshift.Images.lookup.ico";
		internal const string UiTypeName = "Devart.SSIS.Common.Design.LookupComponentUI, Devart.SSIS.Redshift.120, Version=1.0.0.0, Culture=Neutral, PublicKeyToken=09af7300eec23701";

		/// <summary>
		/// Returns predicate text for one key column; for a non-null value, AddParameter also
		/// attaches a parameter to the command and yields its placeholder.
		/// </summary>
		protected override string AddFilter(IDbCommand command, ColumnInfo cInfo, object value, bool caseInsensitiveLookup)
		{
			// Null and DBNull get IS NULL, since comparing with = NULL matches no rows in SQL.
			if (value == null || value is System.DBNull)
				return string.Format("{0} IS NULL", Helper.QuoteIdentifier(cInfo.ColumnName));
			// ILIKE is used only when requested and the column's record type is string; all other
			// values use exact equality.
			if (caseInsensitiveLookup && Type.GetTypeCode(cInfo.RecordType) == TypeCode.String)
				return string.Format("{0} ILIKE {1}", Helper.QuoteIdentifier(cInfo.ColumnName), AddParameter(command, cInfo.DtsDataType, value));
			else
				return string.Format("{0}={1}", Helper.QuoteIdentifier(cInfo.ColumnName), AddParameter(command, cInfo.DtsDataType, value));
		}

		internal override ComponentHelperBase Helper { get { return RedshiftComponent.Instance; } }
		/// <summary>
		/// Default batch size is 500.
		/// </summary>
		protected override int DefaultBatchSize { get { return 500; } }
	}
}
