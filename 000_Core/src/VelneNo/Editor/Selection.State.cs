using System.Drawing;

namespace VelneNo.Editor
{
  /// <summary>The mouse-selection state and the selection colours of the edit's selection.</summary>
  internal partial class Selection
  {
    private SelectionState selectionState;
    private Color inActiveBackColor = SystemColors.InactiveCaption;
    private bool highlighted;

    /// <summary>How the mouse selection begun by <see cref="StartSelection"/> grows (None: no mouse selection).</summary>
    public SelectionState SelectionState
    {
      get { return selectionState; }
      set { selectionState = value; }
    }

    /// <summary>The selection's back colour while the edit has no focus.</summary>
    public Color InActiveBackColor
    {
      get { return inActiveBackColor; }
      set { inActiveBackColor = value; }
    }

    /// <summary>True while the selection is one made by <see cref="SetHighlightedSelection"/> (a found match) and not changed since.</summary>
    public bool IsHighlighted
    {
      get { return highlighted && !IsEmpty; }
    }

    /// <summary>Makes the caret position the fixed end of the selection; with <paramref name="keep"/> an anchor inside the selection stays.</summary>
    public void UpdateSelStart(bool keep)
    {
      Controller.SetAnchor(owner.Position, keep);
    }

    /// <summary>Begins a mouse selection from the current selection (or the caret): dragging extends it.</summary>
    public void StartSelection()
    {
      Rectangle rect = SelectionRect;
      Controller.SetAnchor(IsEmpty ? owner.Position : new Point(rect.X, rect.Y), false);
      selectionState = SelectionState.Select;
    }

    /// <summary>Ends the mouse selection.</summary>
    public void EndSelection()
    {
      selectionState = SelectionState.None;
    }

    /// <summary>Extends the selection from its start (or the caret) to the end of the text.</summary>
    public void SelectFileEnd()
    {
      EditorHost2 host = (EditorHost2)owner;
      Rectangle rect = SelectionRect;
      Point start = IsEmpty ? owner.Position : new Point(rect.X, rect.Y);
      int last = host.GetBuffer().Count - 1;
      Point end = last < 0 ? start : new Point(host.GetBuffer().GetLineText(last).Length, last);
      owner.Position = end;
      SetSelection(SelectionType.Stream, start, end);
      highlighted = false;
    }

    /// <summary>Selects <paramref name="rect"/> as a found match (shown highlighted until the selection changes).</summary>
    public void SetHighlightedSelection(SelectionType type, Rectangle rect)
    {
      SetSelection(type, rect);
      highlighted = true;
    }
  }
}
