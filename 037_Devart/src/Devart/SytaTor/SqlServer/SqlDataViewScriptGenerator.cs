/*
 * Supplies the SQL Server parts of scripting data-view rows as INSERT or UPDATE statements. These
 * are a header that switches to the source database and sets ymd date order, a GO line after each
 * statement, an insert row count of 1000 and schema-qualified table names. Names pass through
 * nameConverter.Validate, with system keywords and spaces allowed, before they go into the script.
 */
using System;
using System.Data;
using System.Data.Common;
using System.Globalization;
using System.Text;

using Devart.Shell.Common.Utils;
using Devart.Common;
using Devart.Data.SqlServer;
using Devart.SytaTor.Data;

namespace Devart.SytaTor.SqlServer
{
	class SqlDataViewScriptGenerator : DataViewScriptGenerator
	{
		public SqlDataViewScriptGenerator(IServerInformation serverInformation)
			: base(serverInformation)
		{ }

		protected override int InsertStatementRowsCount
		{
			get
			{
				return 1000;
			}
		}

		protected override Guid ProviderId
		{
			get
			{
				return Devart.Shell.Constants.SqlProviderId;
			}
		}

		protected override StringBuilder ScriptAsInsertHeader(DataRow[] schemaColumns, StringBuilder builder)
		{
			// Only the first schema row's BaseCatalogName is used, and a null value leaves out the
			// USE line.
			object databaseName = schemaColumns[0]["BaseCatalogName"];
			if (!MiscUtils.IsNull(databaseName))
			{
				builder.Append(String.Format("USE {0}" + Environment.NewLine, nameConverter.Validate(databaseName.ToString(), ValidateOptions.EnableSystemKeyword | ValidateOptions.EnableSpaces)));
			}
			// SET DATEFORMAT ymd makes the date literals in the script read as year-month-day.
			return builder.Append("SET DATEFORMAT ymd" + Environment.NewLine);
		}

		protected override StringBuilder ScriptAsUpdateHeader(DataRow[] schemaColumns, StringBuilder builder)
		{
			object databaseName = schemaColumns[0]["BaseCatalogName"];
			if (!MiscUtils.IsNull(databaseName))
			{
				builder.Append(String.Format("USE {0}" + Environment.NewLine, nameConverter.Validate(databaseName.ToString(), ValidateOptions.EnableSystemKeyword | ValidateOptions.EnableSpaces)));
			}
			return builder.Append("SET DATEFORMAT ymd" + Environment.NewLine);
		}

		protected override string FinishStatement()
		{
			return Environment.NewLine + "GO" + Environment.NewLine;
		}

		protected override string GetTableName(DataRow columnSchemaRow)
		{
			string tableName = columnSchemaRow[SchemaTableColumn.BaseTableName] as string;
			// When there is no base table name, the base class chooses the name.
			if (string.IsNullOrEmpty(tableName))
			{
				return base.GetTableName(columnSchemaRow);
			}
			else
			{
				string schema = columnSchemaRow[SchemaTableColumn.BaseSchemaName] as string;
				tableName = nameConverter.Validate(tableName, ValidateOptions.EnableSystemKeyword | ValidateOptions.EnableSpaces);
				schema = nameConverter.Validate(schema, ValidateOptions.EnableSystemKeyword | ValidateOptions.EnableSpaces);
				// A null or empty schema leaves out the dot. Schema dbo and table Orders give
				// dbo.Orders (as validated), while a missing schema gives just Orders.
				tableName = string.Format(
					CultureInfo.InvariantCulture,
					"{0}{1}{2}",
					schema,
					string.IsNullOrEmpty(schema) ? null : ".",
					tableName);

				return tableName;
			}
		}
	}
}
