using System.Collections.Generic;
using System.Drawing;
using Devart.Shell.Debugger;
using Devart.Shell.LanguageService;

namespace Devart.Shell.Common
{
  /// <summary>
  /// Breakpoint toggling on a code editor: the gutter click (077 CustomSyntaxEdit) and the
  /// documents' Toggle Breakpoint commands.
  /// </summary>
  public static class CodeEditorExtentions
  {
    /// <summary>
    /// Adds a breakpoint on the statement at the position, or removes the breakpoints of the
    /// editor's document that already stand in that statement. Nothing happens where no statement
    /// can hold a breakpoint, or when the editor shows no document.
    /// </summary>
    public static void AddRemoveBreakpoint(this ICodeEditor editor, object container, Point position, bool searchLine)
    {
      IDocument document = (editor as IDocumentViewControl)?.Document;
      TextSpan span = editor.GetValidBreakpointSpan(container, position, searchLine);
      if (document == null || span == null)
        return;

      // A breakpoint starting exactly at the span's end belongs to the next statement.
      BreakpointPredicate inSpan = (IBreakpoint breakpoint, ref bool breakSearch) =>
        breakpoint.Location.DocumentMoniker == document.Moniker &&
        breakpoint.Location.RuntimeSpan.Location != span.End &&
        span.Contains(breakpoint.Location.RuntimeSpan.Location) == TextSpan.RelativePosition.Inside;

      IBreakpointManager manager = ServiceManager.GetService<IBreakpointManager>();
      if (manager.GetBreakpoints(inSpan).Count == 0)
        manager.AddBreakpoint(new BreakpointLocation(document.EditorFactoryId, document.Moniker, span.ToRect()));
      else
        manager.RemoveBreakpoints(inSpan);
    }

    /// <summary>
    /// The span of the statement that holds the position, from the statement contours of the
    /// editor's language source (parsed first when its text changed). With searchLine, a position
    /// outside every statement takes the first statement that starts after it on its line (a
    /// gutter click gives column 0). Null when no statement fits. The container is the caller's
    /// (the document's or the editor source's); the statements are the source's own.
    /// </summary>
    public static TextSpan GetValidBreakpointSpan(this ICodeEditor editor, object container, Point position, bool searchLine)
    {
      IEditorSource source = editor.EditorSource;
      if (source == null)
        return null;
      if (source.IsDirty)
        source.Parse();

      IList<TextSpan> contours = source.Contours;
      if (contours == null)
        return null;
      foreach (TextSpan contour in contours)
      {
        if (contour.Contains(position) == TextSpan.RelativePosition.Inside)
          return contour;
      }
      if (searchLine)
      {
        foreach (TextSpan contour in contours)
        {
          if (contour.Top == position.Y && contour.Contains(position) == TextSpan.RelativePosition.Before)
            return contour;
        }
      }
      return null;
    }
  }
}
