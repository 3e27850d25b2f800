using System;
using System.Collections.Generic;
using System.Linq;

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
    private readonly List<IDbObjectModel> dependencies = new List<IDbObjectModel>();

    public DbObjectModel(DbObjectType type, string name, IDbObjectReference parent = null, ILocation location = null)
    {
      Type = type;
      Name = name;
      Location = location;
      Members = new DbObjectModelCollection();
      Parent = parent;
    }

    public string UID { get; set; }

    public string ParentUID { get; set; }

    public string RootUID { get; set; }

    public DbObjectType Type { get; set; }

    public string Name { get; set; }

    public bool IsSystem { get; set; }

    public ILocation Location { get; private set; }

    /// <summary>The parent is one of the model's references (the repository's binder finds it there), also when it is set after the model is made, as 016's script builder sets it.</summary>
    public IDbObjectReference Parent
    {
      get { return parent; }
      set
      {
        references.Remove(parent);
        parent = value;
        if (value != null && !references.Contains(value))
          references.Add(value);
      }
    }

    private IDbObjectReference parent;

    public DbObjectModelProperties Properties { get; } = new DbObjectModelProperties();

    public IEnumerable<IDbObjectReference> References { get { return references; } }

    /// <summary>The references of the model and of its members that no model was found for.</summary>
    public IEnumerable<IDbObjectReference> UnresolvedReferences
    {
      get
      {
        foreach (IDbObjectReference reference in references)
          if (reference.Object == null)
            yield return reference;
        if (Members != null)
          foreach (IDbObjectModel member in Members)
            foreach (IDbObjectReference reference in member.UnresolvedReferences)
              yield return reference;
      }
    }

    public IDbObjectModelCollection Members { get; private set; }

    public IList<IAlterObjectModel> Alters { get { return alters; } }

    public IEnumerable<IDbObjectModel> Dependencies { get { return dependencies; } }

    public IDbObjectReference AddReference(IDbObjectReference reference)
    {
      references.Add(reference);
      return reference;
    }

    /// <summary>The first reference of that description (the kind of link: "Storage", "TargetObject"...).</summary>
    public IDbObjectReference GetReference(string description)
    {
      return references.FirstOrDefault(r => r.Description == description);
    }

    public void AddAlter(IAlterObjectModel alter)
    {
      if (!alters.Contains(alter))
        alters.Add(alter);
    }

    public void AddDependency(IDbObjectModel model)
    {
      if (!dependencies.Contains(model))
        dependencies.Add(model);
    }

    /// <summary>Puts <paramref name="reference"/> in place of the reference of its description (none: removes it).</summary>
    protected void SetReference(string description, IDbObjectReference reference)
    {
      references.RemoveAll(r => r.Description == description);
      if (reference != null)
        references.Add(reference);
    }

    /// <summary>
    /// Puts <paramref name="value"/> in the place of the reference <paramref name="old"/> that a property of the
    /// model held, whatever their descriptions, and answers it.
    /// </summary>
    protected IDbObjectReference SwapReference(IDbObjectReference old, IDbObjectReference value)
    {
      if (old != null)
        references.Remove(old);
      if (value != null && !references.Contains(value))
        references.Add(value);
      return value;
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
