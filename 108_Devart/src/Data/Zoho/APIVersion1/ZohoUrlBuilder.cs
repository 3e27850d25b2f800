/*
 * Builds the Zoho CRM JSON API request URL for a single-table select. A filter on the table's
 * primary column becomes a getRecordById call, any other filter becomes a getSearchRecords call
 * whose searchCondition comes from the recursive AppendCondition, and no filter gives getRecords
 * with optional sorting. The selected columns become a selectColumns argument, which is widened to
 * All in several cases. Parameters are written as {n} placeholders, with n taken from the
 * formatter's GetColumnIndex, so the caller can fill them later with string.Format; constants go
 * through the same formatter.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Text;
using Devart.Data;
using Devart.Data.Expressions;
using Newtonsoft.Json.Linq;

namespace Devart.Data.Zoho.APIVersion1
{
	internal static class ZohoUrlBuilder
	{
		internal static string BuildRequestUrl(string baseUrl, ISchemaProvider table, SqlSelect select, SqlLiteralFormatter formatter)
		{
			string name;
			// Product-detail tables map to their parent module's getRecords with no filter,
			// columns or sort, and Users gets an empty URL; a null table name skips these checks.
			if ((name = table.Name) != null)
			{
				if (name == "InvoiceProductDetails")
				{
					return baseUrl + "/crm/private/json/Invoices/getRecords?scope=crmapi";
				}
				if (name == "PurchaseOrderProductDetails")
				{
					return baseUrl + "/crm/private/json/PurchaseOrders/getRecords?scope=crmapi";
				}
				if (name == "QuoteProductDetails")
				{
					return baseUrl + "/crm/private/json/Quotes/getRecords?scope=crmapi";
				}
				if (name == "SalesOrderProductDetails")
				{
					return baseUrl + "/crm/private/json/SalesOrders/getRecords?scope=crmapi";
				}
				if (name == "Users")
				{
					return "";
				}
			}
			// Any other table must be a ModuleInfo or this cast throws.
			string moduleName = ((ModuleInfo)table).ModuleName;
			string result = null;
			string searchCondition = null;
			string recordId = null;
			if (select.Where != null)
			{
				// The filter must be a single binary node; a top-level AND or OR goes to the
				// search branch, because its left side is not a column.
				SqlBinary sqlBinary = (SqlBinary)select.Where;
				if (sqlBinary.Left.Type == SqlNodeType.Column && table.GetTable(((SqlColumn)sqlBinary.Left).Name).Primary)
				{
					if (sqlBinary.Right.Type == SqlNodeType.Parameter)
					{
						string parameterName = ((SqlParameter)sqlBinary.Right).Name;
						// For example, a parameter at position 2 gives id={2}.
						recordId = "{" + formatter.GetColumnIndex(parameterName) + "}";
					}
					else
					{
						recordId = ZohoUrlBuilder.FormatConstant(formatter, (SqlConstant)sqlBinary.Right, (ColumnDefinition)table.GetTable(((SqlColumn)sqlBinary.Left).Name));
					}
				}
				else
				{
					string ignored;
					searchCondition = ZohoUrlBuilder.BuildSearchCondition(table, select.Where, formatter, out ignored);
				}
			}
			string selectColumns = "";
			// A Product Details column anywhere in the list forces all columns.
			if (select.Columns.Exists(new Predicate<SqlColumn>(ZohoUrlBuilder.IsProductDetailsColumn)))
			{
				selectColumns = "&selectColumns=All";
			}
			else
			{
				List<ColumnDefinition> selectedFields = new List<ColumnDefinition>();
				string columnNames = "";
				// Duplicate fields are listed once, and a Territories or Territory field ends the
				// loop with All. For a non-key id field the matching name column is added too, so
				// selecting ACCOUNTID and then Phone on Contacts gives ACCOUNTID,Account
				// Name,Phone.
				for (int i = 0; i < select.Columns.Count; i++)
				{
					ColumnDefinition field = (ColumnDefinition)table.GetTable(select.Columns[i].Name);
					if (!selectedFields.Contains(field))
					{
						selectedFields.Add(field);
						if (field.Name == "Territories" || field.Name == "Territory")
						{
							columnNames = "All";
							break;
						}
						if (!string.IsNullOrEmpty(columnNames))
						{
							columnNames = columnNames + "," + field.Name;
						}
						else
						{
							columnNames += field.Name;
						}
						if (!field.IsPrimaryKey)
						{
							if (field.Name.Equals("ACCOUNTID", StringComparison.InvariantCultureIgnoreCase))
							{
								columnNames += ",Account Name";
							}
							if (field.Name.Equals("CONTACTID", StringComparison.InvariantCultureIgnoreCase))
							{
								columnNames += ",Contact Name";
							}
							if (field.Name.Equals("CAMPAIGNID", StringComparison.InvariantCultureIgnoreCase))
							{
								columnNames += ",Campaign Name";
							}
							if (field.Name.Equals("PRODUCTID", StringComparison.InvariantCultureIgnoreCase))
							{
								columnNames += ",Product Name";
							}
							if (field.Name.Equals("VENDORID", StringComparison.InvariantCultureIgnoreCase))
							{
								columnNames += ",Vendor Name";
							}
							if (field.Name.Equals("PARENTACCOUNTID", StringComparison.InvariantCultureIgnoreCase))
							{
								columnNames += ",Parent Account";
							}
							if (field.Name.Equals("QUOTEID", StringComparison.InvariantCultureIgnoreCase))
							{
								columnNames += ",Quote Name";
							}
							if (table.Name == "Contacts" && field.Name.Equals("SMOWNERID", StringComparison.InvariantCultureIgnoreCase))
							{
								columnNames += ",Contact Owner";
							}
							if (table.Name == "Tasks" && field.Name.Equals("SMOWNERID", StringComparison.InvariantCultureIgnoreCase))
							{
								columnNames += ",Task Owner";
							}
							if (table.Name == "Calls" || table.Name == "Tasks" || table.Name == "Events")
							{
								if (field.Name.Equals("RELATEDTOID", StringComparison.InvariantCultureIgnoreCase))
								{
									columnNames += ",What Id";
								}
							}
							if (table.Name == "Calls" || table.Name == "Tasks" || table.Name == "Events")
							{
								if (field.Name.Equals("CONTACTID", StringComparison.InvariantCultureIgnoreCase))
								{
									columnNames += ",Who Id";
								}
							}
						}
					}
				}
				// A named list is sent only when some fields are left out; selecting every field,
				// or reaching All, sends selectColumns=All. The list is escaped and wrapped as
				// Module(list).
				if (!string.IsNullOrEmpty(columnNames) && table.Fields.Count != selectedFields.Count && columnNames != "All")
				{
					selectColumns = string.Format("&selectColumns={0}({1})", DataUtilities.EscapeDataStringChunked(moduleName), DataUtilities.EscapeDataStringChunked(columnNames));
				}
				else
				{
					selectColumns = "&selectColumns=All";
				}
			}
			string sortColumn = null;
			string sortOrder = null;
			if (select.OrderBy != null)
			{
				// Only the first ORDER BY item is used, its argument must be a column, and only
				// the getRecords branch adds it to the URL.
				OrderItem orderItem = select.OrderBy[0];
				sortColumn = ((SqlColumn)orderItem.Argument).Name;
				sortOrder = (orderItem.Ascending ? "asc" : "desc");
			}
			// A record id takes precedence over a search condition, and the search condition is
			// inserted as built.
			if (!string.IsNullOrEmpty(recordId))
			{
				result = string.Format("{0}/crm/private/json/{1}/getRecordById?scope=crmapi&id={2}", baseUrl, DataUtilities.EscapeDataStringChunked(moduleName), recordId) + selectColumns;
			}
			else if (string.IsNullOrEmpty(searchCondition))
			{
				result = string.Format("{0}/crm/private/json/{1}/getRecords?scope=crmapi", baseUrl, DataUtilities.EscapeDataStringChunked(moduleName)) + selectColumns;
				if (!string.IsNullOrEmpty(sortColumn))
				{
					result = result + "&sortColumnString=" + DataUtilities.EscapeDataStringChunked(sortColumn);
				}
				if (!string.IsNullOrEmpty(sortOrder))
				{
					result = result + "&sortOrderString=" + sortOrder;
				}
			}
			else
			{
				result = string.Format("{0}/crm/private/json/{1}/getSearchRecords?scope=crmapi&searchCondition={2}", baseUrl, DataUtilities.EscapeDataStringChunked(moduleName), searchCondition) + selectColumns;
			}
			return result;
		}

		/// <summary>
		/// AppendCondition always sets extra to null, and the caller here discards it.
		/// </summary>
		private static string BuildSearchCondition(ISchemaProvider table, SqlNode condition, SqlLiteralFormatter formatter, out string extra)
		{
			StringBuilder stringBuilder = new StringBuilder();
			ZohoUrlBuilder.AppendCondition(table, (SqlBinary)condition, formatter, stringBuilder, out extra);
			return stringBuilder.ToString();
		}

		/// <summary>
		/// A node whose left side is binary is treated as AND or OR: it is wrapped in parentheses,
		/// and any operation other than Or is written as AND. A comparison writes (field|op|value)
		/// using the field definition's name, so a = 1 AND b &gt; 2 gives ((a|=|1)AND(b|&gt;|2)). A
		/// node whose left side is neither binary nor a column adds nothing.
		/// </summary>
		private static void AppendCondition(ISchemaProvider table, SqlBinary condition, SqlLiteralFormatter formatter, StringBuilder builder, out string extra)
		{
			extra = null;
			if (condition.Left.Type == SqlNodeType.Binary)
			{
				builder.Append("(");
				ZohoUrlBuilder.AppendCondition(table, (SqlBinary)condition.Left, formatter, builder, out extra);
				builder.Append((condition.Operation == BinaryOperation.Or) ? "OR" : "AND");
				ZohoUrlBuilder.AppendCondition(table, (SqlBinary)condition.Right, formatter, builder, out extra);
				builder.Append(")");
				return;
			}
			if (condition.Left.Type == SqlNodeType.Column)
			{
				SqlColumn sqlColumn = (SqlColumn)condition.Left;
				ColumnDefinition field = (ColumnDefinition)table.GetTable(sqlColumn.Name);
				string text = "";
				if (condition.Right.Type == SqlNodeType.Parameter)
				{
					string parameterName = ((SqlParameter)condition.Right).Name;
					text = "{" + formatter.GetColumnIndex(parameterName) + "}";
				}
				else
				{
					text = ZohoUrlBuilder.FormatConstant(formatter, (SqlConstant)condition.Right, field);
				}
				builder.Append(string.Format("({0}|{1}|{2})", field.Name, ZohoUrlBuilder.GetOperator(condition.Operation), text));
			}
		}

		/// <summary>
		/// Only the six comparisons map; any other operation throws InvalidOperationException.
		/// </summary>
		private static string GetOperator(BinaryOperation operation)
		{
			switch (operation)
			{
			case BinaryOperation.Equals:
				return "=";
			case BinaryOperation.NotEquals:
				return "<>";
			case BinaryOperation.LessThan:
				return "<";
			case BinaryOperation.LessThanOrEquals:
				return "<=";
			case BinaryOperation.GreaterThan:
				return ">";
			case BinaryOperation.GreaterThanOrEquals:
				return ">=";
			default:
				throw new InvalidOperationException(string.Format("Unsupported BinaryOperation operator '{0}'.", operation));
			}
		}

		/// <summary>
		/// DateTime and Time constants both use the DbType.DateTime format and Date constants the
		/// Date format, whatever the column's type; other constants use the column's DbType. Null
		/// or empty output becomes two single quotes, so the value slot is never empty.
		/// </summary>
		private static string FormatConstant(SqlLiteralFormatter formatter, SqlConstant constant, ColumnDefinition field)
		{
			if (constant.ValueType == SqlDataType.DateTime || constant.ValueType == SqlDataType.Time)
			{
				return formatter.FormatLiteral(DbType.DateTime, (DateTime)constant.Value);
			}
			if (constant.ValueType == SqlDataType.Date)
			{
				return formatter.FormatLiteral(DbType.Date, (DateTime)constant.Value);
			}
			string text = formatter.FormatLiteral(field.DbType, constant.Value);
			if (string.IsNullOrEmpty(text))
			{
				return "''";
			}
			return text;
		}

		/// <summary>
		/// Skips null entries and joins only the filled prefix, so A, null, B with a comma gives
		/// A,B.
		/// </summary>
		private static string JoinNames(string separator, ColumnInfoCollection columns)
		{
			string[] array = new string[columns.Count];
			int num = 0;
			foreach (ColumnInfo column in columns)
			{
				if (column != null)
				{
					array[num++] = column.Name;
				}
			}
			return string.Join(separator, array, 0, num);
		}

		/// <summary>
		/// The match is case-insensitive, so product details also counts.
		/// </summary>
		private static bool IsProductDetailsColumn(SqlColumn column)
		{
			return string.Equals(column.Name, "Product Details", StringComparison.InvariantCultureIgnoreCase);
		}
	}
}
