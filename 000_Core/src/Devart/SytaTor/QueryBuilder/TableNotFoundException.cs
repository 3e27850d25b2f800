using System;
using System.Globalization;

namespace Devart.SytaTor.QueryBuilder
{
  /// <summary>A diagram's table that the query's FROM list does not hold (the diagram and the statement disagree). Written from 004's transmitters.</summary>
  public class TableNotFoundException : Exception
  {
    public TableNotFoundException(string name)
      : base(string.Format(CultureInfo.CurrentCulture, "The table '{0}' is not in the query.", name))
    {
      Name = name;
    }

    public string Name { get; }
  }
}
