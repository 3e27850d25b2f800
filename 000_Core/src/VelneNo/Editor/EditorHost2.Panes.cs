using System;
using System.Drawing;
using System.Windows.Forms;
using VelneNo.Common;
using VelneNo.Syntax;

namespace VelneNo.Editor
{
  /// <summary>
  /// The control as its gutter, scroll manager, ruler, printer and command table read it: the
  /// renderer and its custom-draw hook (PaintDecorations), the page layout and the scroll state,
  /// the text area's extent in lines and columns, the split panes, the print copy's switches and
  /// the commands bound to keys (folding, code completion, macro recording, caret paging).
  /// </summary>
  internal partial class EditorHost2
  {
    private SyntaxRenderer renderer;
    private Splitter rightSplitter;
    private Splitter bottomSplitter;
    private bool printing;
    private bool plainText;
    private bool monochrome;
    private int trackedScrollLine = -1;

    /// <summary>
    /// The renderer that draws and measures the text; its Drawing event is the custom-draw hook.
    /// A SyntaxEditor gets the syntax-colouring SyntaxTextRenderer (what its printer draws with).
    /// </summary>
    public SyntaxRenderer m()
    {
      if (renderer == null)
        renderer = this is SyntaxEditor ? new SyntaxTextRenderer(GetPainter(), (SyntaxEditor)this) : new SyntaxRenderer(GetPainter(), this);
      return renderer;
    }

    /// <summary>
    /// Lets a custom-draw listener paint a part of the control (a phase of a gutter mark, an
    /// outline button, a page band...); true when the listener painted it and the default
    /// painting is skipped.
    /// </summary>
    public bool PaintDecorations(Canvas canvas, Rectangle rect, DrawPhase phase, DrawFlags flags, ParseState state)
    {
      return m().RaiseDrawing(canvas, rect, phase, flags, state);
    }

    /// <summary>The page layout.</summary>
    public PrintPreviewPageList GetPages()
    {
      return (PrintPreviewPageList)apj();
    }

    /// <summary>The scroll state (offsets, scroll bars, top line).</summary>
    public RichTextScrollManager GetScrolling()
    {
      return scrolling;
    }

    /// <summary>The outline (folding) settings of the control.</summary>
    public HoverMarkerSettings GetOutlineSettings()
    {
      return layout;
    }

    /// <summary>The line styles (the styles line-style cells refer to by index).</summary>
    public StyleCollection GetLineStyles()
    {
      return apf();
    }

    /// <summary>Whether this control is a print copy (drawn on the printer's canvas).</summary>
    public bool IsPrinting()
    {
      return printing;
    }

    public void SetPrinting(bool value)
    {
      printing = value;
    }

    /// <summary>The source's syntax service (the lexer that colours the text).</summary>
    public SyntaxDefinition GetLexer()
    {
      return document.GetSyntaxService();
    }

    public void SetLexer(SyntaxDefinition value)
    {
      document.SetSyntaxService(value);
      Invalidate();
    }

    /// <summary>Whether the text is drawn without syntax colours.</summary>
    public bool IsPlainText()
    {
      return plainText;
    }

    public void SetPlainText(bool value)
    {
      if (plainText != value)
      {
        plainText = value;
        Invalidate();
      }
    }

    /// <summary>Whether the text is drawn in the foreground colour only.</summary>
    public bool IsMonochrome()
    {
      return monochrome;
    }

    public void SetMonochrome(bool value)
    {
      if (monochrome != value)
      {
        monochrome = value;
        Invalidate();
      }
    }

    /// <summary>The navigation options (BeyondEof, BeyondEol...) that decide how far the view scrolls.</summary>
    public TextAppearance GetSelectionFlags()
    {
      return GetSelectionMode();
    }

    /// <summary>The text position (column, line) under a client point.</summary>
    public Point aoa(int x, int y)
    {
      return ScreenToText(x, y);
    }

    /// <summary>Whole columns that fit in the text area.</summary>
    public int aok()
    {
      return aol(GetTextBounds().Width);
    }

    /// <summary>Columns that a width in pixels holds.</summary>
    public int aol(int width)
    {
      return Math.Max(width, 0) / Math.Max(apd().aj(), 1);
    }

    /// <summary>Whole lines that fit in the text area.</summary>
    public int aom()
    {
      return Math.Max(GetTextBounds().Height / Math.Max(apd().ak(), 1), 1);
    }

    /// <summary>A scroll ended: the view is drawn again at its final position.</summary>
    public void aoj()
    {
      trackedScrollLine = -1;
      Invalidate();
    }

    /// <summary>The thumb is dragged to a line while the view keeps still (the line is kept until the scroll ends).</summary>
    public void aoi(int line)
    {
      trackedScrollLine = line;
    }

    /// <summary>The line the thumb is dragged to, -1 outside a drag.</summary>
    public int GetTrackedScrollLine()
    {
      return trackedScrollLine;
    }

    /// <summary>Whether the split box above the vertical scroll bar is offered (the view is not split yet).</summary>
    public bool IsRightSplitterHiddenLeft()
    {
      return rightSplitter == null || !rightSplitter.Visible;
    }

    /// <summary>Whether the split box left of the horizontal scroll bar is offered (the view is not split yet).</summary>
    public bool IsRightSplitterHidden()
    {
      return bottomSplitter == null || !bottomSplitter.Visible;
    }

    /// <summary>Splits the view side by side: shows the vertical splitter.</summary>
    public void ShowRightPane()
    {
      rightSplitter = ShowSplitter(rightSplitter, DockStyle.Right);
    }

    /// <summary>Splits the view top and bottom: shows the horizontal splitter.</summary>
    public void ShowBottomPane()
    {
      bottomSplitter = ShowSplitter(bottomSplitter, DockStyle.Bottom);
    }

    public Splitter ant()
    {
      return rightSplitter;
    }

    public Splitter anu()
    {
      return bottomSplitter;
    }

    private Splitter ShowSplitter(Splitter splitter, DockStyle dock)
    {
      if (splitter == null)
      {
        splitter = new Splitter();
        splitter.Dock = dock;
        Controls.Add(splitter);
      }
      splitter.Visible = true;
      return splitter;
    }

    /// <summary>Starts or stops recording keystrokes.</summary>
    public void aoz()
    {
      amy();
    }

    /// <summary>Moves the caret to the first line shown.</summary>
    public void alp()
    {
      Point caret = GetCaretPosition();
      document.MoveCaretTo(caret.X, GetTopLine());
    }

    /// <summary>Moves the caret to the last line shown.</summary>
    public void alq()
    {
      Point caret = GetCaretPosition();
      int last = Math.Min(GetTopLine() + aom() - 1, Math.Max(document.GetDocument().Count - 1, 0));
      document.MoveCaretTo(caret.X, last);
    }

    /// <summary>Inserts a pair of round brackets at the caret and puts the caret between them.</summary>
    public void InsertBracketPair()
    {
      InsertPair("(", ")");
    }

    /// <summary>Inserts an empty tag's brackets at the caret and puts the caret between them.</summary>
    public void InsertTag()
    {
      InsertPair("<", ">");
    }

    private void InsertPair(string open, string close)
    {
      if (document.GetReadOnlyMode())
        return;
      document.InsertText(open + close);
      MoveCaretLeft();
    }

    /// <summary>Collapses or expands the outline region at the caret line.</summary>
    public void ToggleFold()
    {
      layout.ToggleLine(GetCaretPosition().Y);
    }

    public void ExpandFold()
    {
      layout.ExpandLine(GetCaretPosition().Y);
    }

    public void CollapseFold()
    {
      layout.CollapseLine(GetCaretPosition().Y);
    }
  }
}
