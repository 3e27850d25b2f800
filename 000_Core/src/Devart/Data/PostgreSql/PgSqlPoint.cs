using System;
using System.Globalization;

namespace Devart.Data.PostgreSql
{
  /// <summary>
  /// A PostgreSQL point: a pair of coordinates, written by the server as "(x,y)". The readers
  /// build it from the binary value, the parameters write it back (GetX, GetY), and the other
  /// geometric types read their points through the scanner a(string, ref int).
  /// </summary>
  [Serializable]
  internal struct PgSqlPoint
  {
    public static readonly PgSqlPoint Null = new PgSqlPoint { isNull = true };
    public static readonly PgSqlPoint Empty = Null;
    internal static readonly PgSqlPoint d = Null;

    private double x;
    private double y;
    private bool isNull;

    public PgSqlPoint(double x, double y)
    {
      this.x = x;
      this.y = y;
      isNull = false;
    }

    public bool IsNull
    {
      get { return isNull; }
    }

    public double GetX()
    {
      return x;
    }

    public double GetY()
    {
      return y;
    }

    internal double a()
    {
      return x;
    }

    internal double b()
    {
      return y;
    }

    /// <summary>
    /// Reads one point, "(x,y)" or "x,y", from position on (spaces and opening brackets skipped)
    /// and leaves position at the character after its second coordinate.
    /// </summary>
    internal static PgSqlPoint a(string value, ref int position)
    {
      double px = ReadNumber(value, ref position);
      while (position < value.Length && value[position] != ',')
        position++;
      position++;
      double py = ReadNumber(value, ref position);
      return new PgSqlPoint(px, py);
    }

    private static double ReadNumber(string value, ref int position)
    {
      while (position < value.Length && (value[position] == '(' || value[position] == '[' || value[position] == '<' || char.IsWhiteSpace(value[position])))
        position++;
      int start = position;
      while (position < value.Length && value[position] != ',' && value[position] != ')' && value[position] != ']' && value[position] != '>')
        position++;
      if (position == start)
        throw new FormatException("Wrong format value: " + value);
      return double.Parse(value.Substring(start, position - start).Trim(), NumberStyles.Float, CultureInfo.InvariantCulture);
    }

    /// <summary>Reads every point of a list such as "(1,2),(3,4)" or "[(1,2),(3,4)]".</summary>
    internal static PgSqlPoint[] ParseList(string value)
    {
      System.Collections.Generic.List<PgSqlPoint> points = new System.Collections.Generic.List<PgSqlPoint>();
      int position = 0;
      while (true)
      {
        while (position < value.Length && (value[position] == ')' || value[position] == ']' || value[position] == ',' || char.IsWhiteSpace(value[position])))
          position++;
        if (position >= value.Length || value[position] == '>')
          break;
        points.Add(a(value, ref position));
      }
      return points.ToArray();
    }

    public static PgSqlPoint Parse(string value)
    {
      if (value == null)
        throw new ArgumentNullException("value");
      int position = 0;
      return a(value.Trim(), ref position);
    }

    internal static string Format(double value)
    {
      return value.ToString("R", CultureInfo.InvariantCulture);
    }

    public override string ToString()
    {
      return isNull ? string.Empty : "(" + Format(x) + "," + Format(y) + ")";
    }

    public override bool Equals(object obj)
    {
      return obj is PgSqlPoint && ((PgSqlPoint)obj).isNull == isNull && ((PgSqlPoint)obj).x == x && ((PgSqlPoint)obj).y == y;
    }

    public override int GetHashCode()
    {
      return isNull ? 0 : x.GetHashCode() ^ y.GetHashCode();
    }
  }
}
