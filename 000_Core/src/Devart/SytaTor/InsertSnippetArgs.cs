using System.Drawing;

namespace Devart.SytaTor
{
  /// <summary>
  /// The editor event that asks the code-insight engine to insert a snippet at a place of the text.
  /// </summary>
  public class InsertSnippetArgs : ZalbeLiaEventArgs
  {
    public InsertSnippetArgs(string eventId, ICodeFragment codeFragment, Point position)
      : base(eventId)
    {
      CodeFragment = codeFragment;
      Position = position;
    }

    public ICodeFragment CodeFragment { get; private set; }

    public Point Position { get; private set; }
  }
}
