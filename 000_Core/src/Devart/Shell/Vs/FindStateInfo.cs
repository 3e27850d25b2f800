using System.Drawing;

namespace Devart.Shell.Vs
{
  /// <summary>
  /// The find state a tool window pane hands to the Visual Studio find dialog (IVsFindTarget.GetFindState):
  /// the searched target, the options and pattern of its search, and where its document and match are.
  /// </summary>
  internal sealed class FindStateInfo
  {
    public ISearchable FindTarget;

    public FindReplaceOptions Options;

    /// <summary>True while the next find starts a new search rather than going on from the last match.</summary>
    public bool SearchLoopPredicate;

    public string SearchPattern;

    public string ViewMoniker;

    public string WindowFrame;

    public Rectangle WindowRect;
  }
}
