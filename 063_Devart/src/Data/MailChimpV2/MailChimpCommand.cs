/*
 * Turns SQL statements on MailChimp tables into calls on IMailChimpService. Each operation class
 * (delete, insert, select, update) creates a nested RemoteOperation whose Prepare builds a query
 * through MailChimpQueryGenerator, and whose ExecuteRemote then sends that query to the service
 * and wraps the outcome in a result set. For SELECT, MailChimpSelectTransformer rebuilds the
 * statement from only the filters, ordering and limits the service can handle, and returns null
 * for anything else so that TransformPartial can produce a smaller remote query.
 * MailChimpMetadataObject adds a per-table SupportLimit flag, which the transformer reads and
 * which is stored after the base metadata in the binary format.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;

using Newtonsoft.Json.Linq;

using Devart.Data;
using Devart.Data.Expressions;
using Devart.Data.MailChimp;
using Devart.Data.MailChimpV2;

namespace Devart.Data.MailChimpV2
{
	/// <summary>
	/// Reports a delete as one affected row on success and zero when the service raises a
	/// MailChimpException.
	/// </summary>
	internal sealed class MailChimpDeleteOperation : DeleteOperation<IMailChimpService, QueryBase>
	{
		internal MailChimpDeleteOperation(IMailChimpService service, SqlDelete statement)
			: base(service, statement)
		{
		}

		protected override IOperation CreateRemoteOperation(SqlDelete statement)
  		{
			return new RemoteOperation(this, statement);
  		}

  		/// <summary>
  		/// The table name is compared case-insensitively. For folders, the Type column is added to
  		/// the primary key. For the four list-scoped tables, ListId is added, so a ListMembers row
  		/// is identified by its primary key together with ListId. Every other table keeps the base
  		/// key set.
  		/// </summary>
  		protected override IMetadataField[] GetKeyFields(IMetadataObject mdObject)
  		{
  			if (string.Equals(mdObject.Name, "folders", StringComparison.InvariantCultureIgnoreCase))
  			{
				// Each field is cast to MailChimpMetadataField, so every field of these tables
				// must be of that type; the column name match is case-sensitive.
				return mdObject.Fields.Where(x => x.Primary || ((MailChimpMetadataField)x).Name == "Type").ToArray();
  			}
  			else if (string.Equals(mdObject.Name, "listmembers", StringComparison.InvariantCultureIgnoreCase) ||
                    string.Equals(mdObject.Name, "savedsegments", StringComparison.InvariantCultureIgnoreCase) ||
                    string.Equals(mdObject.Name, "staticsegments", StringComparison.InvariantCultureIgnoreCase) ||
                    string.Equals(mdObject.Name, "interestgroups", StringComparison.InvariantCultureIgnoreCase))
  			{
				return mdObject.Fields.Where(x => x.Primary || ((MailChimpMetadataField)x).Name == "ListId").ToArray();
  			}
  			else
  			{
    			return base.GetKeyFields(mdObject);
  			}
  		}

        private sealed class RemoteOperation : RemoteOperationBase
		{
			internal RemoteOperation(MailChimpDeleteOperation operation, SqlDelete statement)
				: base(operation.Service, statement)
			{
			}

			protected override QueryBase Prepare(SqlDelete statement, IParameters parameters)
			{
				return MailChimpQueryGenerator.PerformDml(this.MdObject, statement, parameters);
			}

			/// <summary>
			/// Only MailChimpException is caught, and it becomes a zero-row result instead of an
			/// error. Any other exception from Delete propagates to the caller.
			/// </summary>
			protected override IResultSet ExecuteRemote(IParameters parameters)
			{
				try
				{
					Service.Delete((MailChimpQuery)Query, parameters);
				}
				catch (MailChimpException)
				{
					return new StatisticsResultSet(0);
				}

				return new StatisticsResultSet(1);
            }
		}
	}

	/// <summary>
	/// Creates a single object per statement through Service.Create and can return either key
	/// values or a refreshed row.
	/// </summary>
	internal sealed class MailChimpInsertOperation : InsertOperation<IMailChimpService, QueryBase>
	{
		internal MailChimpInsertOperation(IMailChimpService service, SqlInsert statement)
			: base(service, statement)
		{
		}

		protected override IOperation CreateRemoteOperation(SqlInsert statement)
		{
			return new RemoteOperation(this.Service, statement);
		}

		/// <summary>
		/// Always false for inserts; the base class reads this flag when it handles refresh
		/// results.
		/// </summary>
		protected override bool IsAggregateRefreshResult
		{
			get
			{
				return false;
			}
		}

		private sealed class RemoteOperation : RemoteOperationBase
		{
			internal RemoteOperation(IMailChimpService service, SqlInsert statement)
				: base(service, statement)
			{
			}

			protected override QueryBase Prepare(SqlInsert statement, IParameters parameters)
			{
				return MailChimpQueryGenerator.PerformDml(this.MdObject, statement, parameters);
			}

			protected override IResultSet ExecuteRemote(IParameters parameters)
			{
				// The RETURNING check runs before Create, so an unsupported RETURNING fails before
				// any object is created remotely.
				this.CheckReturning();

        		MailChimpQuery query = (MailChimpQuery)this.Query;
				JToken createResult = this.Service.Create(query, parameters);
				if (this.HasReturning)
				{
				    // A query that carries StaticReturning rows answers RETURNING from those rows
				    // and the parameters, and the create response is not read.
				    if (query.StaticReturning != null)
				    {
                        return new StaticRowsResultSet(query.StaticReturning, Fields, parameters);
				    }

    				string id = null;

					// The new id is read from the create response under the column name the query
					// names; when no name is set, id stays null.
					if (!string.IsNullOrEmpty(query.ReturningIdColumnName))
					{
						id = (string)createResult[query.ReturningIdColumnName];
					}

					return this.CreateReturningResultSet(id);
				}

        		return new StatisticsResultSet(1);
  			}

 			private IResultSet CreateReturningResultSet(string id)
			{
				IResultSet result;
				// A single returned column that is the key is answered from the id alone. The id
				// stays a string for campaigns, lists and listmembers; for other tables it is
				// parsed as a long, so an id of "42" becomes 42L and the id must be numeric text.
				if ((Fields.Count == 1) && Fields[0].IsKey)
				{
					if (string.Equals(MdObject.Name, "campaigns", StringComparison.InvariantCultureIgnoreCase) ||
					    string.Equals(MdObject.Name, "lists", StringComparison.InvariantCultureIgnoreCase) ||
					    string.Equals(MdObject.Name, "listmembers", StringComparison.InvariantCultureIgnoreCase))
					{
						result = new IdResultSet<string>(Fields, 1, new string[] { id });
					}
					else
					{
						result = new IdResultSet<long>(Fields, 1, new long[] { long.Parse(id) });
					}
				}
				else
				{
					// For any other returning shape, a refresh SELECT built from the id runs as a
					// new operation with no parameters, and its rows become the result.
					IOperation operation = ((IService)this.Service).CreateOperation(CreateRefreshSqlForCreateResultSet(id), true);
					result = operation.Execute(null, OperationBehavior.Default);
				}
				return result;
			}

			/// <summary>
			/// RETURNING is allowed when every returned field is a key. Campaigns also accept
			/// non-key fields. Any other table with a non-key returned field gets
			/// NotSupportedException naming the table.
			/// </summary>
			private void CheckReturning()
			{
				if (HasReturning)
				{
					if (!Fields.All(f => f.IsKey))
					{
                        if (!string.Equals(MdObject.Name, "campaigns", StringComparison.InvariantCultureIgnoreCase))
                        {
                            throw new NotSupportedException(String.Format("Returning operation is not supported for table '{0}'.", MdObject.Name));
                        }
					}
				}
			}
		}
	}
    
	/// <summary>
	/// Can be built from a single SELECT or a UNION. Each SELECT is rewritten into what the service
	/// can run, and what is left is evaluated after the rows arrive.
	/// </summary>
	internal sealed class MailChimpSelectOperation : SelectOperation<IMailChimpService, QueryBase>
	{
		internal MailChimpSelectOperation(IMailChimpService service, SqlUnion union, bool byPassCache)
			: base(service, union, byPassCache, null)
		{
		}

		internal MailChimpSelectOperation(IMailChimpService service, SqlSelect select, bool byPassCache)
			: base(service, select, byPassCache, null)
		{
		}

		/// <summary>
		/// A null result means the statement cannot run entirely on the service side.
		/// </summary>
		protected override SqlSelect Transform(SqlSelect statement)
		{
			return MailChimpSelectTransformer.Transform(this.Metadata, statement);
		}

		/// <summary>
		/// Produces the part of a query the service can still run. First retry with ORDER BY and
		/// LIMIT removed, so filters may still go remote; if that fails, strip everything but
		/// the table and columns and leave the rest to local evaluation.
		/// </summary>
		protected override SqlSelect TransformPartial(SqlSelect statement)
		{
			// The statement is cloned, so clearing clauses below leaves the caller's statement
			// intact for local evaluation.
			SqlSelect result = (SqlSelect)statement.Clone();

			if (result.OrderBy != null)
			{
				result.OrderBy = null;
				// The limit goes with the ordering: if sorting happens locally, a remote LIMIT
				// would cut rows before they were sorted and could keep the wrong ones.
				result.Limit = null;
				SqlSelect sql = MailChimpSelectTransformer.Transform(this.Metadata, result);
				if (sql != null)
				{
					return sql;
				}
			}

			// This is the last fallback. Only the table and columns stay, the Where is cleared so
			// every row of the table is fetched, and all filtering, grouping and paging happen
			// locally.
			result.GroupBy = null;
			result.Having = null;
			result.IsDistinct = false;
			result.Limit = null;
			result.OrderBy = null;
			result.Where = null;

			return result;
		}

		protected override IOperation CreateRemoteOperation(SqlSelect statement)
		{
			return new RemoteOperation(this, statement);
		}

		/// <summary>
		/// Picks a specialised result set by the query's MethodUrl. Any URL not listed gets the
		/// generic MailChimpResultSet.
		/// </summary>
		protected override ResultSetBase CreateNativeResultSet(IMailChimpService service, IMetadataObject mdObject, FieldInfoCollection fields, QueryBase query, IParameters parameters)
		{
			MailChimpQuery mailChimpQuery = (MailChimpQuery)query;

			switch (mailChimpQuery.MethodUrl)
			{
				case "templates/info":
					return new TemplatesInfoResultSet(service, mdObject, fields, (MailChimpQuery)query, parameters);
				case "templates/list":
					return new TemplatesResultSet(service, mdObject, fields, (MailChimpQuery)query, parameters);
				case "lists/segments":
					return new SavedSegmentsResultSet(service, mdObject, fields, (MailChimpQuery)query, parameters);
				case "lists/interest-groupings":
				    // The same method URL serves two tables, told apart by an exact,
				    // case-sensitive match on the name "InterestGroups".
				    if (mdObject.Name == "InterestGroups")
                        return new InterestGroupsResultSet(service, mdObject, fields, (MailChimpQuery)query, parameters);
                    else
				        return new InterestGroupingsResultSet(service, mdObject, fields, (MailChimpQuery)query, parameters);
				case "lists/clients":
					return new ClientsResultSet(service, mdObject, fields, (MailChimpQuery)query, parameters);
				case "conversations/list":
					return new ConversationsResultSet(service, mdObject, fields, (MailChimpQuery)query, parameters);
				case "lists/merge-vars":
					return new ListMergeFieldsResultSet(service, mdObject, fields, (MailChimpQuery)query, parameters);
                case "lists/locations":
          			return new LocationsResultSet(service, mdObject, fields, (MailChimpQuery)query, parameters);
				default:
					return new MailChimpResultSet(service, mdObject, fields, (MailChimpQuery)query, parameters);
			}
		}

		private sealed class RemoteOperation : RemoteOperationBase
		{
			/// <summary>
			/// Keeps the outer select operation so ExecuteRemote can have it build the result set.
			/// </summary>
			private SelectOperation<IMailChimpService, QueryBase> operation;
			/// <summary>
			/// Set by Prepare and read by ExecuteRemote, so Prepare must run first.
			/// </summary>
			private QueryBase query;

			internal RemoteOperation(SelectOperation<IMailChimpService, QueryBase> operation, SqlSelect statement)
				: base(operation.Service, statement)
			{
				this.operation = operation;
			}

			protected override QueryBase Prepare(SqlSelect statement, IParameters parameters)
			{
				return query = MailChimpQueryGenerator.PerformQuery(this.MdObject, statement, parameters);
			}

			protected override IResultSet ExecuteRemote(IParameters parameters)
			{
				return this.operation.CreateResultSet(Service, this.MdObject, Fields, query, parameters);
			}
		}
	}

	/// <summary>
	/// Sends each row's changes through Service.Update and does not support RETURNING.
	/// </summary>
	internal sealed class MailChimpUpdateOperation : UpdateOperation<IMailChimpService, QueryBase>
	{
		internal MailChimpUpdateOperation(IMailChimpService service, SqlUpdate statement)
			: base(service, statement)
		{
		}

		protected override IOperation CreateRemoteOperation(SqlUpdate statement)
		{
			return new RemoteOperation(this, statement);
		}

		protected override bool IsAggregateRefreshResult
		{
			get
			{
				return false;
			}
		}

		/// <summary>
		/// Uses the same key widening as delete: Type for folders, ListId for the list-scoped
		/// tables, and the base key set otherwise.
		/// </summary>
		protected override IMetadataField[] GetKeyFields(IMetadataObject mdObject)
    	{
			if (string.Equals(mdObject.Name, "folders", StringComparison.InvariantCultureIgnoreCase))
			{
				return mdObject.Fields.Where(x => x.Primary || ((MailChimpMetadataField)x).Name == "Type").ToArray();
			}
			else if (string.Equals(mdObject.Name, "listmembers", StringComparison.InvariantCultureIgnoreCase) ||
                string.Equals(mdObject.Name, "savedsegments", StringComparison.InvariantCultureIgnoreCase) ||
                string.Equals(mdObject.Name, "staticsegments", StringComparison.InvariantCultureIgnoreCase) ||
                string.Equals(mdObject.Name, "interestgroups", StringComparison.InvariantCultureIgnoreCase))
			{
				return mdObject.Fields.Where(x => x.Primary || ((MailChimpMetadataField)x).Name == "ListId").ToArray();
			}
			else
			{
				return base.GetKeyFields(mdObject);
			}
 		}

		private sealed class RemoteOperation : RemoteOperationBase
		{
			internal RemoteOperation(MailChimpUpdateOperation operation, SqlUpdate statement)
				: base(operation.Service, statement)
			{
			}

			protected override QueryBase Prepare(SqlUpdate statement, IParameters parameters)
			{
				return MailChimpQueryGenerator.PerformDml(this.MdObject, statement, parameters);
			}

			protected override IResultSet ExecuteRemote(IParameters parameters)
			{
				// RETURNING is rejected before any remote call is made.
				if (this.HasReturning)
				{
					throw new NotSupportedException(String.Format("Returning operation is not supported for table '{0}'.", MdObject.Name));
				}

        		this.ExecuteQuery(this.Query, parameters);
				// A single update that does not throw always counts as one row.
				return new StatisticsResultSet(1);
			}

			/// <summary>
			/// Runs the prepared query once per parameter row. Three rows give three calls and a
			/// count of 3, and an empty batch makes no calls and reports 0.
			/// </summary>
			protected override IResultSet BulkExecuteRemote(IBulkParameters parameters)
			{
				if (this.HasReturning)
				{
					throw new NotSupportedException(String.Format("Returning operation is not supported for table '{0}'.", MdObject.Name));
				}

				int count = 0;
				while (parameters.Next())
				{
					this.ExecuteQuery(this.Query, parameters);
					count++;
				}
				return new StatisticsResultSet(count);
			}

			/// <summary>
			/// Runs a query recursively. An AggregateQuery runs its base query first, then each
			/// foreign query in order, and only the last foreign result is returned. When there are
			/// no foreign queries, the result is null.
			/// </summary>
			private JToken ExecuteQuery(QueryBase query, IParameters parameters)
			{
				try
				{
					if (query is AggregateQuery)
					{
						AggregateQuery aggregateQuery = (AggregateQuery)query;
						JToken result = this.ExecuteQuery(aggregateQuery.BaseQuery, parameters);

						if (aggregateQuery.LinkKeyFields != null)
						{
							// Copies link key values from the base query's JSON response into
							// matching parameters, so the foreign queries that follow can use
							// them.
							foreach (string name in aggregateQuery.LinkKeyFields)
							{
								MailChimpMetadataField field = (MailChimpMetadataField)this.MdObject.GetField(name);
								// A field named Id with ApiName "id" sets parameters["@p_Id"] to
								// the response's "id" value; the parameter must already exist
								// under that name.
								parameters["@p_" + field.Name].Value = result[field.ApiName];
							}
						}

						JToken foreignResult = null;
						foreach (Query q in aggregateQuery.ForeignQueries)
						{
							foreignResult = ExecuteQuery(q, parameters);
						}

						return foreignResult;
					}
					else
					{
						return this.Service.Update((MailChimpQuery)query, parameters);
					}
                }
				catch (MailChimpException ex)
				{
					// The table name match is exact and case-sensitive. Only a ListMembers error
					// whose message starts with "The email address" and ends with " does not
					// belong to this list" is rewrapped, with the original kept as the inner
					// exception.
					if (((MdObject.Name == "ListMembers")) &&
					    ex.Message.StartsWith("The email address") &&
					    ex.Message.EndsWith(" does not belong to this list"))
						
					{
						throw new MailChimpException(
							"This operation is not allowed for unsubscribed list members.", ex);
					}

					// All other service errors are rethrown unchanged with their stack trace.
					throw;
				}
			}
		}
	}

	/// <summary>
	/// Returns a rewritten SELECT when the whole statement fits what the service accepts, and null
	/// when any part does not.
	/// </summary>
	internal static class MailChimpSelectTransformer
	{
		internal static SqlSelect Transform(IServiceMetadata metadata, SqlSelect select)
		{
			// A new Rewriter is used for each statement, so the table and the filtered-column list
			// never carry over from an earlier statement.
			using (Rewriter rewriter = new Rewriter(metadata))
			{
				return (SqlSelect)select.Accept(rewriter);
			}
		}

		private sealed class Rewriter : SqlRewriter
		{
			private IServiceMetadata metadata;
			/// <summary>
			/// Fields already used in the WHERE clause; a second condition on the same field is
			/// rejected.
			/// </summary>
			private List<string> whereColumns;
			private MailChimpMetadataObject mdObject;

			internal Rewriter(IServiceMetadata metadata)
			{
				this.metadata = metadata;
				this.whereColumns = new List<string>();
			}

			/// <summary>
			/// Clears per-statement state so the same instance could rewrite another statement.
			/// </summary>
			internal void Reset()
			{
				mdObject = null;
				whereColumns.Clear();
			}

			public override void Dispose()
			{
				this.metadata = null;
				this.mdObject = null;
				this.whereColumns.Clear();
				this.whereColumns = null;
			}

			/// <summary>
			/// Works all or nothing: any unsupported clause returns null for the whole statement.
			/// The output is a fresh SqlSelect that holds only the parts that passed.
			/// </summary>
			internal override SqlNode VisitSelect(SqlSelect statement)
			{
				if (statement.IsDistinct)
				{
					return null;
				}

				if (statement.Having != null)
				{
					return null;
				}

				if (statement.HasGroupBy)
				{
					return null;
				}

				if (statement.Columns == null || statement.Columns.Count < 1)
				{
					return null;
				}

				if (statement.Scoped)
				{
					return null;
				}

				SqlSelect result = new SqlSelect();
				// FROM is visited first because the column, filter and ordering visitors look up
				// fields on mdObject, which is set from this table.
				result.From = Visit(statement.From) as SqlTable;
				if (result.From == null)
				{
					return null;
				}

				this.mdObject = (MailChimpMetadataObject)metadata.GetObject(((SqlTable)result.From).Name);

				for (int i = 0; i < statement.Columns.Count; i++)
				{
					SqlColumn column = statement.Columns[i];
					column = Visit(column) as SqlColumn;
					if (column == null)
					{
						return null;
					}
					result.AddColumn(column);
				}

				if (statement.Where != null)
				{
					result.Where = Visit(statement.Where);
					if (result.Where == null)
					{
						return null;
					}
				}

				if (statement.OrderBy != null)
				{
					// Only a single ORDER BY column can go to the service.
					if (statement.OrderBy.Count != 1)
					{
						return null;
					}

					OrderItem item = statement.OrderBy[0];
					SqlNode node = Visit(item);
					if (node == null)
					{
						return null;
					}
					result.AddOrderBy(node, item.Ascending);
				}

				if (statement.Limit != null)
				{
					// LIMIT is passed on only for tables whose metadata sets SupportLimit.
					if (!this.mdObject.SupportLimit)
					{
						return null;
					}

					result.Limit = Visit(statement.Limit) as SqlLimit;
					if (result.Limit == null)
					{
						return null;
					}
				}

				return result;
			}

			internal override SqlNode VisitJoin(SqlJoin expr)
			{
				return null;
			}

			internal override SqlNode VisitTable(SqlTable expr)
			{
				// Only plain tables are accepted as a source; any other source type returns null.
				// Name and alias are copied into a new node.
				if (expr.Type != SqlNodeType.Table)
				{
					return null;
				}

				SqlTable node = new SqlTable();
				node.Name = expr.Name;
				node.Alias = expr.Alias;
				return node;
			}

			internal override SqlNode VisitUnion(SqlUnion expr)
			{
				return null;
			}

			internal override SqlNode VisitCase(SqlCase expr)
			{
				return null;
			}

			internal override SqlNode VisitColumn(SqlColumn expr)
			{
				// A computed column cannot be sent to the service; plain column references go
				// through the base visitor.
				if (expr.IsExpression)
				{
					return null;
				}

				return (SqlColumn)base.VisitColumn(expr);
			}

			internal override SqlNode VisitExists(SqlExists expr)
			{
				return null;
			}

			internal override SqlNode VisitAggregateFunction(SqlAggregateFunction expr)
			{
				return null;
			}

			internal override SqlNode VisitConstant(SqlConstant expr)
			{
				SqlConstant node = new SqlConstant();
				node.Value = expr.Value;
				node.ValueType = expr.ValueType;
				return node;
			}

			internal override SqlNode VisitLimit(SqlLimit expr)
			{
				SqlLimit node = new SqlLimit();

				if (expr.Count != null)
				{
					if (expr.Count.Type != SqlNodeType.Constant)
					{
						return null;
					}

					int count;
					if (!int.TryParse(((SqlConstant)expr.Count).Value.ToString(), out count) || count > 100)
					{
						return null;
					}

					node.Count = Visit(expr.Count);
					if (node.Count == null)
					{
						return null;
					}
				}

				if (expr.Offset != null)
				{
					if (expr.Offset.Type != SqlNodeType.Constant)
					{
						return null;
					}

					node.Offset = Visit(expr.Offset);
					if (node.Offset == null)
					{
						return null;
					}
				}
				
				return node;
			}

			internal override SqlNode VisitNull(SqlNull expr)
			{
				return (SqlNull)expr.Clone();
			}

			internal override SqlNode VisitOrderItem(OrderItem node)
			{
				// Ordering is allowed only on a plain column whose field is marked Sortable.
				if (node.Argument.Type != SqlNodeType.Column)
				{
					return null;
				}

				SqlColumn sqlColumn = (SqlColumn)node.Argument;
				MailChimpMetadataField field = (MailChimpMetadataField)this.mdObject.GetField(sqlColumn.Name);
				if (!field.Sortable)
				{
					return null;
				}

				return Visit(node.Argument);
			}

			/// <summary>
			/// Accepts AND trees of comparisons between a column and a constant or parameter. OR
			/// and arithmetic are refused earlier, so two binary operands here are joined by AND.
			/// </summary>
			internal override SqlNode VisitBinary(SqlBinary expr)
			{
				if (expr.IsArithmetic) // we do not support it anyway
				{
					return null;
				}

				if (expr.Operation == BinaryOperation.Or)
				{
					return null;
				}

				SqlNodeType leftType = expr.Left.Type;
				SqlNodeType rightType = expr.Right.Type;
				SqlNode left, right;

				switch (leftType)
				{
					case SqlNodeType.Binary:
						if (rightType != SqlNodeType.Binary)
						{
							return null;
						}

						left = Visit(expr.Left);
						right = Visit(expr.Right);

						if (left == null || right == null)
						{
							return null;
						}

						break;
					case SqlNodeType.Column:
						if (!expr.IsComparison)
						{
							return null;
						}

						if (rightType != SqlNodeType.Constant && rightType != SqlNodeType.Parameter)
						{
							return null;
						}

						SqlColumn sqlColumn = (SqlColumn)expr.Left;
						MailChimpMetadataField field = (MailChimpMetadataField)mdObject.GetField(sqlColumn.Name);
						if (!field.Filterable)
						{
							return null;
						}

						// Each operator needs its flag on the field: = needs Equals, >= needs
						// Starts, > needs Since and <= needs Ends. For example, Created > @d
						// passes only if Created has Since. Any other operator, such as <, is
						// refused.
						if (!(expr.Operation == BinaryOperation.Equals && field.SupportedFilterOperation.HasFlag(MailChimpFieldSupportedFilterOperation.Equals)
						      || expr.Operation == BinaryOperation.GreaterThanOrEquals && field.SupportedFilterOperation.HasFlag(MailChimpFieldSupportedFilterOperation.Starts)
						      || expr.Operation == BinaryOperation.GreaterThan && field.SupportedFilterOperation.HasFlag(MailChimpFieldSupportedFilterOperation.Since)
						      || expr.Operation == BinaryOperation.LessThanOrEquals && field.SupportedFilterOperation.HasFlag(MailChimpFieldSupportedFilterOperation.Ends)))
						{
							return null;
						}

						// For "Created >= @a AND Created <= @b", the second condition hits this
						// check, so the WHERE and the whole statement return null, and
						// TransformPartial then retries or falls back.
						if (whereColumns.Contains(field.Name))
						{
							return null;
						}
						whereColumns.Add(field.Name);

						left = Visit(expr.Left);
						if (left == null)
						{
							return null;
						}

						// The right side is a constant or parameter, as checked above, and is
						// visited only after the column is accepted.
						right = Visit(expr.Right);
						break;
					// A condition written as constant-on-the-left is normalized so the column
					// comes first, with the operator mirrored: 5 = Id becomes Id = 5, 5 < Id becomes
					// Id > 5, and the column's filter checks then apply.
					case SqlNodeType.Constant:
					case SqlNodeType.Parameter:
						// After mirroring, the column-side rules apply, so 5 > Id becomes Id < 5,
						// which is then refused because < has no matching filter flag.
						if (rightType != SqlNodeType.Column)
						{
							return null;
						}

						return VisitBinary(new SqlBinary { Operation = MirrorOperation(expr.Operation), Left = expr.Right, Right = expr.Left });
					default:
						return null;
				}

				SqlBinary node = new SqlBinary();
				node.Operation = expr.Operation;
				node.Left = left;
				node.Right = right;

				return node;
			}

			/// <summary>
			/// Swaps the direction of ordering comparisons; equality and other operators are
			/// returned unchanged.
			/// </summary>
			private static BinaryOperation MirrorOperation(BinaryOperation operation)
			{
				switch (operation)
				{
					case BinaryOperation.GreaterThan: return BinaryOperation.LessThan;
					case BinaryOperation.GreaterThanOrEquals: return BinaryOperation.LessThanOrEquals;
					case BinaryOperation.LessThan: return BinaryOperation.GreaterThan;
					case BinaryOperation.LessThanOrEquals: return BinaryOperation.GreaterThanOrEquals;
					default: return operation;
				}
			}

			internal override SqlNode VisitUnary(SqlUnary expr)
			{
				return null;
			}

			internal override SqlNode VisitLike(SqlLike expr)
			{
				return null;
			}

			internal override SqlNode VisitBetween(SqlBetween expr)
			{
				return null;
			}

			internal override SqlNode VisitIn(SqlIn expr)
			{
				return null;
			}
		}
	}

	/// <summary>
	/// Adds the SupportLimit flag to the base table metadata, and makes every field it creates a
	/// MailChimpMetadataField.
	/// </summary>
	internal sealed class MailChimpMetadataObject : MetadataObject
	{
		private bool supportLimit;

		public MailChimpMetadataObject(ServiceMetadataBase metadata)
			: base(metadata)
		{
		}

		internal bool SupportLimit
		{
			get { return supportLimit; }
			set { supportLimit = value; }
		}

		internal new MailChimpMetadataField AddField(string name)
		{
			return (MailChimpMetadataField)base.AddField(name);
		}

		/// <summary>
		/// Fields created here are MailChimpMetadataField instances, which the casts in key lookup
		/// and the rewriter depend on.
		/// </summary>
		protected override MetadataField CreateFieldInternal()
		{
			return new MailChimpMetadataField();
		}

		/// <summary>
		/// SupportLimit is written after the base data, and Read takes it back in the same order.
		/// Changing either side alone would break reading stored metadata.
		/// </summary>
		public override void Write(BinaryWriter writer)
		{
			base.Write(writer);
			writer.Write(SupportLimit);
		}

		public override void Read(System.IO.BinaryReader reader)
		{
			base.Read(reader);
			SupportLimit = reader.ReadBoolean();
		}
	}
}
