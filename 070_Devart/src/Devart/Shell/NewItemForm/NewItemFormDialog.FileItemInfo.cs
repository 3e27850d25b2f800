/*
 * Holds one creatable file template for the new-item list: the factory and view used to create it,
 * its name pattern, its icon resource names and its image cache key.
 */
using System;
using Devart.Shell.Controls;

namespace Devart.Shell.NewItemForm
{
  partial class NewItemFormDialog
  {
    private sealed class FileItemInfo : ItemInfo
    {
      public Guid FactoryId;
      public int ImagesCode;
      public string InitialViewName;
      public void SetImages(ImagePair im)
      {
        images = im;
      }

      public string Pattern = string.Empty;

      public string IconSmallResourceName = string.Empty;
      public string IconLargeResourceName = string.Empty;
      public string IconResourceAssembly = string.Empty;
    }
  }
}
