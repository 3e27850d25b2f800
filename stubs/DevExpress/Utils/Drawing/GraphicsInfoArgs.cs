// Stand-in for DevExpress.Utils.Drawing.GraphicsInfoArgs: the bounds of a drawn element of a control (a grid's row).
using System;
using System.Drawing;

namespace DevExpress.Utils.Drawing
{
  public class GraphicsInfoArgs
  {
    public GraphicsInfoArgs(Rectangle bounds)
    {
      Bounds = bounds;
    }

    public Rectangle Bounds { get; set; }
  }
}
