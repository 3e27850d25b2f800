namespace VelneNo.Editor
{
  /// <summary>
  /// The pass of a drawing step that the renderers raise to their listeners: Begin2 before the
  /// built-in drawing (a handler that answers true skips it), End2 after it.
  /// </summary>
  public enum DrawPhase
  {
    Begin2,
    End2
  }
}
