namespace CodeEditorUi
{
  /// <summary>
  /// Change state of one line of the editor (RetryCounter.GetState): untouched, changed since the
  /// last save, or changed and saved. The tracker and the counter name the unsaved state Modified,
  /// the scroll-bar provider names it Changed; the provider shows saved changes in the
  /// ChangeConflict colour. The aliases keep one value for each state.
  /// </summary>
  internal enum SlotState
  {
    None = 0,
    Changed = 1,
    Modified = Changed,
    Saved = 2,
    ChangeConflict = Saved
  }
}
