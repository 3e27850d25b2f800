using System.Collections.Generic;
using Devart.Shell;

namespace Devart.SytaTor
{
  /// <summary>
  /// What a comparison scripts (IComparisonService.GetAlterScript): the objects as they should be (source),
  /// the objects as they stand (target), and the synchronization options. The provider's container hands it in.
  /// </summary>
  public interface IComparisonServiceParameters
  {
    IOptionGroup Options { get; set; }
    IList<IDbObject> Source { get; set; }
    IList<IDbObject> Target { get; set; }
  }
}
