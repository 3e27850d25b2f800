using System;

namespace VelneNo.Editor
{
  /// <summary>
  /// The plain line type the line store (IEditorSettings) and SourceEditor create when no owner
  /// supplies another, with the static helpers the editor uses on texts and style arrays.
  /// </summary>
  internal class Line : LineContent
  {
    private static readonly string[] Breaks = new string[] { "\r\n", "\n", "\r" };

    public Line(string text) : base(text)
    {
    }

    /// <summary>Splits a text into its lines at CR LF, LF or CR.</summary>
    public static string[] SplitLines(string text)
    {
      return (text ?? string.Empty).Split(Breaks, StringSplitOptions.None);
    }

    public static string[] a(string text)
    {
      return SplitLines(text);
    }

    /// <summary>
    /// Sets (value true) or clears the kind's bits (above the style index byte) in length style
    /// codes from start; the range is cut at the array's end.
    /// </summary>
    public static void a(ref short[] styles, int start, int length, TokenKind kind, bool value)
    {
      if (styles == null)
        return;
      int mask = (int)kind << 8;
      int end = (int)Math.Min((long)start + length, styles.Length);
      for (int i = Math.Max(start, 0); i < end; i++)
      {
        styles[i] = value ? (short)(styles[i] | mask) : (short)(styles[i] & ~mask);
      }
    }
  }
}
