using System.Drawing;

namespace Devart.Shell.Common.Utils
{
  public static partial class MiscUtils
  {
    /// <summary>
    /// The column at which a place of the text shows, tabs counted to the next tab stop (the
    /// formatter lines wrapped text up with it).
    /// </summary>
    public static int GetColumnPosition(IStringListEx lines, Point position, int tabSize = 4)
    {
      if (lines == null || position.Y < 0 || position.Y >= lines.Count)
        return position.X;
      string line = lines[position.Y] ?? string.Empty;
      int column = 0;
      for (int i = 0; i < position.X; i++)
        column = i < line.Length && line[i] == '\t' ? (column / tabSize + 1) * tabSize : column + 1;
      return column;
    }
  }
}
