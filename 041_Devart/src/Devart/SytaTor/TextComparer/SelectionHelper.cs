/*
 * Reads a compare unit's editor selection as whole lines, where a selection ending at column 0 of
 * a line does not count that line.
 */
using System;
using Devart.Shell;

namespace Devart.SytaTor.TextComparer
{
	internal static class SelectionHelper
	{
		public static bool IsAllSelected(CompareUnit unit)
		{
			if (unit == null)
			{
				throw new ArgumentNullException("unit");
			}

			return unit.Editor.SelectedText.Length == unit.Editor.TextLength;
		}

        public static bool IsMultiLineSelection(CompareUnit unit)
        {
            if (unit == null)
            {
                throw new ArgumentNullException("unit");
            }

            ITextEditor editor = unit.Editor;
            if (editor == null)
            {
                return false;
            }

            TextSpan selection = editor.Selection;
            int minLines = 1;
            // Example: Top 2, Bottom 3 and Right 0 is not multi-line, while Right 5 is.
            if (selection.Right == 0)
            {
                minLines++;
            }

            return !selection.IsEmpty && selection.Top + minLines <= selection.Bottom;
        }

		public static void GetSelectedLines(CompareUnit unit, out int startLine, out int endLine)
		{
			if (unit == null)
			{
				throw new ArgumentNullException("unit");
			}

			startLine = -1;
			endLine = -1;
			TextSpan selection = unit.Editor.Selection;
			if (!selection.IsEmpty)
			{
				startLine = selection.Top;
				endLine = selection.Bottom;
				if (selection.Right == 0 && (endLine != unit.Editor.LinesCount - 1 || unit.Editor.GetLineLength(endLine) != 0))
				{
					endLine--;
				}
			}
		}
	}
}
