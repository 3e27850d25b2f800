using System.Drawing;
using System.Text;

namespace Devart.Shell
{
  /// <summary>Reads a piece of an editor's lines between two places (line, column).</summary>
  public static class StringListExtensions
  {
    /// <summary>The text from start to end, the line breaks between its lines as "\r\n".</summary>
    public static string GetTextFragment(this IStringListEx lines, Point start, Point end)
    {
      var text = new StringBuilder();
      for (int y = start.Y; y <= end.Y && y < lines.Count; y++)
      {
        string line = lines[y] ?? string.Empty;
        int from = y == start.Y ? System.Math.Min(start.X, line.Length) : 0;
        int to = y == end.Y ? System.Math.Min(end.X, line.Length) : line.Length;
        if (y > start.Y)
          text.Append("\r\n");
        if (to > from)
          text.Append(line, from, to - from);
      }
      return text.ToString();
    }

    /// <summary>The offset of a place (line, column) in the text the lines were split from at each '\n' (a line's '\r' stays in it).</summary>
    public static int GetOffset(this IStringListEx lines, Point position)
    {
      int offset = position.X;
      for (int y = 0; y < position.Y && y < lines.Count; y++)
        offset += (lines[y] ?? string.Empty).Length + 1;
      return offset;
    }

    /// <summary>The column at which the place shows, tabs counted to the next tab stop.</summary>
    public static int GetColumnPosition(this IStringListEx lines, Point position)
    {
      return Common.Utils.MiscUtils.GetColumnPosition(lines, position);
    }
  }
}
