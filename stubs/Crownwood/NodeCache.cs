// Stand-in for Crownwood.DotNetMagic.Controls.NodeCache (Crownwood DotNetMagic): the measured size and
// the drawn bounds of a node, kept between layout passes.
using System.Drawing;

namespace Crownwood.DotNetMagic.Controls
{
  public class NodeCache
  {
    private bool sizeValid;
    private Size size;

    /// <summary>The node's measured size; setting it marks it valid.</summary>
    public Size Size
    {
      get { return size; }
      set
      {
        size = value;
        sizeValid = true;
      }
    }

    /// <summary>Whether Size holds a measurement that is still current.</summary>
    public bool IsSizeValid
    {
      get { return sizeValid; }
    }

    /// <summary>Widths of the node's columns, as its view controller measured them.</summary>
    public int[] ColumnsWidths { get; set; }

    /// <summary>Where the node was last drawn, in node space.</summary>
    public Rectangle Bounds { get; set; }

    /// <summary>The whole row the node was last drawn in, in node space.</summary>
    public Rectangle MaxBounds { get; set; }

    /// <summary>Drops the measured size, so the next layout measures the node again.</summary>
    public void InvalidateSize()
    {
      sizeValid = false;
    }
  }
}
