using System;

namespace Devart.Shell
{
  /// <summary>How a search matches its text: case, wildcards, whole words, and whether it looks in every owner (database).</summary>
  public class FindOptions
  {
    public bool MatchCase { get; set; }

    public bool UseWildCards { get; set; }

    public bool MatchWholeWord { get; set; }

    public bool CheckAllOwners { get; set; }

    /// <summary>Whether the results are written as text rather than into the results grid.</summary>
    public bool OutputAsText { get; set; }
  }
}
