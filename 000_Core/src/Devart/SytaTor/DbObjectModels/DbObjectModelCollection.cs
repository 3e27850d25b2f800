using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Devart.SytaTor.DbObjectModels
{
  /// <summary>
  /// The members of a model, in the order added, each once.
  /// </summary>
  public class DbObjectModelCollection : IDbObjectModelCollection
  {
    private readonly List<IDbObjectModel> items = new List<IDbObjectModel>();

    public DbObjectType LoadUpMask { get; set; }

    public bool IsEmpty { get { return items.Count == 0; } }

    public void Add(IDbObjectModel model)
    {
      if (!items.Contains(model))
        items.Add(model);
    }

    public void Add(IEnumerable<IDbObjectModel> models)
    {
      foreach (IDbObjectModel model in models)
        Add(model);
    }

    public IList<IDbObjectModel> GetMembersByMask(DbObjectType mask)
    {
      return items.Where(m => mask != null && mask.Contains(m.Type)).ToList();
    }

    public IList<IDbObjectModel> GetMembersOfType(DbObjectType type)
    {
      return items.Where(m => m.Type == type).ToList();
    }

    public IEnumerator<IDbObjectModel> GetEnumerator()
    {
      return items.GetEnumerator();
    }

    IEnumerator IEnumerable.GetEnumerator()
    {
      return GetEnumerator();
    }
  }
}
