/*
 * Loads the operation icons once so nodes can share them. It stores 85 icons from consecutive
 * image ids starting at 4500, plus one extra icon last. GetImageIndex maps an image id to its list
 * slot.
 */
using System;
using System.Collections.Generic;
using Devart.SytaTor.Diagram.Shapes;
using Devart.Shell;

namespace Devart.SytaTor.QueryProfiler.Diagram
{
  public sealed class ProfilerImageRepository : IDisposable
  {
    private readonly List<XamlImageDiagram> images;

    public ProfilerImageRepository()
    {
      images = new List<XamlImageDiagram>(86);
      for (int imageIndex = 0; imageIndex < 85; ++imageIndex)
        images.Add(new XamlImageDiagram(ServiceManager.Images.GetXaml(4500 + imageIndex, false), SkinColors.Window));
      images.Add(new XamlImageDiagram(ServiceManager.Images.GetXaml(2109, false), SkinColors.Window));
    }

    public XamlImageDiagram GetImage(int imageIndex)
    {
      return images[GetImageIndex(imageIndex)];
    }

    public int GetImageIndex(int imageIndex)
    {
      // Id 4510 maps to slot 10 and id 2109 maps to slot 85. Any other id outside 4500 to 4584
      // makes GetImage throw ArgumentOutOfRangeException.
      return imageIndex == 2109 ? images.Count - 1 : imageIndex - 4500;
    }

    public void Dispose()
    {
      // Dispose only empties the list.
      images.Clear();
    }
  }
}
