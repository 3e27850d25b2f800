using System;
using System.Drawing;

namespace Devart.Shell
{
  /// <summary>The images of the categories of one provider, alone or drawn over another image.</summary>
  public interface ICategoryImageProvider
  {
    event EventHandler ImageChanged;

    Image GetImage(Guid categoryId);

    Image GetImage(ICategory category);

    Image GetComplexImage(Guid categoryId, Image baseImage, ImageLocationType imageLocationType = ImageLocationType.Right);

    Image GetComplexImage(ICategory category, Image baseImage, ImageLocationType imageLocationType = ImageLocationType.Right);

    /// <summary>Drops the images made so far, so they are made again from the categories.</summary>
    void Reset();

    IImageCollection GetImageList();

    IImageCollection GetComplexImageList();
  }
}
