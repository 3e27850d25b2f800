namespace Devart.SytaTor
{
  /// <summary>
  /// Metadata read from a folder of object scripts, parsed for the given server and collation.
  /// </summary>
  public interface IScriptFolderMetadataProvider : IMetadataProvider
  {
    string FolderPath { get; set; }

    string Collation { get; set; }

    void SetServerInformation(IServerInformation serverInformation);
  }
}
