using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using Devart.Shell;
using Devart.SytaTor.ZalbeLia.Core.Features.CodeSnippets;

namespace Devart.SytaTor.ZalbeLia
{
  /// <summary>
  /// The editing session of one inserted snippet (022's SnippetControllerBase): the snippet, the
  /// text buffer version its offsets refer to, its fields (macros), the span of the inserted text,
  /// the caret position to return to, and which field marker is current or being edited. The field
  /// markers live in the editor's highlighter ("NavigableSnippetMarker" group); Next and Prev move
  /// between them in text order, wrapping around. Built with 022 only.
  /// </summary>
  public class SnippetData
  {
    private const string FieldGroup = "NavigableSnippetMarker";

    private readonly CodeSnippet snippet;
    private readonly ITextHighlighter highlighter;
    private readonly int bufferVersion;
    private List<SnippetMacros> macroses = new List<SnippetMacros>();
    private TextSpan span;
    private Point position;
    private EditableMarker currentMarker;
    private EditableMarker editedMarker;

    public SnippetData(CodeSnippet snippet, ITextHighlighter highlighter, int bufferVersion)
    {
      this.snippet = snippet;
      this.highlighter = highlighter;
      this.bufferVersion = bufferVersion;
    }

    public CodeSnippet Snippet
    {
      get { return snippet; }
    }

    public ITextHighlighter TextHighlighter()
    {
      return highlighter;
    }

    /// <summary>The version of the editor's text that the snippet's offsets were taken from.</summary>
    public int GetActiveTextBufferVersion()
    {
      return bufferVersion;
    }

    public void SetMacroses(List<SnippetMacros> value)
    {
      macroses = value ?? new List<SnippetMacros>();
    }

    /// <summary>The snippet's fields, in the order the generator gave them.</summary>
    public IList<SnippetMacros> EditableItems()
    {
      return macroses;
    }

    /// <summary>The field markers still in the editor, in text order.</summary>
    public List<IHighlightTextMarker> Markers()
    {
      List<IHighlightTextMarker> markers = highlighter.GetMarkers(FieldGroup) ?? new List<IHighlightTextMarker>();
      return markers.OrderBy(m => m.Span.Top).ThenBy(m => m.Span.Left).ToList();
    }

    /// <summary>The current field, or null before the first move or once its marker is gone.</summary>
    public EditableMarker CurrentMarker()
    {
      return currentMarker != null && Markers().Contains(currentMarker) ? currentMarker : null;
    }

    public void Next()
    {
      Move(1);
    }

    public void Prev()
    {
      Move(-1);
    }

    private void Move(int step)
    {
      List<EditableMarker> fields = Markers().OfType<EditableMarker>().ToList();
      if (fields.Count == 0)
      {
        currentMarker = null;
        return;
      }
      int index = currentMarker == null ? -1 : fields.IndexOf(currentMarker);
      if (index < 0)
        index = step > 0 ? 0 : fields.Count - 1;
      else
        index = (index + step + fields.Count) % fields.Count;
      currentMarker = fields[index];
    }

    public EditableMarker EditedMarker()
    {
      return editedMarker;
    }

    public void SetEditedTextMarker(EditableMarker marker)
    {
      editedMarker = marker;
    }

    /// <summary>Where the caret goes when the session ends (the snippet's cursor place).</summary>
    public Point GetPostition()
    {
      return position;
    }

    public void SetPosition(Point value)
    {
      position = value;
    }

    /// <summary>The span of the inserted snippet text, moved as the text around it changes.</summary>
    public TextSpan SpanTextChanged()
    {
      return span;
    }

    public void SetSpan(TextSpan value)
    {
      span = value;
    }
  }
}
