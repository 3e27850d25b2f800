namespace Devart.SytaTor.Compare
{
  /// <summary>
  /// How a schema synchronization writes its changes: to a database directly or to a scripts folder; resolved by
  /// name ("DirectSynchronizationStrategy", "ScriptFolderSynchronizationStrategy") from the comparison's container.
  /// </summary>
  public interface ISchemaSynchronizationStrategy
  {
  }
}
