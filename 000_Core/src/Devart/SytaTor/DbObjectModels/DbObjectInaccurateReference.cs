using System.Collections.Generic;
using System.Linq;

namespace Devart.SytaTor.DbObjectModels
{
  /// <summary>
  /// A reference that may point at any of several candidates (a view column that may come from either
  /// table of its query): it stands for the first candidate until one is resolved.
  /// </summary>
  public class DbObjectInaccurateReference : IDbObjectReference
  {
    public DbObjectInaccurateReference(IList<IDbObjectReference> candidates)
    {
      Candidates = candidates;
    }

    public IList<IDbObjectReference> Candidates { get; private set; }

    private IDbObjectReference First
    {
      get { return Candidates.FirstOrDefault(); }
    }

    public IDbObjectModel Object
    {
      get { return Candidates.Select(c => c.Object).FirstOrDefault(o => o != null); }
      set { First.Object = value; }
    }

    public IDbObjectReference Parent
    {
      get { return First.Parent; }
      set { First.Parent = value; }
    }

    public DbObjectType Type
    {
      get { return First.Type; }
      set { First.Type = value; }
    }

    public string Name
    {
      get { return First.Name; }
    }

    public string Description
    {
      get { return First.Description; }
    }

    public ILocation Location
    {
      get { return First.Location; }
    }

    public object Data
    {
      get { return First.Data; }
      set { First.Data = value; }
    }
  }
}
