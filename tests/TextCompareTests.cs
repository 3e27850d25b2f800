using System.Linq;
using Devart.Shell;
using Devart.Shell.TextCompare;
using Xunit;

namespace Tests
{
  // The text compare engine (074) on two texts of our own, as the compare control's engine compares
  // them: blocks of lines (source lines / target lines, end excluded) and their states.
  public class TextCompareTests
  {
    const string Left = "select a\nfrom t\nwhere x = 1\norder by a\nlimit 5";
    const string Right = "select a\nfrom t\nwhere x = 2\norder by a\ngroup by b\nlimit 5";

    static string Blocks(ITextCompareResults results)
    {
      return string.Join(" ", results.Select(b => string.Format("{0}:{1}-{2}/{3}-{4}", Name(b.State), b.SourceStartLine, b.SourceEndLine, b.TargetStartLine, b.TargetEndLine)));
    }

    static string Name(ComparisonState state)
    {
      return state == ComparisonState.Identical ? "same" : state == ComparisonState.Changed ? "changed"
        : state == ComparisonState.Added ? "added" : state == ComparisonState.Deleted ? "deleted" : state.ToString();
    }

    [Fact]
    public void EngineFindsChangedAndAddedLines()
    {
      ITextCompareResults results = new DefaultTextCompareEngine().CompareTexts(Left, Right);
      Assert.Equal("same:0-2/0-2 changed:2-3/2-3 same:3-4/3-4 added:4-4/4-5 same:4-5/5-6", Blocks(results));
      Assert.Equal("same:0-2/0-2 changed:2-3/2-3 same:3-4/3-4 deleted:4-5/4-4 same:5-6/4-5", Blocks(new DefaultTextCompareEngine().CompareTexts(Right, Left)));
    }

    [Fact]
    public void OptionsIgnoreCaseAndWhiteSpace()
    {
      var engine = new DefaultTextCompareEngine();
      Assert.Equal("same:0-1/0-1 changed:1-2/1-2", Blocks(engine.CompareTexts("a\nSelect  X", "a\nselect x")));
      engine.IgnoreCase = true;
      Assert.Equal("same:0-1/0-1 changed:1-2/1-2", Blocks(engine.CompareTexts("a\nSelect  X", "a\nselect x")));
      engine.IgnoreSpaces = true;
      Assert.Equal("same:0-2/0-2", Blocks(engine.CompareTexts("a\nSelect  X", "a\nselect x")));
    }

    [Fact]
    public void SymbolPrecisionMarksChangedSymbols()
    {
      var engine = new DefaultTextCompareEngine { SymbolComparison = SymbolComparisonType.Symbols };
      var block = engine.CompareTexts(Left, Right).OfType<IModifiedTextBlock>().Single();
      string states = new string(Enumerable.Range(0, 11).Select(i => block.GetTargetSymbolState(2, i) == ComparisonState.Identical ? '.' : '#').ToArray());
      Assert.Equal("..........#", states);
    }

    // What the compare units' next/previous difference and change marks rest on: the blocks of each
    // side, the block under a line, and which lines a change touches.
    [Fact]
    public void BlocksOfEachSideAnswerLinesAndChanges()
    {
      ComparedBlocks source, target;
      CompareEngineUtils.ConvertResults(new DefaultTextCompareEngine().CompareTexts(Left, Right), false, out source, out target);
      Assert.Equal(new[] { 0, 0, 1, 2, 4 }, Enumerable.Range(0, 5).Select(source.GetBlockIndexByLine));
      Assert.Equal(new[] { 0, 0, 1, 2, 3, 4 }, Enumerable.Range(0, 6).Select(target.GetBlockIndexByLine));
      Assert.Same(target[3].Result, source[3].Result);
      Assert.Equal(ComparisonState.Added, source.GetBlockByResult(target[3].Result).Result.State);
      Assert.Equal(new[] { LineChangeType.None, LineChangeType.None, LineChangeType.Inside, LineChangeType.Bottom, LineChangeType.Line, LineChangeType.None }, source.GetChangeMap());
    }

    // The fast engine runs the same compare through the native route library (stubs/TextCompareNative).
    [Fact]
    public void FastEngineFindsChangedAndAddedLines()
    {
      Assert.Equal("same:0-2/0-2 changed:2-3/2-3 same:3-4/3-4 added:4-4/4-5 same:4-5/5-6", Blocks(new FastTextCompareEngine().CompareTexts(Left, Right)));
      Assert.Equal("same:0-2/0-2 changed:2-3/2-3 same:3-4/3-4 added:4-4/4-5 same:4-5/5-6", Blocks(new FastTextCompareEngine { FindSimilarLines = true }.CompareTexts(Left, Right)));
    }
  }
}
