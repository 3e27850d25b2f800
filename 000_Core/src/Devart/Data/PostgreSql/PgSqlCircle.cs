using System;
using System.Globalization;

namespace Devart.Data.PostgreSql
{
  /// <summary>
  /// A PostgreSQL circle: its center and radius, written by the server as "&lt;(x,y),r&gt;".
  /// </summary>
  [Serializable]
  internal struct PgSqlCircle
  {
    public static readonly PgSqlCircle Null = new PgSqlCircle { isNull = true };
    public static readonly PgSqlCircle Empty = Null;
    internal static readonly PgSqlCircle dcb = Null;

    private PgSqlPoint center;
    private double radius;
    private bool isNull;

    public PgSqlCircle(PgSqlPoint center, double radius)
    {
      this.center = center;
      this.radius = radius;
      isNull = false;
    }

    public PgSqlCircle(double x, double y, double radius)
      : this(new PgSqlPoint(x, y), radius)
    {
    }

    public bool IsNull
    {
      get { return isNull; }
    }

    public PgSqlPoint GetCenter()
    {
      return center;
    }

    public double GetRadius()
    {
      return radius;
    }

    public static PgSqlCircle Parse(string value)
    {
      if (value == null)
        throw new ArgumentNullException("value");
      string text = value.Trim().TrimStart('<').TrimEnd('>').Trim();
      int position = 0;
      PgSqlPoint center = PgSqlPoint.a(text, ref position);
      int comma = text.IndexOf(',', position);
      if (comma < 0)
        throw new FormatException("Wrong format value: " + value);
      return new PgSqlCircle(center, double.Parse(text.Substring(comma + 1).Trim().TrimEnd(')').Trim(), NumberStyles.Float, CultureInfo.InvariantCulture));
    }

    public override string ToString()
    {
      return isNull ? string.Empty : "<" + center.ToString() + "," + PgSqlPoint.Format(radius) + ">";
    }

    public override bool Equals(object obj)
    {
      return obj is PgSqlCircle && (((PgSqlCircle)obj).isNull ? isNull : !isNull && ((PgSqlCircle)obj).center.Equals(center) && ((PgSqlCircle)obj).radius == radius);
    }

    public override int GetHashCode()
    {
      return isNull ? 0 : center.GetHashCode() ^ radius.GetHashCode();
    }
  }
}
