namespace VelneNo.Editor
{
  /// <summary>
  /// The display lines' update bracket under the names 077 calls (edit.DisplayLines.BeginUpdate /
  /// EndUpdate around a compound edit): marker updates are held back, and the view is laid out
  /// once when the outermost bracket closes.
  /// </summary>
  internal partial class TextEditor
  {
    public int BeginUpdate()
    {
      return SuspendMarkerUpdates();
    }

    public int EndUpdate()
    {
      int count = ResumeMarkerUpdates();
      if (count <= 0)
        RefreshView();
      return count;
    }
  }
}
