namespace Devart.SytaTor
{
  /// <summary>An object that holds child objects (a connection holds its databases).</summary>
  public interface IContainerObject
  {
    /// <summary>The container's name (an object tree's path goes through it).</summary>
    string Name { get; }

    void InsertChild(int index, object child);
  }
}
