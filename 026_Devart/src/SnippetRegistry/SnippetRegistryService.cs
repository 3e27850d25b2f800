/*
 * Keeps code snippets per provider GUID, loaded once in the constructor from provider subkeys
 * under a CodeSnippets registry branch. An entry needs a parseable ProviderId and a non-empty
 * DirectoryPath; the first entry per GUID wins. Each one becomes a SnippetHierarchy, held by GUID
 * in snippetContainers and in registry order in hierarchies. InternalUpdate then caches a flat
 * list sorted by shortcut in ownSnippets. Lookups read these three collections. Unload clears
 * them, and since Load runs only from the constructor, lookups afterwards give null or empty
 * results.
 */
using System;
using System.Collections.Generic;
using Microsoft.Win32;
using Devart.Shell;
using Devart.Shell.Common;
using Devart.SytaTor;
using Devart.SytaTor.ZalbeLia;
using Wintellect.PowerCollections;
using CodeSnippets2;
using SnippetTools;

namespace SnippetRegistry
{
    internal class SnippetRegistryService : ICodeSnippetService, IService
    {
        public SnippetRegistryService()
        {
            Load();
        }

        #region ICodeSnippetService Members

        public event EventHandler<EventArgs<SnippetHierarchy>> HierarchyChanged;

        /// <summary>
        /// Does nothing unless a stored hierarchy exists for the same ProviderId. With isLoaded
        /// true, the caller's hierarchy takes the stored root path and content. Otherwise the
        /// stored one takes the caller's root and content, its sorted list is rebuilt and
        /// HierarchyChanged fires with the stored object.
        /// </summary>
        public void UpdateHierarchy(SnippetHierarchy hierarchy, Boolean isLoaded)
        {
            SnippetHierarchy sourceHierarchy = null;

            var key = hierarchy.ProviderId;
            if ((hierarchy != null) && snippetContainers.TryGetValue(key, out sourceHierarchy) && sourceHierarchy != null)
            {
                if (isLoaded)
                {
                    hierarchy.SetRootPath(sourceHierarchy.GetRootFolder().Path);
                    hierarchy.MergeFrom(sourceHierarchy);
                }
                else
                {
                    sourceHierarchy.SetRootPath(hierarchy.GetRootFolder().Path);
                    sourceHierarchy.MergeFrom(hierarchy);
                    InternalUpdate(key);
                    if (HierarchyChanged != null)
                        HierarchyChanged(this, new EventArgs<SnippetHierarchy>(sourceHierarchy));
                }
            }
        }

        public IList<IHierarchy> Hierarchies
        {
            get
            {
                // Returns the live list, so changes made by Load or Unload are visible through it.
                return hierarchies;
            }
        }

        public IHierarchy GetHierarchy(Guid key)
        {
            SnippetHierarchy hierarchy = null;
            snippetContainers.TryGetValue(key, out hierarchy);
            return hierarchy;
        }

        public IList<ICodeFragment> GetSnippets(Guid key)
        {
            List<ICodeFragment> snippets = null;
            // An unknown key gives a new empty list on each call; a known key gives the cached
            // sorted list object itself.
            if (!ownSnippets.TryGetValue(key, out snippets))
                return new List<ICodeFragment>();
            return snippets;
        }

        public IList<ICodeFragment> FindSnippet(Guid key, String shortcut)
        {
            SnippetHierarchy container = null;
            // An unknown key gives null, unlike GetSnippets, which gives an empty list.
            if (snippetContainers.TryGetValue(key, out container))
                return SnippetExtensions.GetSnippetsByShortcut(container, shortcut);
            return null;
        }

        public ICodeFragment CreateSnippet(String title)
        {
            // The new snippet is not added to any hierarchy or cached list.
            return new CodeSnippet(title);
        }

        public void SetRootPath(Guid key, String path)
        {
            // Uses the writable enumerator and writes DirectoryPath to every subkey whose
            // ProviderId equals key. The in-memory hierarchy keeps its old root path.
            using (var settings = new RegistryKeyEnumerator(true))
            {
                foreach (var setting in settings)
                {
                    if (setting == null)
                        continue;

                    try
                    {
                        // An entry whose ProviderId is missing or not a GUID is passed over; the
                        // key is still closed by the finally block.
                        Guid providerId;
                        if (!Guid.TryParse(setting.GetValue("ProviderId", String.Empty).ToString(), out providerId) || providerId != key)
                            continue;
                        setting.SetValue("DirectoryPath", path);
                    }
                    finally
                    {
                        setting.Close();
                    }
                }
            }
        }

        public void Unload()
        {
            snippetContainers.Clear();
            hierarchies.Clear();
            ownSnippets.Clear();
        }

        #endregion

        private void InternalUpdate(Guid key)
        {
            SnippetHierarchy container = null;
            if (snippetContainers.TryGetValue(key, out container))
            {
                // The stable sort keeps hierarchy order among equal shortcuts and compares without
                // case, so "If", "for", "foreach" become "for", "foreach", "If".
                var loadedSnippets = SnippetExtensions.GetSnippets(container);
                Algorithms.StableSortInPlace<ICodeFragment>(loadedSnippets, SnippetsComparison);
                ownSnippets[key] = loadedSnippets;
            }
        }

        private void Load()
        {
            // Read-only mode: an empty user branch is read from the machine branch, not copied.
            using (var settings = new RegistryKeyEnumerator(false))
            {
                foreach (var setting in settings)
                {
                    if (setting == null)
                        continue;
                    try
                    {
                        Guid providerId;
                        // A missing or unparsable ProviderId leaves Guid.Empty, which the next
                        // check skips.
                        Guid.TryParse(setting.GetValue("ProviderId", String.Empty).ToString(), out providerId);
                        var path = setting.GetValue("DirectoryPath", String.Empty).ToString();
                        if (String.IsNullOrEmpty(path) || providerId == Guid.Empty)
                            continue;

                        SnippetHierarchy container;
                        if (snippetContainers.TryGetValue(providerId, out container) && container != null)
                            continue;

                        SnippetHierarchy newContainer = new SnippetHierarchy(providerId, path);
                        snippetContainers.Add(providerId, newContainer);
                        hierarchies.Add(newContainer);
                    }
                    finally
                    {
                        setting.Close();
                    }
                }
            }

            // Sorted lists are built only after all registry entries are read; InternalUpdate
            // writes to ownSnippets, not to the dictionary being iterated.
            foreach (var key in snippetContainers.Keys)
                InternalUpdate(key);
        }

        #region Cleaners

        /// <summary>
        /// Enumerates provider subkeys under CodeSnippets, opening each one as it is read; the
        /// caller must close each key. Enumeration reads the current user's hive; if that is empty,
        /// writable mode copies the machine branch into the user's hive and reads it once more, while
        /// read-only mode reads the machine branch directly.
        /// </summary>
        internal class RegistryKeyEnumerator : IEnumerable<RegistryKey>, IEnumerator<RegistryKey>
        {
            #region  Properties

            /// <summary>
            /// Each read of Current opens a new key with the enumerator's writable flag, and that
            /// key belongs to the caller; the foreach loops here read it once per item. A subkey
            /// that no longer exists yields null, which callers skip.
            /// </summary>
            public RegistryKey Current { get { return parentsubkey.OpenSubKey(enumerator.Current, writable); } }

            #endregion

            #region  Intetface IEnumerator

            private void ResetSubKeyEnumrator(RegistryKey hiveKey, RegistryHive hive)
            {
                // A null or empty subkey list triggers the fallback. If the copy throws an
                // ArgumentException or SecurityException, the error is logged and the empty result
                // from the first read stands.
                var subKeys = ParentReset(hiveKey, hive);
                if (ZalbeLiaExtensionUtils.IsNullOrEmpty<String>(subKeys))
                {
                    if (writable)
                    {
                        try
                        {
                            LoadSnippetFilesFromDefaultLocation();
                            // Re-reads the user branch once after the copy; if the machine branch
                            // was empty too, nothing is enumerated.
                            subKeys = ParentReset(hiveKey, hive);
                        }
                        catch (ArgumentException ex)
                        {
                            Tracer.WriteException(ex);
                        }
                        catch (System.Security.SecurityException ex)
                        {
                            Tracer.WriteException(ex);
                        }
                    }
                    else
                        subKeys = ParentReset(Registry.LocalMachine, RegistryHive.LocalMachine);
                }
                // A null enumerator makes MoveNext return false, so a missing branch enumerates
                // nothing.
                enumerator = subKeys != null ? ((IEnumerable<String>)subKeys).GetEnumerator() : null;
            }

            #endregion

            #region Clones

            private String SnippetPath(RegistryHive hive)
            {
                return ServiceManager.Shell.GetRegistryRoot(hive) + "\\CodeSnippets";
            }

            private String[] ParentReset(RegistryKey hiveKey, RegistryHive hive)
            {
                // The previous parent key is closed before being replaced, so only one parent key
                // is open at a time. The parent itself is always opened read-only.
                if (parentsubkey != null)
                    parentsubkey.Close();
                parentsubkey = hiveKey.OpenSubKey(ServiceManager.Shell.GetRegistryRoot(hive) + "\\CodeSnippets", false);
                if (parentsubkey != null)
                    return parentsubkey.GetSubKeyNames();
                return null;
            }
            
            #endregion

            #region Methods

            private void LoadSnippetFilesFromDefaultLocation()
            {
                // CreateSubKey makes the user branch if it is absent.
                var regsource = Registry.CurrentUser.CreateSubKey(SnippetPath(RegistryHive.CurrentUser));
                var regdest = Registry.LocalMachine.OpenSubKey(SnippetPath(RegistryHive.LocalMachine));
                Devart.Shell.Common.Utils.RegUtils.CloneBranch(regdest, regsource);
                regdest.Close();
                regsource.Close();
            }
            #endregion

            /// <summary>
            /// The class is its own enumerator, so each GetEnumerator call resets and reuses the
            /// same state; two enumerations cannot run at once.
            /// </summary>
            public IEnumerator<RegistryKey> GetEnumerator()
            {
                Reset();
                return this;
            }

            #region IEnumerator Members

            Object System.Collections.IEnumerator.Current
            {
                get { return Current; }
            }

            /// <summary>
            /// Closes the parent key; the subkeys handed out by Current are closed by the callers.
            /// </summary>
            public void Dispose()
            {
                if (enumerator != null)
                    enumerator.Dispose();
                if (parentsubkey != null)
                {
                    parentsubkey.Close();
                    parentsubkey = null;
                }
            }

            System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
            {
                return GetEnumerator();
            }

            public Boolean MoveNext()
            {
                if (enumerator == null)
                    return false;
                return enumerator.MoveNext();
            }

            public void Reset()
            {
                // Every reset starts from the current user's hive.
                ResetSubKeyEnumrator(Registry.CurrentUser, RegistryHive.CurrentUser);
            }

            #endregion

            #region Constructors

            public RegistryKeyEnumerator(Boolean writable = false)
            {
                this.writable = writable;
            }

            #endregion

            #region Fields

            private Boolean writable = false;
            private IEnumerator<String> enumerator = null;
            private RegistryKey parentsubkey = null;

            #endregion
        }

        #endregion

        private Int32 SnippetsComparison(ICodeFragment f, ICodeFragment s)
        {
            var comparer = StringComparer.OrdinalIgnoreCase;
            // Null fragments compare by a null shortcut, which StringComparer orders before any
            // string.
            return comparer.Compare(f == null ? null : f.Shortcut, s == null ? null : s.Shortcut);
        }

        /// <summary>
        /// GUID to hierarchy; the same objects also appear in hierarchies.
        /// </summary>
        private Dictionary<Guid, SnippetHierarchy> snippetContainers = new Dictionary<Guid, SnippetHierarchy>();
        /// <summary>
        /// GUID to the flat snippet list of that hierarchy, sorted by shortcut.
        /// </summary>
        private Dictionary<Guid, List<ICodeFragment>> ownSnippets = new Dictionary<Guid, List<ICodeFragment>>();
        private List<IHierarchy> hierarchies = new List<IHierarchy>();
    }
}
