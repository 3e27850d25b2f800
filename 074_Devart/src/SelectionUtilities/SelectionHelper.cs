using System;
using System.Drawing;
using Devart.Shell;
using System.Windows.Forms;
using Devart.Shell.TextCompare;

namespace SelectionUtilities
{
	static class SelectionHelper
	{
		/// <summary>
		/// Determines whether the whole text of the editor is selected.
		/// </summary>
		/// <param name="unit">Diff unit to check.</param>
		public static bool IsWholeTextSelected(CompareUnit unit)
		{
			if (unit == null)
				throw new ArgumentNullException("unit");

			// Compares lengths only, so an empty editor with nothing selected counts as fully
			// selected.
			return unit.Editor.SelectedText.Length == unit.Editor.TextLength;
		}

		/// <summary>
		/// Returns true, if the selection spans a block of lines.
		/// </summary>
		public static bool HasActiveSelection(CompareUnit unit)
		{
			if (unit == null)
				throw new ArgumentNullException("unit");

			if (unit.Editor == null)
				return false;

			Rectangle selection = unit.Editor.Selection;

			// Selection rectangles are treated as line-based. At least two lines must separate Top
			// and Bottom, or three when Right is 0, because then the bottom line holds no selected
			// characters.
			const int bottomShift = 2;

			int correction = bottomShift;
			if (selection.Right == 0)
				correction++;

			return (!(selection.IsEmpty || (selection.Top + correction > selection.Bottom)));
		}

		/// <summary>
		/// Gets selected lines for current unit
		/// </summary>
		public static void GetSelectedLineRange(CompareUnit unit, out int topLine, out int bottomLine)
		{
			if (unit == null)
				throw new ArgumentNullException("unit");

			topLine = -1;
			bottomLine = -1;
			Rectangle selection = unit.Editor.Selection;
			if (!selection.IsEmpty)
			{
				topLine = selection.Top;
				bottomLine = selection.Bottom;

				// A selection ending at column 0 does not include its bottom line. The exception
				// is the final empty line of the document, which is kept so that it can be
				// selected.
				if (selection.Right == 0)
				{
					if (bottomLine != unit.Editor.LinesCount - 1 || unit.Editor.GetLineLength(bottomLine) != 0)
						bottomLine--;
				}
			}
		}
	}
}
