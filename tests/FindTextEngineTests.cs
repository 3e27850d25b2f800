using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using Devart.Shell;
using Devart.Shell.Common.FindReplace.Engines;
using Devart.Shell.Common.FindReplace.Providers;
using Xunit;

namespace Tests
{
  // The find/replace engine (000_Core FindTextByLinesEngine) as the code editor runs it for the Find and
  // Replace window (CustomSyntaxEdit.Find/FindNext from the caret, FindAll/ReplaceAll over the whole text),
  // with the window's options (FindReplaceControl.GetOptions: Regular comes with the RegExp pattern type).
  public class FindTextEngineTests
  {
    // The window's parameters (FindReplaceParameters reads its options through the shell).
    class Parameters : IFindReplaceParameters
    {
      public event EventHandler<FindReplaceParametersChangedEventArgs> Changed { add { } remove { } }
      public FindReplaceMode CurrentMode { get; set; }
      public LookInPlace CurrentLookIn { get; set; }
      public IEnumerable<LookInPlace> AvailableLookInPlaces { get; set; }
      public FolderSet CurrentFolderSet { get; set; }
      public string FileMask { get; set; }
      public FindReplaceOptions Options { get; set; }
      public string Pattern { get; set; }
      public FindReplacePattern PatternType { get; set; }
      public string ReplacePattern { get; set; }
      public bool CancelRequested { get; set; }
      public IList<string> RecentPatterns { get { return null; } }
      public IList<string> RecentReplacePatterns { get { return null; } }
      public IList<string> RecentFileMasks { get { return null; } }
      public IList<FolderSet> RecentFolders { get { return null; } }
      public void BeginUpdate() { }
      public void EndUpdate() { }
      public void UpdateRecentItems() { }
    }

    // The editor's lines (CustomSyntaxEdit.EditorLinesProvider: the whole text, a replace puts the text in the range).
    class Lines : ITextByLinesProvider
    {
      public readonly List<string> Text;
      public Lines(params string[] lines) { Text = lines.ToList(); }
      public string this[int index] { get { return Text[index]; } set { } }
      public Point Start { get { return Point.Empty; } }
      public Point End { get { return new Point(Text[Text.Count - 1].Length, Text.Count - 1); } }
      public bool IsLineHidden(int index) { return false; }
      public string Replace(string s, TextSpan range)
      {
        Text[range.Start.Y] = Text[range.Start.Y].Remove(range.Start.X, range.End.X - range.Start.X).Insert(range.Start.X, s);
        return Text[range.Start.Y];
      }
    }

    static readonly string[] Sql = { "select Users.id from users", "-- user_name, users2, USERS", "where us = 'x'" };

    static string Spans(IEnumerable<TextSpan> spans)
    {
      return string.Join(" ", spans.Select(s => s.Start.Y + ":" + s.Start.X + "-" + s.End.X));
    }

    [Theory]
    [InlineData("users", FindReplacePattern.Off, FindReplaceOptions.None, "0:7-12 0:21-26 1:14-19 1:22-27")]
    [InlineData("users", FindReplacePattern.Off, FindReplaceOptions.MatchCase, "0:21-26 1:14-19")]
    [InlineData("users", FindReplacePattern.Off, FindReplaceOptions.WholeWord, "0:7-12 0:21-26 1:22-27")]
    [InlineData("from u*s", FindReplacePattern.Wildcards, FindReplaceOptions.None, "0:16-26")]
    [InlineData("u?er", FindReplacePattern.Wildcards, FindReplaceOptions.MatchCase, "0:21-25 1:3-7 1:14-18")]
    [InlineData("us(ers)?", FindReplacePattern.RegExp, FindReplaceOptions.Regular | FindReplaceOptions.WholeWord, "0:7-12 0:21-26 1:22-27 2:6-8")]
    [InlineData("users.", FindReplacePattern.Off, FindReplaceOptions.None, "0:7-13")]
    public void EachPatternKindFindsItsMatchesOverTheWholeText(string pattern, FindReplacePattern type, FindReplaceOptions options, string expected)
    {
      var parameters = new Parameters { Pattern = pattern, PatternType = type, Options = options };
      Assert.Equal(expected, Spans(new FindTextByLinesEngine(new Lines(Sql), parameters).FindAll()));
    }

    // Find Next goes on from the caret to the text's end, then once from its start back to the caret
    // (the match the caret stands in included), and then reports no more; Search Up goes the other way.
    [Fact]
    public void FindNextWrapsOnceAroundTheCaretAndSearchUpGoesBackwards()
    {
      var down = new FindTextByLinesEngine(new Lines(Sql), new Parameters { Pattern = "users", Options = FindReplaceOptions.WholeWord }, new Point(9, 0), false);
      Assert.Equal("0:21-26 1:22-27 0:7-12", Spans(new[] { down.Find(), down.Find(), down.Find() }));
      Assert.True(down.Find().IsEmpty);

      var up = new FindTextByLinesEngine(new Lines(Sql), new Parameters { Pattern = "users", Options = FindReplaceOptions.WholeWord | FindReplaceOptions.SearchUp }, new Point(24, 1), false);
      Assert.Equal("0:21-26 0:7-12 1:22-27", Spans(new[] { up.Find(), up.Find(), up.Find() }));
      Assert.True(up.Find().IsEmpty);
    }

    // The hex views' byte search (FindTextHexEngine, started at the caret through StartPosition): Search
    // Up from the first byte goes back over the buffer's end once, finds the matches from the last one
    // down, and then reports no more.
    [Fact]
    public void HexSearchUpFromTheFirstByteWrapsOnceAndFindsTheMatchesBackwards()
    {
      var engine = new FindTextHexEngine(new byte[] { 2, 1, 2, 5, 1, 2 }, new byte[] { 1, 2 }, FindReplaceOptions.IsSearchUp);
      engine.StartPosition = 0;
      var found = new[] { engine.GetFirst(), engine.GetFirst() };
      Assert.Equal("4-6 1-3", string.Join(" ", found.Select(a => a == null ? "none" : a.StartOffset + "-" + a.EndOffset)));
      Assert.Null(engine.GetFirst());
    }

    // Replace All (CustomSyntaxEdit.ReplaceAll: Find, then Replace of the span, until no match): a
    // regular expression's groups are expanded, and the search goes on after the inserted text, so a
    // replacement that holds the pattern is not replaced again.
    [Fact]
    public void ReplaceAllExpandsGroupsAndGoesOnAfterTheInsertedText()
    {
      var lines = new Lines("a1 b22", "c333");
      var parameters = new Parameters { Pattern = @"([a-z])(\d+)", ReplacePattern = "$2$1$1", PatternType = FindReplacePattern.RegExp, Options = FindReplaceOptions.Regular };
      var engine = new FindTextByLinesEngine(lines, parameters);
      for (TextSpan span = engine.Find(); !span.IsEmpty; span = engine.Find())
        engine.Replace(span);
      Assert.Equal(new[] { "1aa 22bb", "333cc" }, lines.Text);

      lines = new Lines("id, id");
      engine = new FindTextByLinesEngine(lines, new Parameters { Pattern = "id", ReplacePattern = "t.id" });
      for (TextSpan span = engine.Find(); !span.IsEmpty; span = engine.Find())
        engine.Replace(span);
      Assert.Equal(new[] { "t.id, t.id" }, lines.Text);
    }
  }
}
