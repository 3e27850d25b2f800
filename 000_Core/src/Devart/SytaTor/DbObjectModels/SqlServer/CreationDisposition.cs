namespace Devart.SytaTor.DbObjectModels.SqlServer
{
  /// <summary>Whether a key or certificate is made anew or opened from the provider.</summary>
  public enum CreationDisposition
  {
    CreateNew,
    OpenExisting
  }
}
