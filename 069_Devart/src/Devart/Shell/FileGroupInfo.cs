/*
 * Builds the list of file templates for one group of a new-item dialog by reading the registry,
 * and does so lazily on the first read of Items. Each subkey under the group's key becomes a
 * FileItemInfo only if it has an ItemPattern value. Its FactoryId falls back to the group's
 * FactoryId, which NewItemInfoCollector.GatherInfo sets when it creates the group. Icons are not
 * loaded here. Only a cache code is computed, and FileItemInfo.Images later passes it to
 * NewItemInfoCollector.GetItemImages. Registry failures are logged through Tracer and skipped, so
 * a bad subkey or value yields fewer items, not an exception.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Devart.Shell.Controls;
using Devart.Shell.Utils;
using Devart.Shell.Resources;
using System.Drawing;
using System.Windows.Forms;
using Microsoft.Win32;


namespace Devart.Shell
{
    /// <summary>
    /// A group whose Name is the registry subkey name under NewItemDialog, and whose items are
    /// loaded from that subkey the first time they are requested.
    /// </summary>
    internal class FileGroupInfo : GroupInfo
    {
        /// <summary>
        /// Set once UpdateFiles has run, whether or not the registry key existed, so the registry
        /// is scanned at most once per group instance.
        /// </summary>
        bool update_files;
        /// <summary>
        /// Fallback factory for items whose own FactoryId value is missing or is not a valid GUID.
        /// It stays Guid.Empty unless the collector read one for the group.
        /// </summary>
        public Guid FactoryId;
        // ========================================================================
        public override IList<ItemInfo> Items
        {
            get
            {
                // Items are filled before the base list is returned, so callers never see the list
                // unloaded.
                UpdateFiles();
                return base.Items;
            }
        }
        // ========================================================================
        void UpdateFiles()
        {
            if (update_files)
                return;

            RegistryKey keyNewItem = null;

            try
            {
                // The key is read-only and is the group's own subkey under the shell's HKLM root
                // plus NewItemDialog, so Name must match the subkey name exactly as enumerated.
                keyNewItem = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(string.Format("{0}NewItemDialog\\{1}",
                  ServiceManager.Shell.GetRegistryRoot(Microsoft.Win32.RegistryHive.LocalMachine), Name), false);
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
                                    // The subkey name doubles as the item's Name and as its
                                    // display name when DisplayName is absent.
                                    string displayName = MiscUtils.GetStringResource(subkey, "DisplayName", subkeyName);
                                    string description = MiscUtils.GetStringResource(subkey, "Description", "");

                                    int displayOrder = -1;
                                    try
                                    {
                                        // The cast throws if DisplayOrder is stored as anything
                                        // other than a DWORD, and the empty catch keeps -1 in that
                                        // case.
                                        displayOrder = (int)subkey.GetValue("DisplayOrder", displayOrder);
                                    }
                                    catch
                                    {
                                    }

                                    Guid factoryId = Guid.Empty;
                                    try
                                    {
                                        string sFactoryId = subkey.GetValue("FactoryId", null) as string;
                                        if (sFactoryId != null)
                                        {
                                            factoryId = new Guid(sFactoryId);
                                        }
                                    }
                                    catch
                                    {
                                    }
                                    // Covers both a missing value and a malformed GUID string,
                                    // since the constructor's exception leaves factoryId at
                                    // Guid.Empty.
                                    if (factoryId == Guid.Empty)
                                    {
                                        factoryId = FactoryId;
                                    }


                                    string sPattern = MiscUtils.GetStringResource(subkey, "ItemPattern", null);
                                    
                                    // icon
                                    string sIcon = subkey.GetValue("Icon") as string;
                                    string sIconResourceAssembly = subkey.GetValue("IconResourceAssembly") as string;
                                    if (sIconResourceAssembly == null)
                                    {
                                        // A general ResourceAssembly value is used only when no
                                        // icon-specific assembly is given.
                                        sIconResourceAssembly = subkey.GetValue("ResourceAssembly") as string;
                                    }

                                    string initialViewName = subkey.GetValue("InitialView", null) as string;
                                    
                                    // если задан шаблон
                                    if (!string.IsNullOrEmpty(sPattern))
                                    {
                                        // Subkeys without an ItemPattern are skipped entirely, so
                                        // only templates with a name pattern become items.
                                        string sPatternExt = MiscUtils.GetStringResource(subkey, "ItemPatternExtension", null);
                                        if (string.IsNullOrEmpty(sPatternExt))
                                        {
                                            // Example: pattern "Form.cs" with no
                                            // ItemPatternExtension becomes "Form{0}.cs", and
                                            // "Script" with no dot becomes "Script{0}". A pattern
                                            // that already contains {0} is left as it is.
                                            if (sPattern.IndexOf("{0}") < 0)
                                            {
                                                int pos_dot = sPattern.LastIndexOf('.');
                                                if (pos_dot < 0)
                                                    pos_dot = sPattern.Length;

                                                sPattern = sPattern.Insert(pos_dot, "{0}");
                                            }
                                        }
                                        else
                                        {
                                            // Example: pattern "Query" with extension ".sql"
                                            // becomes "Query{0}.sql", so the placeholder always
                                            // precedes the separate extension.
                                            sPattern += "{0}" + sPatternExt;
                                        }
                                        FileItemInfo item_info = new FileItemInfo();
                                        item_info.Name = subkeyName;
                                        item_info.DisplayName = displayName;
                                        item_info.Description = description;
                                        item_info.DisplayOrder = displayOrder;
                                        item_info.Pattern = sPattern;
                                        item_info.FactoryId = factoryId;
                                        item_info.IconResourceName = sIcon;
                                        item_info.IconResourceAssembly = sIconResourceAssembly;
                                        if (!string.IsNullOrEmpty(sIcon) && !string.IsNullOrEmpty(sIconResourceAssembly))
                                        {
                                            // A string hash of assembly plus resource name, so
                                            // items naming the same icon share one entry in the
                                            // collector's image cache. Otherwise ImagesCode stays
                                            // 0 until GetItemImages replaces it with the
                                            // extension's hash.
                                            item_info.ImagesCode = (sIconResourceAssembly + "." + sIcon).GetHashCode();
                                        }
                                        item_info.InitialViewName = initialViewName;

                                        items.Add(item_info);
                                    }
                                }
                                finally
                                {
                                    subkey.Close();
                                }
                            }
                        }
                    }

                    // Sorting happens even when no subkeys could be read, and only the order from
                    // ItemInfoComparer is used afterwards.
                    items.Sort(new ItemInfoComparer());
                }
                finally
                {
                    keyNewItem.Close();
                }
            }
            
            // Reached even when the group key could not be opened, leaving an empty item list
            // rather than retrying on every access.
            update_files = true;
        }
    }
}
