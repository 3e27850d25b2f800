using System;
using System.Runtime.InteropServices;

namespace Devart.Shell
{
  /// <summary>The category providers of the containers, and the changes of any of their categories.</summary>
  [Guid("7AE27CCD-44F7-4AAB-86C9-53EE48CB3279")]
  public interface ICategoryService
  {
    event EventHandler<EventArgs<ICategory>> CategoryAdded;

    event EventHandler<EventArgs<ICategory>> CategoryRemoved;

    event EventHandler<EventArgs<ICategory>> CategoryChanged;

    ICategoryProvider GetCategoryProvider(Guid containerId);

    ICategoryProvider GetCategoryProviderByCategory(Guid categoryId);

    ICategoryImageProvider GetCategoryImageProvider(Guid containerId);

    ICategoryImageProvider GetCategoryImageProviderByCategory(Guid categoryId);

    ICategory GetCategory(Guid categoryId);
  }
}
