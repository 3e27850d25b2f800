using System.Windows.Forms;

namespace Devart.Shell.Compare
{
  /// <summary>A Splitter painted through a back buffer, so dragging it over the compare panels does not flicker.</summary>
  public class DoubleBufferedSplitter : Splitter
  {
    public DoubleBufferedSplitter()
    {
      SetStyle(ControlStyles.OptimizedDoubleBuffer | ControlStyles.AllPaintingInWmPaint | ControlStyles.ResizeRedraw, true);
      UpdateStyles();
    }
  }
}
