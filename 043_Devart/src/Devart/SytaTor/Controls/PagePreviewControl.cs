/*
 * Draws a scaled, centred thumbnail of a printed page with its drop shadow, a dashed margin
 * outline, a faint grid over the printable area and optional header and footer rules. Margins are
 * always stored in millimetres, and IsMetric only decides whether the public margin and page-size
 * properties read and write millimetres or inches, at 25.4 mm per inch. The page size comes from
 * the format table and is swapped for landscape. GetZoom converts millimetres to pixels, and the
 * paint handler uses that factor to size the page, centre it, and then call DrawPage, which calls
 * DrawHeaderFooter.
 */
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using Devart.SytaTor.DataExport;

namespace Devart.SytaTor.Controls
{
  public class PagePreviewControl : UserControl
  {
    /// <summary>
    /// Portrait sizes in millimetres; GetPageSize swaps width and height for landscape.
    /// </summary>
    private static Size A4size = new Size(210, 297);
    private static Size A3size = new Size(297, 420);
    private static Size A5size = new Size(148, 210);
    private static Size Legalsize = new Size(216, 356);
    private static Size Lettersize = new Size(216, 280);

    /// <summary>
    /// Offset in pixels of the shadow, down and to the right of the page.
    /// </summary>
    private int ShadowWidth = 6;
    private bool m_HasHeader;
    private bool m_HasFooter;
    private PageOrientation m_PageOrientation;
    private PageFormat m_PageFormat;
    /// <summary>
    /// Changing this only alters unit conversion in the properties, not the stored margins, so its
    /// setter does not repaint.
    /// </summary>
    private bool m_IsMetric = true;
    private float m_LeftMargin = 15; //in mm 
    private float m_RightMargin = 15;
    private float m_TopMargin = 15;
    private float m_BottomMargin = 15;

    public PagePreviewControl()
    {
      InitializeComponent();
    }

    public bool IsMetric
    {
      get { return m_IsMetric; }
      set { m_IsMetric = value; }
    }

    public PageOrientation PageOrientation
    {
      get { return m_PageOrientation; }
      set
      {
        bool changed = m_PageOrientation != value;
        m_PageOrientation = value;
        // Each change of orientation rotates the four margins one position; assigning the current
        // orientation leaves them as they are.
        if (changed)
          SwapMargins();
        Invalidate();
      }
    }

    public PageFormat PageFormat
    {
      get { return m_PageFormat; }
      set
      {
        m_PageFormat = value;
        Invalidate();
      }
    }
    public float LeftMargin
    {
      get
      {
        if (!m_IsMetric)
          return MillimetersToInch(m_LeftMargin);
        else
          return m_LeftMargin;
      }
      // With IsMetric false, assigning 1 stores 25.4 mm, and reading the property back returns
      // 25.4 / 25.4 = 1.
      set { m_LeftMargin = m_IsMetric ? value : InchToMillimeters(value); Invalidate(); }
    }
    public float RightMargin
    {
      get
      {
        if (!m_IsMetric)
          return MillimetersToInch(m_RightMargin);
        else
          return m_RightMargin;
      }
      set { m_RightMargin = m_IsMetric ? value : InchToMillimeters(value); Invalidate(); }
    }
    public float TopMargin
    {
      get
      {
        if (!m_IsMetric)
          return MillimetersToInch(m_TopMargin);
        else
          return m_TopMargin;
      }
      set { m_TopMargin = m_IsMetric ? value : InchToMillimeters(value); Invalidate(); }
    }
    public float BottomMargin
    {
      get
      {
        if (!m_IsMetric)
          return MillimetersToInch(m_BottomMargin);
        else
          return m_BottomMargin;
      }
      set { m_BottomMargin = m_IsMetric ? value : InchToMillimeters(value); Invalidate(); }
    }
    public bool HasHeader
    {
      get { return m_HasHeader; }
      set { m_HasHeader = value; Invalidate(); }
    }
    public bool HasFooter
    {
      get { return m_HasFooter; }
      set { m_HasFooter = value; Invalidate(); }
    }

    /// <summary>
    /// For example, A4 in landscape with IsMetric false reports 297 / 25.4, about 11.69.
    /// </summary>
    public float PageWidth
    {
      get
      {
        if (!IsMetric)
          return MillimetersToInch(GetPageSize().Width);
        else
          return GetPageSize().Width;
      }
    }

    public float PageHeight
    {
      get
      {
        if (!IsMetric)
          return MillimetersToInch(GetPageSize().Height);
        else
          return GetPageSize().Height;
      }
    }

    public static float MillimetersToInch(float millimeters)
    {
      return millimeters/25.4f;
    }

    public static float InchToMillimeters(float inch)
    {
      return inch*25.4f;
    }

    /// <summary>
    /// Both sides are truncated to whole pixels; in portrait on the default 178x201 control, A4
    /// zooms by (201 - 12) / 297, about 0.636, giving a width of 133 px.
    /// </summary>
    private Size GetTransformedSize()
    {
      Size size = GetPageSize();

      float k = GetZoom();
      size.Width = (int) (size.Width*k);
      size.Height = (int) (size.Height*k);
      return size;
    }

    /// <summary>
    /// In landscape the margins take new places, top from right, right from bottom, bottom from
    /// left and left from top; portrait reverses this, so switching there and back restores the
    /// original margins.
    /// </summary>
    private void SwapMargins()
    {
      float tmpVertMargin = m_TopMargin;
      float tmpHorzMargin = m_RightMargin;
      float tmpShomit = m_BottomMargin;
      float tmpDomi = m_LeftMargin;

      if (m_PageOrientation == PageOrientation.Landscape)
      {
        m_TopMargin = tmpHorzMargin;
        m_RightMargin = tmpShomit;
        m_BottomMargin = tmpDomi;
        m_LeftMargin = tmpVertMargin;
      }
      else if (m_PageOrientation == PageOrientation.Portrait)
      {
        m_TopMargin = tmpDomi;
        m_RightMargin = tmpVertMargin;
        m_BottomMargin = tmpHorzMargin;
        m_LeftMargin = tmpShomit;
      }
    }

    #region PreviewGraphics

    private Size GetPageSize()
    {
      Size pageSize = new Size();

      // A format not listed leaves the size at 0x0.
      switch (m_PageFormat)
      {
        case PageFormat.A3:
          pageSize = A3size;
          break;
        case PageFormat.A4:
          pageSize = A4size;
          break;
        case PageFormat.A5:
          pageSize = A5size;
          break;
        case PageFormat.Legal:
          pageSize = Legalsize;
          break;
        case PageFormat.Letter:
          pageSize = Lettersize;
          break;
        default:
          break;
      }

      if (m_PageOrientation == PageOrientation.Landscape)
      {
        int tmpSize = pageSize.Width;
        pageSize.Width = pageSize.Height;
        pageSize.Height = tmpSize;
      }

      return pageSize;
    }

    /// <summary>
    /// Pixels per millimetre: the page height is fitted to the control height less 12 px in
    /// portrait, and the page width to the control width less 12 px in landscape.
    /// </summary>
    private float GetZoom()
    {
      int margin = 12;
      Size pageSize = GetPageSize();

      if (m_PageOrientation != PageOrientation.Landscape)
        return (Height - margin)/(float) pageSize.Height;
      else
        return (Width - margin)/(float) pageSize.Width;
    }

    private void DrawPage(Graphics pe, Rectangle rect)
    {
      float zoom = GetZoom();
      // Each margin is scaled and truncated on its own, so 15 mm at zoom 0.636 becomes 9 px on
      // every side.
      Rectangle marginrect = new Rectangle(rect.Left + (int) (m_LeftMargin*zoom), rect.Top + (int) (m_TopMargin*zoom),
                                      rect.Width - (int) (m_RightMargin*zoom) - (int) (m_LeftMargin*zoom),
                                      rect.Height - (int) (m_BottomMargin*zoom) - (int) (m_TopMargin*zoom));

      using (Pen pen = new Pen(Color.Gray, 1))
      {
        pen.DashStyle = DashStyle.Dash;
        pe.DrawRectangle(pen, marginrect);
      }
      // If the margins are wider than the page, the outline is still drawn, but the grid and the
      // header and footer rules are skipped.
      if ((marginrect.Width < 0) || (marginrect.Height < 0))
      {
        return;
      }

      int v = 4; //vertical space in px
      int h = 10; //horizontal space in px


      // Vertical lines fall every 10 px and horizontal ones every 4 px; with <= in the loops a
      // width of 115 gives 12 lines at offsets 0 to 110.
      int hcountlines = marginrect.Width/h;
      int vcountlines = marginrect.Height/v;

      int startx = marginrect.Left;
      int starty = marginrect.Top;

      using (Pen p = new Pen(Color.FromArgb(20, 100, 100, 100), 1))
      {
        for (int i = 0; i <= hcountlines; i++)
        {
          pe.DrawLine(p, startx, starty, startx, starty + marginrect.Height);
          startx += h;
        }

        // Only x is reset here, because the loop above advanced x and left starty at the top.
        startx = marginrect.Left;
        for (int i = 0; i <= vcountlines; i++)
        {
          pe.DrawLine(p, startx, starty, startx + marginrect.Width, starty);
          starty += v;
        }
      }

      DrawHeaderFooter(pe, marginrect);
    }

    private void DrawHeaderFooter(Graphics pe, Rectangle rect)
    {
      int linemargin = 2;
      int minmargin = 10;

      using (Pen p = new Pen(Color.Gray))
      {
        // The header rule needs a top margin of at least 10 mm, compared in millimetres whatever
        // IsMetric is, and is drawn 2 px above the margin outline.
        if ((m_TopMargin >= minmargin) && (m_HasHeader))
          pe.DrawLine(p, rect.Left, rect.Top - linemargin, rect.Right, rect.Top - linemargin);

        // The footer rule follows the same rule, drawn 2 px below the margin outline.
        if ((m_BottomMargin >= minmargin) && (m_HasFooter))
          pe.DrawLine(p, rect.Left, rect.Bottom + linemargin, rect.Right, rect.Bottom + linemargin);
      }
    }

    #endregion PreviewGraphics

    private void InitializeComponent()
    {
      SuspendLayout();
      // 
      // PagePreviewControl
      // 
      Name = "PagePreviewControl";
      Size = new Size(178, 201);
      Paint += PagePreviewControl_Paint;
      ResumeLayout(false);
    }

    private void PagePreviewControl_Paint(object sender, PaintEventArgs e)
    {
      Graphics g = e.Graphics;
      // The page starts at the origin; the shadow copy is centred, shifted by ShadowWidth and
      // filled first, so the white page drawn over it leaves only a right and bottom strip
      // showing.
      Rectangle rectangle = new Rectangle(new Point(0), GetTransformedSize());
      Rectangle shadowrect = rectangle;
      shadowrect.Offset(Width/2 - rectangle.Width/2, Height/2 - rectangle.Height/2);
      shadowrect.X = shadowrect.X + ShadowWidth;
      shadowrect.Y = shadowrect.Y + ShadowWidth;
      using (SolidBrush brShadow = new SolidBrush(Color.FromKnownColor(KnownColor.ControlDark)))
      {
        g.FillRectangle(brShadow, shadowrect);
      }

      rectangle.Offset(Width/2 - rectangle.Width/2, Height/2 - rectangle.Height/2);
      using (SolidBrush brPage = new SolidBrush(Color.White))
      {
        g.FillRectangle(brPage, rectangle);
      }

      using (Pen p = new Pen(Color.Black))
      {
        // Inset keeps the outline inside the page rectangle rather than straddling its edge.
        p.Alignment = PenAlignment.Inset;
        g.DrawRectangle(p, rectangle);
      }
      DrawPage(g, rectangle);
    }

  }
}
