using System;
using System.Collections.Generic;


namespace Devart.SytaTor
{
  /// <summary>
  /// An object of the object model (a server, database, table, column...): its kind, name, unique id
  /// and the ids of its parent and root, its parent and the other objects it refers to, its members and
  /// where it is defined (null for an object read from a server).
  /// </summary>
  public interface IDbObjectModel
  {
    string UID { get; set; }

    string ParentUID { get; set; }

    string RootUID { get; set; }

    DbObjectType Type { get; }

    string Name { get; set; }

    bool IsSystem { get; set; }

    ILocation Location { get; }

    IDbObjectReference Parent { get; set; }

    IEnumerable<IDbObjectReference> References { get; }

    /// <summary>The references of the model and of its members that no model was found for.</summary>
    IEnumerable<IDbObjectReference> UnresolvedReferences { get; }

    IDbObjectModelCollection Members { get; }

    /// <summary>The objects that depend on this one (the triggers on a table...).</summary>
    IEnumerable<IDbObjectModel> Dependencies { get; }

    IDbObjectReference GetReference(string description);

    IDbObjectReference AddReference(IDbObjectReference reference);

    void AddAlter(IAlterObjectModel alter);

    void AddDependency(IDbObjectModel model);

    void UpdateFrom(IDbObjectModel model);
  }
}
