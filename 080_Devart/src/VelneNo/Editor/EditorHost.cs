/*
 * Exposes a text editor's marker operations through IEditorView and holds hover-marker settings
 * for an owner view. The constructor takes the editor from the owner's source, and most API
 * methods pass one call to that editor or return a fixed default (null, 0, false, true or an empty
 * string) when there is no editor. The active flag and line mode are stored in the editor, while
 * the margin color is kept here and repaints the owner when it changes. TryHitTest maps a screen
 * point to a text position to find a marker, and RebuildItems refills the markers from a syntax
 * highlighter's segments. CreateState and RestoreState exchange these settings with
 * EditorStateSnapshot.
 */
namespace VelneNo.Editor {
  using System.Collections;
  using System.Drawing;
  using VelneNo.Common;
  using Syntax;

  internal partial class EditorHost : HoverMarkerSettings, IEditorView {
    /// <summary>
    /// Provides the page layout, gutter, client area, coordinate conversion and syntax editor used
    /// by TryHitTest and RebuildItems; may be null.
    /// </summary>
    private EditorHost2 owner;
    /// <summary>
    /// Set only in the constructor; stays null when there is no owner, and the forwarding methods
    /// then return their defaults.
    /// </summary>
    private TextEditor textEditor;
    /// <summary>
    /// Kept in this object rather than in the editor; HasMarginColor compares it with the same
    /// default that ResetMarginColor restores.
    /// </summary>
    private Color marginColor = Defaults.ShadowColor;

    public EditorHost(EditorHost2 owner) {
      this.owner = owner;
      // The explicit cast throws if the owner's source is not a TextEditor.
      if (owner != null) textEditor = (TextEditor)owner.GetSource();
    }

    #region Implementation Methods
    /// <summary>
    /// Проверяет, находится ли в точке маркер текста
    /// </summary>
    protected internal bool TryHitTest(int x, int y, out IMarker marker) {
      // Set first so the out value is null on each path that finds no marker.
      marker = null;

      // Hit testing needs an owner, an active editor and the Highlight bit in the mode; otherwise
      // the result is false.
      if (owner != null && GetIsActive() && (GetMode() & LineStyle2.Highlight) != 0) {
        PageItem page;
        Rectangle rect;

        // In split layout the bounds of the page under the point are used; otherwise the whole
        // client area is used.
        if (owner.GetPages().GetLayoutMode() == LayoutMode.Split) {
          page = owner.GetPages().GetPageAt(x, y);
          rect = page.GetBounds();
        } else
          rect = owner.GetClientRect();

        // Removes the gutter from the left side: an area at X 0 and width 500 with a 40-wide
        // gutter becomes X 40 and width 460, so points over the gutter give false.
        int gutterWidth = ((Gutter)owner.GetGutter()).GetTotalWidth();
        rect.X += gutterWidth;
        rect.Width -= gutterWidth;

        if (!rect.Contains(x, y)) return false;

        // The screen point becomes a text position, and the editor resolves it before the marker
        // lookup.
        Point point = owner.ScreenToText(x, y);
        point = textEditor.ResolvePoint(point.X, point.Y, false, true, false);
        marker = textEditor.FindMarkerAt(point);

        // A disabled marker is still returned through the out parameter, but the method then
        // returns false.
        if (marker != null)
          return !marker.IsDisabled();
        return false;
      }
      return false;
    }
    #endregion

    #region API
    /// <summary>
    /// Adds a marker that covers length characters from start on the line and returns it; null when
    /// there is no editor.
    /// </summary>
    public IMarker FindNode(int line, int start, int length) {
      if (textEditor == null) return null;
      return textEditor.AddLineMarker(line, start, length);
    }

    /// <summary>
    /// Adds a marker at start on the line with no length given, through AddLineMarkerAuto.
    /// </summary>
    public IMarker FindNodeNear(int line, int start) {
      if (textEditor == null) return null;
      return textEditor.AddLineMarkerAuto(line, start);
    }

    /// <summary>
    /// Adds a styled marker between two text points and returns it.
    /// </summary>
    public IMarker FindNodeInRange(Point start, Point end, int style) {
      if (textEditor == null) return null;
      return textEditor.AddMarker(start, end, style);
    }

    /// <summary>
    /// Adds a marker between two text points with no style argument.
    /// </summary>
    public IMarker FindNodeBetween(Point start, Point end) {
      if (textEditor == null) return null;
      return textEditor.AddMarkerAuto(start, end);
    }

    /// <summary>
    /// Adds a marker that carries text on a line span and returns it.
    /// </summary>
    public IMarker InsertNode(int line, int start, int length, string text) {
      if (textEditor == null) return null;
      return textEditor.AddLineMarkerTextAt(line, start, length, text);
    }

    /// <summary>
    /// Adds a text-carrying marker at start on the line with no length given.
    /// </summary>
    public IMarker InsertText(int line, int start, string text) {
      if (textEditor == null) return null;
      return textEditor.AddLineMarkerText(line, start, text);
    }

    /// <summary>
    /// Creates a styled marker that carries text between two text points.
    /// </summary>
    public IMarker InsertNodeAt(Point start, Point end, int style, string text) {
      if (textEditor == null) return null;
      return textEditor.CreateMarker(start, end, style, text);
    }

    /// <summary>
    /// Adds a text-carrying marker between two text points with no style argument.
    /// </summary>
    public IMarker InsertTextAt(Point start, Point end, string text) {
      if (textEditor == null) return null;
      return textEditor.AddMarkerText(start, end, text);
    }

    /// <summary>
    /// Removes the marker at the text position.
    /// </summary>
    public void MoveCaret(Point position) {
      if (textEditor != null) textEditor.RemoveMarker(position);
    }

    /// <summary>
    /// Calls RemoveMarkersOnLine for the line.
    /// </summary>
    public void MoveCaretTo(int line) {
      if (textEditor != null) textEditor.RemoveMarkersOnLine(line);
    }

    /// <summary>
    /// Calls ClearMarkers, the same call that ResetView makes.
    /// </summary>
    public void ClearSelection() {
      if (textEditor != null) textEditor.ClearMarkers();
    }

    public IMarker FindNodeAtPoint(Point position) {
      if (textEditor == null) return null;
      return textEditor.FindMarkerAt(position);
    }

    public IMarker FindNodeAtLine(int line) {
      if (textEditor == null) return null;
      return textEditor.FindMarkerOnLine(line);
    }

    /// <summary>
    /// Fills items with the line's markers through the editor and returns the editor's integer
    /// result; 0 when there is no editor.
    /// </summary>
    public int IndexOfItem(IList items, int line) {
      if (textEditor == null) return 0;
      return textEditor.CollectMarkersOnLine(items, line);
    }

    public int IndexOfItemAt(IList items, Point position) {
      if (textEditor == null) return 0;
      return textEditor.CollectMarkersAt(items, position);
    }

    public int IndexOfItemInRange(IList items, Point start, Point end) {
      if (textEditor == null) return 0;
      return textEditor.CollectMarkersInRange(items, start, end);
    }

    public int CollectItems(IList items) {
      if (textEditor == null) return 0;
      return textEditor.CollectMarkers(items);
    }

    /// <summary>
    /// Passes the list to CloneMarkers, which builds the editor's markers from it.
    /// </summary>
    public void SetItems(IList items) {
      if (textEditor != null) textEditor.CloneMarkers(items);
    }

    /// <summary>
    /// Like SetItems, but passes keepState on to the editor; RebuildItems uses this with true.
    /// </summary>
    public void SetItemsSelected(IList items, bool keepState) {
      if (textEditor != null) textEditor.CloneMarkersKeepState(items, keepState);
    }

    /// <summary>
    /// Returns IsMarkerSetOnLine for the line; false when there is no editor.
    /// </summary>
    public bool CanMoveUp(int line) {
      if (textEditor == null) return false;
      return textEditor.IsMarkerSetOnLine(line);
    }

    public bool CanMoveDown(int line) {
      if (textEditor == null) return false;
      return textEditor.IsMarkerUnsetOnLine(line);
    }

    /// <summary>
    /// Returns true when there is no editor; otherwise returns the value of HasMarkerAt.
    /// </summary>
    public bool IsPointClear(Point position) {
      if (textEditor == null) return true;
      return textEditor.HasMarkerAt(position);
    }

    public bool IsLineClear(int line) {
      if (textEditor == null) return true;
      return textEditor.HasMarkerOnLine(line);
    }

    /// <summary>
    /// Calls DisableMarkersOnLine for the line.
    /// </summary>
    public void ExpandLine(int line) {
      if (textEditor != null) textEditor.DisableMarkersOnLine(line);
    }

    /// <summary>
    /// Calls EnableMarkersOnLine for the line.
    /// </summary>
    public void CollapseLine(int line) {
      if (textEditor != null) textEditor.EnableMarkersOnLine(line);
    }

    /// <summary>
    /// Calls EnableAllMarkersOnLine for the line.
    /// </summary>
    public void ToggleLine(int line) {
      if (textEditor != null) textEditor.EnableAllMarkersOnLine(line);
    }

    /// <summary>
    /// Calls EnableMarkersExceptAt with the position.
    /// </summary>
    public void ToggleAt(Point position) {
      if (textEditor != null) textEditor.EnableMarkersExceptAt(position);
    }

    public void ExpandAll() {
      if (textEditor != null) textEditor.EnableAllMarkers();
    }

    public void CollapseAll() {
      if (textEditor != null) textEditor.DisableAllMarkers();
    }

    public void ExpandItems(IList items) {
      if (textEditor != null) textEditor.EnableMarkers(items);
    }

    public void CollapseItems(IList items) {
      if (textEditor != null) textEditor.DisableMarkers(items);
    }

    /// <summary>
    /// Перестраивает маркеры по результатам синтаксического разбора текста
    /// </summary>
    public void RebuildItems() {
      // Runs only when active, with an owner whose editor reports CanCut; the cast throws if that
      // editor is not a SourceEditor.
      if (GetIsActive() && owner != null && ((SourceEditor)owner.GetEditor()).CanCut()) {
        // The highlighter must get the current lines and reparse before it yields segments, or the
        // segments would reflect older text.
        ISyntaxHighlighter highlighter = (ISyntaxHighlighter)owner.GetEditor().GetSyntaxService();
        highlighter.SetText(owner.GetLines());
        highlighter.Reparse();
        ArrayList segments = new ArrayList();
        highlighter.CollectSegments(segments);
        // The collected segments replace the markers, with keepState set to true.
        SetItemsSelected(segments, true);
      }
    }

    public void ResetView() {
      if (textEditor != null) textEditor.ClearMarkers();
    }

    /// <summary>
    /// Calls UpdateMarkersFromCaret on the editor.
    /// </summary>
    public void Undo() {
      if (textEditor != null) textEditor.UpdateMarkersFromCaret();
    }

    /// <summary>
    /// Calls ApplyHighlightMarkers on the editor.
    /// </summary>
    public void Redo() {
      if (textEditor != null) textEditor.ApplyHighlightMarkers();
    }

    public string GetNodeText(IMarker marker) {
      if (textEditor == null) return string.Empty;
      return textEditor.GetMarkedText(marker);
    }

    /// <summary>
    /// Copies the active flag, mode and margin color; the first two change nothing when there is no
    /// editor, but the margin color is copied in every case.
    /// </summary>
    public void CopyStateFrom(HoverMarkerSettings source) {
      SetIsActive(source.GetIsActive());
      SetMode(source.GetMode());
      SetMarginColor(source.GetMarginColor());
    }

    /// <summary>
    /// Returns the result of SuspendMarkerUpdates; 0 when there is no editor.
    /// </summary>
    public int CountLines() {
      if (textEditor == null) return 0;
      return textEditor.SuspendMarkerUpdates();
    }

    /// <summary>
    /// Returns the result of ResumeMarkerUpdates; 0 when there is no editor.
    /// </summary>
    public int CountItems() {
      if (textEditor == null) return 0;
      return textEditor.ResumeMarkerUpdates();
    }

    public virtual void ClearFlag() {
      SetIsActive(false);
    }

    public virtual void ResetMode() {
      SetMode(Defaults.DefaultSyntaxFlags);
    }

    public virtual void ResetMarginColor() {
      SetMarginColor(Defaults.ShadowColor);
    }

    /// <summary>
    /// True only when the margin color differs from the default.
    /// </summary>
    public bool HasMarginColor() {
      return marginColor != Defaults.ShadowColor;
    }

    /// <summary>
    /// True when the editor's line style differs from the default flags; with no editor, None is
    /// compared with the defaults.
    /// </summary>
    public bool HasCustomMode() {
      return !(GetMode() == Defaults.DefaultSyntaxFlags);
    }
    #endregion

    #region Индексаторы-свойства
    public int GetFirstIndex() {
      if (textEditor == null) return 0;
      return textEditor.GetMarkerCount();
    }

    public int GetLastIndex() {
      if (textEditor == null) return 0;
      return textEditor.GetMarkerVersion();
    }

    /// <summary>
    /// Reads the editor's editing-enabled flag; false when there is no editor.
    /// </summary>
    public bool GetIsActive() {
      if (textEditor == null) return false;
      return textEditor.GetEditingEnabled();
    }

    public void SetIsActive(bool value) {
      if (textEditor != null) textEditor.SetEditingEnabled(value);
    }

    /// <summary>
    /// Reads the editor's line style; None when there is no editor.
    /// </summary>
    public LineStyle2 GetMode() {
      if (textEditor == null) return LineStyle2.None;
      return textEditor.GetLineStyle();
    }

    public void SetMode(LineStyle2 value) {
      if (textEditor != null) textEditor.SetLineStyle(value);
    }

    public Color GetMarginColor() {
      return marginColor;
    }

    /// <summary>
    /// Only a real change stores the color and repaints the owner, which is cast to PaintSurface.
    /// </summary>
    public void SetMarginColor(Color value) {
      if (marginColor != value) {
        marginColor = value;
        if (owner != null) ((PaintSurface)owner).Invalidate();
      }
    }

    /// <summary>
    /// The snapshot is bound to this host but captures nothing yet; its getters read this host live
    /// until Capture is called.
    /// </summary>
    public object CreateState() {
      return new EditorStateSnapshot(this);
    }

    /// <summary>
    /// Throws if state is not an EditorStateSnapshot; Apply binds the snapshot to this host and
    /// pushes the stored values to it.
    /// </summary>
    public void RestoreState(object state) {
      ((EditorStateSnapshot)state).Apply(this);
    }
    #endregion
  }
}
