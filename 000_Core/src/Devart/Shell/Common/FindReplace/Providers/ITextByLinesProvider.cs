using System.Drawing;

namespace Devart.Shell.Common.FindReplace.Providers
{
  /// <summary>
  /// The text a find/replace engine searches, line by line (the editor's lines, or the lines of
  /// its selection): the range (Start..End), hidden (collapsed) lines, and the replacement of a
  /// range, which answers the replaced line as it reads after the edit.
  /// </summary>
  public interface ITextByLinesProvider
  {
    string this[int index] { get; set; }

    Point Start { get; }

    Point End { get; }

    /// <summary>True when the line is hidden (inside a collapsed block); asked in ascending line order.</summary>
    bool IsLineHidden(int index);

    /// <summary>Replaces <paramref name="textRange"/> (the selection when it is empty) with <paramref name="s"/>.</summary>
    string Replace(string s, TextSpan textRange);
  }
}
