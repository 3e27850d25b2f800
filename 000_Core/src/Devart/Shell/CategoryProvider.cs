using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;

namespace Devart.Shell
{
  /// <summary>
  /// The categories of one container: starts with the defaults its subclass supplies, raises an
  /// event for each category added, removed or changed, and is saved to and loaded from an object
  /// storage, in a node of its own named by the subclass, one child node a category.
  /// </summary>
  public abstract class CategoryProvider : ICategoryProvider, IStorableObject
  {
    private const string NameValue = "Name";

    private const string ShapeValue = "Shape";

    private const string ColorValue = "Color";

    private readonly string storageNodeName;

    private List<ICategory> categories;

    /// <param name="storageNodeName">The name of the provider's node in the storage its categories are saved to.</param>
    protected CategoryProvider(string storageNodeName)
    {
      this.storageNodeName = storageNodeName;
    }

    public event EventHandler<EventArgs<ICategory>> CategoryAdded;

    public event EventHandler<EventArgs<ICategory>> CategoryRemoved;

    public event EventHandler<EventArgs<ICategory>> CategoryChanged;

    /// <summary>The categories the provider starts with, and gets back from ResetToDefaults.</summary>
    protected abstract IList<ICategory> CreateDefaultCategories();

    /// <summary>A copy, so callers may add, remove or update categories while walking it.</summary>
    public IEnumerable<ICategory> GetCategories()
    {
      return Categories.ToArray();
    }

    public ICategory GetCategory(Guid categoryId)
    {
      int index = IndexOf(categoryId);
      return index < 0 ? null : Categories[index];
    }

    public void Add(ICategory category)
    {
      if (category == null)
      {
        throw new ArgumentNullException("category");
      }
      Categories.Add(category);
      OnCategoryAdded(category);
    }

    public void Remove(ICategory category)
    {
      if (category == null)
      {
        throw new ArgumentNullException("category");
      }
      int index = IndexOf(category.Id);
      if (index >= 0)
      {
        ICategory removed = Categories[index];
        Categories.RemoveAt(index);
        OnCategoryRemoved(removed);
      }
    }

    public void Update(Guid categoryId, ICategory category)
    {
      if (category == null)
      {
        throw new ArgumentNullException("category");
      }
      int index = IndexOf(categoryId);
      if (index >= 0)
      {
        Categories[index] = category;
        OnCategoryChanged(category);
      }
    }

    /// <summary>Puts the default categories back in place of the current ones.</summary>
    public void ResetToDefaults()
    {
      Replace(CreateDefaultCategories());
    }

    public virtual void Save(IObjectStorage storage, bool forceSave)
    {
      storage.OpenSubNode(storageNodeName, forceSave);
      try
      {
        foreach (ICategory category in Categories)
        {
          storage.OpenSubNode(category.Id.ToString("B"), forceSave);
          try
          {
            storage[NameValue] = category.Name;
            storage[ShapeValue] = (int)category.Shape;
            storage[ColorValue] = category.Color.ToArgb();
          }
          finally
          {
            storage.CloseSubNode();
          }
        }
      }
      finally
      {
        storage.CloseSubNode();
      }
    }

    /// <summary>
    /// Replaces the categories with the stored ones; a storage that holds no node of the provider
    /// leaves them as they are.
    /// </summary>
    public virtual void Load(IObjectStorage storage)
    {
      string[] nodeNames = storage.GetChildrenNames();
      if (nodeNames == null || Array.IndexOf(nodeNames, storageNodeName) < 0)
      {
        return;
      }
      List<ICategory> loaded = new List<ICategory>();
      storage.OpenSubNode(storageNodeName, false);
      try
      {
        foreach (string name in storage.GetChildrenNames() ?? new string[0])
        {
          Guid id;
          if (!Guid.TryParse(name, out id))
          {
            continue;
          }
          storage.OpenSubNode(name, false);
          try
          {
            loaded.Add(new Category(id,
              Convert.ToString(storage[NameValue], CultureInfo.InvariantCulture),
              (CategoryShape)Convert.ToInt32(storage[ShapeValue], CultureInfo.InvariantCulture),
              Color.FromArgb(Convert.ToInt32(storage[ColorValue], CultureInfo.InvariantCulture))));
          }
          finally
          {
            storage.CloseSubNode();
          }
        }
      }
      finally
      {
        storage.CloseSubNode();
      }
      Replace(loaded);
    }

    private List<ICategory> Categories
    {
      get
      {
        // Filled on first use rather than in the constructor, so that the subclass is fully built
        // when it is asked for its defaults.
        if (categories == null)
        {
          categories = new List<ICategory>(CreateDefaultCategories());
        }
        return categories;
      }
    }

    private int IndexOf(Guid categoryId)
    {
      List<ICategory> list = Categories;
      for (int i = 0; i < list.Count; i++)
      {
        if (list[i].Id == categoryId)
        {
          return i;
        }
      }
      return -1;
    }

    /// <summary>
    /// Sets the categories to the given ones: those whose id is gone are reported removed, those
    /// whose id stays changed, and the new ones added.
    /// </summary>
    private void Replace(IEnumerable<ICategory> newCategories)
    {
      List<ICategory> oldCategories = Categories;
      categories = new List<ICategory>(newCategories);
      foreach (ICategory oldCategory in oldCategories)
      {
        if (IndexOf(oldCategory.Id) < 0)
        {
          OnCategoryRemoved(oldCategory);
        }
      }
      foreach (ICategory category in categories)
      {
        if (oldCategories.Exists(c => c.Id == category.Id))
        {
          OnCategoryChanged(category);
        }
        else
        {
          OnCategoryAdded(category);
        }
      }
    }

    private void OnCategoryAdded(ICategory category)
    {
      if (CategoryAdded != null)
      {
        CategoryAdded(this, new EventArgs<ICategory>(category));
      }
    }

    private void OnCategoryRemoved(ICategory category)
    {
      if (CategoryRemoved != null)
      {
        CategoryRemoved(this, new EventArgs<ICategory>(category));
      }
    }

    private void OnCategoryChanged(ICategory category)
    {
      if (CategoryChanged != null)
      {
        CategoryChanged(this, new EventArgs<ICategory>(category));
      }
    }
  }
}
