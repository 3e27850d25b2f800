// Stand-in for the DevExpress.XtraPrinting printing system: a printable control (IPrintable) and the report areas that
// handlers draw into (BrickGraphics) are kept as text bricks, laid out area after area, and shown in the framework's
// print preview.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace DevExpress.XtraPrinting
{
  /// <summary>A control that can print its content into the detail area of a report.</summary>
  public interface IPrintable
  {
    void CreateArea(string areaName, BrickGraphics graph);
  }

  [Flags]
  public enum BorderSide
  {
    None = 0,
    Left = 1,
    Top = 2,
    Right = 4,
    Bottom = 8,
    All = Left | Top | Right | Bottom
  }

  public class BrickStringFormat
  {
    public BrickStringFormat(StringAlignment alignment)
    {
      Alignment = alignment;
    }

    public StringAlignment Alignment { get; private set; }
  }

  /// <summary>A text placed in an area of a report.</summary>
  public class TextBrick
  {
    public TextBrick(string text, Font font, Color foreColor, RectangleF rect, BrickStringFormat format, BorderSide sides)
    {
      Text = text;
      Font = font;
      ForeColor = foreColor;
      Rect = rect;
      Format = format;
      Sides = sides;
    }

    public string Text { get; private set; }
    public Font Font { get; private set; }
    public Color ForeColor { get; private set; }
    public RectangleF Rect { get; private set; }
    public BrickStringFormat Format { get; private set; }
    public BorderSide Sides { get; private set; }
  }

  /// <summary>Draws into one area of a report: keeps the texts with their places, measured with the current font.</summary>
  public class BrickGraphics
  {
    private readonly List<TextBrick> bricks = new List<TextBrick>();

    public BrickGraphics(SizeF clientPageSize)
    {
      ClientPageSize = clientPageSize;
      Font = Control.DefaultFont;
      StringFormat = new BrickStringFormat(StringAlignment.Near);
    }

    public Font Font { get; set; }

    public BrickStringFormat StringFormat { get; set; }

    public SizeF ClientPageSize { get; private set; }

    public IList<TextBrick> Bricks
    {
      get { return bricks; }
    }

    /// <summary>The height the area takes: the bottom of its lowest brick.</summary>
    public float Height
    {
      get
      {
        float height = 0;
        foreach (TextBrick brick in bricks)
          height = Math.Max(height, brick.Rect.Bottom);
        return height;
      }
    }

    public TextBrick DrawString(string text, Color foreColor, RectangleF rect, BorderSide sides)
    {
      TextBrick brick = new TextBrick(text, Font, foreColor, rect, StringFormat, sides);
      bricks.Add(brick);
      return brick;
    }

    public SizeF MeasureString(string text)
    {
      return TextRenderer.MeasureText(text ?? string.Empty, Font);
    }

    public SizeF MeasureString(string text, int width)
    {
      return TextRenderer.MeasureText(text ?? string.Empty, Font, new Size(width, int.MaxValue), TextFormatFlags.WordBreak);
    }
  }

  public class CreateAreaEventArgs : EventArgs
  {
    public CreateAreaEventArgs(BrickGraphics graph)
    {
      Graph = graph;
    }

    public BrickGraphics Graph { get; private set; }
  }

  public delegate void CreateAreaEventHandler(object sender, CreateAreaEventArgs e);

  /// <summary>The pages a report is printed on (the framework's default page, less its margins).</summary>
  public class PrintingSystem : IDisposable
  {
    private readonly System.Drawing.Printing.PrintDocument document = new System.Drawing.Printing.PrintDocument();

    public System.Drawing.Printing.PrintDocument Document
    {
      get { return document; }
    }

    public SizeF ClientPageSize
    {
      get
      {
        Rectangle bounds = PageBounds;
        System.Drawing.Printing.Margins margins = PageMargins;
        return new SizeF(bounds.Width - margins.Left - margins.Right, bounds.Height - margins.Top - margins.Bottom);
      }
    }

    /// <summary>The default page of the printer; with no printer installed, a Letter page with the default margins.</summary>
    public Rectangle PageBounds
    {
      get { return document.PrinterSettings.IsValid ? document.DefaultPageSettings.Bounds : new Rectangle(0, 0, 850, 1100); }
    }

    public System.Drawing.Printing.Margins PageMargins
    {
      get { return document.PrinterSettings.IsValid ? document.DefaultPageSettings.Margins : new System.Drawing.Printing.Margins(); }
    }

    public void Dispose()
    {
      document.Dispose();
    }
  }
}

namespace DevExpress.XtraPrinting
{
  /// <summary>Prints a table (a header row of captions, then the rows) into an area, the page width shared by its columns.</summary>
  public static class TablePrinter
  {
    public static void Print(BrickGraphics graph, IList<string> captions, IEnumerable<IList<string>> rows)
    {
      if (captions.Count == 0)
        return;
      float width = graph.ClientPageSize.Width / captions.Count;
      float height = graph.Font.GetHeight() + 4;
      Font font = graph.Font;
      float top = graph.Height;
      graph.Font = new Font(font, FontStyle.Bold);
      for (int i = 0; i < captions.Count; i++)
        graph.DrawString(captions[i], Color.Black, new RectangleF(i * width, top, width, height), BorderSide.All);
      graph.Font = font;
      foreach (IList<string> row in rows)
      {
        top += height;
        for (int i = 0; i < captions.Count && i < row.Count; i++)
          graph.DrawString(row[i], Color.Black, new RectangleF(i * width, top, width, height), BorderSide.All);
      }
    }
  }
}
