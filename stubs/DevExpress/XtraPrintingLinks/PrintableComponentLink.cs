// Stand-in for DevExpress.XtraPrintingLinks.PrintableComponentLink: a report of a printable control, under a marginal
// header and a report header that handlers draw; its areas are laid out one below the other on the pages of the
// printing system and shown in the framework's print preview.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Printing;
using System.Windows.Forms;
using DevExpress.XtraPrinting;

namespace DevExpress.XtraPrintingLinks
{
  public class PrintableComponentLink : IDisposable
  {
    private readonly PrintingSystem printingSystem;
    private readonly List<BrickGraphics> areas = new List<BrickGraphics>();
    private int nextArea;
    private float nextTop;

    public PrintableComponentLink(PrintingSystem printingSystem)
    {
      this.printingSystem = printingSystem;
    }

    public IPrintable Component { get; set; }

    public event CreateAreaEventHandler CreateMarginalHeaderArea;

    public event CreateAreaEventHandler CreateReportHeaderArea;

    public PrintingSystem PrintingSystem
    {
      get { return printingSystem; }
    }

    /// <summary>The areas of the report, in order: the marginal header, the report header and the detail.</summary>
    public IList<BrickGraphics> Areas
    {
      get { return areas; }
    }

    public void CreateDocument()
    {
      areas.Clear();
      SizeF size = printingSystem.ClientPageSize;
      areas.Add(CreateArea(CreateMarginalHeaderArea, size));
      areas.Add(CreateArea(CreateReportHeaderArea, size));
      BrickGraphics detail = new BrickGraphics(size);
      if (Component != null)
        Component.CreateArea("DetailArea", detail);
      areas.Add(detail);
    }

    private BrickGraphics CreateArea(CreateAreaEventHandler handler, SizeF size)
    {
      BrickGraphics graph = new BrickGraphics(size);
      if (handler != null)
        handler(this, new CreateAreaEventArgs(graph));
      return graph;
    }

    /// <summary>Lets go of the report's areas.</summary>
    public void Dispose()
    {
      areas.Clear();
    }

    public void ShowPreviewDialog()
    {
      PrintDocument document = printingSystem.Document;
      if (!document.PrinterSettings.IsValid)
      {
        ShowPagesDialog();
        return;
      }
      document.BeginPrint += OnBeginPrint;
      document.PrintPage += OnPrintPage;
      try
      {
        using (PrintPreviewDialog dialog = new PrintPreviewDialog())
        {
          dialog.Document = document;
          dialog.ShowDialog();
        }
      }
      finally
      {
        document.BeginPrint -= OnBeginPrint;
        document.PrintPage -= OnPrintPage;
      }
    }

    /// <summary>With no printer installed the framework prints no preview: the pages are drawn on pictures of the default page and shown.</summary>
    private void ShowPagesDialog()
    {
      Rectangle bounds = printingSystem.PageBounds;
      Margins margins = printingSystem.PageMargins;
      Rectangle marginBounds = new Rectangle(margins.Left, margins.Top, bounds.Width - margins.Left - margins.Right, bounds.Height - margins.Top - margins.Bottom);
      using (Form dialog = new Form { Text = "Print preview", Size = new Size(bounds.Width + 60, 700), StartPosition = FormStartPosition.CenterParent })
      {
        FlowLayoutPanel pages = new FlowLayoutPanel { Dock = DockStyle.Fill, AutoScroll = true, BackColor = SystemColors.AppWorkspace };
        dialog.Controls.Add(pages);
        // The preview's Close button, also pressed by Escape.
        dialog.CancelButton = new Button { Text = "Close", Dock = DockStyle.Top, DialogResult = DialogResult.Cancel, Parent = dialog };
        OnBeginPrint(this, new PrintEventArgs());
        PrintPageEventArgs page;
        do
        {
          Bitmap image = new Bitmap(bounds.Width, bounds.Height);
          using (Graphics graphics = Graphics.FromImage(image))
          {
            graphics.Clear(Color.White);
            page = new PrintPageEventArgs(graphics, marginBounds, bounds, null);
            OnPrintPage(this, page);
          }
          pages.Controls.Add(new PictureBox { Image = image, Size = image.Size });
        }
        while (page.HasMorePages);
        dialog.ShowDialog();
        foreach (PictureBox picture in pages.Controls)
          picture.Image.Dispose();
      }
    }

    private void OnBeginPrint(object sender, PrintEventArgs e)
    {
      nextArea = 0;
      nextTop = 0;
    }

    /// <summary>Prints the areas from where the last page stopped; an area taller than what is left of a page goes on the next one.</summary>
    private void OnPrintPage(object sender, PrintPageEventArgs e)
    {
      RectangleF page = e.MarginBounds;
      float y = 0;
      while (nextArea < areas.Count)
      {
        BrickGraphics area = areas[nextArea];
        bool printed = false;
        foreach (TextBrick brick in area.Bricks)
        {
          if (brick.Rect.Top < nextTop)
            continue;
          float top = y + brick.Rect.Top - nextTop;
          if (top + brick.Rect.Height > page.Height && printed)
          {
            nextTop = brick.Rect.Top;
            e.HasMorePages = true;
            return;
          }
          RectangleF rect = new RectangleF(page.Left + brick.Rect.Left, page.Top + top, brick.Rect.Width, brick.Rect.Height);
          using (StringFormat format = new StringFormat { Alignment = brick.Format != null ? brick.Format.Alignment : StringAlignment.Near })
          using (Brush brush = new SolidBrush(brick.ForeColor))
            e.Graphics.DrawString(brick.Text, brick.Font, brush, rect, format);
          if (brick.Sides != BorderSide.None)
            e.Graphics.DrawRectangle(Pens.Black, rect.X, rect.Y, rect.Width, rect.Height);
          printed = true;
        }
        y += area.Height - nextTop;
        nextTop = 0;
        nextArea++;
      }
      e.HasMorePages = false;
    }
  }
}
