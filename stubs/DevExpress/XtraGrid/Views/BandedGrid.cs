// Stand-in for DevExpress.XtraGrid.Views.BandedGrid: a grid view whose column headers stand under band
// headers (each band spans the columns it owns), and the footer cell drawing of DevExpress.XtraGrid.Drawing.
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.Utils;
using DevExpress.Utils.Drawing;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid.Views.Grid;
using DevExpress.XtraGrid.Views.Grid.ViewInfo;

namespace DevExpress.XtraGrid.Views.BandedGrid
{
  /// <summary>A header over the columns whose OwnerBand it is.</summary>
  public class GridBand
  {
    public string Caption { get; set; }

    public BandedGridView View { get; internal set; }

    /// <summary>The view's visible columns that the band owns, in their order.</summary>
    public List<BandedGridColumn> Columns
    {
      get
      {
        List<BandedGridColumn> result = new List<BandedGridColumn>();
        if (View != null)
          foreach (GridColumn column in View.VisibleColumns)
            if (column is BandedGridColumn banded && banded.OwnerBand == this)
              result.Add(banded);
        return result;
      }
    }
  }

  public class GridBandCollection : Collection<GridBand>
  {
    private readonly BandedGridView view;

    public GridBandCollection(BandedGridView view)
    {
      this.view = view;
    }

    public void AddRange(GridBand[] bands)
    {
      foreach (GridBand band in bands)
        Add(band);
    }

    protected override void InsertItem(int index, GridBand item)
    {
      item.View = view;
      base.InsertItem(index, item);
    }
  }

  /// <summary>A column of a banded view, shown under its band.</summary>
  public class BandedGridColumn : GridColumn
  {
    public GridBand OwnerBand { get; set; }
  }

  /// <summary>A grid view with a row of band headers above its column headers.</summary>
  public class BandedGridView : GridView
  {
    public BandedGridView()
    {
      Bands = new GridBandCollection(this);
    }

    public GridBandCollection Bands { get; private set; }

    protected override GridColumn CreateColumn()
    {
      return new BandedGridColumn();
    }

    protected internal override int BandPanelHeight
    {
      get { return Bands.Count == 0 ? 0 : CalcRowHeight(); }
    }

    /// <summary>Each band's caption over the span of its columns' headers.</summary>
    protected override void DrawBands(GraphicsCache cache, Font font)
    {
      GridViewInfo info = (GridViewInfo)GetViewInfo();
      foreach (GridBand band in Bands)
      {
        Rectangle span = Rectangle.Empty;
        foreach (BandedGridColumn column in band.Columns)
        {
          Rectangle header = info.GetHeaderBounds(column);
          span = span.IsEmpty ? header : Rectangle.Union(span, header);
        }
        if (span.IsEmpty)
          continue;
        span = new Rectangle(span.X, span.Y - BandPanelHeight, span.Width, BandPanelHeight);
        cache.Graphics.FillRectangle(cache.GetSolidBrush(SystemColors.Control), span);
        cache.Graphics.DrawRectangle(cache.GetPen(SystemColors.ControlDark), new Rectangle(span.X, span.Y, span.Width - 1, span.Height - 1));
        TextRenderer.DrawText(cache.Graphics, band.Caption, font, Rectangle.Inflate(span, -3, 0), SystemColors.ControlText, TextFormatFlags.VerticalCenter | TextFormatFlags.HorizontalCenter | TextFormatFlags.EndEllipsis | TextFormatFlags.NoPrefix);
      }
    }
  }
}

namespace DevExpress.XtraGrid.Drawing
{
  /// <summary>A footer cell as it is drawn: its bounds, appearance and summary text.</summary>
  public class FooterCellInfoArgs : ObjectInfoArgs
  {
    public FooterCellInfoArgs(GraphicsCache cache, Rectangle bounds, string displayText)
      : base(cache)
    {
      Bounds = bounds;
      DisplayText = displayText;
    }

    public AppearanceObject Appearance { get; } = new AppearanceObject();

    public string DisplayText { get; set; }
  }

  /// <summary>Draws a footer cell: its back colour (the control's where none is set), a frame and its text in the appearance's font and colour, right-aligned.</summary>
  public class FooterCellPainter : ObjectPainter
  {
    public override void DrawObject(ObjectInfoArgs e)
    {
      FooterCellInfoArgs info = (FooterCellInfoArgs)e;
      Graphics g = info.Graphics;
      Color back = info.Appearance.BackColor.IsEmpty ? SystemColors.Control : info.Appearance.BackColor;
      g.FillRectangle(info.Cache.GetSolidBrush(back), info.Bounds);
      g.DrawRectangle(info.Cache.GetPen(SystemColors.ControlDark), new Rectangle(info.Bounds.X, info.Bounds.Y, info.Bounds.Width - 1, info.Bounds.Height - 1));
      Color fore = info.Appearance.ForeColor.IsEmpty ? SystemColors.ControlText : info.Appearance.ForeColor;
      TextRenderer.DrawText(g, info.DisplayText, info.Appearance.Font ?? Control.DefaultFont, Rectangle.Inflate(info.Bounds, -3, 0), fore, TextFormatFlags.VerticalCenter | TextFormatFlags.Right | TextFormatFlags.EndEllipsis | TextFormatFlags.NoPrefix);
    }
  }
}
