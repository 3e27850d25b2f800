using System;

namespace Devart.Data.PostgreSql
{
  /// <summary>
  /// A PostgreSQL box: two opposite corners, written by the server as "(x1,y1),(x2,y2)" with the upper right corner first.
  /// </summary>
  [Serializable]
  internal struct PgSqlBox
  {
    public static readonly PgSqlBox Null = new PgSqlBox { isNull = true };
    public static readonly PgSqlBox Empty = Null;
    internal static readonly PgSqlBox dby = Null;

    private PgSqlPoint first;
    private PgSqlPoint second;
    private bool isNull;

    public PgSqlBox(PgSqlPoint first, PgSqlPoint second)
    {
      this.first = first;
      this.second = second;
      isNull = false;
    }

    public PgSqlBox(double x1, double y1, double x2, double y2)
      : this(new PgSqlPoint(x1, y1), new PgSqlPoint(x2, y2))
    {
    }

    public bool IsNull
    {
      get { return isNull; }
    }

    public PgSqlPoint GetFirstCorner()
    {
      return first;
    }

    public PgSqlPoint GetSecondCorner()
    {
      return second;
    }

    public static PgSqlBox Parse(string value)
    {
      if (value == null)
        throw new ArgumentNullException("value");
      PgSqlPoint[] points = PgSqlPoint.ParseList(value.Trim());
      if (points.Length != 2)
        throw new FormatException("Wrong format value: " + value);
      return new PgSqlBox(points[0], points[1]);
    }

    public override string ToString()
    {
      return isNull ? string.Empty : "" + first.ToString() + "," + second.ToString() + "";
    }

    public override bool Equals(object obj)
    {
      return obj is PgSqlBox && (((PgSqlBox)obj).isNull ? isNull : !isNull && ((PgSqlBox)obj).first.Equals(first) && ((PgSqlBox)obj).second.Equals(second));
    }

    public override int GetHashCode()
    {
      return isNull ? 0 : first.GetHashCode() ^ second.GetHashCode();
    }
  }
}
