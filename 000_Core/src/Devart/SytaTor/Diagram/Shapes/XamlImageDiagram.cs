using System.Drawing;
using Devart.Shell;
using Devart.Shell.Common;

namespace Devart.SytaTor.Diagram.Shapes
{
  /// <summary>
  /// A diagram's XAML icon (no file holds it; written from the callers in 004's image shape and
  /// icons and 005's plan images): the glyph's markup, drawn at the size a shape asks for, on the
  /// given skin colour (else the window's); the last drawn size is kept.
  /// </summary>
  public class XamlImageDiagram
  {
    private readonly string xaml;
    private readonly SkinColors? backColor;
    private Image image;
    private Size imageSize;

    public XamlImageDiagram(string xaml)
    {
      this.xaml = xaml;
    }

    public XamlImageDiagram(string xaml, SkinColors backColor)
      : this(xaml)
    {
      this.backColor = backColor;
    }

    /// <summary>The icon drawn at width x height pixels; an empty bitmap where the markup can't be drawn (no glyph, no WPF).</summary>
    public Image GetImage(int width, int height)
    {
      if (image != null && imageSize == new Size(width, height))
        return image;
      IVisualStyleService styles = backColor.HasValue ? ServiceManager.TryGetService<IVisualStyleService>() : null;
      Image drawn = null;
      if (!string.IsNullOrEmpty(xaml))
        drawn = styles == null ? XamlImage.Load(xaml, width, height) : XamlImage.Load(xaml, width, height, styles.GetColor(backColor.Value));
      imageSize = new Size(width, height);
      image = drawn ?? new Bitmap(System.Math.Max(width, 1), System.Math.Max(height, 1));
      return image;
    }
  }
}
