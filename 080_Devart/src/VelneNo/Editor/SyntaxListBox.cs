namespace VelneNo.Editor {
using System;
using System.Drawing;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;

using VelneNo.Common;
using VelneNo.Syntax;

/// <summary>
/// Represents an owner-drawn, filterable, multi-column list box.
/// </summary>
[ToolboxItem(false),
 DesignTimeVisible(false)]
internal class SyntaxListBox : System.Windows.Forms.ListBox {
  // Fields
  private bool filterEnabled;
  private IItemCollection document;
  private IStyleList styles;
  private ArrayList strWidths;
  private int maxWidth;
  private Canvas meas;
  private WrappingRenderer ms;
  private EventHandler changed;
  private System.Windows.Forms.ImageList imageList;
  private string filterText = String.Empty;
  /// <summary>
  /// These keys are passed on to the list in OnKeyDown, while the other keys listed in
  /// Defaults.NavigationKeys are marked handled.
  /// </summary>
  private Keys[] navigationKeys = new Keys[] { Keys.Up, Keys.Down, Keys.PageUp, Keys.PageDown };

  // Constructors

  /// <summary>
  /// Initializes a new instance of the SyntaxListBox class.
  /// </summary>
  public SyntaxListBox()
  {
    this.styles = new StyleList();
    this.strWidths = new ArrayList();
    this.meas = new DrawContext();
    // The measuring context must get the control's font before the renderer is built on it, or
    // item widths would use a different font.
    this.meas.SetFont(this.Font);
    this.ms = new WrappingRenderer(this.meas, null);

    this.DrawMode = DrawMode.OwnerDrawVariable;
    this.BorderStyle = BorderStyle.None;
    this.HorizontalScrollbar = true;
    // Sorting reorders the displayed items, so drawing and selection map a displayed position back
    // to the data index through NamedIndex.
    this.Sorted = true;
  }
  //*************************************************************************


  // Private methods

  /// <summary>
  /// Measures the specified string width.
  /// </summary>
  private int MeasureString(string text, FontStyle fontStyle) {
    if(text != null) {
      this.meas.SetFontStyle(fontStyle);
      short[] breakPoints = null;
      // Colorize may rewrite the text and fill breakPoints, so the measured width matches what
      // DrawString draws.
      this.ms.Colorize(0, fontStyle, ref text, ref breakPoints);
      return this.ms.MeasureWidth(text, breakPoints, 0, text.Length);
    }
    return 0;
  }
  //*************************************************************************

  /// <summary>
  /// Draws the specified string on the specified position.
  /// </summary>
  private void DrawString(Rectangle positionBounds, string s, Color color, FontStyle fontStyle) {
    if(s != null) {
      this.meas.SetForeColor(color);
      this.meas.SetOpaque(false);
      this.meas.SetFontStyle(fontStyle);
      short[] breakPoints = null;
      this.ms.Colorize(0, fontStyle, ref s, ref breakPoints);
      this.ms.DrawLineRuns(0, s, breakPoints, positionBounds.Location, positionBounds);
    }
  }
  //*************************************************************************

  /// <summary>
  /// Translates the selected list item index to the original data index.
  /// </summary>
  protected internal int GetSelectedDataIndex() {
    return this.GetDataIndex(this.SelectedIndex);
  }
  //*************************************************************************

  /// <summary>
  /// Translates the displayed list item index to the original data index.
  /// </summary>
  protected internal int GetDataIndex(int itemIndex) {
    // With no filter and no sorting the displayed position is the data index. An out-of-range
    // index, such as -1 for no selection, is returned unchanged.
    if(!this.filterEnabled && !Sorted)
      return itemIndex;
    if(itemIndex >= 0 && itemIndex < this.Items.Count)
      return ((NamedIndex)this.Items[itemIndex]).Index;

    return itemIndex;
  }
  //*************************************************************************

  /// <summary>
  /// Rebuilds the items of the SyntaxListBox control.
  /// </summary>
  protected virtual void RebuildItems() {
    this.BeginUpdate();
    try {
      this.Items.Clear();
      this.strWidths.Clear();
      this.maxWidth = 0;
      this.ms.SetSource(this.document);
      if(this.document != null) {
        for(int i = 0; i < this.document.Count; i++) {
          string s = this.document.GetItemText(i);
          // Each kept item keeps its source position i, so sorting and filtering do not lose the
          // mapping back to the document.
          if(this.PassesFilter(s))
            this.Items.Add(new NamedIndex(s, i));
        }
        for(int i = 0; i < this.document.GetSubItemCount(); i++) {
          int w = 0;
          if(this.document.HasSubItem(i)) {
            // Columns without a style entry are measured in the regular font.
            IStyle s = i < this.styles.Count ? this.GetStyle(i) : null;
            // Only rows that pass the filter count toward the column width, so the columns shrink
            // as the filter narrows the list.
            for(int j = 0; j < this.document.Count; j++)
              if(this.PassesFilter(this.document.GetItemNames()[j]))
                w = Math.Max(w, this.MeasureString(this.document.GetSubItemText(j, i),
                            s != null ? s.FontStyle : FontStyle.Regular));
            // Every column that has sub items gets a fixed padding on top of its widest text; a
            // column without them keeps width 0 but still has a slot in strWidths.
            w += Defaults.PairCount;
          }
          // strWidths gets exactly one entry per sub-item column, which OnDrawItem reads by column
          // number.
          this.maxWidth += w;
          this.strWidths.Add(w);
        }
      }
      this.UpdateLayout();
    }
    finally {
      this.EndUpdate();
    }
  }
  //*************************************************************************

  /// <summary>
  /// Updates the measuring resources when the font changes.
  /// </summary>
  /// <param name="e">Event arguments.</param>
  protected override void OnFontChanged(EventArgs e)
  {
    base.OnFontChanged(e);
    // The cached metrics are dropped before the new font is set, so the item height is recomputed
    // from it.
    this.meas.Invalidate();
    this.meas.SetFont(this.Font);
    this.RefreshAndSelect(this.SelectedIndex);
  }
  //*************************************************************************

  /// <summary>
  /// Marks escape keys other than navigation keys and Tab as handled.
  /// </summary>
  /// <param name="e">Event arguments.</param>
  protected override void OnKeyDown(KeyEventArgs e)
  {
    // Keys the editor treats as navigation but this list does not handle are marked handled,
    // except Tab, which is passed on.
    if(Array.IndexOf(Defaults.NavigationKeys, e.KeyCode) >= 0 &&
                       Array.IndexOf(navigationKeys, e.KeyCode) < 0)
      e.Handled = (e.KeyCode != Keys.Tab);
    base.OnKeyDown(e);
  }
  //*****************************************************

  /// <summary>
  /// Checks whether the specified string value is acceptable according to the current list filter value.
  /// </summary>
  /// <param name="s">A string value to be checked.</param>
  protected virtual bool PassesFilter(string s) {
    // Matching is a case-insensitive prefix test; a null or empty filter, or a turned-off filter,
    // lets every item through.
    if(this.filterEnabled && this.filterText != null && this.filterText != String.Empty)
      return s.ToLower().StartsWith(this.filterText.ToLower());
    return true;
  }
  //*************************************************************************

  /// <summary>
  /// Updates the item height and horizontal extent of the SyntaxListBox control.
  /// </summary>
  protected internal void UpdateLayout()
  {
    // Item height is the text line height plus fixed padding, raised to the image height so icons
    // are not clipped.
    int height = this.meas.CharHeight + Defaults.SecondaryPairCount;

    if(this.imageList != null)
      height = Math.Max(height, this.imageList.ImageSize.Height);

    this.ItemHeight = height;
    // With columns the scroll width is the sum of the column widths; without them it is only the
    // image width plus padding, or 0 when there is no image list.
    this.HorizontalExtent = (this.document != null && this.document.GetSubItemCount() != 0) ? this.maxWidth
      : this.imageList != null ? this.imageList.ImageSize.Width + Defaults.PairCount : 0;

    if(this.Changed != null)
      this.Changed(this, EventArgs.Empty);
  }
  //*************************************************************************

  /// <summary>
  /// Measures the specified item.
  /// </summary>
  /// <param name="e">Event arguments.</param>
  protected override void OnMeasureItem(MeasureItemEventArgs e)
  {
    base.OnMeasureItem(e);
    if(this.imageList != null)
      e.ItemHeight = Math.Max(e.ItemHeight, this.imageList.ImageSize.Height);
  }
  //*************************************************************************

  /// <summary>
  /// Draws the specified item.
  /// </summary>
  /// <param name="e">Event arguments.</param>
  protected override void OnDrawItem(DrawItemEventArgs e)
  {
    // e.Index is a displayed position, so it is mapped back to the data index before any document
    // lookup.
    int index = this.GetDataIndex(e.Index);
    if(this.document == null || index < 0 || index >= this.document.Count) {
      base.OnDrawItem(e);
      return;
    }

    bool disabled = ( e.State & DrawItemState.Disabled ) != 0;
    bool focused = ( ( e.State & DrawItemState.Focus ) != 0 ) && ( ( e.State & DrawItemState.NoFocusRect ) == 0 );
    bool selected = ( e.State & DrawItemState.Selected ) != 0;

    Size imgSize = this.imageList != null
      ? new Size( this.imageList.ImageSize.Width + Defaults.PairCount, this.imageList.ImageSize.Height )
      : new Size( 0, 0 );

    if ( this.imageList != null )
    {
      // This cast requires the document to be an ItemCollection whenever an image list is set.
      int imageIndex = ((ItemCollection)this.document).GetItemImageIndex( index );
      if ( imageIndex >= 0 && imageIndex < this.imageList.Images.Count )
        this.imageList.Draw( e.Graphics, e.Bounds.Left, e.Bounds.Top + ( e.Bounds.Height - imgSize.Height ) / 2, imageIndex );
      // The transform shifts later drawing right by the image width; left below also adds that
      // width.
      e.Graphics.TranslateTransform( imgSize.Width, 0 );
    }
    e.DrawBackground();
    if ( focused )
      e.DrawFocusRectangle();

    Rectangle bounds = e.Bounds;

    int left = bounds.Left + imgSize.Width;

    this.meas.StartDrawing( e.Graphics );
    try
    {
      for ( int i = 0; i < this.document.GetSubItemCount(); i++)
      {
        IStyle ts = i < this.styles.Count ? this.GetStyle( i ) : null;
        // A column whose style is inactive is skipped and takes no horizontal space, so the
        // columns after it move left.
        if (ts == null || ts.IsActive)
        if (this.document.HasSubItem(i))
        {
          Color color = ts != null ? ts.Color : this.ForeColor;

          int cellWidth = (int)this.strWidths[i];
          Rectangle cellBounds = new Rectangle( left, e.Bounds.Top, cellWidth, e.Bounds.Height );
          // Disabled and selected states replace the column color, with disabled taking
          // precedence.
          if ( disabled )
            color = Defaults.DisabledTextColor;
          else if ( selected )
            color = Defaults.SelectedTextColor;
          this.DrawString(cellBounds, this.document.GetSubItemText(index, i), color, ts != null ? ts.FontStyle : FontStyle.Regular);
          left += cellWidth;
        }
      }
    }
    finally
    {
      // EndDrawing runs even if drawing throws, so StartDrawing and EndDrawing always stay paired.
      this.meas.EndDrawing();
    }
  }
  //*************************************************************************

  /// <summary>
  /// Rebuilds the list and selects the specified item.
  /// </summary>
  public void RefreshAndSelect(int itemIndex)
  {
    // The update block covers both the rebuild and the selection, so the list is redrawn once.
    this.BeginUpdate();
    try
    {
      this.Rebuild();
      // itemIndex is a displayed position; when it is out of range, for example after the filter
      // empties the list, no selection is made.
      if ( itemIndex >= 0 && itemIndex < this.Items.Count )
        this.SelectedIndex = itemIndex;
    }
    finally
    {
      this.EndUpdate();
    }
  }
  //*************************************************************************

  /// <summary>
  /// Rebuilds the SyntaxListBox control.
  /// </summary>
  public void Rebuild() {
    this.RebuildItems();
  }
  //*************************************************************************

  /// <summary>
  /// Returns the column style at the specified position.
  /// </summary>
  public IStyle GetStyle(int column) {
    return this.styles.GetStyle(column);
  }
  //*************************************************************************

  /// <summary>
  /// Removes all column styles.
  /// </summary>
  public void ClearStyles() {
    this.styles.Clear();
  }
  //*************************************************************************

  /// <summary>
  /// Adds a column style to the SyntaxListBox control.
  /// </summary>
  public IStyle AddStyle() {
    IStyle result = new TextStyle();
    this.styles.Add(result);
    return result;
  }
  //*************************************************************************

  /// <summary>
  /// Inserts a column style at the specified index.
  /// </summary>
  public IStyle InsertStyle(int index) {
    IStyle result = new TextStyle();
    this.styles.Insert(index, result);
    return result;
  }
  //**************************************************************************

  /// <summary>
  /// Removes the column style at the specified position.
  /// </summary>
  public void RemoveStyle(int index) {
    this.styles.RemoveAt(index);
  }
  //*************************************************************************

  // Properties

  /// <summary>
  /// Gets the internal list of column styles.
  /// </summary>
  protected internal IStyleList Styles {
    get { return this.styles; }
  }
  //*************************************************************************

  /// <summary>
  /// Gets or sets whether the list filter is turned on.
  /// </summary>
  public bool FilterEnabled {
    get { return this.filterEnabled; }
    set {
      if(this.filterEnabled != value) {
        this.filterEnabled = value;
        // Turning the filter on or off rebuilds the list and selects the first item.
        this.RefreshAndSelect(0);
      }
    }
  }
  //*************************************************************************

  /// <summary>
  /// Gets or sets the list filter prefix.
  /// </summary>
  public string FilterText {
    get { return this.filterText; }
    set {
      if(this.filterText != value) {
        this.filterText = value;
        // A new filter text only rebuilds the list while filtering is on; otherwise it is stored
        // for later.
        if(this.filterEnabled)
          this.RefreshAndSelect(0);
      }
    }
  }
  //*************************************************************************

  /// <summary>
  /// Gets the number of column styles.
  /// </summary>
  public int StyleCount {
    get { return this.styles.Count; }
  }
  //*************************************************************************

  /// <summary>
  /// Gets or sets the item collection shown in the SyntaxListBox control.
  /// </summary>
  public IItemCollection Document {
    get { return this.document; }
    set {
      // The check compares references, so assigning the same collection again does not rebuild,
      // even if its contents changed.
      if((object)this.document != (object)value) {
        this.document = value;
        this.RebuildItems();
      }
    }
  }
  //*************************************************************************

  /// <summary>
  /// Gets the total width of the list.
  /// </summary>
  public int TotalWidth {
    get { return this.maxWidth; }
  }
  //*************************************************************************

  /// <summary>
  /// Gets or sets the ImageList used by the SyntaxListBox.
  /// </summary>
  public ImageList Images {
    get { return this.imageList; }
    set {
      if((object)this.imageList != (object)value) {
        this.imageList = value;
        // A new image list can change both the item height and the horizontal extent.
        this.UpdateLayout();
      }
    }
  }
  //*************************************************************************

  /// <summary>
  /// Gets array of keys responsible for list navigation.
  /// </summary>
  public Keys[] NavigationKeys {
    get { return this.navigationKeys; }
  }
  //*************************************************************************

  /// <summary>
  /// Gets or sets the handler which is called when the list layout changes.
  /// </summary>
  public EventHandler Changed {
    get { return this.changed; }
    set { this.changed = value; }
  }
  //*************************************************************************
} // class SyntaxListBox
} // namespace VelneNo.Editor
