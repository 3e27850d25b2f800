/*
 * Turns an SQL DELETE into Bigcommerce API delete calls. DeleteCommand2 decides which columns
 * identify a row, with special cases for some tables, and creates a DeleteExecutor. The executor
 * builds an ApiCommand through RequestBuilder.BuildDelete, runs it on the connection and reports
 * the affected count as a one-row result.
 */
namespace Devart.Data.Bigcommerce
{
	using System;
	using System.Collections.Generic;
	using System.Linq;
	using Devart.Data;
	using Devart.Data.Expressions;

	internal sealed class DeleteCommand2 : DeleteBuilderBase<IBigcommerceConnection, ApiCommand>
	{
		
		internal DeleteCommand2(IBigcommerceConnection connection, SqlDelete statement) : 
				base(connection, statement)
		{
		}

		protected override IDataReaderCore CreateSelectForStatement(SqlDelete statement)
		{
			return new DeleteCommand2.DeleteExecutor(this.GetConnection(), statement);
		}

		/// <summary>
		/// For ProductsBulkPricingRules filtered by a single equality, the column on the left of
		/// the WHERE is the only key when it is primary or flagged SkipValidation. Otherwise,
		/// aliased tables other than ProductVideos use the base keys plus their SkipValidation
		/// field, and all remaining tables use the base keys alone.
		/// </summary>
		protected override ColumnMetadata[] GetPrimaryKeyColumns(ISchemaProvider table)
		{
			if (table.Name == "ProductsBulkPricingRules")
			{
				SqlBinary where = this.SqlAst.Where as SqlBinary;
				if (where != null && where.Operation == BinaryOperation.Equals)
				{
					ColumnMetadata column = table.GetTable(((SqlColumn)where.Left).Name);
					if (column.Primary || ((BigcommerceRequestOptions)column).SkipValidation)
						return new ColumnMetadata[] { column };
				}
			}

			if (((BigcommerceTable)table).HasAliasName)
			{
				if (table.Name != "ProductVideos")
				{
					List<ColumnMetadata> actual = new List<ColumnMetadata>(base.GetPrimaryKeyColumns(table));
					// Enumerable.Single throws unless exactly one field is flagged SkipValidation.
					ColumnMetadata key = Enumerable.Single(table.Fields, f => ((BigcommerceRequestOptions)f).SkipValidation);

					if (key != null)
						actual.Add(key);

					return actual.ToArray();
				}
			}

			return base.GetPrimaryKeyColumns(table);
		}

		private sealed class DeleteExecutor : DeleteCommand2.TableResolver
		{			
			internal DeleteExecutor(IBigcommerceConnection connection, SqlDelete statement) : base(connection, statement)
			{

			}

			protected override ApiCommand CreateResult(SqlDelete statement, IParameterCollection parameters)
			{
				return RequestBuilder.BuildDelete((BigcommerceTable)this.TargetTable, statement, parameters);
			}

			protected override IDataRecordReader ReadResult(IParameterCollection parameters)
			{
				return new ReaderRow(this.Delete(parameters));
			}

			protected override IDataRecordReader ExecuteReaderCore(IReadOnlyParameterCollection parameters)
			{
				Int32 actual = 0x0;

				while (parameters.IsReadOnly())
					actual += this.Delete(parameters);

				return new ReaderRow(actual);
			}

			/// <summary>
			/// Evaluates the built command against the parameters to get a string, then returns the
			/// count that the connection's GetCount reports for that string.
			/// </summary>
			private int Delete(IParameterCollection parameters)
			{
				return this.GetConnection().GetCount((string)this.Result.GetValue(parameters));
			}
		}
	}
}
