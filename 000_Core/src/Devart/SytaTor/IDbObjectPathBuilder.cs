using System;
using Devart.Shell;

namespace Devart.SytaTor
{
  /// <summary>Builds the navigation path (in the database explorer) of a database object.</summary>
  public interface IDbObjectPathBuilder
  {
    /// <summary>The path, or null where the object cannot be reached.</summary>
    NavigationPath BuildPath(IDbObject dbObject);
  }
}
