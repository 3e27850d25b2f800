namespace VelneNo.Editor
{
  /// <summary>
  /// The page list of an editor's page layout (PrintPreviewPageList); no member is called
  /// through this type in the kept files.
  /// </summary>
  internal interface PageListBase
  {
  }
}
