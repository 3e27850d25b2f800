using System;
using System.Collections.Generic;
using System.Drawing;
using Devart.Shell.Common;
using VelneNo.Editor;
using VelneNo.Syntax;

namespace Devart.Shell
{
  /// <summary>
  /// The code editor's search results tracker (077 CustomSyntaxEdit.resultsTracker): keeps the
  /// spans of the find results shown for a text source in place while the text is edited. The
  /// edit registers it on its source (ITextSource.AddNotifier), which passes it each edit with the
  /// caret still at the edit's position.
  /// </summary>
  internal sealed class ojhe2yUMUlTwT6BNaoR9 : IDocumentListener, IDisposable
  {
    private SyntaxEdit owner;
    private IList<ISearchResult> results;

    public ojhe2yUMUlTwT6BNaoR9(SyntaxEdit owner)
    {
      this.owner = owner;
    }

    /// <summary>Tracks these results from now on (null: none).</summary>
    public void qAcUMlMkUjA(IList<ISearchResult> results)
    {
      this.results = results;
    }

    public void OnDocumentChanged(object sender, EventArgs e)
    {
      EditEventArgs args = e as EditEventArgs;
      if (owner == null || args == null || results == null || results.Count == 0)
        return;
      if (args.Kind == EditAction.Navigate || args.Kind == EditAction.Update)
        return;
      // The source hands (kind, deltaX, deltaY) in the args' Line and Column fields.
      int deltaX = args.Line;
      int deltaY = args.Column;
      Point at = owner.Position;
      bool removal = args.Kind == EditAction.Delete || args.Kind == EditAction.DeleteBlock || args.Kind == EditAction.UnbreakLine;
      foreach (ISearchResult item in results)
      {
        SearchResult result = item as SearchResult;
        if (result == null || result.TextSpan == null || result.State == SearchResultState.Hide)
          continue;
        if (removal)
          Remove(result, at, deltaX, deltaY);
        else
        {
          result.TextSpan.Start = Shift(result.TextSpan.Start, at, deltaX, deltaY, false);
          result.TextSpan.End = Shift(result.TextSpan.End, at, deltaX, deltaY, true);
        }
      }
    }

    /// <summary>Moves a point at or after the edit position: on the edit's line by both deltas, below it by the lines only.</summary>
    private static Point Shift(Point point, Point at, int deltaX, int deltaY, bool atEditMoves)
    {
      if (point.Y == at.Y && (point.X > at.X || (point.X == at.X && atEditMoves)))
        return new Point(point.X + deltaX, point.Y + deltaY);
      if (point.Y > at.Y)
        return new Point(point.X, point.Y + deltaY);
      return point;
    }

    /// <summary>A removal of the text from the edit position to (at.X - deltaX, at.Y - deltaY): points inside go to its start, points after it move back.</summary>
    private static void Remove(SearchResult result, Point at, int deltaX, int deltaY)
    {
      Point end = new Point(at.X - deltaX, at.Y - deltaY);
      bool startInside = Compare(result.TextSpan.Start, at) >= 0 && Compare(result.TextSpan.Start, end) < 0;
      bool endInside = Compare(result.TextSpan.End, at) > 0 && Compare(result.TextSpan.End, end) <= 0;
      if (startInside && endInside)
      {
        // The whole match was deleted.
        result.State = SearchResultState.Hide;
        return;
      }
      result.TextSpan.Start = Collapse(result.TextSpan.Start, at, end, deltaX, deltaY);
      result.TextSpan.End = Collapse(result.TextSpan.End, at, end, deltaX, deltaY);
    }

    private static Point Collapse(Point point, Point at, Point end, int deltaX, int deltaY)
    {
      if (Compare(point, at) <= 0)
        return point;
      if (Compare(point, end) <= 0)
        return at;
      if (point.Y == end.Y)
        return new Point(point.X + deltaX, point.Y + deltaY);
      return new Point(point.X, point.Y + deltaY);
    }

    private static int Compare(Point a, Point b)
    {
      return a.Y != b.Y ? a.Y.CompareTo(b.Y) : a.X.CompareTo(b.X);
    }

    public void Dispose()
    {
      owner = null;
      results = null;
    }
  }
}
