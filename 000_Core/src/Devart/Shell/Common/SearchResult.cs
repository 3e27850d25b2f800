using System;

namespace Devart.Shell.Common
{
  /// <summary>A match found in a search target: where it is and the text of its line.</summary>
  public class SearchResult : ISearchResult
  {
    private readonly ISearchable target;
    private readonly string moniker;
    private readonly TextSpan textSpan;

    public SearchResult(ISearchable target, TextSpan textSpan, string matchTextLine)
    {
      this.target = target;
      this.textSpan = textSpan;
      MatchTextLine = matchTextLine;
      if (target != null)
      {
        moniker = target.Moniker;
        DocumentView = target.DocumentView;
        EditorFactoryId = target.EditorFactoryId;
      }
    }

    public string Moniker
    {
      get { return moniker; }
    }

    public TextSpan TextSpan
    {
      get { return textSpan; }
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
