/*
 * Builds the list of shell modules from registrations under the shell's registry root in the
 * local-machine hive, orders them by LoadPriority, and later instantiates each one and lets it
 * build its UI. DetectModules fills sortedModules, the id-keyed modules dictionary and
 * sharedDirectories, so it has to run before SetupUI, which walks sortedModules. A per-user "Skip"
 * flag for each module is read from and written to the current-user hive under the module's braced
 * GUID. Registry and module errors are traced and the work moves on to the next item. In normal
 * GUI mode, load failures open a dialog that can set that module's skip flag.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using System.Runtime.Remoting.Messaging;
using System.Reflection;
using System.Runtime.CompilerServices;

using Microsoft.Win32;
using Wintellect.PowerCollections;
using Devart.XEditors;
using Devart.XBars;
using Devart.Shell.Utils;

namespace Devart.Shell
{
    class ModuleManager : ModuleManagerBase
    {
        /// <summary>
        /// Filled in registry enumeration order by DetectModules and then stable-sorted by
        /// ascending LoadPriority; it holds the same entries as the modules dictionary.
        /// </summary>
        private List<ModuleEntry> sortedModules = new List<ModuleEntry>();

        #region Methods

        /// <summary>
        /// Walks the modules in priority order, loads each instance and calls its SetupUI; an
        /// exception from one module is traced and does not stop the later ones.
        /// </summary>
        public void SetupUI()
        {
            for (int i = 0; i < sortedModules.Count; i++)
            {
                ModuleEntry entry = sortedModules[i];
                try
                {
                    LoadModuleInstance(entry);
                    // Loading can leave Module null, and such entries are passed over.
                    if (entry.Module != null)
                    {
                        entry.Module.SetupUI();
                    }
                }
                catch (Exception exc)
                {
                    Tracer.WriteException(exc);
                }
            }
        }

        /// <summary>
        /// Clears the skip flag on each module that has it set, both on the entry and in the
        /// current-user registry.
        /// </summary>
        internal void ResetModulesLoading()
        {
            foreach (ModuleEntry entry in modules.Values)
            {
                if (entry.SkipLoading)
                    SkipModuleLoading(entry, false);
            }
        }

        #endregion

        #region Overrides

        protected override void DetectModules()
        {
            RegistryKey reg_modules = null;
            try
            {
                reg_modules = Registry.LocalMachine.OpenSubKey(ServiceManager.Shell.RegistryRoot + "Modules");
            }
            catch (Exception error)
            {
                Tracer.WriteException(error);
            }
            // With no Modules key there is nothing registered, and the lists stay as they were.
            if (reg_modules == null)
                return;

            string[] reg_module_keys = null;
            string[] reg_shared_dir_key_values = null;
            try
            {
                reg_module_keys = reg_modules.GetSubKeyNames();
                reg_shared_dir_key_values = reg_modules.GetValueNames();
            }
            catch (Exception error)
            {
                Tracer.WriteException(error);
            }
            try
            {
                // read a key with shared directories
                if (reg_shared_dir_key_values != null)
                {
                    // Each value stored directly under the Modules key is taken as a shared
                    // directory; only the value data is kept, not the value name.
                    foreach (string shared_dir in reg_shared_dir_key_values)
                        sharedDirectories.Add(reg_modules.GetValue(shared_dir).ToString());
                }

                // read all modules
                if (reg_module_keys != null)
                {
                    foreach (string reg_module_key in reg_module_keys)
                    {
                        RegistryKey reg_module_entry = null;
                        try
                        {
                            reg_module_entry = reg_modules.OpenSubKey(reg_module_key);
                        }
                        catch (Exception error)
                        {
                            Tracer.WriteException(error);
                        }
                        if (reg_module_entry == null)
                            continue;
                        // The subkey name must parse as a Guid, or the constructor throws, the
                        // error is traced and that module is left out; the finally block still
                        // closes the subkey.
                        try
                        {
                            // read regular module key
                            Guid id = new Guid(reg_module_key);
                            ModuleEntry module_entry = new ModuleEntry(id);
                            module_entry.Name = reg_module_entry.GetValue(null, string.Empty) as string;
                            module_entry.AssemblyName = reg_module_entry.GetValue("Assembly", string.Empty) as string;
                            module_entry.CodeBase = reg_module_entry.GetValue("CodeBase", string.Empty) as string;
                            module_entry.ClassName = reg_module_entry.GetValue("Class", string.Empty) as string;
                            module_entry.DescriptionResource = reg_module_entry.GetValue("DescriptionResourceName", string.Empty) as string;
                            // A missing LoadPriority defaults to 0, but a value that is not an int
                            // makes this cast throw and drops the whole module, whereas a bad
                            // LoadBehavior below is swallowed.
                            module_entry.LoadPriority = (int)reg_module_entry.GetValue("LoadPriority", 0);
                            try
                            {
                                module_entry.LoadBehavior = (int)reg_module_entry.GetValue("LoadBehavior", 0);
                            }
                            catch
                            {
                                // just ignore
                            }
                            module_entry.SkipLoading = GetModuleSkipped(id);
                            sortedModules.Add(module_entry);
                            // Indexer assignment replaces any entry already stored under the same
                            // id.
                            modules[id] = module_entry;
                        }
                        catch (Exception error)
                        {
                            Tracer.WriteException(error);
                        }
                        finally // close key
                        {
                            reg_module_entry.Close();
                        }
                    }
                    // The sort is stable, so equal priorities keep registry order: priorities 5,
                    // 0, 5 become 0, 5, 5 with the two 5s in their original order.
                    Algorithms.StableSortInPlace<ModuleEntry>(sortedModules, new Comparison<ModuleEntry>(CompareModuleEntries));
                }
            }
            finally
            {
                reg_modules.Close();
            }
        }

        /// <summary>
        /// The dialog only appears when a UI shell exists in Normal mode; for a module that does
        /// not exist, a new MessageException replaces the stored failure before display. The base
        /// handler runs in every case.
        /// </summary>
        protected override void ReportModuleLoadingError(ModuleEntry entry, bool notExists)
        {
            if (ServiceManager.UIShell != null && ServiceManager.UIShell.GUIMode == GUIMode.Normal)
            {
                if (notExists)
                    entry.LoadingFailedException = new MessageException();
                ShowModuleLoadingErrorForm(entry);
            }

            base.ReportModuleLoadingError(entry, notExists);
        }
        #endregion

        #region Helper routines

        /// <summary>
        /// The result is negative when x has the lower priority, giving ascending order: priorities
        /// 1 and 10 give -9.
        /// </summary>
        private int CompareModuleEntries(ModuleEntry x, ModuleEntry y)
        {
            // check module priorities
            return x.LoadPriority - y.LoadPriority;
        }

        private void ShowModuleLoadingErrorForm(ModuleEntry entry)
        {
            // Follows the inner-exception chain; an OperationAbortedException at any depth
            // suppresses the dialog.
            for (Exception error = entry.LoadingFailedException; error != null; error = error.InnerException)
            {
                if (error is OperationAbortedException)
                    return;
            }
            try
            {
                using (ModuleLoadingErrorForm form = new ModuleLoadingErrorForm(entry.Id, entry.LoadingFailedException))
                {
                    form.ShowDialog(ServiceManager.Windows.DialogOwner);
                    // The user's choice to disable the module is persisted as its skip flag.
                    if (form.DisableModuleLoading)
                        SkipModuleLoading(entry, true);
                }
            }
            catch (InvalidOperationException)
            {
                // An InvalidOperationException from showing the form is swallowed only while this
                // module is still in loadingModules; otherwise it propagates.
                if (!loadingModules.Contains(entry.Id))
                    throw;
            }
        }

        /// <summary>
        /// Returns false when the per-user key is missing or its Skip value cannot be parsed; the
        /// value is read as a string, so "True" yields true.
        /// </summary>
        private bool GetModuleSkipped(Guid moduleId)
        {
            RegistryKey key = null;
            try
            {
                key = Registry.CurrentUser.OpenSubKey(ServiceManager.Shell.RegistryRoot + "Modules\\" + moduleId.ToString("B"));
            }
            catch (Exception error)
            {
                Tracer.WriteException(error);
            }
            if (key == null)
                return false;
            try
            {
                return bool.Parse((string)key.GetValue("Skip", "False"));
            }
            catch (Exception error)
            {
                Tracer.WriteException(error);
            }
            finally
            {
                key.Close();
            }
            return false;
        }

        /// <summary>
        /// The in-memory flag is set first, so it takes effect even if the registry write fails.
        /// SetValue stores a bool as its string form, which GetModuleSkipped reads back with
        /// bool.Parse.
        /// </summary>
        private void SkipModuleLoading(ModuleEntry entry, bool skip)
        {
            entry.SkipLoading = skip;
            RegistryKey key = null;
            try
            {
                key = Registry.CurrentUser.CreateSubKey(ServiceManager.Shell.RegistryRoot + "Modules\\" + entry.Id.ToString("B"));
            }
            catch (Exception error)
            {
                Tracer.WriteException(error);
            }
            if (key == null)
                return;
            try
            {
                key.SetValue("Skip", skip);
            }
            catch (Exception error)
            {
                Tracer.WriteException(error);
            }
            key.Close();
        }
        #endregion
    }
}
