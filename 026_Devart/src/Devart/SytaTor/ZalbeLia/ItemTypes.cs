/*
 * Provides drawing and measuring helpers for a tree-grid cell whose text is split into separately
 * coloured segments, along with event payloads for filtering, item property changes and
 * cancellable tree actions. ColoredTextRenderer reads an array of TextColor segments for the
 * current row and column, joins them to measure the cell, and paints them left to right, moving
 * the bounds right by each segment's measured width. PaintUtils is the shared text and shape
 * layer: its text methods all pass the same NoPrefix, PreserveGraphicsClipping and NoPadding
 * flags, so a measured width matches the drawn width. Its rounded-rectangle methods build a
 * four-arc path and draw or fill it with antialiasing. The event argument classes mostly hold
 * values fixed at construction, with a few settable members for handlers to write into.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using System.Text;
using System.Runtime.CompilerServices;

using Devart.SytaTor.ZalbeLia;
using System.Drawing.Drawing2D;

namespace Devart.SytaTor.ZalbeLia
{
  /// <summary>
  /// One coloured piece of a cell's text; the renderer treats a cell value as an array of these and
  /// draws them in array order.
  /// </summary>
  public struct TextColor
  {
    [MethodImpl(MethodImplOptions.NoInlining)]
    public TextColor(string text, Color foreColor)
    {
      this.Text = text;
      this.ForeColor = foreColor;
    }

    public string Text;

    public Color ForeColor;
  }
}
namespace ColoredText
{
  using Renderers;
  using TreeRendering;
  using TreeGridControls;
  using PaintEvents;


  /// <summary>
  /// Paints a cell as consecutive coloured segments, or as one string in a single colour when the
  /// focused cell sits in a focused view and a selected colour was supplied.
  /// </summary>
  internal class ColoredTextRenderer : CellRendererBase
  {
    /// <summary>
    /// Runs the font-only constructor first, then stores the selected colour and turns
    /// single-colour mode on.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public ColoredTextRenderer(Color foreColor, Font font) : this(font)
    {
      this.selectedForeColor = foreColor;
      this.useSelectedColor = true;
    }

    /// <summary>
    /// With this constructor useSelectedColor stays false, so segments keep their own colours even
    /// on the focused row.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public ColoredTextRenderer(Font font)
    {
      this.font = font;
      this.useSelectedColor = false;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    private TextColor[] GetColoredTexts(RenderContext context)
    {
      // Reads the cell value as TextColor[] for this row's item and column; GetText and Paint
      // iterate it directly, so they expect a non-null array.
      return context.GetTreeView().View.U0rWYq3eFs<TextColor[]>(context.Row.Item, context.Column);
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    private string GetText(RenderContext context)
    {
      // Joins all segments with no separator: {"ab", Red} and {"cd", Blue} give "abcd", and an
      // empty array gives an empty string.
      StringBuilder builder = new StringBuilder();
      TextColor[] textColorArray = this.GetColoredTexts(context);
      for (int i = 0; i < textColorArray.Length; i++)
      {
        builder.Append(textColorArray[i].Text);
      }
      return builder.ToString();
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    private Size MeasureText(Graphics graphics, string text)
    {
      // Uses the renderer's font with PaintUtils's shared flags, so the result matches what
      // PaintUtils.DrawString renders.
      return PaintUtils.MeasureText(graphics, text, this.font);
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public override int MeasureWidth(Graphics graphics, RenderContext context)
    {
      // The reported width is that of the whole joined text, which is the same string Paint
      // measures to place the text vertically.
      return this.MeasureText(graphics, this.GetText(context)).Width;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public override void Paint(PaintArgs args)
    {
      TreeTableView treeView = args.GetTreeView();
      string text = this.GetText(args);
      Size size = this.MeasureText(args.Canvas, text);
      // Only the Y of the centred point is used, so text starts at the cell's left edge but is
      // centred vertically: a cell height of 20 and a text height of 13 give an offset of
      // (20-13+1)/2 = 4.
      Point point = this.CenterPoint(args.Bounds, size.Width, size.Height);
      // The drawing rectangle keeps the cell's full width and runs from the centred Y to the cell
      // bottom.
      Rectangle bounds = Rectangle.FromLTRB(args.Bounds.Left, point.Y, args.Bounds.Right, args.Bounds.Bottom);
      // Single-colour mode needs all three conditions: this cell is focused, the tree view itself
      // has focus, and the two-argument constructor was used.
      if (((args.IsFocused && treeView.IsFocused()) && this.useSelectedColor))
      {
        // Draws the joined string in one pass in the selected colour and ignores the per-segment
        // colours.
        PaintUtils.DrawString(args.Canvas, text, this.font, bounds, this.selectedForeColor, TextFormatFlags.EndEllipsis);
      }
      else
      {
        foreach (TextColor color3 in this.GetColoredTexts(args))
        {
          PaintUtils.DrawString(args.Canvas, color3.Text, this.font, bounds, color3.ForeColor, TextFormatFlags.EndEllipsis);
          // Moves to the end of this segment: with bounds at X=10 and width 100, a 30-pixel
          // segment leaves the next one at X=40 with width 70.
          int width = this.MeasureText(args.Canvas, color3.Text).Width;
          bounds = new Rectangle(bounds.X + width, bounds.Y, bounds.Width - width, bounds.Height);
        }
      }
    }

    private Color selectedForeColor;
    private Font font;
    private bool useSelectedColor;
  }
}
namespace Devart.SytaTor.ZalbeLia
{
  #region Filter item selection changed event args
  /// <summary>
  /// Carries the previous and new filter strings and the rows that match the new filter.
  /// ActivateSelection and SelectedIndex are its only settable members, so a handler can write a
  /// selection choice into them.
  /// </summary>
  public class FilterEventArgs : EventArgs
  {
    [MethodImpl(MethodImplOptions.NoInlining)]
    public FilterEventArgs(string oldFilter, string newFilter, IList<TreeTableRow> filteredRows)
    {
      this.oldFilter = oldFilter;
      this.newFilter = newFilter;
      this.filteredRows = filteredRows;
    }

    public string OldFilter
    {
      [MethodImpl(MethodImplOptions.NoInlining)]
      get
      {
        return this.oldFilter;
      }
    }

    public string NewFilter
    {
      [MethodImpl(MethodImplOptions.NoInlining)]
      get
      {
        return this.newFilter;
      }
    }

    public IList<TreeTableRow> FilteredRows
    {
      [MethodImpl(MethodImplOptions.NoInlining)]
      get
      {
        return this.filteredRows;
      }
    }

    public bool ActivateSelection
    {
      [MethodImpl(MethodImplOptions.NoInlining)]
      get
      {
        return this.activateSelection;
      }
      [MethodImpl(MethodImplOptions.NoInlining)]
      set
      {
        this.activateSelection = value;
      }
    }

    /// <summary>
    /// Starts at 0 and is not checked against FilteredRows.Count here.
    /// </summary>
    public int SelectedIndex
    {
      [MethodImpl(MethodImplOptions.NoInlining)]
      get
      {
        return this.selectedIndex;
      }
      [MethodImpl(MethodImplOptions.NoInlining)]
      set
      {
        this.selectedIndex = value;
      }
    }

    private string oldFilter;
    private string newFilter;
    private IList<TreeTableRow> filteredRows;
    private bool activateSelection;
    private int selectedIndex;
  }
  #endregion

  #region Item property changed event args
  /// <summary>
  /// Describes one property change on an item: the item, its internal index, the property name, and
  /// the values before and after the change, all fixed at construction.
  /// </summary>
  public class ItemPropertyArgs : EventArgs
  {
    [MethodImpl(MethodImplOptions.NoInlining)]
    public ItemPropertyArgs(object item, int internalIndex, string propertyName, object oldValue, object value)
    {
      this.item = item;
      this.internalIndex = internalIndex;
      this.propertyName = propertyName;
      this.oldValue = oldValue;
      this.value = value;
    }
    
    public object Item
    {
      [MethodImpl(MethodImplOptions.NoInlining)]
      get { return this.item; }
    }
    
    public int InternalIndex
    {
      [MethodImpl(MethodImplOptions.NoInlining)]
      get { return this.internalIndex; }
    }
    
    public string PropertyName
    {
      [MethodImpl(MethodImplOptions.NoInlining)]
      get { return this.propertyName; }
    }

    public object OldValue
    {
      [MethodImpl(MethodImplOptions.NoInlining)]
      get { return this.oldValue; }
    }
    
    public object Value
    {
      [MethodImpl(MethodImplOptions.NoInlining)]
      get { return this.value; }
    }

    private object item;
    private int internalIndex;
    private string propertyName;
    private object oldValue;
    private object value;
  }
  #endregion
  
  public static class PaintUtils
  {
    /// <summary>
    /// A proposed size that is effectively unlimited, so the measurement is not limited by any
    /// layout box.
    /// </summary>
    private static readonly Size MaxSize = new Size(int.MaxValue, int.MaxValue);

    [MethodImpl(MethodImplOptions.NoInlining)]
    public static Size MeasureText(Graphics g, string text, Font font)
    {
      // NoPadding removes the side margins TextRenderer adds by default, and NoPrefix stops '&'
      // from being treated as a mnemonic marker; both DrawString overloads use the same base
      // flags, so the measured width and the drawn width agree.
      return TextRenderer.MeasureText(g, text, font, MaxSize, TextFormatFlags.NoPrefix | TextFormatFlags.PreserveGraphicsClipping | TextFormatFlags.NoPadding);
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public static void DrawString(Graphics g, string text, Font font, Rectangle bounds, Color color)
    {
      TextRenderer.DrawText(g, text, font, bounds, color, TextFormatFlags.NoPrefix | TextFormatFlags.PreserveGraphicsClipping | TextFormatFlags.NoPadding);
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public static void DrawString(Graphics g, string text, Font font, Rectangle bounds, Color color, TextFormatFlags additionalFlags)
    {
      // Extra flags are OR-ed onto the base set, for example EndEllipsis from ColoredTextRenderer.
      TextRenderer.DrawText(g, text, font, bounds, color, TextFormatFlags.NoPrefix | TextFormatFlags.PreserveGraphicsClipping | TextFormatFlags.NoPadding | additionalFlags);
    }
    
    #region Rounded Rectangle methods

    [MethodImpl(MethodImplOptions.NoInlining)]
    public static GraphicsPath GetRoundedRectangle(Rectangle rect, float cornerRadius)
    {
      return PaintUtils.GetRoundedRectangle(rect.Left, rect.Top, rect.Right, rect.Bottom, cornerRadius);
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public static GraphicsPath GetRoundedRectangle(float x1, float y1, float x2, float y2, float radius)
    {
      // Each corner arc lies in a square whose side is twice the radius. For example,
      // (0,0)-(100,50) with radius 5 uses 10x10 squares, going clockwise from the top-left arc at
      // 180 degrees.
      float num = radius * 2f;
      GraphicsPath path = new GraphicsPath();
      path.AddArc(x1, y1, num, num, 180f, 90f);
      path.AddArc(x2 - num, y1, num, num, 270f, 90f);
      path.AddArc(x2 - num, y2 - num, num, num, 0f, 90f);
      path.AddArc(x1, y2 - num, num, num, 90f, 90f);
      // AddArc joins each arc to the previous one with a straight edge; closing the figure adds
      // the last edge, from the bottom-left arc back to the first arc.
      path.CloseAllFigures();
      return path;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public static void DrawRoundedRectangle(Graphics g, Pen pen, float x, float y, float width, float height, float radius)
    {
      // The path is disposed in finally once drawing is done.
      GraphicsPath path = PaintUtils.GetRoundedRectangle(x, y, x + width, y + height, radius);
      // The caller's smoothing mode is saved and restored in finally, so the antialiasing set here
      // does not carry over to later drawing, even if DrawPath throws.
      SmoothingMode smoothingMode = g.SmoothingMode;
      try
      {
        g.SmoothingMode = SmoothingMode.AntiAlias;
        g.DrawPath(pen, path);
      }
      finally
      {
        g.SmoothingMode = smoothingMode;
        path.Dispose();
      }
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public static void FillRoundedRectangle(Graphics g, Brush brush, float x, float y, float width, float height, float radius)
    {
      // Mirrors the draw overload: width and height become the far corner (x+width, y+height), and
      // the smoothing mode is restored and the path disposed in finally.
      GraphicsPath path = PaintUtils.GetRoundedRectangle(x, y, x + width, y + height, radius);
      SmoothingMode smoothingMode = g.SmoothingMode;
      try
      {
        g.SmoothingMode = SmoothingMode.AntiAlias;
        g.FillPath(brush, path);
      }
      finally
      {
        g.SmoothingMode = smoothingMode;
        path.Dispose();
      }
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public static void DrawRoundedRectangle(Graphics g, Pen pen, Rectangle rectangle, float radius)
    {
      PaintUtils.DrawRoundedRectangle(g, pen, (float)rectangle.X, (float)rectangle.Y, (float)rectangle.Width, (float)rectangle.Height, radius);
    }
    
    [MethodImpl(MethodImplOptions.NoInlining)]
    public static void FillRoundedRectangle(Graphics g, Brush brush, Rectangle rectangle, float radius)
    {
      PaintUtils.FillRoundedRectangle(g, brush, (float)rectangle.X, (float)rectangle.Y, (float)rectangle.Width, (float)rectangle.Height, radius);
    }
    #endregion
  }
  
  #region Tree item cancel event args
  /// <summary>
  /// Payload for a tree action that a handler can veto: Cancel starts false and is the only
  /// publicly settable member, while RowPath can only be set by the constructor.
  /// </summary>
  public class TreeCancelEventArgs : EventArgs
  {
    [MethodImpl(MethodImplOptions.NoInlining)]
    public TreeCancelEventArgs(object item, TreePath rowPath)
    {
      this.item = item;
      this.RowPath = rowPath;
    }
    
    public object Item
    {
      [MethodImpl(MethodImplOptions.NoInlining)]
      get { return this.item; }
    }
    
    public TreePath RowPath
    {
      [MethodImpl(MethodImplOptions.NoInlining)]
      get { return this.rowPath; }
      [MethodImpl(MethodImplOptions.NoInlining)]
      private set { this.rowPath = value; }
    }
    
    public bool Cancel { 
      [MethodImpl(MethodImplOptions.NoInlining)]
      get { return this.cancel; }
      [MethodImpl(MethodImplOptions.NoInlining)]
      set { this.cancel = value; }
}

    private object item;
    private TreePath rowPath;
    private bool cancel;
  }
  #endregion
}
