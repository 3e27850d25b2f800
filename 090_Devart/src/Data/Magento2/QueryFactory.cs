/*
 * Translates parsed SQL SELECT and DML statements into REST request expressions. A SELECT becomes
 * one or more GET requests, whose URL path follows the entity's link chain and whose query string
 * carries searchCriteria parameters; INSERT, UPDATE and DELETE become POST, PUT and DELETE
 * requests with a path and, for writes, a JSON body. Each entry point creates a fresh
 * RequestTranslator, runs one Build method and reads back its result. WHERE clauses are first
 * flattened by HandleCondition into a list of filter conditions tagged with group indices, and
 * later steps read that list. Placeholders point at positions in the shared parameter collection,
 * so each parameter must be added there before IndexOf is called for it.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Devart.Data.Expressions;
using Devart.Data.Magento;

namespace Devart.Data.Magento2 {
	internal static class QueryFactory {
		/// <summary>
		/// Builds the GET expression for a SELECT. The schema provider must be an EntityLink,
		/// because the translator constructor casts it.
		/// </summary>
		internal static ExpressionBase TranslateSelect(ISchemaProvider table, SqlSelect execQuery, IParameterCollection context) {
			RequestTranslator serializer = new RequestTranslator(table, context);
			serializer.BuildSelect(execQuery);
			return serializer.TakeResult();
		}

		/// <summary>
		/// If the statement type is not insert, update or delete, BuildDml builds nothing and this
		/// returns null.
		/// </summary>
		internal static ExpressionBase TranslateDml(ISchemaProvider table, SqlDmlStatement execQuery, IParameterCollection context) {
			RequestTranslator serializer = new RequestTranslator(table, context);
			serializer.BuildDml(execQuery);
			return serializer.TakeResult();
		}

		/// <summary>
		/// Holds the state of a single translation: the entity, the parameter collection, the
		/// accumulated conditions, the group counter and the result. That state only grows, so each
		/// instance serves exactly one statement.
		/// </summary>
		private sealed class RequestTranslator {
			private ExpressionBase result;
			private IParameterCollection connection;
			private EntityLink index;
			/// <summary>
			/// Filled by HandleCondition and read afterwards by BuildSelect, BuildUpdate and
			/// BuildDelete to find key values, access-key lookups and filters.
			/// </summary>
			private List<FilterCondition> conditions = new List<FilterCondition>();
			/// <summary>
			/// Pre-incremented for each side of an AND, so the first AND assigns groups 1 and 2.
			/// Conditions that sit under no AND stay in group 0.
			/// </summary>
			private int filter_group_count;


			/// <summary>
			/// One column test. Values stays null for null and notnull tests, holds one node for
			/// comparisons and LIKE, and holds every list item for IN.
			/// </summary>
			private class FilterCondition {
				private string column;
				private string op;
				private SqlNode[] values;
				/// <summary>
				/// Conditions that share this index are emitted in the same searchCriteria filter
				/// group.
				/// </summary>
				private int filterGroupIndex;

				public FilterCondition(string column, string op) {
					this.column = column;
					this.op = op;
				}

				public FilterCondition(string column, string op, SqlNode value) {
					this.column = column;
					this.op = op;
					this.values = new SqlNode[] { value };
				}

				public string Column {
					get { return column; }
					set { column = value; }
				}

				public string Operator {
					get { return op; }
					set { op = value; }
				}

				public SqlNode[] Values {
					get { return values; }
					set { values = value; }
				}

				public int FilterGroupIndex {
					get { return filterGroupIndex; }
					set { filterGroupIndex = value; }
				}
			}

			/// <summary>
			/// Any ISchemaProvider that is not an EntityLink fails this cast with
			/// InvalidCastException.
			/// </summary>
			internal RequestTranslator(ISchemaProvider table, IParameterCollection connection) {
				index = (EntityLink)table;
				this.connection = connection;
			}

			internal ExpressionBase TakeResult() {
				return result;
			}

			/// <summary>
			/// Conditions are collected first so that key values in the WHERE clause can replace
			/// parent requests. Then one request is built per link in the chain, each nested into
			/// the previous result. The entity's own request comes last.
			/// </summary>
			internal void BuildSelect(SqlSelect sqlSelect) {
				if (sqlSelect.Where != null)
					HandleCondition(sqlSelect.Where);

				ParameterCollection2 path = null;

				// dict_pp_keys maps the collection index of each "@p_" key parameter to its key
				// and link, in the order they were added. Later requests use it to place key
				// placeholders in their paths.
				Dictionary<ApiField, EntityLink> path_keys = index.ResolveLinkChain();
				Dictionary<int, KeyValuePair<ApiField, EntityLink>> dict_pp_keys = new Dictionary<int, KeyValuePair<ApiField, EntityLink>>();
				foreach (KeyValuePair<ApiField, EntityLink> item in path_keys) {
					// Added with no value. Only its index is used, as a placeholder in the
					// requests built after this link.
					connection.Add("@p_" + item.Key.GetPropertyName(), DbType.String, null);

					// When the WHERE clause tests this key column, no parent request is needed. A
					// one-row RowBuffer holds either the parameter reference or the constant and
					// stands in for that request.
					FilterCondition primery_key_equal = conditions.FirstOrDefault(c => index.GetTable(c.Column) == item.Key);
					if (primery_key_equal != null) {
						RowBuffer pk_expr = new RowBuffer();
						pk_expr.NewRow2();
						ApiField pk_column = (ApiField)index.GetTable(primery_key_equal.Column);
						if (primery_key_equal.Values[0].Type == SqlNodeType.Parameter)
							pk_expr.AddNamedColumn(pk_column.Name, connection.IndexOf(((SqlParameter)primery_key_equal.Values[0]).Name), pk_column, null);
						else
							pk_expr.SetValue(pk_column.Name, ((SqlConstant)primery_key_equal.Values[0]).Value);
						path = pk_expr;
					}
					else {
						// Otherwise a GET request lists the parent. It is built from the optional
						// parent key name, then a segment and placeholder for each earlier link,
						// then the parent field name.
						MagentoRequestBuilder me = new MagentoRequestBuilder("GET");
						if (!string.IsNullOrEmpty(item.Value.GetParentKeyName())) {
							me.GetFilters().AppendText(item.Value.GetParentKeyName());
							me.GetFilters().AppendText("/");
						}
						foreach (KeyValuePair<int, KeyValuePair<ApiField, EntityLink>> pp_item in dict_pp_keys) {
							// The earlier link's resource name, or its field name, is written
							// before its placeholder. This is skipped only when that link is the
							// one this link names as next and this link is required.
							if (pp_item.Value.Value.Name != item.Value.GetNextLinkName() || !item.Value.GetIsRequired()) {
								me.GetFilters().AppendText((pp_item.Value.Value.GetParentResourceName() ?? pp_item.Value.Value.GetParentFieldName()));
								me.GetFilters().AppendText("/");
							}
							me.GetFilters().AddPlaceholder(pp_item.Key, null, null);
							me.GetFilters().AppendText("/");
						}
						me.GetFilters().AppendText(item.Value.GetParentFieldName());

						// Sortable links are queried through the "/search" endpoint.
						if (item.Value.GetIsSortable())
							me.GetFilters().AppendText("/search");

						// When the parent field name already contains '?', later query parameters
						// must start with '&' instead of '?'.
						bool addFrom = !item.Value.GetParentFieldName().Contains('?');

						// Default links with an access key field request only that field. For
						// example, resource name "items" and access key ApiName "id" append
						// "?fields=items[id]".
						bool hasAccessKeyField = item.Value.GetIsDefault() && item.Value.Fields.Any(f => ((ApiField)f).AccessKeyField);
						if (hasAccessKeyField) {
							me.GetFilters().AppendText(addFrom ? "?" : "&");
							addFrom = false;
							me.GetFilters().AppendText("fields=");
							if (!string.IsNullOrEmpty(item.Value.GetResourceName()))
								me.GetFilters().AppendText(string.Format("{0}[", item.Value.GetResourceName()));

							me.GetFilters().AppendText(DataUtilities.EscapeDataStringChunked(((ApiField)item.Value.Fields.First(f => ((ApiField)f).AccessKeyField)).ApiName));
							if (!string.IsNullOrEmpty(item.Value.GetResourceName()))
								me.GetFilters().AppendText("]");
						}

						//...&searchCriteria[page_size]=@p_x&searchCriteria[currentPage]=@p_y
						if (item.Value.GetIsReadOnly()) {
							if (hasAccessKeyField)
								me.GetFilters().AppendText(",total_count");
							// Read-only links are paged with parameters named from the link. A
							// link named Orders uses ":Orders_limit" and ":Orders_page". The
							// ",total_count" added above keeps the total in the trimmed response.
							me.SetLimitParameter(string.Format(":{0}_limit", item.Value.Name));
							me.SetPageParameter(string.Format(":{0}_page", item.Value.Name));
							AddPaginationParameters(me, connection, addFrom);
						}
						else me.SetPaged(false);

						path = me;
					}
					// Joins this request to the earlier result. The link's result path is the one
					// column name. Aliases are every entity field except that path and the key
					// fields of earlier links. IsStrict is true only when the request is a
					// RowBuffer built from a WHERE key.
					if (result != null) {
						CompositeExpression mb = new CompositeExpression(result, (ExpressionBase)path);
						mb.ColumnNames = new string[] { item.Value.GetResultPath() };
						mb.Aliases = index.Fields.Where(c => c.Name != item.Value.GetResultPath() && !dict_pp_keys.Values.Select(v => v.Key).Any(k => k == c)).Select(c => c.Name).ToArray();
						mb.IsStrict = path is RowBuffer;
						mb.IsOuter = true;
						result = mb;
					}
					else
						result = path;
					// Registered after the request is built, so only later links and the final
					// request get a placeholder for this key.
					dict_pp_keys.Add(connection.IndexOf("@p_" + item.Key.GetPropertyName()), item);
				}

				// The request for the entity itself starts from its optional parent key name.
				MagentoRequestBuilder homepath = new MagentoRequestBuilder("GET");
				if (!string.IsNullOrEmpty(index.GetParentKeyName())) {
					homepath.GetFilters().AppendText(index.GetParentKeyName());
					homepath.GetFilters().AppendText("/");
				}

				int counter = 0;
				// For each collected key, next is the following link, or the entity for the last
				// key. A segment name is written only when next is not required. A slash follows
				// each placeholder except the last, and the last gets one too when the entity has
				// a parent field name.
				foreach (KeyValuePair<int, KeyValuePair<ApiField, EntityLink>> pair in dict_pp_keys) {
					EntityLink next = counter + 1 < dict_pp_keys.Count ? dict_pp_keys.Values.ToArray()[counter + 1].Value : index;
					if (!next.GetIsRequired()) {
						homepath.GetFilters().AppendText((dict_pp_keys.Values.ToArray()[counter].Value.GetParentResourceName()
							                          ?? dict_pp_keys.Values.ToArray()[counter].Value.GetParentFieldName()));
						homepath.GetFilters().AppendText("/");
					}
					homepath.GetFilters().AddPlaceholder(dict_pp_keys.Keys.ToArray()[counter], null, null);
					if (counter < dict_pp_keys.Count - 1 || !string.IsNullOrEmpty(index.GetParentFieldName()))
						homepath.GetFilters().AppendText("/");
					counter++;
				}

				bool completed = false;
				bool accessKeyOnly = false;
				// A direct lookup is tried when the entity is not read-only, or when the only
				// condition is equality on its access key field. The first access-key condition
				// produces ".../<resource>/<key value>" and ends the loop. With no such condition,
				// completed stays false and the search form below is used.
				if (!index.GetIsReadOnly() || conditions.Count == 1 && conditions[0].Operator == "eq" &&
					((ApiField)index.GetTable(conditions[0].Column)).AccessKeyField) {

					foreach (FilterCondition condition in conditions) {
						ApiField access_key_column = (ApiField)index.GetTable(condition.Column);
						if (access_key_column.AccessKeyField) {
							accessKeyOnly = true;
							completed = true;
							homepath.SetCompleteSet(true);
							homepath.GetFilters().AppendText(index.GetParentResourceName() ?? index.GetParentFieldName());
							homepath.GetFilters().AppendText("/");
							if (condition.Values[0].Type == SqlNodeType.Parameter)
								homepath.GetFilters().AddPlaceholder(connection.IndexOf(((SqlParameter)condition.Values[0]).Name), access_key_column, null);
							else
								homepath.GetFilters().AppendValue(((SqlConstant)condition.Values[0]).Value, access_key_column.GetParameterType(), access_key_column);
							break;
						}
					}
				}

				// Search form: parent field name, optional "/search", then the projection, paging,
				// sorting and filters in the query string.
				if (!completed) {
					homepath.GetFilters().AppendText(index.GetParentFieldName());
					if (index.GetIsSortable())
						homepath.GetFilters().AppendText("/search");

					bool flag = !index.GetParentFieldName().Contains('?');

					// A result kind fixes the projection. For kind "x" this writes
					// "fields=items[x],total_count".
					if (!string.IsNullOrEmpty(index.GetResultKind())) {
						homepath.GetFilters().AppendText(flag ? "?" : "&");
						homepath.GetFilters().AppendText(string.Format("fields=items[{0}],total_count", index.GetResultKind()));
						flag = false;
					}
					else {
						// Otherwise the projection lists the selected columns, leaving out link
						// keys. If any selected column has ExtendedInfoField set, only access key
						// fields are requested instead. With 20 or more columns, or a non-default
						// entity, no fields parameter is written.
						IEnumerable<ApiField> columns = sqlSelect.Columns.Select(GetColumn).Where(c => !path_keys.Keys.Contains(c));
						if (columns.Any(IsReallySearchableColumn))
							columns = index.Fields
							               .OfType<ApiField>()
							               .Where(c => c.AccessKeyField);
						if (columns.Count() < 20 && index.GetIsDefault()) {
							homepath.GetFilters().AppendText(flag ? "?" : "&");
							homepath.GetFilters().AppendText("fields=");

							if (!string.IsNullOrEmpty(index.GetResourceName()))
								homepath.GetFilters().AppendText(string.Format("{0}[", index.GetResourceName()));

							flag = false;

							List<string> properties = new List<string>();

							// Plain columns are listed by ApiName. Complex columns are requested
							// once by the first APIPath segment. Plain a and b plus two columns
							// under "x" give "a,b,x", in order of first appearance.
							foreach (IGrouping<string, ApiField> group in columns.GroupBy(GetMagentoPath)) {
								if (string.IsNullOrEmpty(group.Key)) {
									properties.AddRange(group.Select(c => c.ApiName));
									continue;
								}
								properties.Add(group.Key);
							}
							homepath.GetFilters().AppendText(DataUtilities.EscapeDataStringChunked(string.Join(",", properties.ToArray())));

							if (!string.IsNullOrEmpty(index.GetResourceName()))
								homepath.GetFilters().AppendText("]");

							if (index.GetIsReadOnly())
								homepath.GetFilters().AppendText(",total_count");
						}
					}

					// Read-only entities are paged. Only the last link, which has no next link
					// name, also passes the SQL LIMIT through SetPagination. Either way the query
					// string has begun, so flag becomes false.
					if (index.GetIsReadOnly()) {
						if (string.IsNullOrEmpty(index.GetNextLinkName())) {
							SetPagination(homepath, sqlSelect.Limit, connection, flag);
						}
						else {
							AddPaginationParameters(homepath, connection, flag);
						}
						flag = false;
					}
					else homepath.SetPaged(false);

					// order by
					// ?searchCriteria[sortOrders][0][field]=name&
					// searchCriteria[sortOrders][0][direction]=DESC
					int order_filter_index = 0;
					// Each ORDER BY item becomes a numbered sortOrders pair. The argument must be
					// a plain column, which is sent by its ApiName.
					if (sqlSelect.OrderBy != null) {
						foreach (OrderItem item in sqlSelect.OrderBy) {
							homepath.GetFilters().AppendText(flag ? "?" : "&");
							homepath.GetFilters().AppendText(string.Format("searchCriteria[sortOrders][{0}][field]=", order_filter_index.ToString()));
							homepath.GetFilters().AppendValue(((ApiField)index.GetTable(((SqlColumn)item.Argument).Name)).ApiName, DbType.String, null);
							homepath.GetFilters().AppendText("&");
							homepath.GetFilters().AppendText(string.Format("searchCriteria[sortOrders][{0}][direction]=", order_filter_index.ToString()));
							homepath.GetFilters().AppendValue(item.Ascending ? "ASC" : "DESC", DbType.String, null);
							flag = false;
							order_filter_index++;
						}
					}

					//filters
					int filter_group_index = 0;
					// Groups are renumbered from 0 in ascending FilterGroupIndex order. For WHERE
					// a=1 AND (b=2 OR c=3), a lands in group 1 and b and c in group 2, which are
					// emitted as filter_groups 0 and 1. The filter index restarts for each group.
					foreach (IGrouping<int, FilterCondition> items in conditions.OrderBy(c => c.FilterGroupIndex).GroupBy(c => c.FilterGroupIndex)) {
						order_filter_index = 0;
						foreach (FilterCondition item in items) {
							ApiField column = (ApiField)index.GetTable(item.Column);
							string propname = column.ApiName;
							// An API field "id" is sent as "entity_id" except on the entity named
							// CustomerGroups.
							if (propname == "id") {
								if (index.Name != "CustomerGroups")
									propname = "entity_id";
							}
							// Key columns of the link chain are already in the path, so they are
							// skipped. Only emitted filters advance the filter index.
							if (!path_keys.ContainsKey(column)) {
								homepath.GetFilters().AppendText(flag ? "?" : "&");
								flag = false;
								homepath.GetFilters().AppendText(string.Format("searchCriteria[filter_groups][{0}][filters][{1}][field]={2}", filter_group_index.ToString(), order_filter_index.ToString(), DataUtilities.EscapeDataStringChunked(propname)));
								homepath.GetFilters().AppendText("&");
								homepath.GetFilters().AppendText(string.Format("searchCriteria[filter_groups][{0}][filters][{1}][condition_type]={2}", filter_group_index.ToString(), order_filter_index.ToString(), item.Operator));
								// null and notnull tests carry no value. IN lists are
								// comma-joined, so IN (@a, 5) gives "value=<placeholder for
								// @a>,5".
								if (item.Values != null) {
									homepath.GetFilters().AppendText("&");
									homepath.GetFilters().AppendText(string.Format("searchCriteria[filter_groups][{0}][filters][{1}][value]=", filter_group_index.ToString(), order_filter_index.ToString()));

									bool useComma = false;
									foreach (SqlNode node in item.Values) {
										if (useComma)
											homepath.GetFilters().AppendText(",");
										if (node.Type == SqlNodeType.Parameter)
											homepath.GetFilters().AddPlaceholder(connection.IndexOf(((SqlParameter)node).Name), column, null);
										else
											homepath.GetFilters().AppendValue(((SqlConstant)node).Value, column.GetParameterType(), column);
										useComma = true;
									}
								}
								order_filter_index++;
							}

						}
						filter_group_index++;
					}
				}

				// An entity with a next link name is nested under the chain result, strict only
				// for an access-key lookup. Otherwise the entity request alone becomes the result.
				if (!string.IsNullOrEmpty(index.GetNextLinkName())) {
					CompositeExpression mb = new CompositeExpression(result, (ExpressionBase)homepath);
					mb.ColumnNames = new string[] { index.GetResultPath() };
					mb.Aliases = index.Fields.Where(c => c.Name != index.GetResultPath() && !dict_pp_keys.Values.Select(v => v.Key).Any(k => k == c)).Select(c => c.Name).ToArray();
					mb.IsStrict = accessKeyOnly;
					mb.IsOuter = true;
					result = mb;
				}
				else
					result = homepath;
			}

			/// <summary>
			/// Besides the paging placeholders, a LIMIT count adds ":customlimit" with its integer
			/// value. The count must be a SqlConstant.
			/// </summary>
			private void SetPagination(MagentoRequestBuilder me, SqlLimit limit, IParameterCollection connection, bool addFrom = false) {
				AddPaginationParameters(me, connection, addFrom);

				if (limit != null && limit.Count != null)
					connection.Add(":customlimit", DbType.Int32, Convert.ToInt32(((SqlConstant)limit.Count).Value));
			}

			/// <summary>
			/// Both parameters are added before IndexOf is called, so the placeholders resolve. The
			/// result is
			/// "?searchCriteria[page_size]=&lt;limit&gt;&amp;searchCriteria[currentPage]=&lt;page&gt;",
			/// with '&amp;' replacing '?' when addFrom is false.
			/// </summary>
			private void AddPaginationParameters(MagentoRequestBuilder me, IParameterCollection connection, bool addFrom = false) {
				connection.Add(me.GetPageParameter(), DbType.Int32, null);
				connection.Add(me.GetLimitParameter(), DbType.Int32, null);
				if (addFrom)
					me.GetFilters().AppendText("?");
				else me.GetFilters().AppendText("&");
				me.GetFilters().AppendText("searchCriteria[page_size]=");
				me.GetFilters().AddPlaceholder(connection.IndexOf(me.GetLimitParameter()), null, null);
				me.GetFilters().AppendText("&");
				me.GetFilters().AppendText("searchCriteria[currentPage]=");
				me.GetFilters().AddPlaceholder(connection.IndexOf(me.GetPageParameter()), null, null);
			}

			internal void BuildDml(SqlDmlStatement sqlStatement) {
				if (sqlStatement.Type == SqlNodeType.Insert)
					BuildInsert(sqlStatement);
				if (sqlStatement.Type == SqlNodeType.Update)
					BuildUpdate(sqlStatement);
				if (sqlStatement.Type == SqlNodeType.Delete)
					BuildDelete(sqlStatement);
			}

			/// <summary>
			/// Each listed column is paired with its value, and every value must be a SqlParameter.
			/// Columns with a non-empty default that the statement omits are then put at the front
			/// as constants.
			/// </summary>
			internal void BuildInsert(SqlDmlStatement sqlStatement) {
				List<KeyValuePair<ApiField, SqlNode>> values = new List<KeyValuePair<ApiField, SqlNode>>();
				for (int i = 0; i < ((SqlUpdateStatementBase)sqlStatement).Columns.Count; i++) {
					ApiField column = (ApiField)index.GetTable(((SqlUpdateStatementBase)sqlStatement).Columns[i].Name);
					values.Add(new KeyValuePair<ApiField, SqlNode>(column, (SqlNode)(SqlParameter)((SqlUpdateStatementBase)sqlStatement).Values[i]));
				}

				foreach (ApiField column in index.Fields.Cast<ApiField>()) {
					if (!column.HasDefaultValue() || string.IsNullOrEmpty(column.GetDefaultValue()))
						continue;
					if (!values.Any(c => c.Key == column))
						values.Insert(0, new KeyValuePair<ApiField, SqlNode>(column, new SqlConstant(column.GetDefaultValue())));
				}

				MagentoRequestBuilder me = new MagentoRequestBuilder("POST");
				result = me;

				// Each link adds "<child or parent field name>/<key placeholder>/" to the path.
				// The key value is taken from the inserted columns.
				Dictionary<ApiField, EntityLink> path_keys = index.ResolveLinkChain();

				foreach (KeyValuePair<ApiField, EntityLink> item in path_keys) {
					KeyValuePair<ApiField, SqlNode> value_key = values.FirstOrDefault(c => c.Key == item.Key);
					me.GetFilters().AppendText((item.Value.GetChildFieldName() ?? item.Value.GetParentFieldName()));
					me.GetFilters().AppendText("/");
					me.GetFilters().AddPlaceholder(connection.IndexOf(((SqlParameter)value_key.Value).Name), value_key.Key, null);
					me.GetFilters().AppendText("/");
				}

				string baseName = index.GetChildFieldName() ?? index.GetParentFieldName();
				// ConfigurableProductLinks posts to "child" instead of the field name.
				if (index.Name == "ConfigurableProductLinks") baseName = "child";
				me.GetFilters().AppendText(baseName);

				// Key-part and link-key columns go into the body only when they have a
				// DMLBodyName. All other values are always included.
				SetSchemaValues(index, me, values.Where(c => {
					if (c.Key.IsKeyPart() || path_keys.Any(k => k.Key == c.Key))
						return !string.IsNullOrEmpty(c.Key.DMLBodyName);
					return true;
				}), false);
			}

			/// <summary>
			/// SET values come first. Constant or parameter values from WHERE conditions are then
			/// added for columns the SET list lacks. The id goes at the end of the path and is the
			/// access key field if present, otherwise the first key part.
			/// </summary>
			internal void BuildUpdate(SqlDmlStatement sqlStatement) {
				List<KeyValuePair<ApiField, SqlNode>> values = new List<KeyValuePair<ApiField, SqlNode>>();
				for (int i = 0; i < ((SqlUpdateStatementBase)sqlStatement).Columns.Count; i++) {
					ApiField column = (ApiField)index.GetTable(((SqlUpdateStatementBase)sqlStatement).Columns[i].Name);
					values.Add(new KeyValuePair<ApiField, SqlNode>(column, (SqlNode)(SqlParameter)((SqlUpdateStatementBase)sqlStatement).Values[i]));
				}

				HandleCondition(((SqlUpdate)sqlStatement).Where);
				foreach (FilterCondition condition in conditions.Where(c => c.Values[0].Type == SqlNodeType.Parameter || c.Values[0].Type == SqlNodeType.Constant)) {
					ApiField column = (ApiField)index.GetTable(condition.Column);
					if (!values.Any(c => c.Key == column))
						values.Add(new KeyValuePair<ApiField, SqlNode>(column, condition.Values[0]));
				}
				KeyValuePair<ApiField, SqlNode> id;
				if (!values.Any(c => c.Key.AccessKeyField))
					id = values.First(c => c.Key.IsKeyPart());
				else
					id = values.First(c => c.Key.AccessKeyField);

				MagentoRequestBuilder me = new MagentoRequestBuilder("PUT");
				result = me;

				Dictionary<ApiField, EntityLink> path_keys = index.ResolveLinkChain();
				foreach (KeyValuePair<ApiField, EntityLink> item in path_keys) {
					KeyValuePair<ApiField, SqlNode> value_key = values.FirstOrDefault(c => c.Key == item.Key);
					me.GetFilters().AppendText((item.Value.GetChildFieldName() ?? item.Value.GetParentFieldName()));
					me.GetFilters().AppendText("/");
					me.GetFilters().AddPlaceholder(connection.IndexOf(((SqlParameter)value_key.Value).Name), value_key.Key, null);
					me.GetFilters().AppendText("/");
				}

				me.GetFilters().AppendText((index.GetChildFieldName() ?? index.GetParentFieldName()));

				// For all other entities the path ends in "/<id>". The body then leaves out access
				// key fields, link keys, and key parts not RequiredForUpdate. TaxRates and
				// TaxRules get no id in the path and send every value.
				if (index.Name != "TaxRates" && index.Name != "TaxRules") {
					me.GetFilters().AppendText("/");
					me.GetFilters().AddPlaceholder(connection.IndexOf(((SqlParameter)id.Value).Name), id.Key, null);
					SetSchemaValues(index, me, values.Where(c =>
						(c.Key.IsKeyPart() && !c.Key.AccessKeyField && c.Key.RequiredForUpdate || !c.Key.IsKeyPart() && !c.Key.AccessKeyField)
						&& !path_keys.Any(k => k.Key == c.Key)), true);
				}
				else
					SetSchemaValues(index, me, values, true);
			}

			/// <summary>
			/// Every WHERE condition must compare against a parameter. The key for the path is an
			/// access key condition if there is one, otherwise the first key-part condition.
			/// </summary>
			internal void BuildDelete(SqlDmlStatement sqlStatement) {
				HandleCondition(((SqlDelete)sqlStatement).Where);
				List<KeyValuePair<ApiField, string>> values = new List<KeyValuePair<ApiField, string>>();
				foreach (FilterCondition condition in this.conditions)
					values.Add(new KeyValuePair<ApiField, string>((ApiField)index.GetTable(condition.Column), connection.fn(((SqlParameter)condition.Values[0]).Name).Name));
				KeyValuePair<ApiField, string> p = values.Any(c => c.Key.AccessKeyField) ? values.First(c => c.Key.AccessKeyField) : values.First(c => c.Key.IsKeyPart());

				MagentoRequestBuilder me = new MagentoRequestBuilder("DELETE");
				// These two entities start the path with "products/" instead of the link-chain
				// segments.
				if (index.Name == "ProductDownloadableLinks" || index.Name == "ProductDownloadableLinkSamples") {
					me.GetFilters().AppendText("products");
					me.GetFilters().AppendText("/");
				}
				else {
					Dictionary<ApiField, EntityLink> path_keys = index.ResolveLinkChain();
					foreach (KeyValuePair<ApiField, EntityLink> item in path_keys) {
						KeyValuePair<ApiField, string> key = values.FirstOrDefault(c => c.Key == item.Key);
						me.GetFilters().AppendText((item.Value.GetChildFieldName() ?? item.Value.GetParentFieldName()));
						me.GetFilters().AppendText("/");
						me.GetFilters().AddPlaceholder(connection.IndexOf(key.Value), key.Key, null);
						me.GetFilters().AppendText("/");
					}
				}
				me.GetFilters().AppendText((index.GetChildFieldName() ?? index.GetParentFieldName()));
				me.GetFilters().AppendText("/");
				me.GetFilters().AddPlaceholder(connection.IndexOf(p.Value), p.Key, null);
				result = me;
			}

			/// <summary>
			/// Writes the JSON body, wrapped in a property named by the result name when one is
			/// set. Values are grouped by first APIPath segment, with plain fields under "" sorted
			/// first, and then by second segment. Within a group, items are ordered as constants,
			/// arrays, strings, then others. allowDoubleQuotation is true only for updates.
			/// </summary>
			private void SetSchemaValues(EntityLink index, JsonPayloadWriter me, IEnumerable<KeyValuePair<ApiField, SqlNode>> column_values, bool allowDoubleQuotation = false) {
				me.WriteStartObject();
				if (!string.IsNullOrEmpty(index.GetResultName())) {
					me.WritePropertyName(index.GetResultName());
					me.WriteStartObject();
				}

				foreach (IGrouping<string, KeyValuePair<ApiField, SqlNode>> customAttributesGroup in column_values.GroupBy(OrderAttributesByName).OrderBy(OrderAttributesByName2)) {
					JsonPayloadWriter me_subrecord = me;
					// A "custom_attributes" group is written as one deferred
					// CustomAttributesBuilder. Any other named group gets its own builder, which
					// is closed and attached with WriteNestedRecord after its fields are written.
					if (!string.IsNullOrEmpty(customAttributesGroup.Key) && customAttributesGroup.Count() > 0) {
						if (customAttributesGroup.Key == "custom_attributes") {
							MagentoRequestBuilder.CustomAttributesBuilder attrs = new MagentoRequestBuilder.CustomAttributesBuilder(allowDoubleQuotation);
							foreach (KeyValuePair<ApiField, SqlNode> item in customAttributesGroup)
								attrs.GetAttributes().Add(item.Value, item.Key);
							me.WriteDeferredPlaceholder(attrs);
							continue;
						}
						else {
							me_subrecord = new MagentoRequestBuilder("");
							me_subrecord.WriteStartObject();
						}
					}

					foreach (IGrouping<string, KeyValuePair<ApiField, SqlNode>> grp_attr_cat in customAttributesGroup.GroupBy(OrderAttributesByName1).OrderBy(OrderAttributesByName2)) {
						JsonPayloadWriter me_subrecord1 = me_subrecord;
						if (!string.IsNullOrEmpty(grp_attr_cat.Key) && grp_attr_cat.Count() > 0) {
							me_subrecord1 = new MagentoRequestBuilder("");
							me_subrecord1.WriteStartObject();
						}

						foreach (KeyValuePair<ApiField, SqlNode> item in grp_attr_cat.OrderBy(OrderAttributesByName0)) {
							// Array-valued fields are always named by ApiName and bound through an
							// array placeholder.
							if (!string.IsNullOrEmpty(item.Key.ArrayObject)) {
								me_subrecord1.WritePropertyName(item.Key.ApiName);
								me_subrecord1.AddArrayPlaceholder(connection.IndexOf(((SqlParameter)item.Value).Name), item.Key, item.Key.ArrayObject);
							}
							else if (item.Value is SqlParameter) {
								// For updates, string parameters become an explicit property plus
								// placeholder. Every other parameter goes through
								// WriteFieldPlaceholder. Both pass the column default when one
								// exists.
								if (allowDoubleQuotation && item.Key.GetParameterType() == DbType.String) {
									me_subrecord1.WritePropertyName(item.Key.DMLBodyName ?? item.Key.ApiName);
									me_subrecord1.AddPlaceholder(connection.IndexOf(((SqlParameter)item.Value).Name), item.Key, item.Key.HasDefaultValue() ? item.Key.GetDefaultValue() : null);
								}
								else
									me_subrecord1.WriteFieldPlaceholder(connection.IndexOf(((SqlParameter)item.Value).Name), item.Key, item.Key.DMLBodyName ?? item.Key.ApiName, item.Key.HasDefaultValue() ? item.Key.GetDefaultValue() : null);
							}
							else {
								// Non-null constants are always written. A null constant is
								// written only for string columns in an update and is otherwise
								// dropped from the body.
								object value = ((SqlConstant)item.Value).Value;
								if (value != null) {
									me_subrecord1.WritePropertyName(item.Key.DMLBodyName ?? item.Key.ApiName);
									me_subrecord1.WriteValue(value, item.Key.GetParameterType(), item.Key);
								}
								else if (allowDoubleQuotation && item.Key.GetParameterType() == DbType.String) {
									me_subrecord1.WritePropertyName(item.Key.DMLBodyName ?? item.Key.ApiName);
									me_subrecord1.WriteValue(value, DbType.String, null);
								}
							}
						}
						if (!string.IsNullOrEmpty(grp_attr_cat.Key) && grp_attr_cat.Count() > 0) {
							me_subrecord1.WriteEndObject();
							me_subrecord.WriteNestedRecord(grp_attr_cat.Key, me_subrecord1, null);
						}
					}
					if (!string.IsNullOrEmpty(customAttributesGroup.Key) && customAttributesGroup.Count() > 0) {
						me_subrecord.WriteEndObject();
						me.WriteNestedRecord(customAttributesGroup.Key, me_subrecord, null);
					}
				}

				if (!string.IsNullOrEmpty(index.GetResultName()))
					me.WriteEndObject();
				me.WriteEndObject();
			}

			private void HandleCondition(SqlNode section) {
				HandleCondition(section, 0, 0);
			}

			/// <summary>
			/// Recurses over the WHERE tree. OR keeps both sides in the caller's group. NOT passes
			/// neg only to its direct operand, which turns LIKE into "nlike" and IN into "nin".
			/// internal_group is passed down but not stored.
			/// </summary>
			private void HandleCondition(SqlNode section, int filter_group, int internal_group, bool neg = false) {
				if (IsBinary(section)) {
					if (((SqlBinary)section).Operation == BinaryOperation.And) {
						// An AND gives each side its own new filter group, so separate groups are
						// combined by the API as AND.
						HandleCondition(((SqlBinary)section).Left, ++filter_group_count, 0);
						HandleCondition(((SqlBinary)section).Right, ++filter_group_count, 0);
					}
					if (((SqlBinary)section).Operation == BinaryOperation.Or) {
						HandleCondition(((SqlBinary)section).Left, filter_group, internal_group + 1);
						HandleCondition(((SqlBinary)section).Right, filter_group, internal_group + 1);
					}
				}
				else if (section.Type == SqlNodeType.Binary) {
					SqlBinary eq = (SqlBinary)section;
					// The left side must be a column. The right side is stored unchanged as the
					// value node.
					ApiField property = (ApiField)index.GetTable(((SqlColumn)eq.Left).Name);
					FilterCondition condition = new FilterCondition(property.GetPropertyName(), GetOperator(eq.Operation, (MagentoNativeType)property.GetNativeType()), eq.Right);
					condition.FilterGroupIndex = filter_group;
					conditions.Add(condition);
				}
				else if (section.Type == SqlNodeType.Unary) {
					SqlUnary un = (SqlUnary)section;
					if (un.Operation == UnaryOperation.Not) {
						HandleCondition(un.Argument, filter_group, internal_group, true);
					}
					else {
						ApiField property = (ApiField)index.GetTable(((SqlColumn)un.Argument).Name);
						FilterCondition condition = new FilterCondition(property.GetPropertyName(), GetOperator(un.Operation));
						condition.FilterGroupIndex = filter_group;
						conditions.Add(condition);
					}
				}
				else if (section.Type == SqlNodeType.Like) {
					SqlLike like = (SqlLike)section;
					ApiField property = (ApiField)index.GetTable(((SqlColumn)like.Argument).Name);
					FilterCondition condition = new FilterCondition(property.GetPropertyName(), neg ? "nlike" : "like", like.Pattern);
					condition.FilterGroupIndex = filter_group;
					conditions.Add(condition);
				}
				else if (section.Type == SqlNodeType.In) {
					SqlIn sqin = (SqlIn)section;
					ApiField property = (ApiField)index.GetTable(((SqlColumn)sqin.Argument).Name);
					FilterCondition condition = new FilterCondition(property.GetPropertyName(), neg ? "nin" : "in");
					condition.FilterGroupIndex = filter_group;
					condition.Values = sqin.Expressions.ToArray();
					conditions.Add(condition);
				}
				else {
					// Any other node type, such as a comparison between two expressions that is
					// not a binary node, is rejected.
					throw new InvalidOperationException(string.Format("Invalid Condition: '{0}'", section.Type.ToString()));
				}
			}
			
			private static bool IsBinary(SqlNode node) {
				if (node.Type == SqlNodeType.Binary)
					if (((SqlBinary)node).Operation == BinaryOperation.And || ((SqlBinary)node).Operation == BinaryOperation.Or)
						return true;
				return false;
			}

			/// <summary>
			/// Maps comparisons to API condition codes. On Date and DateTime columns, &lt;= and
			/// &gt;= become the range codes "to" and "from" instead of "lteq" and "gteq".
			/// </summary>
			private static string GetOperator(BinaryOperation op, Magento.MagentoNativeType native_type) {
				switch (op) {
					case BinaryOperation.Equals:
						return "eq";
					case BinaryOperation.NotEquals:
						return "neq";
					case BinaryOperation.LessThan:
						return "lt";
					case BinaryOperation.GreaterThan:
						return "gt";
					case BinaryOperation.LessThanOrEquals:
						switch (native_type) {
							case MagentoNativeType.DateTime:
							case MagentoNativeType.Date:
								return "to";
							default:
								return "lteq";
						}
					case BinaryOperation.GreaterThanOrEquals:
						switch (native_type) {
							case MagentoNativeType.DateTime:
							case MagentoNativeType.Date:
								return "from";
							default:
								return "gteq";
						} 
					default:
						throw new NotSupportedException(op.ToString());
				}
			}

			/// <summary>
			/// Only IS NULL and IS NOT NULL are supported as unary tests.
			/// </summary>
			private static string GetOperator(UnaryOperation op) {
				switch (op) {
					case UnaryOperation.IsNull:
						return "null";
					case UnaryOperation.IsNotNull:
						return "notnull";
					default:
						throw new NotSupportedException(op.ToString());
				}
			}

			private ApiField GetColumn(SqlColumn column) => (ApiField)index.GetTable(column.Name);
			/// <summary>
			/// Plain columns map to "", and complex ones to their first APIPath segment, which is
			/// the projection key used in BuildSelect.
			/// </summary>
			private static string GetMagentoPath(ApiField c) {
				if (!c.IsComplexType)
					return "";
				return c.APIPath[0];
			}
			/// <summary>
			/// Used by BuildSelect to switch the projection to access key fields only.
			/// </summary>
			private static bool IsReallySearchableColumn(ApiField c) => c.ExtendedInfoField;

			/// <summary>
			/// First-level body group key: "" for plain fields, otherwise the first APIPath
			/// segment.
			/// </summary>
			private static string OrderAttributesByName(KeyValuePair<ApiField, SqlNode>  kvp) {
				if (!kvp.Key.IsComplexType)
					return "";
				return kvp.Key.APIPath[0];
			}
			private static string OrderAttributesByName2(IGrouping<string, KeyValuePair<ApiField, SqlNode>> kvp)=> kvp.Key;
			/// <summary>
			/// Second-level group key: the second APIPath segment, or "" when the path has one
			/// segment or the field is plain.
			/// </summary>
			private static string OrderAttributesByName1(KeyValuePair<ApiField, SqlNode>  kvp) {
				if (!kvp.Key.IsComplexType || kvp.Key.APIPath.Length <= 1)
					return "";
				return kvp.Key.APIPath[1];
			}
			/// <summary>
			/// Item order inside a group: constants first (0), arrays (1), string fields (2),
			/// everything else (3).
			/// </summary>
			private static int OrderAttributesByName0(KeyValuePair<ApiField, SqlNode> kvp) {
				if (kvp.Value is SqlConstant)
					return 0;
				if (!string.IsNullOrEmpty(kvp.Key.ArrayObject))
					return 1;
				if (kvp.Key.GetParameterType() == DbType.String)
					return 2;
				return 3;
			}
		}
	}
}
