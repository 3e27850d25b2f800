/*
 * Holds the categories and file templates offered by the new-item dialog, as Node groups with
 * DocumentNode children. SaveToCache rebuilds the list from document factories exported through
 * MEF and writes it to a stream. LoadFromCache reads that stream back into the list, so the two
 * methods must keep the same field order. The list is filled only through these two methods; Load,
 * Unload and DiscardLoadedData do nothing.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Devart.Shell.Common;
using Devart.Shell.Controls;

namespace Devart.Shell.NewItemForm
{
  /// <summary>
  /// Raised while reading factory attributes when a factory declares dialog items but no category.
  /// </summary>
  internal class NewItemFormInitializtionException : Exception
  {
    public NewItemFormInitializtionException(string message) : base(message)
    {
    }
  }

  internal class NewItemFormService : IService, ICacheable
  {
    /// <summary>
    /// Category nodes in order of first declaration; each one holds its DocumentNode templates.
    /// </summary>
    private readonly List<Node> items = new List<Node>();

    public IEnumerable<Node> Items
    {
      get { return this.items; }
    }

    #region IService Members

    public void DiscardLoadedData()
    {
    }

    public void Load()
    {
    }

    /// <summary>
    /// Replaces the list with the stream's contents. The stream holds a group count, then for each
    /// group its name, description, order and item count, then for each item ten fields in the
    /// order SaveToCache writes them. Group Id is not stored, so loaded groups have a null Id.
    /// </summary>
    public void LoadFromCache(Stream stream)
    {
      this.items.Clear();
      int count = StreamHelper.ReadInt(stream);
      for (int i = 0; i < count; i++)
      {
        Node group = new Node
        {
          Name = StreamHelper.ReadString(stream),
          Description = StreamHelper.ReadString(stream),
          Order = StreamHelper.ReadInt(stream)
        };
        this.items.Add(group);
        int itemCount = StreamHelper.ReadInt(stream);
        for (int j = 0; j < itemCount; j++)
        {
          DocumentNode documentNode = new DocumentNode
          {
            FactoryId = new Guid(StreamHelper.ReadString(stream)),
            Name = StreamHelper.ReadString(stream),
            Description = StreamHelper.ReadString(stream),
            Order = StreamHelper.ReadInt(stream),
            IconLarge = StreamHelper.ReadString(stream),
            IconSmall = StreamHelper.ReadString(stream),
            InitialView = StreamHelper.ReadString(stream),
            Pattern = StreamHelper.ReadString(stream),
            Extension = StreamHelper.ReadString(stream),
            ResourceAssembly = StreamHelper.ReadString(stream)
          };
          group.Items.Add(documentNode);
        }
      }
    }

    /// <summary>
    /// Clears and refills the list from MEF before writing, so the in-memory list matches what was
    /// just cached. The factory Guid is written as text and parsed back with new Guid in
    /// LoadFromCache.
    /// </summary>
    public void SaveToCache(Stream stream)
    {
      this.items.Clear();
      this.InitializeFromMef();
      StreamHelper.WriteInt(stream, this.items.Count);
      foreach (Node node in this.items)
      {
        StreamHelper.WriteString(stream, node.Name);
        StreamHelper.WriteString(stream, node.Description);
        StreamHelper.WriteInt(stream, node.Order);
        StreamHelper.WriteInt(stream, node.Items.Count);
        foreach (DocumentNode documentNode in node.Items)
        {
          StreamHelper.WriteString(stream, documentNode.FactoryId.ToString());
          StreamHelper.WriteString(stream, documentNode.Name);
          StreamHelper.WriteString(stream, documentNode.Description);
          StreamHelper.WriteInt(stream, documentNode.Order);
          StreamHelper.WriteString(stream, documentNode.IconLarge);
          StreamHelper.WriteString(stream, documentNode.IconSmall);
          StreamHelper.WriteString(stream, documentNode.InitialView);
          StreamHelper.WriteString(stream, documentNode.Pattern);
          StreamHelper.WriteString(stream, documentNode.Extension);
          StreamHelper.WriteString(stream, documentNode.ResourceAssembly);
        }
      }
    }

    public void Unload()
    {
    }

    #endregion

    /// <summary>
    /// Reads each exported document factory's item and category attributes. Factories without item
    /// attributes are skipped, and one with items but no category throws.
    /// </summary>
    private void InitializeFromMef()
    {
      IEnumerable<IExportDefinition> exports =
        ServiceManager.GetService<IMefService>().GetExports<IDocumentFactory>();
      Type dialogItemAttributeType = typeof(NewFileDialogItemAttribute);
      Type dialogCategoryAttributeType = typeof(NewFileDialogCategoryAttribute);
      foreach (var exportDefinition in exports)
      {
        Type factoryType = Type.GetType(exportDefinition.Type);
        object[] itemAttributes =
          factoryType.GetCustomAttributes(dialogItemAttributeType, false);
        if (itemAttributes == null || itemAttributes.Length == 0)
          continue;
        object[] categoryAttributes =
          factoryType.GetCustomAttributes(dialogCategoryAttributeType, false);
        if (categoryAttributes == null || categoryAttributes.Length == 0)
        {
          throw new NewItemFormInitializtionException("Item category was not specified.");
        }
        foreach (NewFileDialogCategoryAttribute categoryAttribute in
          categoryAttributes)
        {
          // Categories are merged by localized name and description. A later attribute with the
          // same pair but a different Id adds nothing, so items pointing at that Id find no
          // category.
          string categoryDescription =
            StringResourceAttribute.GetValue(categoryAttribute.Resource, categoryAttribute.Description);
          string categoryName =
            StringResourceAttribute.GetValue(categoryAttribute.Resource, categoryAttribute.Name);
          Node categoryItem = this.items.FirstOrDefault(
            n => n.Name == categoryName && n.Description == categoryDescription);
          if (categoryItem == null)
          {
            categoryItem = new Node
            {
              Id = categoryAttribute.Id,
              Name = categoryName,
              Description = categoryDescription,
              Order = categoryAttribute.Order
            };
            this.items.Add(categoryItem);
          }
        }
        foreach (NewFileDialogItemAttribute itemAttribute in itemAttributes)
        {
          // Items tied to a feature that is not available are left out.
          if (!string.IsNullOrEmpty(itemAttribute.Feature) &&
            !ServiceManager.Features.IsAvailable(itemAttribute.Feature))
          {
            continue;
          }
          // FactoryId is the factory type's GUID, and ResourceAssembly is the full name of the
          // assembly holding the resource type, later loaded for icons. The name pattern is
          // localized only when a pattern resource is given.
          DocumentNode documentNode = new DocumentNode
          {
            FactoryId = factoryType.GUID,
            Name = StringResourceAttribute.GetValue(itemAttribute.Resource, itemAttribute.Name),
            Description = StringResourceAttribute.GetValue(itemAttribute.Resource, itemAttribute.Description),
            Order = itemAttribute.Order,
            IconLarge = itemAttribute.IconLarge,
            IconSmall = itemAttribute.IconSmall,
            InitialView = itemAttribute.InitialView,
            Extension = itemAttribute.ExtensionPattern,
            ResourceAssembly = itemAttribute.Resource.Assembly.FullName,
            Pattern = itemAttribute.NamePatternResource == null ? itemAttribute.NamePattern :
              StringResourceAttribute.GetValue(itemAttribute.NamePatternResource, itemAttribute.NamePattern)
          };
          // Items are matched to categories by Id. The category must already exist, which holds
          // only if some factory declared it earlier in this loop; otherwise the item is left out.
          Node categoryItem = this.items.FirstOrDefault(n => n.Id == itemAttribute.Category);
          if (categoryItem != null)
            categoryItem.Items.Add(documentNode);
        }
      }
    }
  }
}
