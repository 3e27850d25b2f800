using System.Collections.Generic;
using Devart.Shell;

namespace Devart.SytaTor.Compare
{
  /// <summary>What <see cref="ComparisonService.GetAlterScript(IComparisonServiceParameters)"/> scripts.</summary>
  public class ComparisonServiceParameters : IComparisonServiceParameters
  {
    public IOptionGroup Options { get; set; }

    public IList<IDbObject> Source { get; set; }

    public IList<IDbObject> Target { get; set; }
  }
}
