using System;
using System.Collections.Generic;

namespace Devart.SytaTor.DbObjectModels
{
  /// <summary>
  /// The base of the object model's objects: kind, name, ids, the reference to its parent (the first
  /// of its references), the references it adds, its members and the alters made to it.
  /// </summary>
  public class DbObjectModel : IDbObjectModel
  {
    private readonly List<IDbObjectReference> references = new List<IDbObjectReference>();
    private readonly List<IAlterObjectModel> alters = new List<IAlterObjectModel>();

    public DbObjectModel(DbObjectType type, string name, IDbObjectReference parent = null, ILocation location = null)
    {
      Type = type;
      Name = name;
      Location = location;
      Members = new DbObjectModelCollection();
      Parent = parent;
      if (parent != null)
        references.Add(parent);
    }

    public string UID { get; set; }

    public string ParentUID { get; set; }

    public string RootUID { get; set; }

    public DbObjectType Type { get; private set; }

    public string Name { get; set; }

    public bool IsSystem { get; set; }

    public ILocation Location { get; private set; }

    public IDbObjectReference Parent { get; private set; }

    public IEnumerable<IDbObjectReference> References { get { return references; } }

    public IDbObjectModelCollection Members { get; private set; }

    public IList<IAlterObjectModel> Alters { get { return alters; } }

    public IDbObjectReference AddReference(IDbObjectReference reference)
    {
      references.Add(reference);
      return reference;
    }

    public void AddAlter(IAlterObjectModel alter)
    {
      if (!alters.Contains(alter))
        alters.Add(alter);
    }

    /// <summary>Takes the name, system flag and location of a newer copy of this object.</summary>
    public virtual void UpdateFrom(IDbObjectModel model)
    {
      Name = model.Name;
      IsSystem = model.IsSystem;
      Location = model.Location;
    }

    public override string ToString()
    {
      return DbObjectType.ToString(Type, false) + " " + Name;
    }
  }
}
