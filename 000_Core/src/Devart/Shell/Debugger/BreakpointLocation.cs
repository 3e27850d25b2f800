using System;
using System.Drawing;

namespace Devart.Shell.Debugger
{
  /// <summary>
  /// Where a breakpoint stands: the document (its editor factory and moniker) and the text span
  /// of the statement, a rectangle whose location is the start (column, line) and whose
  /// right-bottom corner is the end (TextSpan.ToRect).
  /// </summary>
  public class BreakpointLocation
  {
    private readonly Guid editorFactoryId;
    private readonly string documentMoniker;
    private readonly Rectangle runtimeSpan;

    public BreakpointLocation(Guid editorFactoryId, string documentMoniker, Rectangle runtimeSpan)
    {
      this.editorFactoryId = editorFactoryId;
      this.documentMoniker = documentMoniker;
      this.runtimeSpan = runtimeSpan;
    }

    public Guid EditorFactoryId
    {
      get { return editorFactoryId; }
    }

    public string DocumentMoniker
    {
      get { return documentMoniker; }
    }

    public Rectangle RuntimeSpan
    {
      get { return runtimeSpan; }
    }
  }
}
