namespace VelneNo.Editor.TextSource
{
  /// <summary>
  /// The text source of the edit control (077's name for 080's SourceEditor): SourceEditor's
  /// ITextSource members, which it implements explicitly, in the public form that 077's
  /// CustomSyntaxEdit calls on a TextSource.
  /// </summary>
  internal partial class TextSource : SourceEditor
  {
    public ITextStrings Lines
    {
      get { return ((ITextSource)this).Lines; }
    }

    public int UpdateCount
    {
      get { return ((ITextSource)this).UpdateCount; }
    }

    public bool Modified
    {
      get { return ((ITextSource)this).Modified; }
    }

    public NotifyState State
    {
      get { return ((ITextNotify)this).State; }
      set { ((ITextNotify)this).State = value; }
    }

    public int BeginUpdate()
    {
      return ((ITextSource)this).BeginUpdate();
    }

    private UpdateReason updateReason;

    /// <summary>The reason the outermost open update was begun with; Unknown when none is open.</summary>
    public UpdateReason UpdateReason
    {
      get { return UpdateCount > 0 ? updateReason : UpdateReason.Unknown; }
    }

    public int BeginUpdate(UpdateReason reason)
    {
      if (UpdateCount == 0)
        updateReason = reason;
      return ((ITextNotify)this).BeginUpdate(reason);
    }

    public int EndUpdate()
    {
      return ((ITextSource)this).EndUpdate();
    }
  }
}
