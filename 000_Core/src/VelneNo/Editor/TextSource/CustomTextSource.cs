namespace VelneNo.Editor.TextSource
{
  /// <summary>
  /// The source that CustomSyntaxEdit creates: a TextSource whose line buffer comes from the
  /// overridable CreateTextStrings (NoHighLightCustomTextSource hands an unstyled one).
  /// </summary>
  internal class CustomTextSource : TextSource
  {
    public CustomTextSource()
    {
      SetBuffer((IEditorSettings)CreateTextStrings(this));
    }

    public virtual ITextStrings CreateTextStrings(ITextSource source)
    {
      return new CustomTextStrings(source);
    }

    /// <summary>
    /// Opens one update on the source, so the edits until FinishCompoundAction notify once.
    /// </summary>
    public void StartCompoundAction(string name)
    {
      ((ITextSource)this).BeginUpdate();
    }

    public void FinishCompoundAction()
    {
      ((ITextSource)this).EndUpdate();
    }
  }
}
