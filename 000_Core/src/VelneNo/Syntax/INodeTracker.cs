using System.Collections;

namespace VelneNo.Syntax
{
  /// <summary>
  /// The tree of parsed runs a highlighter keeps (QC's NodeTracker; RegexLexerBase.GetDocument,
  /// ListBuilder's owner). It is also the edit tracker the highlighter hands the source
  /// (ISyntaxHighlighter.GetEditTracker), so that the runs follow the edits.
  /// </summary>
  internal interface INodeTracker : IEditTracker
  {
    HighlightRun GetRoot();

    void Reset();

    /// <summary>The innermost run that contains <paramref name="position"/> by <paramref name="comparer"/>.</summary>
    HighlightRun FindDeepest(object position, IComparer comparer);
  }
}
