namespace VelneNo.Common
{
  /// <summary>
  /// Marks the editor library's objects whose settings are saved and restored through a memento
  /// (HighlighterBase.CreateMemento/RestoreMemento, IEditorSettings.CreateSnapshot/RestoreSnapshot).
  /// Nothing calls a member through the interface itself, so it has none.
  /// </summary>
  internal interface ISerializable
  {
  }
}
