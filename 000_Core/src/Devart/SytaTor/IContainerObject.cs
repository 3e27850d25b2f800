namespace Devart.SytaTor
{
  /// <summary>An object that holds child objects (a connection holds its databases).</summary>
  public interface IContainerObject
  {
    void InsertChild(int index, object child);
  }
}
