/*
 * Holds two block collections, exposed as Results and MoveResults, each starting empty; only code
 * in the same assembly can replace them.
 */
using System.Runtime.CompilerServices;

namespace Devart.Shell.TextCompare
{
  public sealed class ResultsContainer 
  {
    private IComparedBlocks results;
    private IComparedBlocks moveResults;

    [MethodImpl(MethodImplOptions.NoInlining)]
    public ResultsContainer()
    {
      Results = new ComparedBlocks();
      MoveResults = new ComparedBlocks();
    }

    public IComparedBlocks Results
    {
      [MethodImpl(MethodImplOptions.NoInlining)]
      get { return results; }
      [MethodImpl(MethodImplOptions.NoInlining)]
      internal set { results = value; }
    }

    public IComparedBlocks MoveResults
    {
      [MethodImpl(MethodImplOptions.NoInlining)]
      get { return moveResults; }
      [MethodImpl(MethodImplOptions.NoInlining)]
      internal set { moveResults = value; }
    }

    /// <summary>
    /// Empties both collections in place instead of replacing them, so references handed out
    /// earlier also see them cleared.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public void Clear() 
    {
      Results.Clear();
      MoveResults.Clear();
    }
  }
}
