using System.Collections.Generic;

namespace Devart.SytaTor.Repository
{
  /// <summary>
  /// A reader's models of one kind in the order it read them (its query's order), as ServerReaderBase.AddModel keeps them.
  /// </summary>
  public class ListModelCollection : IDescribeModelCollection
  {
    private readonly List<IDbObjectModel> models = new List<IDbObjectModel>();

    public int Count { get { return models.Count; } }

    public void Add(IDbObjectModel model)
    {
      models.Add(model);
    }

    public IDbObjectModel Get<TKey>(TKey key)
    {
      object value = key;
      if (value is int)
      {
        int index = (int)value;
        return index >= 0 && index < models.Count ? models[index] : null;
      }
      string name = value as string;
      return models.Find(m => m.Name == name);
    }
  }
}
