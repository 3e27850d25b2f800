using System.Drawing;

namespace Devart.SytaTor.QueryBuilder
{
  /// <summary>
  /// Where a table of the query diagram stood (in pixels), how large and whether collapsed, kept by its identifier while
  /// the diagram is built again for the statement (as 004's statement page saves and restores its tables).
  /// </summary>
  public class TableCacheItem
  {
    public TableCacheItem(string name, float x, float y, float width, float height, bool collapsed)
    {
      Name = name;
      Location = new PointF(x, y);
      Size = new SizeF(width, height);
      Collapsed = collapsed;
    }

    public string Name { get; private set; }

    public PointF Location { get; private set; }

    public SizeF Size { get; private set; }

    public bool Collapsed { get; private set; }
  }
}
