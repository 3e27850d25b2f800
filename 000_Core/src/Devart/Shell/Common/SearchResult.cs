using System;

namespace Devart.Shell.Common
{
  /// <summary>A match found in a search target: where it is and the text of its line.</summary>
  public class SearchResult : Devart.Shell.Common.Text.TextAddress, ISearchResult
  {
    private readonly ISearchable target;

    /// <summary>A match in the target's text: a text address of the target's moniker and the match's span (offsets are not known here).</summary>
    public SearchResult(ISearchable target, TextSpan textSpan, string matchTextLine)
      : base(target != null ? target.Moniker : null, textSpan, 0, 0)
    {
      this.target = target;
      MatchTextLine = matchTextLine;
      if (target != null)
      {
        DocumentView = target.DocumentView;
        EditorFactoryId = target.EditorFactoryId;
      }
    }

    public ISearchable Target
    {
      get { return target; }
    }

    public string Description { get; set; }

    public string DocumentView { get; set; }

    public Guid EditorFactoryId { get; set; }

    public string LocationInfo { get; set; }

    public string MatchTextLine { get; set; }

    public SearchResultState State { get; set; }

    public string TempFileName { get; set; }
  }
}
