/*
 * Runs Bigcommerce SELECT and UNION queries through the temp-table reader base. Queries are
 * rewritten against the connection's Metadata. A SelectExecutor then builds an ApiRequest with
 * RequestBuilder.BuildSelect and hands reading back to the owning query's CreateReader.
 * CreateDefaultReader picks a pager by table name for output requests and uses a RestDataReader
 * for all others.
 */
namespace Devart.Data.Bigcommerce
{
	using System;
	using Devart.Data;
	using Devart.Data.Expressions;

	internal sealed class VirtualQuery : TempTableReaderBase<IBigcommerceConnection, ApiRequest>
	{
		internal VirtualQuery(IBigcommerceConnection connection, SqlUnion query, bool inAsync) : 
				base(connection, query, inAsync, null)
		{
		}

		internal VirtualQuery(IBigcommerceConnection connection, SqlSelect query, bool inAsync) : 
				base(connection, query, inAsync, null)
		{
		}
		
		protected override SqlSelect RewriteSelect(SqlSelect query)
		{
			return QueryRewriter.RewriteSelect((Metadata)this.GetMetadataSource(), query, false);
		}

		/// <summary>
		/// Identical to RewriteSelect except that the final flag passed to
		/// QueryRewriter.RewriteSelect is true.
		/// </summary>
		protected override SqlSelect RewriteTempSelect(SqlSelect query)
		{
			return QueryRewriter.RewriteSelect((Metadata)this.GetMetadataSource(), query, true);
		}

		protected override IDataReaderCore BuildSelectCommand(SqlSelect query)
		{
			return new SelectExecutor(this, query);
		}

		protected override RecordReaderBase CreateDefaultReader(IBigcommerceConnection connection, ISchemaProvider table, ColumnInfoCollection columns, ExpressionBase expression, IParameterCollection parameters)
		{
			ApiRequest request = (ApiRequest)expression;		
			FieldParameter commandContext = (FieldParameter)request;
			// Output requests need a pager chosen by table name. Both custom-field tables use
			// CustomerAddressPager, OrderProductOptions uses IdPager, and any other table throws
			// InvalidOperationException. Every non-output request goes to RestDataReader.
			if (commandContext.IsOutput)
				switch (table.Name)
				{
					case "CustomerCustomFields":
						return new CustomerAddressPager((FieldParameter)request, parameters, (BigcommerceTable)table, (BigcommerceConnection)connection, columns);
					case "CustomerAddressCustomFields":
						return new CustomerAddressPager((FieldParameter)request, parameters, (BigcommerceTable)table, (BigcommerceConnection)connection, columns);
					case "OrderProductOptions":
						return new IdPager((FieldParameter)request, parameters, (BigcommerceTable)table, (BigcommerceConnection)connection, columns);
					default:
						throw new InvalidOperationException(string.Format("Virtual ResultSet: Unsupported object '{0}'.", table.Name));
				}

			return new RestDataReader((FieldParameter)request, parameters, (BigcommerceTable)table, (BigcommerceConnection)connection, columns);	
		}


		private sealed class SelectExecutor : TempTableReaderBase<IBigcommerceConnection, ApiRequest>.SelectSourceBase
		{
		
		/// <summary>
		/// Kept so that ReadResult can route reader creation back through the owning query.
		/// </summary>
		private TempTableReaderBase<IBigcommerceConnection, ApiRequest> owner;
			
			internal SelectExecutor(TempTableReaderBase<IBigcommerceConnection, ApiRequest> owner, SqlSelect query) : base(owner.GetConnection(), query)
			{
				this.owner = owner;
			}
		
			protected override ApiRequest CreateResult(SqlSelect query, IParameterCollection parameters)
			{
				return RequestBuilder.BuildSelect((BigcommerceTable)this.TargetTable, query, parameters);
			}

			protected override IDataRecordReader ReadResult(IParameterCollection parameters)
			{
				// Passes the built Result, the target table and the column mapping on to the owner
				// together with the parameters.
				return this.owner.CreateReader(this.GetConnection(), this.TargetTable, this.ResultMapping, this.Result, parameters);
			}
		}
	}
}
