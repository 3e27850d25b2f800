namespace Devart.SytaTor.Repository
{
  /// <summary>
  /// The models of one kind that a reader made, which the readers depending on it read.
  /// </summary>
  public interface IDescribeModelCollection
  {
    int Count { get; }

    void Add(IDbObjectModel model);

    /// <summary>The model at an index (an int key) or of a name (a string key); null where none is.</summary>
    IDbObjectModel Get<TKey>(TKey key);
  }
}
