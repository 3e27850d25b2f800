namespace VelneNo.Editor
{
  /// <summary>
  /// The cursor mode a text scan (ScanState.Cursor) starts in; Reset sets Default.
  /// </summary>
  internal enum TextOptions
  {
    Default = 0
  }
}
