namespace VelneNo.Editor
{
  /// <summary>SourceEditor's delayed reparse as 077 ends it (TextSource.EndFmtTimer).</summary>
  internal partial class SourceEditor
  {
    /// <summary>
    /// Stops the pending delayed reparse; true when one was pending (the caller then parses at
    /// once).
    /// </summary>
    public bool EndFmtTimer()
    {
      bool pending = parseTimer != null && parseTimer.Enabled;
      StopParseTimer();
      return pending;
    }
  }
}
