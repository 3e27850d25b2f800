using System.Collections.Generic;

namespace Devart.SytaTor.DbObjectModels
{
  /// <summary>
  /// An index: whether it is unique, and the references to the columns it covers.
  /// </summary>
  public interface IIndexModel : IDbObjectModel
  {
    bool IsUnique { get; }

    IEnumerable<IDbObjectReference> Columns { get; }
  }
}
