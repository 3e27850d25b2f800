namespace Devart.Shell
{
  /// <summary>An object that writes its state to an object storage (registry, XML...) and reads it back.</summary>
  public interface IStorableObject
  {
    /// <summary>Writes the state; forceSave makes the object's node start empty instead of merging with what is stored.</summary>
    void Save(IObjectStorage storage, bool forceSave);

    void Load(IObjectStorage storage);
  }
}
