namespace VelneNo.Editor
{
  /// <summary>
  /// The editor's text buffer (IEditorSettings) as a line-by-line stepper over its lines; no
  /// member is called through this type in the kept files.
  /// </summary>
  internal interface IStepper
  {
  }
}
