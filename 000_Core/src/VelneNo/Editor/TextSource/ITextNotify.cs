namespace VelneNo.Editor.TextSource
{
  /// <summary>
  /// The change-notification side of a text source: what changed since BeginUpdate (State) and
  /// opening an update for a reason. 077's editor reaches it by casting SyntaxEdit.Source.
  /// </summary>
  internal interface ITextNotify
  {
    NotifyState State { get; set; }

    int BeginUpdate(UpdateReason reason);
  }
}
