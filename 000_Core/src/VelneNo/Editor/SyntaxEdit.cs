using System;
using System.Drawing;
using VelneNo.Editor.TextSource;

namespace VelneNo.Editor
{
  /// <summary>
  /// The syntax edit control with the property-style API that 077's CustomSyntaxEdit derives
  /// from: the same control as SyntaxEditor (080's parts cast their host to it), its members
  /// composed from SyntaxEditor's parts.
  /// </summary>
  internal partial class SyntaxEdit : SyntaxEditor, ISyntaxEdit
  {
    private Selection selectionApi;
    private IScrolling scrollingApi;
    private NavigateOptions navigateOptions;

    /// <summary>The selection (made once by <see cref="CreateSelection"/>).</summary>
    public Selection Selection
    {
      get
      {
        if (selectionApi == null)
          selectionApi = CreateSelection();
        return selectionApi;
      }
    }

    /// <summary>The scrolling (made once by <see cref="CreateScrolling"/>).</summary>
    public IScrolling Scrolling
    {
      get
      {
        if (scrollingApi == null)
          scrollingApi = CreateScrolling();
        return scrollingApi;
      }
    }

    /// <summary>How the caret moves (beyond line ends, across lines, ...).</summary>
    public NavigateOptions NavigateOptions
    {
      get { return navigateOptions; }
      set { navigateOptions = value; }
    }

    public void SetNavigateOptions(NavigateOptions value)
    {
      NavigateOptions = value;
    }

    /// <summary>Caret position: column (X) and line (Y).</summary>
    public Point Position
    {
      get { return GetCaretPosition(); }
      set { SetCaretPosition(value); }
    }

    /// <summary>The gutter (080's Gutter) under its property API.</summary>
    public IGutter Gutter
    {
      get { return GetGutter(); }
    }

    /// <summary>The lines as displayed (wrapped/folded).</summary>
    public TextEditor DisplayLines
    {
      get { return GetDisplayLines(); }
    }

    /// <summary>Scrolls so that <paramref name="position"/> is shown; with <paramref name="center"/> its line goes to the middle.</summary>
    public void MakeVisible(Point position, bool center)
    {
      if (center)
        SetTopLine(position.Y - GetLinesPerPage() / 2);
      else
        ScrollToPoint(position);
    }

    /// <summary>Creates the control that a new split view shows.</summary>
    public virtual SyntaxEdit CreateSyntaxEdit()
    {
      return new SyntaxEdit();
    }

    protected virtual Selection CreateSelection()
    {
      return new Selection(this);
    }

    protected virtual IScrolling CreateScrolling()
    {
      return new Scrolling(this);
    }

    protected virtual ISyntaxEdit CreateSplitEdit(bool vertical)
    {
      return CreateSyntaxEdit();
    }
  }
}
