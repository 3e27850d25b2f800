/*
 * Turns the category and template nodes held by the new-item service into sorted group and item
 * lists for the dialog, giving each template a file-name pattern with a {0} slot and a pair of
 * icons. Collect walks the groups, builds each item and calls GetItemImages. That method first
 * tries XAML images named in the template's resource assembly through GetImage, and otherwise
 * falls back to the shell icons associated with the pattern's extension. Loaded images are kept in
 * a static table shared by all collectors and keyed by ImagesCode, and the whole table is dropped
 * when the visual style changes.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using Devart.Shell.Common;
using Devart.Shell.Common.Utils;
using Devart.Shell.Controls;

namespace Devart.Shell.NewItemForm
{
  partial class NewItemFormDialog
  {
    private class NewItemInfoCollector
    {
      internal const string RegistryKeyName = "NewItemDialog";
      /// <summary>
      /// Visual style in effect when the image table was last filled; each lookup compares it with
      /// the current style to decide whether cached images are stale.
      /// </summary>
      private static VisualStyle skin;
      /// <summary>
      /// Static image cache shared across dialogs, keyed by ImagesCode: either a hash of assembly
      /// plus small icon name, or a hash of the pattern's extension.
      /// </summary>
      private static Dictionary<int, ImagePair> itemImageTable
                                                  = new Dictionary
                                                      <int, ImagePair>(10);

      public IEnumerable<GroupInfo> Collect()
      {
        ICollection<GroupInfo> groupInfos = new List<GroupInfo>(4);
        foreach (Node group in ServiceManager.GetService<NewItemFormService>().
          Items)
        {
          GroupInfo groupInfo = new GroupInfo
                                  {
                                    Name = group.Name,
                                    DisplayName = group.Name,
                                    Description = group.Description,
                                    DisplayOrder = group.Order
                                  };
          groupInfos.Add(groupInfo);
          foreach (DocumentNode item in group.Items)
          {
            // Templates with no name pattern are not listed at all, though their group still is.
            if (string.IsNullOrEmpty(item.Pattern))
              continue;
            string newFileName = item.Pattern;
            // Builds a pattern with a {0} counter slot. Without an Extension, the slot goes before
            // the last dot, or at the end when there is none: "Query.sql" becomes "Query{0}.sql"
            // and "Script" becomes "Script{0}". A pattern that already holds {0} is kept as is.
            if (String.IsNullOrEmpty(item.Extension))
            {
              if (newFileName.IndexOf("{0}", StringComparison.InvariantCulture)
                < 0)
              {
                int index = newFileName.LastIndexOf('.');
                if (index < 0)
                  index = item.Pattern.Length;

                newFileName = item.Pattern.Insert(index, "{0}");
              }
            }
            else
            {
              // With an Extension, the slot and the extension are appended: "Query" with ".sql"
              // gives "Query{0}.sql".
              newFileName = newFileName + "{0}" + item.Extension;
            }
            FileItemInfo fileItemInfo = new FileItemInfo
                                          {
                                            Name = item.Name,
                                            DisplayName = item.Name,
                                            Description = item.Description,
                                            DisplayOrder = item.Order,
                                            Pattern = newFileName,
                                            FactoryId = item.FactoryId,
                                            InitialViewName = item.InitialView,
                                            IconSmallResourceName =
                                              item.IconSmall,
                                            IconLargeResourceName =
                                              item.IconLarge,
                                            IconResourceAssembly =
                                              item.ResourceAssembly
                                          };
            // Cache key for images from a resource assembly; it stays 0 otherwise, and
            // GetItemImages may replace it with an extension hash.
            if (!string.IsNullOrEmpty(fileItemInfo.IconSmallResourceName) &&
              !string.IsNullOrEmpty(fileItemInfo.IconResourceAssembly))
            {
              fileItemInfo.ImagesCode
                = (fileItemInfo.IconResourceAssembly + "." +
                   fileItemInfo.IconSmallResourceName).GetHashCode();
            }
            fileItemInfo.SetImages(GetItemImages(fileItemInfo));
            groupInfo.Items.Add(fileItemInfo);
          }
          groupInfo.Items.Sort(new ItemInfoComparer());
        }
        List<GroupInfo> sortedList = groupInfos.ToList();
        sortedList.Sort(new GroupInfoComparer());
        return sortedList;
      }

      public ImagePair GetItemImages(FileItemInfo itemInfo)
      {
        // A style change since the last fill clears every cached image, because XAML images are
        // tinted with a skin color.
        if (skin != ServiceManager.VisualStyle.Style)
          itemImageTable.Clear();
        ImagePair images;
        if (itemImageTable.TryGetValue(itemInfo.ImagesCode, out images))
          return images;

        skin = ServiceManager.VisualStyle.Style;
        ImagePair im = new ImagePair();

        // Resource images need both the small icon name and the assembly name. Load failures,
        // including the ArgumentException that GetImage throws for a malformed name, are only
        // traced and fall through to the extension icons.
        if (!string.IsNullOrEmpty(itemInfo.IconSmallResourceName) &&
          !string.IsNullOrEmpty(itemInfo.IconResourceAssembly))
        {
          Assembly assembly = null;
          try
          {
            assembly = Assembly.Load(itemInfo.IconResourceAssembly);
            if (assembly != null)
            {
              im.SmallImage = GetImage(assembly,
                itemInfo.IconSmallResourceName, 16);
              im.LargeImage = GetImage(assembly,
                itemInfo.IconLargeResourceName, 32);
            }
          }
          catch (ArgumentNullException ex)
          {
            // Cannot load assembly by itemInfo.IconResourceAssembly name
            Tracer.WriteException(ex);
          }
          catch (ArgumentException ex)
          {
            // Cannot load assembly by itemInfo.IconResourceAssembly name
            Tracer.WriteException(ex);
          }
          catch (FileNotFoundException ex)
          {
            // Cannot load assembly by itemInfo.IconResourceAssembly name
            Tracer.WriteException(ex);
          }
          catch (FileLoadException ex)
          {
            // Cannot load assembly by itemInfo.IconResourceAssembly name
            Tracer.WriteException(ex);
          }
          catch (BadImageFormatException ex)
          {
            // Cannot load assembly by itemInfo.IconResourceAssembly name
            Tracer.WriteException(ex);
          }
        }

        // Fallback to the shell icons for the pattern's extension, e.g. ".sql" from
        // "Query{0}.sql". ImagesCode is switched to that extension's hash, so templates sharing an
        // extension share one cache entry.
        if (im.SmallImage == null && im.LargeImage == null)
        {
          string extension = Path.GetExtension(itemInfo.Pattern);
          int hashCode = extension.GetHashCode();
          itemInfo.ImagesCode = hashCode;
          if (itemImageTable.TryGetValue(hashCode, out images) && images != null)
            return images;

          Icon smallIcon = MiscUtils.ExtractAssociatedIcon(extension, true);
          Icon largeIcon = MiscUtils.ExtractAssociatedIcon(extension, false);
          // With no icon at all, null is returned and nothing is cached, so the next lookup tries
          // again.
          if (smallIcon == null && largeIcon == null)
            return null;
          // A missing size is made by resizing the other icon to 16 or 32 pixels.
          if (smallIcon == null)
            smallIcon = new Icon(largeIcon, 16, 16);
          else if (largeIcon == null)
            largeIcon = new Icon(smallIcon, 32, 32);

          im.SmallImage = smallIcon.ToBitmap();
          im.LargeImage = largeIcon.ToBitmap();
          // The icons are disposed once their bitmaps are made; only the bitmaps are cached.
          smallIcon.Dispose();
          largeIcon.Dispose();
        }

        itemImageTable[itemInfo.ImagesCode] = im;
        return im;
      }

      /// <summary>
      /// Resolves a "Type.Property" name from the template. It finds the first type in the assembly
      /// whose name ends with the first part, calls that type's static getter named by the second
      /// part, and renders the returned text as a square XAML image of the given size, tinted with
      /// the skin's work-area text color. For example, "Icons.Query" calls get_Query on a type
      /// ending in "Icons". Parts after the second are ignored, and null is returned when no type
      /// matches.
      /// </summary>
      private static Image GetImage(Assembly assembly, string typeString,
        int size)
      {
        string[] parts = typeString.Split('.');
        if (parts.Length < 2)
        {
          throw new ArgumentException(
            "Invalid item registation: " + typeString);
        }

        string typeName = parts[0];
        string resourceName = parts[1];

        foreach (Type type in assembly.GetTypes())
        {
          if (type.Name.EndsWith(typeName))
          {
            MethodInfo methodInfo =
              type.GetMethod("get_" + resourceName,
                BindingFlags.Public | BindingFlags.Static |
                BindingFlags.NonPublic);
            if (methodInfo == null)
            {
              throw new ArgumentException("Cannot find resource: " +
                resourceName);
            }
            object value = methodInfo.Invoke(null, null);
            return XamlImage.Load(value.ToString(), size, size,
              ServiceManager.VisualStyle.GetColor(
                SkinColors.WorkAreaTextColor), true);
          }
        }
        return null;
      }
    }
  }
}
