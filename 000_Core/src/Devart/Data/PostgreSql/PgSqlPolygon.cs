using System;
using System.Text;

namespace Devart.Data.PostgreSql
{
  /// <summary>
  /// A PostgreSQL polygon: its list of points, written by the server as "((x1,y1),...)".
  /// </summary>
  [Serializable]
  internal struct PgSqlPolygon
  {
    public static readonly PgSqlPolygon Null = new PgSqlPolygon { isNull = true };
    public static readonly PgSqlPolygon Empty = Null;
    internal static readonly PgSqlPolygon dcq = Null;

    private PgSqlPoint[] points;

    private bool isNull;

    public PgSqlPolygon(PgSqlPoint[] points)
    {
      this.points = points ?? new PgSqlPoint[0];
      isNull = false;
    }

    public bool IsNull
    {
      get { return isNull; }
    }

    public PgSqlPoint[] GetPoints()
    {
      return points ?? new PgSqlPoint[0];
    }

    public static PgSqlPolygon Parse(string value)
    {
      if (value == null)
        throw new ArgumentNullException("value");
      string text = value.Trim();
      return new PgSqlPolygon(PgSqlPoint.ParseList(text));
    }

    public override string ToString()
    {
      if (isNull)
        return string.Empty;
      StringBuilder text = new StringBuilder();
      foreach (PgSqlPoint point in GetPoints())
        text.Append(text.Length == 0 ? "" : ",").Append(point.ToString());
      return "(" + text + ")";
    }

    public override bool Equals(object obj)
    {
      if (!(obj is PgSqlPolygon))
        return false;
      PgSqlPolygon other = (PgSqlPolygon)obj;
      if (other.isNull || isNull)
        return other.isNull == isNull;
      PgSqlPoint[] mine = GetPoints(), theirs = other.GetPoints();
      if (mine.Length != theirs.Length)
        return false;
      for (int i = 0; i < mine.Length; i++)
        if (!mine[i].Equals(theirs[i]))
          return false;
      return true;
    }

    public override int GetHashCode()
    {
      return isNull ? 0 : GetPoints().Length;
    }
  }
}
