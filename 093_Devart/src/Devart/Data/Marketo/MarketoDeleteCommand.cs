/*
 * Runs SQL DELETE statements against Marketo and reports how many records were affected. The
 * command picks key columns from field metadata and hands the statement to a nested reader, which
 * builds a DeleteLeadsRequest for the target table. The reader reads export results for one
 * parameter set, or all results at once when the request has a delete-by condition. Both paths end
 * in CountAffected, which returns a single row holding the count.
 */
using Devart.Data;
using Devart.Data.Expressions;
using Devart.Data.Marketo.Types;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Devart.Data.Marketo
{
	internal class MarketoDeleteCommand : DeleteBuilderBase<IMarketoClient, DeleteLeadsRequest>
	{
		public MarketoDeleteCommand(IMarketoClient client, SqlDelete delete)
			: base(client, delete)
		{
		}

		protected override ColumnMetadata[] GetPrimaryKeyColumns(ISchemaProvider context)
		{
			// Besides true primary keys, fields flagged VirtualFK or HasDefault are treated as key
			// columns for locating rows to delete.
			return context.Fields.Cast<MarketoFieldMetadata>().Where((MarketoFieldMetadata field) => field.IsPrimaryKey || field.VirtualFK || field.HasDefault).ToArray();
		}

		protected override List<ColumnMetadata> GetAdditionalColumns(ISchemaProvider context, SqlDmlStatement statement)
		{
			return base.GetAdditionalColumns(context, statement);
		}

		protected override IDataReaderCore CreateSelectForStatement(SqlDelete delete)
		{
			return new DeleteResultReader(GetConnection(), delete);
		}

		private class DeleteResultReader : DeleteBuilderBase<IMarketoClient, DeleteLeadsRequest>.TableResolver
		{
			public DeleteResultReader(IMarketoClient client, SqlDelete delete)
				: base(client, delete)
			{
			}

			private IDataRecordReader CountAffected(IEnumerable<MarketoResult> results)
			{
				// How a result counts as deleted depends on the access mode: in mode SingleEntity, a non-zero
				// id marks a deletion; in every other mode, anything not skipped counts.
				AccessMode mode = base.Result.GetObject().FieldKind;
				if (mode == AccessMode.SingleEntity)
				{
					return new KeyedRow(Enumerable.Count(Enumerable.Where(results, (MarketoResult result) => result.id != 0)));
				}
				return new KeyedRow(Enumerable.Count(Enumerable.Where(results, (MarketoResult result) => result.status != ResultStatus.skipped)));
			}

			protected override IDataRecordReader ReadResult(IParameterCollection parameters)
			{
				IEnumerable<MarketoResult> results = base.GetConnection().ReadExportResults(base.Result, parameters);
				return this.CountAffected(results);
			}

			protected override IDataRecordReader ExecuteReaderCore(IReadOnlyParameterCollection parameters)
			{
				// A delete-by request gets every result in one ReadAllResults call instead of the
				// base per-parameter execution, and those results are counted the same way.
				if (base.Result.HasDeleteBy())
				{
					IEnumerable<MarketoResult> results = base.GetConnection().ReadAllResults(base.Result, parameters);
					return this.CountAffected(results);
				}
				return base.ExecuteReaderCore(parameters);
			}

			protected override DeleteLeadsRequest CreateResult(SqlDelete delete, IParameterCollection parameters)
			{
				// The table's metadata object is found by table name and passed with the statement
				// and parameters to build the request.
				MarketoObject marketoObject = base.GetMetadataSource().GetColumn(delete.Table.Name) as MarketoObject;
				return new DeleteLeadsRequest(marketoObject, delete, parameters);
			}
		}
	}
}
