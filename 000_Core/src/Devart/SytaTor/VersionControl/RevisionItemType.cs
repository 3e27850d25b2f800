namespace Devart.SytaTor.VersionControl
{
  public enum RevisionItemType
  {
    File,
    Folder
  }
}
