using System.Collections.Generic;
using System.Linq;
using Devart.SytaTor.Comparison.Data;

namespace Devart.SytaTor.Compare
{
  /// <summary>The pairs that <see cref="SchemaComparison"/> gives, the equal ones among them.</summary>
  public class ComparisonResult : IComparisonResult
  {
    public ComparisonResult(IList<IComparisonObject> comparisonObjects)
    {
      ComparisonObjects = comparisonObjects;
    }

    public IList<IComparisonObject> ComparisonObjects { get; private set; }

    public long EqualCount
    {
      get { return ComparisonObjects.Count(o => o.State == ComparisonState.Equal); }
    }
  }
}
