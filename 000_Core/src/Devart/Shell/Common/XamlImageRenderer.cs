using System;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Xml;

namespace Devart.Shell.Common
{
  /// <summary>
  /// Draws a XAML image (a UI element, a Drawing or an ImageSource in markup) into a bitmap of the
  /// given size for Windows Forms, as XamlImage asks for it.
  /// </summary>
  internal static class XamlImageRenderer
  {
    private const double DefaultDpi = 96.0;

    /// <summary>
    /// Loads the markup and renders it stretched to width x height device-independent pixels; with
    /// useSystemDpi the bitmap is made at the screen's resolution (so larger on a high-DPI screen).
    /// </summary>
    public static System.Drawing.Image Render(XmlReader reader, int width, int height, bool useSystemDpi)
    {
      if (reader == null)
        throw new ArgumentNullException("reader");
      try
      {
        return RenderCore(reader, width, height, useSystemDpi);
      }
      catch (FileNotFoundException)
      {
        // WPF's assemblies are not there (the studio under Mono): the image is not drawn.
        return null;
      }
    }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    private static System.Drawing.Image RenderCore(XmlReader reader, int width, int height, bool useSystemDpi)
    {
      object content = XamlReader.Load(reader);
      UIElement element = ToElement(content);
      double dpiX = DefaultDpi;
      double dpiY = DefaultDpi;
      if (useSystemDpi)
      {
        using (System.Drawing.Graphics g = System.Drawing.Graphics.FromHwnd(IntPtr.Zero))
        {
          dpiX = g.DpiX;
          dpiY = g.DpiY;
        }
      }
      Size size = new Size(width, height);
      element.Measure(size);
      element.Arrange(new Rect(size));
      element.UpdateLayout();
      int pixelWidth = Math.Max(1, (int)Math.Round(width * dpiX / DefaultDpi));
      int pixelHeight = Math.Max(1, (int)Math.Round(height * dpiY / DefaultDpi));
      RenderTargetBitmap target = new RenderTargetBitmap(pixelWidth, pixelHeight, dpiX, dpiY, PixelFormats.Pbgra32);
      target.Render(element);
      PngBitmapEncoder encoder = new PngBitmapEncoder();
      encoder.Frames.Add(BitmapFrame.Create(target));
      MemoryStream stream = new MemoryStream();
      encoder.Save(stream);
      stream.Position = 0;
      // The bitmap keeps reading its stream, so the stream stays open with it.
      return new System.Drawing.Bitmap(stream);
    }

    private static UIElement ToElement(object content)
    {
      UIElement element = content as UIElement;
      if (element != null)
        return element;
      ImageSource source = content as ImageSource;
      System.Windows.Media.Drawing drawing = content as System.Windows.Media.Drawing;
      if (source == null && drawing != null)
        source = new DrawingImage(drawing);
      if (source == null)
        throw new InvalidOperationException("The XAML image holds neither an element nor a drawing.");
      Image image = new Image();
      image.Source = source;
      image.Stretch = Stretch.Fill;
      return image;
    }
  }
}
