/*
 * Acts as an empty table source: every text member, including GetSourceText for any generator,
 * returns an empty string, and the type and synonym flag return their default values.
 */
using System.Collections;
using Devart.SytaTor;
using Devart.SytaTor.LanguageService;
using Devart.SytaTor.LanguageService.StatementExpressions;
using Devart.SytaTor.QueryBuilder;

namespace App.TableSources
{
	class EmptyTableSourceInfo : ITableSourceInfo
	{
		public string Hint => string.Empty;
		public TableSourceType Type => default(TableSourceType);
		public bool IsSynonym => default(bool);
		public string ObjectName => string.Empty;
		public string AliasName => string.Empty;
		public string Identifier => string.Empty;

		public string GetSourceText(SqlGenerator e)
		{
			return string.Empty;
		}

		public string DisplayText => string.Empty;
		/// <summary>
		/// Columns, Constraints and Source are null rather than empty collections, so callers must
		/// check for null before enumerating them.
		/// </summary>
		public ICollection Columns => default(ICollection);
		public IDbObjectCollection Constraints => default(IDbObjectCollection);
		public object Source => default(object);

		/// <summary>
		/// Returns the empty DisplayText, so formatting this object yields an empty string instead
		/// of the type name.
		/// </summary>
		public override string ToString()
		{
			return DisplayText;
		}
	}
}
