using System.Collections.Generic;
using Devart.SytaTor.Comparison.Data;

namespace Devart.SytaTor.Compare
{
  /// <summary>
  /// What a schema comparison (SchemaComparison) gives back: the compared pairs of objects. The source
  /// control steps read each pair's sides and state, and choose which go into the script.
  /// </summary>
  public interface IComparisonResult
  {
    IList<IComparisonObject> ComparisonObjects { get; }

    /// <summary>How many pairs are the same on both sides.</summary>
    long EqualCount { get; }
  }
}
