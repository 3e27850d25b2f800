using System;

namespace Devart.Data.PostgreSql
{
  /// <summary>
  /// A PostgreSQL line segment: its two end points, written by the server as "[(x1,y1),(x2,y2)]" (and the value of a line before the server's version 9.4).
  /// </summary>
  [Serializable]
  internal struct PgSqlLSeg
  {
    public static readonly PgSqlLSeg Null = new PgSqlLSeg { isNull = true };
    public static readonly PgSqlLSeg Empty = Null;
    internal static readonly PgSqlLSeg dce = Null;

    private PgSqlPoint first;
    private PgSqlPoint second;
    private bool isNull;

    public PgSqlLSeg(PgSqlPoint first, PgSqlPoint second)
    {
      this.first = first;
      this.second = second;
      isNull = false;
    }

    public PgSqlLSeg(double x1, double y1, double x2, double y2)
      : this(new PgSqlPoint(x1, y1), new PgSqlPoint(x2, y2))
    {
    }

    public bool IsNull
    {
      get { return isNull; }
    }

    public PgSqlPoint GetStart()
    {
      return first;
    }

    public PgSqlPoint GetEnd()
    {
      return second;
    }

    public static PgSqlLSeg Parse(string value)
    {
      if (value == null)
        throw new ArgumentNullException("value");
      PgSqlPoint[] points = PgSqlPoint.ParseList(value.Trim());
      if (points.Length != 2)
        throw new FormatException("Wrong format value: " + value);
      return new PgSqlLSeg(points[0], points[1]);
    }

    public override string ToString()
    {
      return isNull ? string.Empty : "[" + first.ToString() + "," + second.ToString() + "]";
    }

    public override bool Equals(object obj)
    {
      return obj is PgSqlLSeg && (((PgSqlLSeg)obj).isNull ? isNull : !isNull && ((PgSqlLSeg)obj).first.Equals(first) && ((PgSqlLSeg)obj).second.Equals(second));
    }

    public override int GetHashCode()
    {
      return isNull ? 0 : first.GetHashCode() ^ second.GetHashCode();
    }
  }
}
