using System;
using System.Text;

namespace Devart.Data.PostgreSql
{
  /// <summary>
  /// A PostgreSQL path: a list of points, closed (written by the server as "((x1,y1),...)") or open ("[(x1,y1),...]").
  /// </summary>
  [Serializable]
  internal struct PgSqlPath
  {
    public static readonly PgSqlPath Null = new PgSqlPath { isNull = true };
    public static readonly PgSqlPath Empty = Null;
    internal static readonly PgSqlPath dcl = Null;

    private PgSqlPoint[] points;
    private bool closed;
    private bool isNull;

    public PgSqlPath(bool closed, PgSqlPoint[] points)
    {
      this.closed = closed;
      this.points = points ?? new PgSqlPoint[0];
      isNull = false;
    }

    public bool IsClosed()
    {
      return closed;
    }

    public bool IsNull
    {
      get { return isNull; }
    }

    public PgSqlPoint[] GetPoints()
    {
      return points ?? new PgSqlPoint[0];
    }

    public static PgSqlPath Parse(string value)
    {
      if (value == null)
        throw new ArgumentNullException("value");
      string text = value.Trim();
      return new PgSqlPath(!text.StartsWith("["), PgSqlPoint.ParseList(text));
    }

    public override string ToString()
    {
      if (isNull)
        return string.Empty;
      StringBuilder text = new StringBuilder();
      foreach (PgSqlPoint point in GetPoints())
        text.Append(text.Length == 0 ? "" : ",").Append(point.ToString());
      return closed ? "(" + text + ")" : "[" + text + "]";
    }

    public override bool Equals(object obj)
    {
      if (!(obj is PgSqlPath))
        return false;
      PgSqlPath other = (PgSqlPath)obj;
      if (other.isNull || isNull)
        return other.isNull == isNull;
      PgSqlPoint[] mine = GetPoints(), theirs = other.GetPoints();
      if (mine.Length != theirs.Length || other.closed != closed)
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
