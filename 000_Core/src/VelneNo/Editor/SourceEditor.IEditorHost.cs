namespace VelneNo.Editor
{
  /// <summary>SourceEditor as the host of its text buffer (IEditorSettings).</summary>
  internal partial class SourceEditor : IEditorHost
  {
    /// <summary>
    /// The buffer took text with its colours (IEditorSettings.SetText): its first
    /// <paramref name="count"/> lines count as parsed, so that parsing does not colour them again.
    /// </summary>
    public void e(int count)
    {
      parsedLine = count;
    }

    /// <summary>Restores a snapshot (DocumentBinding) taken with CreateSnapshot.</summary>
    public void a(object snapshot)
    {
      RestoreSnapshot(snapshot);
    }
  }
}
