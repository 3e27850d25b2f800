/*
 * Loads the entries of one New Item dialog group from the registry and sorts them for display. An
 * ItemGroup reads the key named after its Name under the shell's NewItemDialog registry root the
 * first time Items is read. Each subkey becomes one NewItemInfo, or one NewItemInfo per file when
 * the subkey points at a templates directory. Items with a non-negative DisplayOrder come first in
 * that order, and the rest follow by DisplayName, via ItemInfoComparer.
 */
using System;
using System.Collections;
using System.Drawing;
using Microsoft.Win32;

using Devart.Shell.Utils;

namespace Devart.Shell
{
  /// <summary>
  /// Information about some item that can be inserted into the project via the New Item
  /// dialog.
  /// </summary>
  internal class ItemInfo
  {
    public int ID;
    public string Name;
    public string DisplayName;
    public string Description;
    /// <summary>
    /// A negative value means no explicit order, and ItemInfoComparer sorts such items after all
    /// ordered ones; zero counts as an order.
    /// </summary>
    public int DisplayOrder = -1;
    public Guid FactoryId;

    /// <summary>
    /// IDs start at 1 and grow by one with every construction, since idCounter is shared by
    /// ItemInfo, NewItemInfo and ItemGroup; template items later overwrite theirs with the group's
    /// ID.
    /// </summary>
    public ItemInfo()
    {
      ID = idCounter++;
    }
    static int idCounter = 1;
  }

  /// <summary>
  /// Comparer for ItemInfo.
  /// </summary>
  internal sealed class ItemInfoComparer: IComparer
  {
    /// <summary>
    /// Two items with DisplayOrder 2 and 5 give -1, two with negative orders fall back to a
    /// case-insensitive DisplayName compare, and if only one has an order it sorts first. Both
    /// arguments must be ItemInfo, or the casts throw.
    /// </summary>
    public static int Compare(object x, object y)
    {
      ItemInfo itemX = (ItemInfo)x;
      ItemInfo itemY = (ItemInfo)y;

      // compare DisplayOrder
      if (itemX.DisplayOrder >= 0 && itemY.DisplayOrder >= 0)
      { 
        if(itemX.DisplayOrder < itemY.DisplayOrder)
          return -1;
        else if(itemX.DisplayOrder > itemY.DisplayOrder)
          return 1;
        return 0;
      }
      // compare DisplayName
      else if(itemX.DisplayOrder < 0 && itemY.DisplayOrder < 0)
        return string.Compare(itemX.DisplayName , itemY.DisplayName, true);

      // items with a DisplayOrder go before items without one
      else if(itemX.DisplayOrder < 0)
        return 1;
      else 
        return -1;

    }
    #region IComparer Members

    /// <summary>
    /// Lets an instance be passed to ArrayList.Sort while the same rule stays callable without an
    /// instance.
    /// </summary>
    int IComparer.Compare(object x, object y)
    {
      return Compare(x, y);
    }

    #endregion
  }


  /// <summary>
  /// Represents information about the item that can be added to the project.
  /// </summary>
  internal sealed class NewItemInfo : ItemInfo
  {
    /// <summary>
    /// File name pattern; Initialize inserts a {0} slot whenever the registry pattern lacks one.
    /// </summary>
    public string Pattern = string.Empty;
    /// <summary>
    /// Set only for items built from files in a templates directory; those carry the file path as
    /// Name and their group's ID.
    /// </summary>
    public bool TemplateItem;
    /// <summary>
    /// Null unless the file was a .snippet that the template manager created and loaded.
    /// </summary>
    public ICodeTemplate CodeTemplate;

    /// <summary>
    /// Initialize overwrites these defaults with registry values read through 'as string', so they
    /// may end up null.
    /// </summary>
    public string IconResourceName = string.Empty;
    public string IconResourceAssembly = string.Empty;
  }

  /// <summary>
  /// Represents information about the group of ItemInfo.
  /// </summary>
  internal sealed class ItemGroup: ItemInfo
  {
    /// <summary>
    /// Filled and sorted once by Initialize; Items hands out this same list.
    /// </summary>
    ArrayList items = new ArrayList();
    bool initialized;

    public ArrayList Items
    {
      get
      {
        Initialize();

        return items;
      }
    }

    /// <summary>
    /// Runs at most once, because initialized is set even when the group key is missing or opening
    /// it throws, so such a group keeps an empty Items list.
    /// </summary>
    void Initialize()
    {
      if (initialized) return;

      RegistryKey rootKey = null;
      // Registry errors here, for the subkey list, each subkey and the file list are logged and
      // treated as absence, so one bad entry is skipped rather than aborting the group.
      try
      { rootKey = Registry.LocalMachine.OpenSubKey(ServiceManager.Shell.RegistryRoot + "NewItemDialog\\" + Name, false); }
      catch(Exception e)
      { Tracer.WriteException(e); }

      if (rootKey != null)
      {
        try
        {
          string[] names = null;
          try
          { names = rootKey.GetSubKeyNames(); }
          catch(Exception e)
          { Tracer.WriteException(e); }

          if (names != null)
          {
            foreach (string name in names)
            {
              RegistryKey itemKey = null;
              try
              { itemKey = rootKey.OpenSubKey(name, false); }
              catch(Exception e)
              { Tracer.WriteException(e); }
              if (itemKey != null)
              {
                try
                {
                  string displayName = MiscUtils.GetStringResource(itemKey, "DisplayName", name);
                  string description = MiscUtils.GetStringResource(itemKey, "Description", "");
                  int displayOrder = -1;
                  // A value not stored as a 32-bit integer makes the unboxing cast throw, which
                  // leaves -1, so the item sorts by name.
                  try
                  { displayOrder = (int)itemKey.GetValue("DisplayOrder", displayOrder); }
                  catch
                  { }
                  // A missing or malformed FactoryId, or one equal to Guid.Empty, falls back to
                  // the group's own FactoryId.
                  Guid factoryId = Guid.Empty;
                  try
                  {
                    string factoryIdStr = itemKey.GetValue("FactoryId", null) as string;
                    if (factoryIdStr != null)
                      factoryId = new Guid(factoryIdStr);
                  }
                  catch
                  { }
                  if (factoryId == Guid.Empty)
                    factoryId = this.FactoryId;

                  string pattern = MiscUtils.GetStringResource(itemKey, "ItemPattern", null);
                  string iconResourceName = itemKey.GetValue("Icon") as string;
                  string iconResourceAssembly = itemKey.GetValue("IconResourceAssembly") as string;
                  // IconResourceAssembly wins over the generic ResourceAssembly value when both
                  // exist.
                  if (iconResourceAssembly == null)
                    iconResourceAssembly = itemKey.GetValue("ResourceAssembly") as string;

                  // With a templates directory and an ItemPattern, one item is made per matching file;
                  // otherwise one item is made from ItemPattern, and a key with neither adds nothing.
                  string templatesPath = itemKey.GetValue("TemplatesDirectory", null) as string;
                  if (!string.IsNullOrEmpty(templatesPath) && pattern != null)
                  {
                    //search templates
                    ICodeTemplateManager manager = ServiceManager.GetService(typeof(ICodeTemplateManager)) as ICodeTemplateManager;
                    // Without a FileFilter, every file in the directory is listed.
                    string fileFilter = itemKey.GetValue("FileFilter", null) as string;
                    if (string.IsNullOrEmpty(fileFilter)) fileFilter = "*.*";
                    string[] files = null;
                    try
                    { files = System.IO.Directory.GetFiles(templatesPath, fileFilter); }
                    catch(Exception e)
                    { Tracer.WriteException(e); }
                    if (files != null)
                    {
                      foreach (string fileName in files)
                      {
                        ICodeTemplate template = null;
                        string templateName = System.IO.Path.GetFileNameWithoutExtension(fileName);
                        // Only .snippet files (in any case) are loaded as templates. For other
                        // files, or with no template manager, template stays null and the Title
                        // and Description slots fall back to the file name and subkey name.
                        string ext = System.IO.Path.GetExtension(fileName).TrimStart('.');
                        if (string.Compare(ext, "snippet", StringComparison.InvariantCultureIgnoreCase) == 0 && manager != null)
                        {
                          try
                          {
                            // A null template, or a failure to create or load it, skips this file
                            // entirely.
                            template = manager.CreateTemplate(fileName);
                            if (template == null)
                              continue;
                            template.Load(true);
                          }
                          catch(Exception e)
                          { Tracer.WriteException(e); continue; }
                        }
                        // 123456789 - sunstitution pattern
                        string templatePattern = string.Format(System.Globalization.CultureInfo.CurrentCulture,
                          pattern,
                          /*0*/ 123456789,
                          /*1*/ templateName,
                          /*2*/ ext,
                          /*3*/ template == null ? templateName : template.Title,
                          /*4*/ template == null ? name : template.Description
                          );
                        // Slot {0} was formatted as the marker 123456789 and is turned back into a
                        // literal {0}, so slots 1 to 4 are filled while {0} stays open. For
                        // Form.snippet, pattern "{1}{0}.{2}" gives "Form123456789.snippet", then
                        // "Form{0}.snippet". Pattern "{1}.{2}" gives "Form.snippet", which gets
                        // {0} before its last dot: "Form{0}.snippet".
                        int substPos = templatePattern.IndexOf("123456789");
                        if (substPos >= 0)
                          templatePattern = templatePattern.Remove(substPos, 9).Insert(substPos, "{0}");
                        else if (templatePattern.IndexOf("{0}") < 0)
                        {
                          substPos = templatePattern.LastIndexOf('.');
                          if (substPos < 0)
                            substPos = templatePattern.Length;
                          templatePattern = templatePattern.Insert(substPos, "{0}");
                        }

                        NewItemInfo newItemInfo = new NewItemInfo();
                        // Template items keep DisplayOrder -1, so they sort by DisplayName after
                        // any ordered items.
                        newItemInfo.ID = this.ID;
                        newItemInfo.TemplateItem = true;
                        newItemInfo.Name = fileName;
                        // In DisplayName and Description, slot {0} becomes 0; slots 1 to 4 get the
                        // same values as in the pattern.
                        newItemInfo.DisplayName = string.Format(System.Globalization.CultureInfo.CurrentCulture, displayName,
                          /*0*/ 0,
                          /*1*/ templateName,
                          /*2*/ ext,
                          /*3*/ template == null ? templateName : template.Title,
                          /*4*/ template == null ? name : template.Description
                          );
                        newItemInfo.Description = string.Format(System.Globalization.CultureInfo.CurrentCulture, description,
                          /*0*/ 0,
                          /*1*/ templateName,
                          /*2*/ ext,
                          /*3*/ template == null ? templateName : template.Title,
                          /*4*/ template == null ? name : template.Description
                          );
                        newItemInfo.Pattern = templatePattern;
                        newItemInfo.FactoryId = factoryId;
                        newItemInfo.CodeTemplate = template;
                        newItemInfo.IconResourceName = iconResourceName;
                        newItemInfo.IconResourceAssembly = iconResourceAssembly;

                        items.Add(newItemInfo);
                      }
                    }
                  }
                  else if (!string.IsNullOrEmpty(pattern))
                  {
                    // check if pattern contains extension part 
                    string patternExtension = MiscUtils.GetStringResource(itemKey, "ItemPatternExtension", null);
                    // With ItemPatternExtension ".cs", pattern "Class" gives "Class{0}.cs".
                    // Without it, "Class.cs" becomes "Class{0}.cs" and "Readme" becomes
                    // "Readme{0}", while a pattern already holding {0} is kept.
                    if (string.IsNullOrEmpty(patternExtension))
                    {
                      if (pattern.IndexOf("{0}") < 0)
                      {
                        int dotPos = pattern.LastIndexOf('.');
                        if (dotPos < 0)
                          dotPos = pattern.Length;
                        pattern = pattern.Insert(dotPos, "{0}");
                      }
                    }
                    else
                      pattern = pattern + "{0}" + patternExtension;
                    
                    NewItemInfo newItemInfo = new NewItemInfo();
                    newItemInfo.Name = name;
                    newItemInfo.DisplayName = displayName;
                    newItemInfo.Description = description;
                    newItemInfo.DisplayOrder = displayOrder;
                    newItemInfo.Pattern = pattern;
                    newItemInfo.FactoryId = factoryId;
                    newItemInfo.IconResourceName = iconResourceName;
                    newItemInfo.IconResourceAssembly = iconResourceAssembly;

                    items.Add(newItemInfo);
                  }
                }
                finally
                {
                  // Each subkey is closed even when reading its values throws.
                  itemKey.Close();
                }
              }
            }
          }
          // Sorted once, after every subkey has been added.
          items.Sort(new ItemInfoComparer());
        }
        finally
        {
          rootKey.Close();
        }
      }
      initialized = true;
    }

  }
}
