using System;
using Devart.Shell;
using Devart.SytaTor.DbObjects;

namespace Devart.SytaTor
{
  /// <summary>A provider's conversion of repository models (built from scripts) into its database objects.</summary>
  public interface IDbObjectTransformer
  {
    /// <summary>Fills the object from the model.</summary>
    void ToDbObjectFromModel(IIocContainer container, DbObject dbObject, IDbObjectModel model);

    /// <summary>The repository's uid of a database object (020's history of chosen objects looks its model up by it).</summary>
    string GenerateUid(IIocContainer container, IDbObject dbObject);
  }
}
