/*
 * Builds a fixed pair of sample CREATE TABLE scripts as colored text runs, plus legend entries for
 * inserted, deleted and modified blocks on each side. Colors are read from the active "Text"
 * editor styles of the shell options. If those options are unavailable, the constructor returns
 * early and all four lists stay null. The two samples differ in one column each and in the type of
 * COL_DIFFERENT. Empty lines are placed so that matching rows share an index.
 */
using System.Collections.Generic;
using System.Drawing;
using Devart.Shell;

namespace ixfq
{
  internal partial class Rx4K
  {
    /// <summary>
    /// Filled by SetColors with exactly four keys: Identifier, Keyword, Number and Operator. Every
    /// run below uses only these.
    /// </summary>
    private Dictionary<ex12, Color> colors;

    public Rx4K(oxVh options)
    {
      // Callers must handle null SourceLines, TargetLines and legends, because nothing is assigned
      // on this path.
      if (Devart.Shell.ServiceManager.Options == null)
      {
        return;
      }

      // Must run before any line is built, because each ColoredText looks up its color in the
      // dictionary this fills.
      SetColors();

      var sourceLegend = new List<LegendItem>();
      // Widths are 2, 4 and 6 for Inserted, Deleted and Modified; only Modified gets a
      // LocationWidth of (14, 4), and the target legend repeats the same values.
      sourceLegend.Add(new LegendItem() { ColoredStringType = Qx1M.Inserted, Width = 2 });
      sourceLegend.Add(new LegendItem() { ColoredStringType = Qx1M.Deleted, Width = 4 });
      sourceLegend.Add(new LegendItem() { ColoredStringType = Qx1M.Modified, Width = 6, LocationWidth = new Point(14, 4) });
      SourceLegend = sourceLegend;

      var targetLegend = new List<LegendItem>();
      targetLegend.Add(new LegendItem() { ColoredStringType = Qx1M.Inserted, Width = 2 });
      targetLegend.Add(new LegendItem() { ColoredStringType = Qx1M.Deleted, Width = 4 });
      targetLegend.Add(new LegendItem()
      {
        ColoredStringType = Qx1M.Modified,
        Width = 6,
        LocationWidth = new Point(14, 4)
      });
      TargetLegend = targetLegend;

      // Source rows by index: 0 CREATE TABLE, 1 ID, 2 COL_IN_SOURCE, 3 C4, 4 empty, 5 C5, 6
      // COL_DIFFERENT DATE.
      SourceLines = new List<ColoredLine>();
      SourceLines.Add(new ColoredLine() {
        new ColoredText("CREATE TABLE ", colors[ex12.Keyword]), 
        new ColoredText("T_SORT ", colors[ex12.Identifier]),
        new ColoredText("(", colors[ex12.Operator])
      });
      SourceLines.Add(new ColoredLine() { 
        new ColoredText("ID ", colors[ex12.Identifier]), 
        new ColoredText("INT", colors[ex12.Keyword]),
        new ColoredText(",", colors[ex12.Operator])
      });
      SourceLines.Add(new ColoredLine() {
        new ColoredText("COL_IN_SOURCE ", colors[ex12.Identifier]), 
        new ColoredText("CHAR", colors[ex12.Keyword]),
        new ColoredText("(", colors[ex12.Operator]),
        new ColoredText("15", colors[ex12.Number]),
        new ColoredText("),", colors[ex12.Operator])
      });
      SourceLines.Add(new ColoredLine() { 
        new ColoredText("C4 ", colors[ex12.Identifier]), 
        new ColoredText("CHAR", colors[ex12.Keyword]),
        new ColoredText("(", colors[ex12.Operator]),
        new ColoredText("15", colors[ex12.Number]),
        new ColoredText("),", colors[ex12.Operator])
      });

      // delimiter
      SourceLines.Add(
        new ColoredLine() { new ColoredText(string.Empty, colors[ex12.Operator]) });
         
      SourceLines.Add(new ColoredLine() { 
        new ColoredText("C5 ", colors[ex12.Identifier]), 
        new ColoredText("CHAR", colors[ex12.Keyword]),
        new ColoredText("(", colors[ex12.Operator]),
        new ColoredText("15", colors[ex12.Number]),
        new ColoredText("),", colors[ex12.Operator])
      });
      SourceLines.Add(new ColoredLine() { 
        new ColoredText("COL_DIFFERENT ", colors[ex12.Identifier]), 
        new ColoredText("DATE", colors[ex12.Keyword]),
        new ColoredText(");", colors[ex12.Operator])
      });

      // Target rows by index: 0 CREATE TABLE, 1 ID, 2 empty, 3 C4, 4 COL_IN_TARGET, 5 C5, 6
      // COL_DIFFERENT CHAR(255). Each side's empty row faces the other side's extra column,
      // keeping C4 at 3 and C5 at 5 on both.
      TargetLines = new List<ColoredLine>();
      TargetLines.Add(new ColoredLine() { 
        new ColoredText("CREATE TABLE ", colors[ex12.Keyword]), 
        new ColoredText("T_SORT ", colors[ex12.Identifier]
      ), new ColoredText("(", colors[ex12.Operator]) });
      TargetLines.Add(new ColoredLine() { new ColoredText("ID ", colors[ex12.Identifier]), new ColoredText("INT", colors[ex12.Keyword]), new ColoredText(",", colors[ex12.Operator]) });

      // delimiter
      TargetLines.Add(
        new ColoredLine() { new ColoredText(string.Empty, colors[ex12.Operator]) });

      TargetLines.Add(new ColoredLine() { 
        new ColoredText("C4 ", colors[ex12.Identifier]), 
        new ColoredText("CHAR", colors[ex12.Keyword]), 
        new ColoredText("(", colors[ex12.Operator]), 
        new ColoredText("15", colors[ex12.Number]), 
        new ColoredText("),", colors[ex12.Operator]) });
      TargetLines.Add(new ColoredLine() { new ColoredText("COL_IN_TARGET ", colors[ex12.Identifier]), 
        new ColoredText("DATE", colors[ex12.Keyword]), 
        new ColoredText(",", colors[ex12.Operator]) });
      TargetLines.Add(new ColoredLine() { new ColoredText("C5 ", colors[ex12.Identifier]), 
        new ColoredText("CHAR", colors[ex12.Keyword]), 
        new ColoredText("(", colors[ex12.Operator]), 
        new ColoredText("15", colors[ex12.Number]), 
        new ColoredText("),", colors[ex12.Operator]) });
      // The ")" closing CHAR(255) and the ");" closing the table are separate runs, both in
      // operator color.
      TargetLines.Add(new ColoredLine() { new ColoredText("COL_DIFFERENT ", colors[ex12.Identifier]), 
        new ColoredText("CHAR", colors[ex12.Keyword]), 
        new ColoredText("(", colors[ex12.Operator]), 
        new ColoredText("255", colors[ex12.Number]), 
        new ColoredText(")", colors[ex12.Operator]), 
        new ColoredText(");", colors[ex12.Operator]) });
    }

    public List<ColoredLine> SourceLines { get; private set; }

    public List<ColoredLine> TargetLines { get; private set; }

    public List<LegendItem> SourceLegend { get; private set; }

    public List<LegendItem> TargetLegend { get; private set; }

    private void SetColors()
    {
      colors = new Dictionary<ex12, Color>();
      // The "Text" option group is cast directly, so it must implement IEditorStylesOptionGroup;
      // only each style's ForeColor is used.
      var styles = (IEditorStylesOptionGroup) Devart.Shell.ServiceManager.Options.GetOptionGroup("Text");
      colors[ex12.Identifier] = styles.ActiveStyles["Identifier"].ForeColor;
      colors[ex12.Keyword] = styles.ActiveStyles["Keyword"].ForeColor;
      colors[ex12.Number] = styles.ActiveStyles["Number"].ForeColor;
      colors[ex12.Operator] = styles.ActiveStyles["Operator"].ForeColor;
    }

    /// <summary>
    /// Plain settable data describing one legend entry; nothing here validates Width or
    /// LocationWidth.
    /// </summary>
    public class LegendItem
    {
      public Qx1M ColoredStringType { get; set; }

      public int Width { get; set; }

      public Point LocationWidth { get; set; }
    }

    /// <summary>
    /// Immutable pair of a text run and its color, both fixed at construction.
    /// </summary>
    public class ColoredText
    {
      private readonly string text;

      private readonly Color color;

      public ColoredText(string text, Color color)
      {
        this.text = text;
        this.color = color;
      }

      public string Text
      {
        get
        {
          return text;
        }
      }

      public Color Color
      {
        get
        {
          return color;
        }
      }
    }

    /// <summary>
    /// A line is its list of runs plus a fixed location; every line built in this class uses the
    /// parameterless constructor, so its Location is Point.Empty.
    /// </summary>
    public class ColoredLine : List<ColoredText>
    {
      private readonly Point location;

      public ColoredLine()
      {
        location = Point.Empty;
      }

      public ColoredLine(Point location)
      {
        this.location = location;
      }

      public Point Location
      {
        get
        {
          return location;
        }
      }
    }
  }
}
