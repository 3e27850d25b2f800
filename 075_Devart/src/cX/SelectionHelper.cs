/*
 * Answers selection questions about a compare unit's editor: whether all text is selected, whether
 * the selection spans more than one line, and which whole lines it covers. A selection that ends
 * at column 0 is treated as not including its final line. All three methods throw on a null unit.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using Devart.Shell;
using Devart.Shell.TextCompare;
using System.Runtime.CompilerServices;

namespace cX
{
	/// <summary>
	/// Some utility methods.
	/// </summary>
	internal static class SelectionHelper
	{
		/// <summary>
		/// For internal use only.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static bool IsAllTextSelected(CompareUnit unit)
		{
			if (unit == null)
				throw new ArgumentNullException("unit");
			ITextEditor editor = unit.Editor;
			return editor.SelectedText.Length == editor.TextLength;
		}

		/// <summary>
		/// For internal use only.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static bool HasMultiLineSelection(CompareUnit unit)
		{
			if (unit == null)
				throw new ArgumentNullException("unit");
			if (ReferenceEquals(unit.Editor, null))
				return false;
			ITextEditor editor = unit.Editor;
			var sel = editor.Selection;
			// Example: top 3, bottom 4 and right 0 need a height of 2, so 3 + 2 > 4 and the
			// selection does not count as multi-line.
			int minHeightDelta = 1;
			if (sel.Right == 0)
				minHeightDelta++;
			return !sel.IsEmpty && !(sel.Top + minHeightDelta > sel.Bottom);
		}

		/// <summary>
		/// For internal use only.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static void GetSelectedLines(CompareUnit unit, out int top, out int bottom)
		{
			if (unit == null)
				throw new ArgumentNullException("unit");
			top = -1;
			bottom = -1;
			ITextEditor editor = unit.Editor;
			var sel = editor.Selection;
			// An empty selection leaves both outputs at -1.
			if (!sel.IsEmpty)
			{
				top = sel.Top;
				bottom = sel.Bottom;
				if (sel.Right == 0)
				{
					// The bottom line is dropped unless it is the last line and is empty, in which
					// case it stays counted as selected.
					if (bottom != editor.LinesCount - 1 || editor.GetLineLength(bottom) != 0)
						bottom--;
				}
			}
		}
	}
}
