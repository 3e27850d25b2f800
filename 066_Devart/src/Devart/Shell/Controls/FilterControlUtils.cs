/*
 * Helpers that connect find text to DevExpress grid views. They apply the text as the grid's find
 * filter and report filtered and total counts, and they focus the first visible row. They paint a
 * cell with the first regex match of the filter highlighted, and they build a criteria string that
 * ORs a Like condition over each visible non-Boolean column. DrawColorEntrances builds its regex
 * through MiscUtils.GetRegexpPattern and treats underscores as single-character wildcards.
 * CreateFilterString passes the text through EscapeSearchFilter so % and [ match literally.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Text;
using System.Drawing;
using System.Windows.Forms;

using DevExpress.Data.Filtering;
using DevExpress.Utils.Drawing;
using DevExpress.Utils.Paint;
using DevExpress.XtraEditors;
using DevExpress.XtraGrid.Views.Base;
using DevExpress.XtraGrid.Views.Grid;

using Devart.Shell.Common.Utils;

namespace Devart.Shell.Controls {
	public static class FilterControlUtils {
		public static void ApplyGridFilter(GridView gridView, ApplyFilterEventArgs e, bool navigateToFirstRow = false) {
			gridView.FindFilterText = e.Value;
			// The filtered count is the number of rows visible after the find filter. The total is
			// the data source's Count only when it is an ICollection, and 0 otherwise.
			e.FilteredCount = gridView.DataController.VisibleListSourceRowCount;
			System.Collections.ICollection collection = gridView.DataSource as System.Collections.ICollection;
			e.TotalCount = (collection != null) ? collection.Count : 0;
			if (navigateToFirstRow)
				NavigateToFirstRow(gridView);
		}

		public static void NavigateToFirstRow(GridView view) {
			// Selection changes are batched between BeginSelection and EndSelection, and the
			// finally keeps the two calls paired even if a step throws.
			view.BeginSelection();
			try {
				// Groups are expanded so that rows inside collapsed groups become visible before
				// the first visible row is taken.
				view.ExpandAllGroups();
				view.ClearSelection();
				// Row handle of visible index 0 is chosen, so the focused row is the first
				// visible one.
				view.FocusedRowHandle = view.GetVisibleRowHandle(0);
				view.SelectRow(view.FocusedRowHandle);
				view.TopRowIndex = 0;
			} finally {
				view.EndSelection();
			}
		}
		
		public static bool DrawColorEntrances(string text, string filter, CustomDrawEventArgs e, Rectangle bounds, 
			bool selected, StringFormat format,	bool ignoreCase = true, bool wholeWords = false, bool useWildCards = true) {
		    // This overload forwards an offset of 1 to the full overload.
		    return DrawColorEntrances(text, filter, e, bounds, selected, format, 1, ignoreCase, wholeWords, useWildCards);
		}

		public static bool DrawColorEntrances(string text, string filter, CustomDrawEventArgs e, Rectangle bounds, 
			bool selected, StringFormat format, int offset,	bool ignoreCase = true, bool wholeWords = false, bool useWildCards = true) {
			if (string.IsNullOrEmpty(filter) || string.IsNullOrEmpty(text))
				return false;
			if (format == null)
				format = e.Appearance.GetStringFormat();

			// A filter made only of underscores is replaced by the same number of leading text
			// characters. For example, "___" against "Table" becomes "Tab", so that prefix is
			// highlighted.
			if (filter.Except("_").Count() == 0) // if only underscores
				filter = text.Substring(0, Math.Min(text.Length, filter.Length));

			string pattern;
			// An ArgumentException while building the pattern ends the call with false, without
			// painting.
			try {
				pattern = MiscUtils.GetRegexpPattern(filter, useWildCards, wholeWords, false);
			}
			catch (ArgumentException) {
				return false;
			}
            
            // Every underscore in the pattern becomes the regex dot, so _ acts as a
            // single-character wildcard: "a_c" matches "abc".
            pattern = System.Text.RegularExpressions.Regex.Replace(pattern, "_", ".");
            
			// Matching is culture-invariant in both cases; ignoreCase only adds IgnoreCase.
			RegexOptions options = ignoreCase ? RegexOptions.CultureInvariant | RegexOptions.IgnoreCase : RegexOptions.CultureInvariant;
			MatchCollection matches = Regex.Matches(text, pattern, options);
			bool drawed = matches.Count > 0;
			if (drawed) {
				// Only the first match is highlighted, with the matched text's length.
				e.Cache.Paint.DrawMultiColorString(e.Cache, bounds, text, matches[0].Value, e.Appearance,	
					e.Appearance.ForeColor, MatchColor, false, matches[0].Index);
			} else {
				// Without a match, the text is drawn plainly using format. When the caller passes
				// null, format falls back to the appearance's string format.
				e.Appearance.DrawString(e.Cache, text, bounds, format);
			}
			return drawed;
		}
		
		/// <summary>
		/// This is the highlight colour for matched text. It is public static and writable, so a
		/// change affects every later highlight.
		/// </summary>
		public static Color MatchColor = Color.FromArgb(255, 201, 14);
		public static Color MatchBorderColor = Color.FromArgb(255, 201, 14);

		/// <summary>
		/// Empty text gives an empty string. Otherwise the method joins one Like condition per
		/// eligible column with " Or ", so a row passes if any column contains the text. For
		/// example, "ab" over columns Name and Id gives two Like conditions with pattern %ab%,
		/// joined by Or.
		/// </summary>
		public static string CreateFilterString(string filterText, ColumnView columnView) {
			if (string.IsNullOrEmpty(filterText))
				return string.Empty;
			StringBuilder filterBuilder = new StringBuilder();
			string concatOperator = " Or ";
			foreach (DevExpress.XtraGrid.Columns.GridColumn column in columnView.Columns) {
				// Hidden columns, columns without a FieldName, and Boolean or nullable Boolean
				// columns are skipped. If every column is skipped, the result is empty.
				if (!column.Visible ||
					string.IsNullOrEmpty(column.FieldName) ||
					column.ColumnType == typeof(Boolean) ||
					column.ColumnType == typeof(Boolean?))
					continue;
				
				// The separator goes before every condition except the first.
				if (filterBuilder.Length > 0)
					filterBuilder.Append(concatOperator);
				BinaryOperator oper = new BinaryOperator(column.FieldName, "%" + EscapeSearchFilter(filterText) + "%", BinaryOperatorType.Like);
				filterBuilder.Append(oper.ToString());
			}
			return filterBuilder.ToString();
		}

		///<summary>
		/// Escapes characters in filter which are SQL wildcard characters but not
		/// supported in DataView.RowFilter expression
		///</summary>
		///<returns>Unescaped searchFilter if it doesn't contain wildcard characters; otherwise, searchFilter with escaped characters</returns>
		public static string EscapeSearchFilter(string searchFilter) {
			string forbiddenCharactes = "%[";
			// Text without % or [ is returned unchanged.
			if (searchFilter.IndexOfAny(forbiddenCharactes.ToArray()) < 0)
				return searchFilter;
			StringBuilder sb = new StringBuilder();
			System.IO.StringReader reader = new System.IO.StringReader(searchFilter);
			while (true) {
				int symbol = reader.Read();
				if (symbol == -1)
					break;
				char symbolChar = (char)symbol;
				// Each % or [ is wrapped in brackets, so "50%[x]" becomes "50[%][[]x]".
				if (forbiddenCharactes.Contains(symbolChar)) {
					sb.Append('[');
					sb.Append(symbolChar);
					sb.Append(']');
				} else
					sb.Append(symbolChar);
			}
			return sb.ToString();
		}
	}
}
