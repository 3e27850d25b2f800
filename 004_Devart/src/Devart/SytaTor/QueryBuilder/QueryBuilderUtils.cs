/*
 * Holds static helpers: one formats a select-all text for a table, the other walks an expression
 * tree looking for identifiers.
 */
using System.Globalization;
using Devart.SytaTor;
using Devart.SytaTor.LanguageService.StatementExpressions;

namespace Devart.SytaTor.QueryBuilder
{
	using ExpressionType = Devart.SytaTor.LanguageService.StatementExpressions.ExpressionType;
	public class QueryBuilderUtils
	{
		/// <summary>
		/// Inserts tableName into the QueryBuilderSR.SelectAllRows format string using the current
		/// culture.
		/// </summary>
		public static string GetJoinCmdText(string tableName)
		{
			return string.Format(CultureInfo.CurrentCulture, QueryBuilderSR.SelectAllRows, tableName);
		}

		/// <summary>
		/// Returns true for any node that is neither an identifier nor a collection, and for an
		/// empty collection.
		/// </summary>
		internal static bool ContainsNoIdentifiers(Expression expression)
		{
			bool result = true;
			if (expression.ExpressionType == ExpressionType.Identifier)
			{
				result = false;
			}
			else
			{
				IExpressionCollection collection = (expression as IExpressionCollection);
				if (collection != null)
				{
					foreach (Expression item in collection)
					{
						// Recurses into each child; for children [literal, identifier] the first
						// keeps true, the second sets false and the loop stops early.
						result &= QueryBuilderUtils.ContainsNoIdentifiers(item);
						if (!result)
						{
							break;
						}
					}
				}
			}
			return result;
		}
	}
}
