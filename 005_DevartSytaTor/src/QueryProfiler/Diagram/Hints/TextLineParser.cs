/*
 * Splits a string into display lines using per-character pixel widths. Parse walks the text word
 * by word and breaks before any word that would overflow the width. It splits a single over-wide
 * word at the last character that fits and ends a line at each newline. onNextLine trims
 * whitespace around each break and records a TextLineInfo holding start, length and width. Parsing
 * stops once the recorded lines exceed the bounds height.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using DevExpress.Utils.Drawing;
using DevExpress.Utils.Text;
using DevExpress.Utils.ViewInfo;

namespace Devart.SytaTor.QueryProfiler.Diagram.Hints
{
  /// <summary>
  /// One display line: its start index and character count in the source text, plus its width in
  /// pixels.
  /// </summary>
  internal struct TextLineInfo
  {
    private readonly int startIndex;
    private readonly int length;
    private readonly int substringSize;

    public TextLineInfo(int startIndex, int length, int substringSize)
    {
      this.startIndex = startIndex;
      this.length = length;
      this.substringSize = substringSize;
    }

    public readonly int StartIndex => startIndex;
    public readonly int Length => length;
    public readonly int SubstringSize => substringSize;
  }

  internal class TextLineParser
  {
    private readonly int lineHeight;
    private string text;
    private Rectangle bounds;
    private readonly List<UnicodeCategory> separators;
    private List<TextLineInfo> lines;

    public TextLineParser(int lineHeight, Rectangle bounds)
    {
      this.lineHeight = lineHeight;
      this.bounds = GetTextAvailableBounds(bounds);
      // Sorted because GetWordLength looks categories up with BinarySearch, which needs sorted
      // input.
      separators = new List<UnicodeCategory>() { UnicodeCategory.SpaceSeparator, UnicodeCategory.LineSeparator, UnicodeCategory.Control, UnicodeCategory.ParagraphSeparator };
      separators.Sort();
    }

    public IEnumerable<TextLineInfo> Parse(string text, int[] charactersWidth)
    {
      this.text = text;
      lines = new List<TextLineInfo>();

      int position = 0;
      int startSubstring = 0;
      // Example with 5-pixel characters and a usable width of 12, on "ab cd". "ab" fits at 10;
      // adding the space gives 15, so line (0,2,10) is cut. The space is skipped, and "cd" becomes
      // the final line (3,2,10).
      while (position < text.Length && EllipseNotPlaced())
      {
        int fCurrentWordSize = GetWordLength(position);
        int currentWordWidth = CalculateSubstringWidth(charactersWidth, startSubstring, position + fCurrentWordSize);
        if (currentWordWidth > bounds.Width)
        {
          if (position - startSubstring > 0)
          {
            onNextLine(ref position, ref startSubstring, CalculateSubstringWidth(charactersWidth, startSubstring, position));
          }
          else
          {
            // A word wider than the whole line is split at the last character that fits. At least
            // one character is always taken, so position keeps advancing.
            currentWordWidth = charactersWidth[position];
            for (int i = 1; i < fCurrentWordSize; i++)
            {
              position++;
              currentWordWidth += charactersWidth[position];
              if (currentWordWidth > bounds.Width)
              {
                currentWordWidth -= charactersWidth[position];
                position--;
                break;
              }
            }
            position++;
            onNextLine(ref position, ref startSubstring, currentWordWidth);
          }
        }
        else
        {
          // A newline ends the current line even when more text would fit.
          if (text[position] == '\n')
          {
            onNextLine(ref position, ref startSubstring, currentWordWidth);
          }
          else
          {
            position += fCurrentWordSize;
          }
        }
      }

      // Whatever remains after the loop becomes the last line.
      if (position - startSubstring > 0)
      {
        onNextLine(ref position, ref startSubstring, CalculateSubstringWidth(charactersWidth, startSubstring, position));
      }

      return lines;
    }

    public int GetWordLength(int position)
    {
      // A whitespace character counts as a one-character word. Otherwise the word runs until a
      // space, line separator, paragraph separator or control character, so punctuation stays
      // inside it.
      if (char.IsWhiteSpace(text[position]))
        return 1;

      int i = position + 1;
      for (; i < text.Length && separators.BinarySearch(CharUnicodeInfo.GetUnicodeCategory(text[i])) < 0; i++) ;
      return i - position;
    }

    private int CalculateSubstringWidth(int[] charactersWidth, int startIndex, int endIndex)
    {
      int w = 0;
      for (int i = startIndex; i < endIndex; i++)
        w += charactersWidth[i];
      return w;
    }

    private bool SkipPositionAtSearch(int position)
    {
      return char.IsWhiteSpace(text[position]) && !FontCache.IsReturn(text[position]);
    }

    private bool EllipseNotPlaced()
    {
      // Lines are added while their total height stays within the bounds height. The callers here
      // pass int.MaxValue, which leaves the count practically unbounded.
      return lines.Count * lineHeight <= bounds.Height;
    }

    private void onNextLine(ref int position, ref int fStartSubstring, int substringSize)
    {
      var word = position - fStartSubstring;
      if (word > 0)
      {
        // Trailing whitespace is cut from the line's length, and leading whitespace of the next
        // line is skipped. Characters that FontCache.IsReturn reports are left for the step below.
        while (word > 0 && SkipPositionAtSearch(fStartSubstring + word - 1))
          word--;

        while (position < text.Length && SkipPositionAtSearch(position))
          position++;
      }

      // One return character is consumed, so the next line starts after it.
      if (position < text.Length && FontCache.IsReturn(text[position]))
        position++;

      lines.Add(new TextLineInfo(fStartSubstring, word, substringSize));

      fStartSubstring = position;
    }

    private Rectangle GetTextAvailableBounds(Rectangle viewBounds)
    {
      // Shrinks the bounds by the TextUtils text offsets on each side.
      viewBounds.X += TextUtils.LeftOffset;
      viewBounds.Y += TextUtils.TopOffset;
      viewBounds.Width -= TextUtils.RightOffset + TextUtils.LeftOffset;
      viewBounds.Height -= TextUtils.BottomOffset + TextUtils.TopOffset;
      return viewBounds;
    }
  }
}
