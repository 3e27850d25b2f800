namespace Devart.SytaTor.DbObjectModels
{
  /// <summary>
  /// A reference by kind and name, under the reference of its parent object (null: at the top).
  /// </summary>
  public class DbObjectReference : IDbObjectReference
  {
    public DbObjectReference()
    {
    }

    public DbObjectReference(DbObjectType type, string name, IDbObjectReference parent = null, string description = null)
    {
      Type = type;
      Name = name;
      Parent = parent;
      Description = description;
    }

    /// <summary>A reference already resolved to a model.</summary>
    public DbObjectReference(IDbObjectModel model, string description = null)
      : this(model.Type, model.Name, model.Parent, description)
    {
      Object = model;
    }

    /// <summary>A copy of another reference (the same kind, name, parent, object and place).</summary>
    public DbObjectReference(IDbObjectReference reference)
      : this(reference.Type, reference.Name, reference.Parent, reference.Description)
    {
      Object = reference.Object;
      Location = reference.Location;
      Data = reference.Data;
    }

    public IDbObjectModel Object { get; set; }

    public IDbObjectReference Parent { get; set; }

    public DbObjectType Type { get; set; }

    public string Name { get; set; }

    public string Description { get; set; }

    /// <summary>Where the reference stands in its script, or null.</summary>
    public ILocation Location { get; set; }

    public object Data { get; set; }
  }
}
