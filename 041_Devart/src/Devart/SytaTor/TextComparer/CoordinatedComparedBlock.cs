/*
 * A compared block that also carries a lexem-level comparison, so the state of any single symbol
 * can be read by line and symbol index.
 */
using Devart.Shell;

namespace Devart.SytaTor.TextComparer
{
  internal class CoordinatedComparedBlock : ComparedBlock, IModifiedComparedBlock
  {
    public CoordinatedComparedBlock(
      IBlockScope scope,
      IComparedBlockResult result,
      LexemsCompareResult lexemsResult)
      : base(scope, result)
    {
      this.LexemsResult = lexemsResult;
    }

    public LexemsCompareResult LexemsResult { get; private set; }

    public ComparisonState GetSymbolState(int line, int symbol) => this.LexemsResult[line, symbol];
  }
}
