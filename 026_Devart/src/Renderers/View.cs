/*
 * Defines the contract for tree-grid cell renderers and the context objects passed to them. A
 * renderer subclass must measure a cell's width and paint it, while the base key and mouse hooks
 * each return false unless overridden. RenderContext holds the owning view plus public Row, Column
 * and Index fields that its creator fills in. PaintArgs adds the canvas, bounds and focus and
 * hover flags, and MouseArgs adds the pointer location and button, so paint and mouse calls each
 * receive a RenderContext carrying the row and column.
 */
using System;
using Devart.SytaTor.ZalbeLia;
using System.Drawing;
using System.Windows.Forms;
using System.Drawing.Drawing2D;
using System.Runtime.CompilerServices;

namespace Renderers
{
  using TreeRendering;
  using MouseEvents;
  using PaintEvents;

  #region Base Treeview Renderer
  internal abstract class CellRendererBase
  {
    [MethodImpl(MethodImplOptions.NoInlining)]
    protected Point CenterPoint(Rectangle rectangle, int width, int height)
    {
      // Leftover space is split evenly, with the odd pixel going before the item: a width of 21
      // around an item of 10 gives (21-10+1)/2 = 6, and an item larger than the rectangle gives a
      // negative offset.
      int num = ((rectangle.Width - width) + 1) / 2;
      int num2 = ((rectangle.Height - height) + 1) / 2;
      return new Point(rectangle.X + num, rectangle.Y + num2);
    }

    public abstract int MeasureWidth(Graphics graphics, RenderContext context);
    public abstract void Paint(PaintArgs args);

    /// <summary>
    /// Input hooks return false here; a renderer overrides only the ones it reacts to.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public virtual bool HandleKey(Keys key, RenderContext context)
    {
      return false;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public virtual bool OnMouseClick(MouseArgs args)
    {
      return false;
    }
    
    [MethodImpl(MethodImplOptions.NoInlining)]
    public virtual bool OnMouseDoubleClick(MouseArgs args)
    {
      return false;
    }

  }
  #endregion
}

namespace TreeRendering
{
  using System;
  using System.Runtime.CompilerServices;

  #region Draw item base settings
  internal class RenderContext
  {
    [MethodImpl(MethodImplOptions.NoInlining)]
    public RenderContext(TreeGridControls.TreeTableView treeView)
    {
      this.treeView = treeView;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public TreeGridControls.TreeTableView GetTreeView()
    {
      return this.treeView;
    }
    
    /// <summary>
    /// Public fields assigned by whoever builds the context; the constructor sets only the view.
    /// </summary>
    public Devart.SytaTor.ZalbeLia.TreeTableRow Row;
    public Devart.SytaTor.ZalbeLia.TreeTableColumn Column;
    public int Index;
    private TreeGridControls.TreeTableView treeView;
    
  }
  #endregion
}

namespace PaintEvents
{
  #region Draw item Paint event
  internal class PaintArgs : TreeRendering.RenderContext
  {
    [MethodImpl(MethodImplOptions.NoInlining)]
    public PaintArgs(TreeGridControls.TreeTableView discOwnerView) : base(discOwnerView)
    {
    }

    /// <summary>
    /// ColoredTextRenderer draws onto Canvas within Bounds and reads IsFocused, so these must be
    /// set before Paint is called.
    /// </summary>
    public Graphics Canvas;
    public Rectangle Bounds;
    public bool IsFocused;
    public bool IsHovered;
  }
  #endregion
}

namespace MouseEvents
{
  using TreeRendering;

  #region Draw item Mouse argument event
  internal class MouseArgs : TreeRendering.RenderContext
  {
    [MethodImpl(MethodImplOptions.NoInlining)]
    public MouseArgs(TreeGridControls.TreeTableView discOwnerView, Point location, MouseButtons button)
      : base(discOwnerView)
    {
      this.location = location;
      this.buttons = button;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public Point GetLocation()
    {
      return this.location;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public MouseButtons GetButtons()
    {
      return this.buttons;
    }
    
    private Point location;
    private MouseButtons buttons;
  }
  #endregion
}

namespace Notifications
{
  using System;
  using System.Runtime.CompilerServices;

  #region Item selected state event args
  /// <summary>
  /// Holds an item and its selected flag, both fixed at construction and exposed through getter
  /// methods.
  /// </summary>
  internal class ItemStateEventArgs : EventArgs
  {
    private bool isSelected;
    private object data;
    [MethodImpl(MethodImplOptions.NoInlining)]
    public ItemStateEventArgs(object data, bool isSelected)
    {
      this.data = data;
      this.isSelected = isSelected;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public object GetData()
    {
      return this.data;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public bool GetIsSelected()
    {
      return this.isSelected;
    }
  }
  #endregion
}
