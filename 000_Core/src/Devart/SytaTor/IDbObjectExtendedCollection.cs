using System.Collections.Generic;

namespace Devart.SytaTor
{
  /// <summary>A collection of database objects that holds further collections (of the objects' parts) beside its own.</summary>
  public interface IDbObjectExtendedCollection : IDbObjectCollection
  {
    IList<IDbObjectCollection> SubCollections { get; }
  }
}
