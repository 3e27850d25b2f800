using System;
using System.Drawing;
using System.Windows.Forms;

namespace Devart.Shell.Controls.Docking
{
  /// <summary>
  /// A panel of the main window's dock manager that holds controls.
  /// </summary>
  public interface IDockPanel
  {
    string Caption { get; set; }

    Image Image { get; set; }

    bool Visible { get; }

    Size Size { get; set; }

    Point FloatLocation { get; set; }

    Size FloatSize { get; set; }

    Control.ControlCollection Controls { get; }

    void Show();

    void Close();

    event EventHandler Closed;

    event EventHandler VisibilityChanged;
  }
}
