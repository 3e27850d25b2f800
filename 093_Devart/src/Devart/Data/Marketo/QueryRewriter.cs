/*
 * Turns a parsed SELECT against a Marketo object into an executable plan, choosing a strategy by
 * object name. Activities not filtered by type become a type-Id listing paired with an activity
 * request. Leads may become a date-range read or an unfiltered limited read. Everything else goes
 * through RewriteRelated, where objects with a parent become a CompositeQuery whose child is
 * filtered on @p_ parameters, so the caller's parameter collection is changed by rewriting.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using Devart.Data;
using Devart.Data.Expressions;
using Devart.Data.Marketo;

namespace Devart.Data.Marketo
{
	internal static class QueryRewriter
	{
		public static ExpressionBase Rewrite(MarketoObjectStore store, SqlSelect select, bool useDateRange, IParameterCollection parameters)
		{
			SqlTable table = select.From as SqlTable;
			MarketoObject entity = store.GetObject2(table.Name);
			switch (entity.Name())
			{
				case "Activities":
					// An Activities query that already filters on ActivityTypeId breaks out of the
					// switch and is rewritten as a related object.
					if (!ReferencesColumn(select.Where, "ActivityTypeId"))
						return RewriteActivities(store, select, parameters);
					break;
				case "Leads":
					return RewriteLeads(store, select, useDateRange, parameters);
			}
			return RewriteRelated(store, select, parameters);
		}

		/// <summary>
		/// Searches a WHERE tree for a column by case-insensitive name. It descends both sides of
		/// binary nodes and the argument of IN, while every other node type, and null, count as no
		/// reference. For a = 1 AND activitytypeid = 5 it returns true.
		/// </summary>
		private static bool ReferencesColumn(SqlNode node, string columnName)
		{
			if (node != null)
				switch (node.Type)
				{
					case SqlNodeType.Binary:
						SqlBinary binary = node as SqlBinary;
						if (ReferencesColumn(binary.Left, columnName))
							return true;
						if (ReferencesColumn(binary.Right, columnName))
							return true;
						break;
					case SqlNodeType.In:
						if (ReferencesColumn((node as SqlIn).Argument, columnName))
							return true;
						break;
					case SqlNodeType.Column:
						SqlColumn column = node as SqlColumn;
						return string.Equals(column.Name, columnName, StringComparison.OrdinalIgnoreCase);
				}
			return false;
		}

		/// <summary>
		/// Builds field = value qualified by the field's table, and ANDs it after any existing
		/// condition so the original filter stays as the left operand.
		/// </summary>
		private static SqlNode AddEqualityCondition(SqlNode where, MarketoFieldMetadata field, SqlNode value, IParameterCollection parameters)
		{
			SqlBinary condition = new SqlBinary(BinaryOperation.Equals, new SqlColumn { Name = field.Name, TableName = field.Table.Name }, value);
			if (where != null)
				return new SqlBinary(BinaryOperation.And, where, condition);
			return condition;
		}

		private static ExpressionBase RewriteRelated(MarketoObjectStore store, SqlSelect select, IParameterCollection parameters)
		{
			SqlTable table = select.From as SqlTable;
			MarketoObject entity = store.GetObject2(table.Name);
			if (string.IsNullOrEmpty(entity.ParentName))
				return new PagedGetRequest(store, select, parameters);
			ColumnValueCollector collector = new ColumnValueCollector(entity, select);
			MarketoObject parent = store.GetObject2(entity.ParentName);
			// Key fields are this object's fields that point at the parent. Their names, in this
			// order, drive both the parameters below and SelectColumns.
			MarketoFieldMetadata[] keyFields = entity.GetFieldsByRelatedObject(parent.Name()).ToArray<MarketoFieldMetadata>();
			SqlSelect childSelect = select.Clone() as SqlSelect;
			string[] parameterNames = new string[keyFields.Count()];
			for (int i = 0; i < keyFields.Length; i++)
			{
				// For a key field ProgramId this adds parameter @p_ProgramId with the field's
				// DbType and no value, and appends ProgramId = @p_ProgramId to the cloned WHERE.
				// The original select is left untouched.
				string parameterName = "@p_" + keyFields[i].Name;
				parameters.Add(parameterName, keyFields[i].DbType, null);
				parameters.IndexOf(parameterName);
				parameterNames[i] = parameterName;
				childSelect.Where = AddEqualityCondition(childSelect.Where, keyFields[i], new SqlParameter(parameterName, SqlDataType.Unknown), parameters);
			}
			ExpressionBase primary = null;
			ValueFormatterBase child = null;
			// When the WHERE already fixes every key field, the key values come from the query
			// itself as one row, with constants stored as values and parameters as references by
			// index. Nodes of other types are skipped. The child then runs the original select,
			// which does not reference the @p_ parameters added above.
			if (collector.ContainsAllFields(keyFields))
			{
				ParameterRowSet rows = new ParameterRowSet();
				rows.NewRow2();
				for (int i = 0; i < keyFields.Length; i++)
				{
					SqlNode value = collector.FindNodeExact((ColumnMetadata)keyFields[i]);
					switch (value.Type)
					{
						case SqlNodeType.Constant:
							rows.SetValue(keyFields[i].Name, (value as SqlConstant).Value);
							continue;
						case SqlNodeType.Parameter:
							int index = parameters.IndexOf((value as SqlParameter).Name);
							rows.AddCell(keyFields[i].Name, index, null, null);
							break;
						default:
							continue;
					}
				}
				primary = rows;
				child = new PagedGetRequest(store, select, parameters);
			}
			else
			{
				// Otherwise the primary lists every parent Id, and the child is the clone filtered
				// on the @p_ parameters.
				primary = CreateIdRequest(parent, parameters);
				child = new PagedGetRequest(store, childSelect, parameters);
			}
			IEnumerable<string> columnNames = entity.Fields.Cast<MarketoFieldMetadata>().Where((MarketoFieldMetadata field) => !field.VirtualFK).Select((MarketoFieldMetadata field) => field.Name);
			// The query counts as keyed only when the object has a key field and the WHERE fixes
			// it. IsKeyed also requires the object to be synced.
			bool isKeyed = entity.FindKeyField() != null && collector.ContainsAllFields(new MarketoFieldMetadata[] { entity.FindKeyField() });
			// These three names are matched by exact, case-sensitive comparison with the table
			// name as written in the query.
			bool requiresIdFilter = (table.Name == "Tokens" || table.Name == "ApprovedLandingPageContents" || table.Name == "DraftLandingPageContents");
			CompositeQuery query = new CompositeQuery(primary, child);
			query.SelectColumns(keyFields.Select((MarketoFieldMetadata field) => field.Name).ToArray());
			query.KeyColumns(columnNames.ToArray());
			query.RequiresIdFilter(requiresIdFilter);
			query.IsKeyed(entity.IsSynced && isKeyed);
			return query;
		}

		private static ExpressionBase RewriteActivities(MarketoObjectStore store, SqlSelect select, IParameterCollection parameters)
		{
			// The primary lists every activity type Id. Its Id column pairs with @p_Id, which the
			// child's added ActivityTypeId = @p_Id condition reads.
			PagedGetRequest typesRequest = CreateIdRequest(store.GetObject2("ActivityTypes"), parameters);
			SqlTable table = select.From as SqlTable;
			MarketoObject entity = store.GetObject2(table.Name);
			SqlColumn typeColumn = new SqlColumn { Name = "ActivityTypeId", ColumnType = SqlDataType.Int32 };
			string parameterName = "@p_Id";
			parameters.Add(parameterName, DbType.Int32, null);
			SqlSelect activitySelect = select.Clone() as SqlSelect;
			SqlNode typeCondition = new SqlBinary(BinaryOperation.Equals, typeColumn, new SqlParameter(parameterName, SqlDataType.Unknown));
			activitySelect.Where = activitySelect.Where != null ? new SqlBinary(BinaryOperation.And, activitySelect.Where, typeCondition) : typeCondition;
			PagedGetRequest activityRequest = new PagedGetRequest(store, activitySelect, parameters);
			CompositeQuery query = new CompositeQuery(typesRequest, activityRequest);
			query.SelectColumns(new string[] { "Id" });
			query.KeyColumns(entity.Fields.Select((ColumnMetadata field) => field.Name).ToArray());
			return query;
		}

		/// <summary>
		/// Builds SELECT Id FROM the object with no filter or limit, issued through the object's
		/// own context.
		/// </summary>
		private static PagedGetRequest CreateIdRequest(MarketoObject entity, IParameterCollection parameters)
		{
			SqlSelect select = new SqlSelect();
			select.From = new SqlTable(entity.Name());
			select.Columns = new List<SqlColumn> { new SqlColumn { Name = "Id", TableName = entity.Name() } };
			return new PagedGetRequest(entity.GetContext(), select, parameters);
		}

		private static ExpressionBase RewriteLeads(MarketoObjectStore store, SqlSelect select, bool useDateRange, IParameterCollection parameters)
		{
			List<ConditionInfo> conditions = new List<ConditionInfo>();
			MarketoObject leads = store.GetObject2("Leads");
			// CollectConditions throws for any leaf that is not a binary comparison.
			if (select.Where != null)
				CollectConditions(select.Where, leads, conditions);
			// Any primary-key condition skips the date-range path. With no WHERE the list is
			// empty, so both bounds take their defaults below.
			if (useDateRange && !conditions.Exists((ConditionInfo item) => item.Column().IsPrimaryKey))
			{
				ParameterRowSet startRows = null;
				ParameterRowSet endRows = null;
				// Each comparison sets a bound: = sets both start and end, >= sets start, <= sets
				// end, and other operators are ignored. A later condition replaces the row an
				// earlier one built. Parameters are stored as placeholders by index, and constants
				// as literal values.
				foreach (ConditionInfo condition in conditions)
					if (condition.Operation() == BinaryOperation.Equals)
					{
						startRows = new ParameterRowSet();
						startRows.NewRow2();
						endRows = new ParameterRowSet();
						endRows.NewRow2();
						if (condition.Value().Type == SqlNodeType.Parameter)
						{
							startRows.AddPlaceholder(parameters.IndexOf((condition.Value() as SqlParameter).Name), condition.Column(), null);
							endRows.AddPlaceholder(parameters.IndexOf((condition.Value() as SqlParameter).Name), condition.Column(), null);
						}
						else
						{
							startRows.SetValue(condition.Column().Name, (condition.Value() as SqlConstant).Value);
							endRows.SetValue(condition.Column().Name, (condition.Value() as SqlConstant).Value);
						}
					}
					else if (condition.Operation() == BinaryOperation.GreaterThanOrEquals)
					{
						startRows = new ParameterRowSet();
						startRows.NewRow2();
						if (condition.Value().Type == SqlNodeType.Parameter)
							startRows.AddPlaceholder(parameters.IndexOf((condition.Value() as SqlParameter).Name), condition.Column(), null);
						else
							startRows.SetValue(condition.Column().Name, (condition.Value() as SqlConstant).Value);
					}
					else if (condition.Operation() == BinaryOperation.LessThanOrEquals)
					{
						endRows = new ParameterRowSet();
						endRows.NewRow2();
						if (condition.Value().Type == SqlNodeType.Parameter)
							endRows.AddPlaceholder(parameters.IndexOf((condition.Value() as SqlParameter).Name), condition.Column(), null);
						else
							endRows.SetValue(condition.Column().Name, (condition.Value() as SqlConstant).Value);
					}
				// A missing start falls back to Created At at a fixed early date, and a missing
				// end to the current UTC time, so WHERE x >= @a reads from @a up to now.
				if (startRows == null)
				{
					startRows = new ParameterRowSet();
					startRows.NewRow2();
					startRows.SetValue("Created At", new DateTime(2006, 1, 1));
				}
				if (endRows == null)
				{
					endRows = new ParameterRowSet();
					endRows.NewRow2();
					endRows.SetValue("Created At", DateTime.UtcNow);
				}
				return new DateRangeReader(leads, startRows, endRows);
			}
			// Reached only when useDateRange is false or a key condition exists. An unfiltered
			// query becomes a limited GET, and any other query a related rewrite.
			if (select.Where == null)
				return new LimitedGetRequest(leads, select);
			return RewriteRelated(store, select, parameters);
		}

		/// <summary>
		/// Flattens a WHERE tree into leaf comparisons, descending into AND and OR nodes alike.
		/// Each leaf must be a binary node with a column on the left, which is resolved to an
		/// entity field, and its right side is kept as the value.
		/// </summary>
		private static void CollectConditions(SqlNode node, MarketoObject entity, List<ConditionInfo> conditions)
		{
			if (IsLogicalOperator(node))
			{
				CollectConditions((node as SqlBinary).Left, entity, conditions);
				CollectConditions((node as SqlBinary).Right, entity, conditions);
				return;
			}
			if (node.Type == SqlNodeType.Binary)
			{
				SqlBinary binary = node as SqlBinary;
				ConditionInfo condition = new ConditionInfo(entity.FindField((binary.Left as SqlColumn).Name), binary.Operation);
				condition.Value(binary.Right);
				conditions.Add(condition);
				return;
			}
			throw new InvalidOperationException(string.Format("Invalid Condition: '{0}'", node.Type.ToString()));
		}

		private static bool IsLogicalOperator(SqlNode node)
		{
			if (node.Type == SqlNodeType.Binary && ((node as SqlBinary).Operation == BinaryOperation.And || (node as SqlBinary).Operation == BinaryOperation.Or))
				return true;
			return false;
		}

		private class ConditionInfo
		{
			public ConditionInfo()
			{
			}

			public ConditionInfo(MarketoFieldMetadata column, BinaryOperation operation)
			{
				this.Column(column);
				this.Operation(operation);
			}

			[System.Runtime.CompilerServices.SpecialName]
			public MarketoFieldMetadata Column()
			{
				return this.column;
			}
			[System.Runtime.CompilerServices.SpecialName]
			public void Column(MarketoFieldMetadata value)
			{
				this.column = value;
			}
			[System.Runtime.CompilerServices.SpecialName]
			public BinaryOperation Operation()
			{
				return this.operation;
			}
			[System.Runtime.CompilerServices.SpecialName]
			public void Operation(BinaryOperation value)
			{
				this.operation = value;
			}
			[System.Runtime.CompilerServices.SpecialName]
			public SqlNode Value()
			{
				return this.value;
			}
			[System.Runtime.CompilerServices.SpecialName]
			public void Value(SqlNode value)
			{
				this.value = value;
			}
			private MarketoFieldMetadata column;
			private BinaryOperation operation;
			private SqlNode value;
		}
	}
}
