using Devart.SytaTor.Comparison.Data;

namespace Devart.SytaTor.Compare
{
  /// <summary>
  /// A pair of objects of one kind and name that <see cref="SchemaComparison"/> found: the source's and the
  /// target's (null on the side that lacks it) and their state. A pair that differs goes into the script by default.
  /// </summary>
  public class SchemaComparisonObject : ISchemaComparisonObject
  {
    public SchemaComparisonObject(IDbObject source, IDbObject target, ComparisonState state)
    {
      Source = source;
      Target = target;
      State = state;
      IncludeInScript = state != ComparisonState.Equal;
    }

    public IDbObject Source { get; private set; }

    public IDbObject Target { get; private set; }

    public ComparisonState State { get; private set; }

    public bool IncludeInScript { get; set; }

    public bool IncludedAsDependency { get; set; }
  }
}
