namespace Devart.Shell
{
  /// <summary>
  /// Turns a hierarchy's data object into one that the host's clipboard and drag and drop carry.
  /// </summary>
  public interface IDataObjectConverter
  {
    object ConvertToOleDataObject(object dataObject);
  }
}
