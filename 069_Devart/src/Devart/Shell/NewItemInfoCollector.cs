/*
 * Reads the new-item dialog's groups from the registry once per process and keeps them in static
 * state. It also provides a shared cache of small and large item images. GatherInfo must run
 * first, because Groups, GroupTable and the image cache stay null until then. Each group is a
 * FileGroupInfo that loads its own items later. GetItemImages is called from FileItemInfo.Images
 * and prefers an icon embedded as a manifest resource in a named assembly. Otherwise it uses the
 * shell icon associated with the pattern's file extension. Results are cached by hash code, so
 * equal icon sources are converted to bitmaps only once.
 */
using Devart.Shell.Controls;
using Devart.Shell.Resources;
using Devart.Shell.Utils;
using Microsoft.Win32;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Reflection;
using System.Windows.Forms;


namespace Devart.Shell
{
    internal sealed class NewItemInfoCollector
    {
        internal const string RegistryKeyName = "NewItemDialog";

        /// <summary>
        /// True after the first GatherInfo call, even if the registry key was missing, so later
        /// calls do nothing.
        /// </summary>
        static bool gathered;
        /// <summary>
        /// Groups in GroupInfoComparer order, for display.
        /// </summary>
        static List<GroupInfo> groups;
        /// <summary>
        /// The same groups keyed by lower-cased Name, for case-insensitive lookup.
        /// </summary>
        static Hashtable groupTable;
        /// <summary>
        /// Maps an int hash code, boxed as the key, to an ImagePair. Keys are either an item's
        /// icon-source hash or its extension's hash.
        /// </summary>
        static Hashtable imagesCache;

        public static List<GroupInfo> Groups
        {
            get { return groups; }
        }

        public static Hashtable GroupTable
        {
            get { return groupTable; }
        }

        /// <summary>
        /// Not guarded against concurrent calls. It replaces all three static collections before
        /// reading, and sets gathered only at the end.
        /// </summary>
        public static void GatherInfo()
        {
            if (!gathered)
            {
                groups = new List<GroupInfo>();
                groupTable = new Hashtable();
                imagesCache = new Hashtable();

                RegistryKey keyNewItem = null;

                try
                {
                    // The key is the shell's HKLM registry root with RegistryKeyName appended
                    // directly, so the root string must already end in a separator.
                    keyNewItem = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(ServiceManager.Shell.GetRegistryRoot(Microsoft.Win32.RegistryHive.LocalMachine) + NewItemInfoCollector.RegistryKeyName, false);
                }
                catch (Exception ex)
                {
                    Tracer.WriteException(ex);
                }
                
                if (keyNewItem != null)
                {
                    try
                    {
                        string[] subkeyNames = null;
                        try
                        {
                            subkeyNames = keyNewItem.GetSubKeyNames();
                        }
                        catch (Exception ex)
                        {
                            Tracer.WriteException(ex);
                        }

                        if (subkeyNames != null)
                        {

                            foreach (string subkeyName in subkeyNames)
                            {
                                // группы
                                RegistryKey subkey = null;
                                try
                                {
                                    subkey = keyNewItem.OpenSubKey(subkeyName, false);
                                }
                                catch (Exception ex)
                                {
                                    Tracer.WriteException(ex);
                                }

                                if (subkey != null)
                                {
                                    try
                                    {
                                        FileGroupInfo group_info = new FileGroupInfo();
                                        group_info.Name = subkeyName;
                                        group_info.DisplayName = MiscUtils.GetStringResource(subkey, "DisplayName", subkeyName);
                                        group_info.Description = MiscUtils.GetStringResource(subkey, "Description", "");

                                        try
                                        {
                                            // The existing DisplayOrder is passed as the default,
                                            // and a non-DWORD value is ignored through the empty
                                            // catch.
                                            group_info.DisplayOrder = (int)subkey.GetValue("DisplayOrder", group_info.DisplayOrder);
                                        }
                                        catch
                                        {
                                        }

                                        try
                                        {
                                            string sFactoryId = subkey.GetValue("FactoryId", null) as string;
                                            if (sFactoryId != null)
                                            {
                                                // A malformed GUID throws here and is ignored,
                                                // leaving the group's FactoryId at Guid.Empty.
                                                group_info.FactoryId = new Guid(sFactoryId);
                                            }
                                        }
                                        catch
                                        {
                                        }

                                        groups.Add(group_info);
                                        // Hashtable.Add throws on a duplicate key, which would
                                        // propagate after the finally closes the subkey.
                                        groupTable.Add(group_info.Name.ToLower(), group_info);
                                    }
                                    finally
                                    {
                                        subkey.Close();
                                    }
                                }
                            }

                            // Sorting only the list leaves the table unaffected.
                            groups.Sort(new GroupInfoComparer());
                        }
                    }
                    finally
                    {
                        keyNewItem.Close();
                    }
                }

                gathered = true;
            }
        }

        /// <summary>
        /// Returns null when neither an embedded icon nor an associated extension icon exists.
        /// Nothing is cached then, so the lookup repeats on the next request.
        /// </summary>
        public static ImagePair GetItemImages(FileItemInfo itemInfo)
        {
            // The first lookup uses the code set by FileGroupInfo, which is the hash of assembly
            // plus resource name, or 0 when there is no icon source.
            object oPair = imagesCache[itemInfo.ImagesCode];
            if (oPair != null)
            {
                return (ImagePair)oPair;
            }

            Icon resourceIcon = null;

            // load icon from assembly
            if (!string.IsNullOrEmpty(itemInfo.IconResourceAssembly) && !string.IsNullOrEmpty(itemInfo.IconResourceName))
            {
                Assembly assembly = null;
                try
                {
                    // Loads by assembly name. Only the listed argument and load exceptions are
                    // caught and logged, and any other exception reaches the caller.
                    assembly = Assembly.Load(itemInfo.IconResourceAssembly);

                    if (assembly != null)
                    {
                        using (Stream stream = assembly.GetManifestResourceStream(itemInfo.IconResourceName))
                        {
                            if (stream != null)
                            {
                                resourceIcon = new Icon(stream);
                            }
                        }
                    }
                }
                catch (ArgumentNullException ex)
                {
                    Tracer.WriteException(ex);
                }
                catch (ArgumentException ex)
                {
                    Tracer.WriteException(ex);
                }
                catch (FileNotFoundException ex)
                {
                    Tracer.WriteException(ex);
                }
                catch (FileLoadException ex)
                {
                    Tracer.WriteException(ex);
                }
                catch (BadImageFormatException ex)
                {
                    Tracer.WriteException(ex);
                }
            }

            Icon newIconSmall, newIconBig;

            if (resourceIcon == null)
            {
                // обычный тип файла
                string sExt = Path.GetExtension(itemInfo.Pattern);
                // Example: pattern "Form{0}.cs" gives ".cs". The item's ImagesCode is overwritten
                // with that hash, so every item with the same extension shares one cache entry.
                int extHashCode = sExt.GetHashCode();
                itemInfo.ImagesCode = extHashCode;
                oPair = imagesCache[extHashCode];
                if (oPair != null)
                {
                    return (ImagePair)oPair;
                }

                newIconSmall = MiscUtils.ExtractAssociatedIcon(sExt, true);
                newIconBig = MiscUtils.ExtractAssociatedIcon(sExt, false);

                if (newIconSmall == null && newIconBig == null)
                {
                    // Returns before caching, but the item's ImagesCode has already been changed
                    // to the extension hash.
                    return null;
                }

                if (newIconSmall == null)
                {
                    // Only one size missing is rescaled from the other, so both sizes always exist
                    // past this point.
                    newIconSmall = new Icon(newIconBig, 16, 16);
                }
                else if (newIconBig == null)
                {
                    newIconBig = new Icon(newIconSmall, 32, 32);
                }
            }
            else
            {
                // Creates fixed 16x16 and 32x32 copies from the embedded icon, which is disposed
                // because only the copies are used further.
                newIconSmall = new Icon(resourceIcon, 16,16);
                newIconBig = new Icon(resourceIcon, 32,32);
                resourceIcon.Dispose();
            }
            ImagePair newPair = new ImagePair();
            newPair.SmallImage = newIconSmall.ToBitmap();
            newPair.LargeImage = newIconBig.ToBitmap();

            // ToBitmap gives independent bitmaps, so the icons can be released once converted.
            newIconSmall.Dispose();
            newIconBig.Dispose();

            // Stored under the code in effect now, which is the extension hash when the extension
            // path was taken.
            imagesCache[itemInfo.ImagesCode] = newPair;

            return newPair;
        }
    }
}
