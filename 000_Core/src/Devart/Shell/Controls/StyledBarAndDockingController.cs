using System.ComponentModel;
using DevExpress.XtraBars;

namespace Devart.Shell.Controls
{
  /// <summary>
  /// The bar and docking controller of the shell's own tool bars: it paints with the program's
  /// default look and feel (the skin the visual style service sets), so
  /// that the bars of a window look like the main window's.
  /// </summary>
  public class StyledBarAndDockingController : BarAndDockingController, ISupportInitialize
  {
    private int initCount;

    public StyledBarAndDockingController()
    {
      LookAndFeel.UseDefaultLookAndFeel = true;
    }

    public StyledBarAndDockingController(IContainer container)
      : this()
    {
      if (container != null)
        container.Add(this);
    }

    /// <summary>True between BeginInit and EndInit (the designer sets the properties).</summary>
    public bool IsInitializing
    {
      get { return this.initCount > 0; }
    }

    public void BeginInit()
    {
      this.initCount++;
    }

    public void EndInit()
    {
      if (this.initCount > 0)
        this.initCount--;
    }
  }
}
