// Stand-in for DevExpress.Utils.Drawing.GraphicsInfo: lends a Graphics for measuring outside a paint, nested
// calls sharing one screen Graphics until the last release.
using System;
using System.Drawing;

namespace DevExpress.Utils.Drawing
{
  public class GraphicsInfo
  {
    private Graphics graphics;
    private bool ownsGraphics;
    private int lockCount;

    public Graphics Graphics
    {
      get { return graphics; }
    }

    public GraphicsCache Cache
    {
      get { return graphics == null ? null : new GraphicsCache(graphics); }
    }

    public Graphics AddGraphics(Graphics g)
    {
      if (lockCount++ == 0)
      {
        ownsGraphics = g == null;
        graphics = g ?? Graphics.FromHwnd(IntPtr.Zero);
      }
      return graphics;
    }

    public void ReleaseGraphics()
    {
      if (lockCount == 0)
        return;
      if (--lockCount == 0)
      {
        if (ownsGraphics)
          graphics.Dispose();
        graphics = null;
        ownsGraphics = false;
      }
    }
  }
}
