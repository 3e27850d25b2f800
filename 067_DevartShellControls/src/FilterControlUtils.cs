/*
 * Helpers for search-filtering DevExpress grids. They push find text into a GridView and report
 * filtered and total counts, focus the first visible row, paint cell text with its first regex
 * match highlighted, and build a Like criteria string that ORs over the visible non-boolean
 * columns.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;
using System.Text.RegularExpressions;
using DevExpress.Data.Filtering;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid.Views.Base;
using DevExpress.XtraGrid.Views.Grid;
using Devart.Shell.Common.Utils;

namespace Devart.Shell.Controls
{
	public static class FilterControlUtils
	{
		/// <summary>
		/// Characters that EscapeSearchFilter wraps in square brackets before the text goes into a
		/// Like pattern. The underscore is not in this list.
		/// </summary>
		private static readonly List<char> EscapeChar = new List<char>
		{
			'%',
			'['
		};

		/// <summary>
		/// A mutable static field, so changing it affects every later highlight.
		/// TreeListFilterControl reads it once in its constructor.
		/// </summary>
		public static Color MatchColor = Color.FromArgb(255, 201, 14);

		public static Color MatchBorderColor = Color.FromArgb(255, 201, 14);

		public static void ApplyGridFilter(GridView gridView, ApplyFilterEventArgs e, bool navigateToFirstRow = false)
		{
			gridView.FindFilterText = e.Value;
			// This count is read after the find text is set, so it reflects the new filter.
			// TotalCount is the data source's count when that source is an ICollection, and 0
			// otherwise.
			e.FilteredCount = gridView.DataController.VisibleListSourceRowCount;
			ICollection list = ((BaseView)gridView).DataSource as ICollection;
			e.TotalCount = (list?.Count ?? 0);
            if (navigateToFirstRow)
			{
				FilterControlUtils.NavigateToFirstRow(gridView);
			}
		}

		/// <summary>
		/// Expands all groups so rows inside collapsed groups become visible. It then focuses and
		/// selects the row at visible index 0 and scrolls to the top. The finally block keeps
		/// EndSelection paired with BeginSelection even when a step throws.
		/// </summary>
		public static void NavigateToFirstRow(GridView view)
		{
			((BaseView)view).BeginSelection();
			try
			{
				view.ExpandAllGroups();
				((BaseView)view).ClearSelection();
				((BaseView)view).FocusedRowHandle = ((BaseView)view).GetVisibleRowHandle(0);
				((BaseView)view).SelectRow(((BaseView)view).FocusedRowHandle);
				view.TopRowIndex = 0;
			}
			finally
			{
				((BaseView)view).EndSelection();
			}
		}

		public static bool DrawColorEntrances(string text, string filter, CustomDrawEventArgs e, Rectangle bounds, bool selected, StringFormat format, bool ignoreCase = true, bool wholeWords = false, bool useWildCards = true)
		{
			// Passes an offset of 1.
			return FilterControlUtils.DrawColorEntrances(text, filter, e, bounds, selected, format, 1, ignoreCase, wholeWords, useWildCards);
		}

		public static bool DrawColorEntrances(string text, string filter, CustomDrawEventArgs e, Rectangle bounds, bool selected, StringFormat format, int offset, bool ignoreCase = true, bool wholeWords = false, bool useWildCards = true)
		{
			// Returns false without drawing anything, so the caller must paint the text itself in
			// this case.
			if (string.IsNullOrEmpty(filter) || string.IsNullOrEmpty(text))
			{
				return false;
			}
			if (format == null)
			{
				format = e.Appearance.GetStringFormat();
			}
			// Except yields the distinct characters other than the underscore, so a count of 0
			// means the filter is made only of underscores. Such a filter is replaced by the
			// same-length prefix of the text. For example, filter "___" with text "abcdef" becomes
			// "abc".
			if (filter.Except(new char[]
			{
				'_'
			}).Count<char>() == 0)
			{
				filter = text.Substring(0, Math.Min(text.Length, filter.Length));
			}
			string regexpPattern;
			try
			{
				regexpPattern = MiscUtils.GetRegexpPattern(filter, useWildCards, wholeWords, false);
			}
			catch (ArgumentException)
			{
				// A pattern that cannot be built makes the method return false with nothing drawn.
				return false;
			}
			// Any underscore left in the pattern becomes ".", which matches one arbitrary
			// character.
			regexpPattern = Regex.Replace(regexpPattern, "_", ".");
			RegexOptions options = ignoreCase ? (RegexOptions.IgnoreCase | RegexOptions.Compiled) : RegexOptions.Compiled;
			MatchCollection matchCollection = Regex.Matches(text, regexpPattern, options);
			bool flag = matchCollection.Count > 0;
			if (flag)
			{
				// Only the first match is highlighted. Its value and index are passed to
				// DrawMultiColorString with MatchColor.
				e.Cache.Paint.DrawMultiColorString(e.Cache, bounds, text, matchCollection[0].Value, e.Appearance, e.Appearance.ForeColor, FilterControlUtils.MatchColor, false, matchCollection[0].Index);
				return flag;
			}
			e.Appearance.DrawString(e.Cache, text, bounds, format);
			return flag;
		}

		/// <summary>
		/// Returns an empty string for null or empty text, or when no column qualifies. Otherwise
		/// each visible column with a field name and a non-bool type adds one Like operator on "%"
		/// plus the escaped text plus "%", and the operators are joined with " Or ".
		/// </summary>
		public static string CreateFilterString(string filterText, ColumnView columnView)
		{
			if (string.IsNullOrEmpty(filterText))
			{
				return string.Empty;
			}
			StringBuilder stringBuilder = new StringBuilder();
			const string empty = " Or ";
			foreach (GridColumn field in columnView.Columns)
			{
				if (field.Visible && !string.IsNullOrEmpty(field.FieldName) && field.ColumnType != typeof(bool) && field.ColumnType != typeof(bool?))
				{
					if (stringBuilder.Length > 0)
					{
						stringBuilder.Append(empty);
					}
					BinaryOperator binaryOperator = new BinaryOperator(field.FieldName, "%" + FilterControlUtils.EscapeSearchFilter(filterText) + "%", BinaryOperatorType.Like);
					stringBuilder.Append(binaryOperator.ToString());
				}
			}
			return stringBuilder.ToString();
		}

		/// <summary>
		/// Must not receive null, because IndexOfAny is called on the argument. Text without % or [
		/// is returned as it is. Otherwise "10%" becomes "10[%]" and "a[b" becomes "a[[]b".
		/// </summary>
		public static string EscapeSearchFilter(string searchFilter)
		{
			if (searchFilter.IndexOfAny(FilterControlUtils.EscapeChar.ToArray<char>()) < 0)
			{
				return searchFilter;
			}
			StringBuilder stringBuilder = new StringBuilder();
			using (StringReader stringReader = new StringReader(searchFilter))
			{
				while (true)
				{
					// Read returns -1 once the reader is exhausted.
					int num = stringReader.Read();
					if (num == -1)
					{
						break;
					}
					char c = (char)num;
					if (FilterControlUtils.EscapeChar.Contains(c))
					{
						stringBuilder.Append('[');
						stringBuilder.Append(c);
						stringBuilder.Append(']');
					}
					else
					{
						stringBuilder.Append(c);
					}
				}
			}
			return stringBuilder.ToString();
		}
	}
}
