namespace VelneNo.Editor.TextSource
{
  /// <summary>
  /// The undo switch of a text source: 077's CustomSyntaxEdit turns undo off around a step that
  /// must leave no undo entry (SourceEditor's SuspendUndo/ResumeUndo).
  /// </summary>
  internal interface IUndo
  {
    void DisableUndo();

    void EnableUndo();
  }
}
