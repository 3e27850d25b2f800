using System.Drawing.Printing;
using System.Windows.Forms;
using Devart.Diagram;
using Devart.Shell.Controls;

namespace Devart.SytaTor.Diagramming
{
  /// <summary>
  /// Edits the diagram's page settings (paper, orientation, margins, header and footer, overlaps) in a property grid;
  /// the edits go straight into the options object it was given.
  /// </summary>
  public class PageOptionsControl : ScalableControl
  {
    private readonly PropertyGrid grid = new PropertyGrid();

    public PageOptionsControl()
    {
      grid.Dock = DockStyle.Fill;
      grid.ToolbarVisible = false;
      grid.HelpVisible = false;
      Controls.Add(grid);
    }

    /// <summary>The page settings edited now.</summary>
    public PageOptions Options { get; private set; }

    /// <summary>The printer whose paper the page settings are for.</summary>
    public PrinterSettings PrinterSettings { get; private set; }

    public void SetOptions(PageOptions options, PrinterSettings printerSettings)
    {
      Options = options;
      PrinterSettings = printerSettings;
      grid.SelectedObject = options;
    }
  }
}
