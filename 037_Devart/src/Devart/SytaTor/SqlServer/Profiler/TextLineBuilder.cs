/*
 * Splits a string into display lines that fit a pixel width, using a width supplied by the caller
 * for each character. A word is kept whole when it fits. A word wider than a whole line is cut at
 * the last character that fits. A newline ends a line. Each line records its start index, length
 * and pixel width. Blanks are trimmed at each break, and building stops once the height limit is
 * reached.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using DevExpress.Utils.Text;

namespace Devart.SytaTor.SqlServer.Profiler
{
	internal class TextLineBuilder
	{
		private int fontHeight;
		private string text;
		private Rectangle bounds;
		private List<TextLine> lines;
		private List<UnicodeCategory> wordDelimiters;

		public TextLineBuilder(int fontHeight, Rectangle drawBounds)
		{
			this.fontHeight = fontHeight;
			// The drawing rectangle is shrunk by the text offsets on every side, so the width and
			// height limits apply to the inner area.
			bounds = Offset(drawBounds);
			wordDelimiters = new List<UnicodeCategory>();
			wordDelimiters.Add(UnicodeCategory.SpaceSeparator);
			wordDelimiters.Add(UnicodeCategory.LineSeparator);
			wordDelimiters.Add(UnicodeCategory.Control);
			wordDelimiters.Add(UnicodeCategory.ParagraphSeparator);
			wordDelimiters.Sort();
		}

		public IEnumerable<TextLine> CreateLines(string text, int[] charactersWidth)
		{
			this.text = text;
			lines = new List<TextLine>();
			int width = 0;
			int position = 0;
			int lineStart = 0;
			while (position < text.Length && CanAddLine())
			{
				int wordLength = GetWordLength(position);
				width = GetTextWidth(charactersWidth, lineStart, position + wordLength);
				// Worked example: width 50, every character 10 wide, text "ab cdef". "ab" and " "
				// fit, reaching width 30. Adding "cdef" gives 70, so line (0, 2, 30) is emitted
				// with the trailing space trimmed, and "cdef" later becomes line (3, 4, 40).
				if (width > bounds.Width)
				{
					if (position - lineStart > 0)
					{
						AddLine(ref position, ref lineStart, GetTextWidth(charactersWidth, lineStart, position));
					}
					else
					{
						// The line holds only this oversized word, so it is split. Characters are
						// added until one more would overflow, and at least one character is kept
						// even if it alone is too wide.
						width = charactersWidth[position];
						for (int i = 1; i < wordLength; i++)
						{
							position++;
							width += charactersWidth[position];
							if (width > bounds.Width)
							{
								width -= charactersWidth[position];
								position--;
								break;
							}
						}
						position++;
						AddLine(ref position, ref lineStart, width);
					}
				}
				else if (text[position] == '\n')
				{
					// A newline that still fits forces a line break at this character. The width
					// passed in includes the newline's own width.
					AddLine(ref position, ref lineStart, width);
				}
				else
				{
					position += wordLength;
				}
			}

			// Text already consumed but not yet emitted becomes the final line.
			if (position - lineStart > 0)
			{
				AddLine(ref position, ref lineStart, GetTextWidth(charactersWidth, lineStart, position));
			}
			return lines;
		}

		/// <summary>
		/// Returns 1 for a whitespace character. Otherwise it returns the count of characters up to
		/// the next space, line or paragraph separator or control character. BinarySearch needs the
		/// delimiter list to stay sorted, which the constructor does.
		/// </summary>
		public int GetWordLength(int startIndex)
		{
			if (char.IsWhiteSpace(text[startIndex]))
			{
				return 1;
			}

			int index = startIndex + 1;
			while (index < text.Length && wordDelimiters.BinarySearch(CharUnicodeInfo.GetUnicodeCategory(text[index])) < 0)
			{
				index++;
			}
			return index - startIndex;
		}

		/// <summary>
		/// Sums the widths over the half-open range from startIndex up to, but not including,
		/// endIndex.
		/// </summary>
		private int GetTextWidth(int[] charactersWidth, int startIndex, int endIndex)
		{
			int width = 0;
			for (int i = startIndex; i < endIndex; i++)
			{
				width += charactersWidth[i];
			}
			return width;
		}

		private bool CanRemoveCharacter(int pos)
		{
			return char.IsWhiteSpace(text[pos]) && !FontCache.IsReturn(text[pos]);
		}

		/// <summary>
		/// Compares only the height of the lines already built, not the next one, with the
		/// available height.
		/// </summary>
		private bool CanAddLine()
		{
			return lines.Count * fontHeight <= bounds.Height;
		}

		/// <summary>
		/// Trims trailing blanks from the line, skips leading blanks of the next line, and steps
		/// over one return character. It then records the line and moves the line start. txtWidth
		/// is stored as given and is not recomputed after trimming.
		/// </summary>
		private void AddLine(ref int txtPos, ref int linePos, int txtWidth)
		{
			int length = txtPos - linePos;
			if (length > 0)
			{
				while (length > 0 && CanRemoveCharacter(linePos + length - 1))
				{
					length--;
				}

				while (txtPos < text.Length && CanRemoveCharacter(txtPos))
				{
					txtPos++;
				}
			}

			if (txtPos < text.Length && FontCache.IsReturn(text[txtPos]))
			{
				txtPos++;
			}

			lines.Add(new TextLine(linePos, length, txtWidth));
			linePos = txtPos;
		}

		private Rectangle Offset(Rectangle bounds)
		{
			bounds.X += TextUtils.LeftOffset;
			bounds.Y += TextUtils.TopOffset;
			bounds.Width -= TextUtils.RightOffset + TextUtils.LeftOffset;
			bounds.Height -= TextUtils.BottomOffset + TextUtils.TopOffset;
			return bounds;
		}
	}
}
