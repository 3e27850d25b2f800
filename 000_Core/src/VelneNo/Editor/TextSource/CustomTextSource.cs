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
    /// Opens a group edit, so the edits until FinishCompoundAction are undone as one step; each edit still
    /// notifies (and shows) when it is made.
    /// </summary>
    public void StartCompoundAction(string name)
    {
      BeginGroupEdit();
    }

    public void FinishCompoundAction()
    {
      EndGroupEdit();
    }
  }
}
