using System.Collections.Generic;
using Devart.SytaTor.VersionControl;

namespace SqlChangeAutomation.Extensions
{
  /// <summary>
  /// What the history window compares: the loaded history, the selected changed item (its change, the revisions on
  /// both sides, its paths) and the texts of the item read from the two revisions.
  /// </summary>
  internal class VersionControlHistoryDiffInfo
  {
    public IList<IRevision> History { get; private set; }

    public ChangeType ChangeType { get; set; }

    public IRevision Source { get; set; }

    public IRevision Target { get; set; }

    /// <summary>The item's path in the target revision.</summary>
    public string ItemLocalPath { get; set; }

    /// <summary>The item's path in the source revision (its old path when it was renamed).</summary>
    public string SourceFilePath { get; set; }

    public string SourceFileContent { get; set; }

    public string TargetFileContent { get; set; }

    public void SetHistory(IRevision[] revisions)
    {
      History = revisions == null ? new List<IRevision>() : new List<IRevision>(revisions);
    }

    public string GetSourceContent()
    {
      return SourceFileContent ?? string.Empty;
    }

    public string GetTargetContent()
    {
      return TargetFileContent ?? string.Empty;
    }
  }
}
