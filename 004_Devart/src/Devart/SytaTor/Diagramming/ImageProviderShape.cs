/*
 * Shows a XamlImageDiagram as a diagram shape. Setting Image runs BeginUpdate/EndUpdate only when
 * a different object is assigned. Paint, when an image is set, asks for a bitmap sized to the
 * bounds times the draw scale and draws it into those bounds.
 */
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using Devart.Diagram;
using Devart.SytaTor.Diagram.Shapes;

namespace Devart.SytaTor.Diagramming
{
  internal class ImageProviderShape : Shape
  {
    /// <summary>
    /// Created once in the constructor and passed unchanged to every draw.
    /// </summary>
    private ImageAttributes imageAttributes;
    private XamlImageDiagram imageDiagram;

    public ImageProviderShape(ViewService viewService, Controller controller)
      : this(viewService, Response.None, controller)
    {
    }

    public ImageProviderShape(ViewService viewService, Response response, Controller controller)
      : base(viewService, response, controller)
    {
      imageAttributes = new ImageAttributes();
    }

    public XamlImageDiagram Image
    {
      get
      {
        return imageDiagram;
      }
      set
      {
        if (imageDiagram != value)
        {
          BeginUpdate();
          imageDiagram = value;
          EndUpdate();
        }
      }
    }

    public override void Paint(GdiCanvas canvas)
    {
      if(Image != null)
      {
        var state = canvas.UsedGraphics.Save();
        try
        {
          var bounds = viewService.ViewUtils.RectangleFromLocationAndSize(Location, Size);
          // Half moves pixel centers by half a pixel; the saved state restores the previous mode.
          canvas.UsedGraphics.PixelOffsetMode = PixelOffsetMode.Half;
          // Bounds of 100x40 at scale 1.5 request a 150x60 bitmap; the int cast truncates, so
          // 100.9 becomes 100.
          var image = Image.GetImage((int) (bounds.Width*viewService.DrawService.Scale), (int) (bounds.Height*viewService.DrawService.Scale));
          // The three points are the destination's upper-left, upper-right and lower-left corners,
          // forming the bounds rectangle; the source rectangle is the whole image in pixels.
          DrawHelper.SafeDrawImage(viewService, canvas, image,
                              new[] {bounds.Location, new PointF(bounds.X + bounds.Width, bounds.Y), new PointF(bounds.X, bounds.Y + bounds.Height)},
                              new Rectangle(new Point(), image.Size), GraphicsUnit.Pixel, imageAttributes);
        }
        finally
        {
          canvas.UsedGraphics.Restore(state);
        }
      }
    }
  }
}
