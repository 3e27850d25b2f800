namespace VelneNo.Editor
{
  /// <summary>
  /// The editor's text buffer (IEditorSettings) as the holder of text settings (tab stops,
  /// separators, line delimiter); no member is called through this type in the kept files.
  /// </summary>
  internal interface ISettingsHost
  {
  }
}
