/*
 * Keeps an in-memory set of snippet hierarchies, one per provider Guid, built from the subkeys of
 * a CodeSnippets branch in the Windows registry, plus a snippet list for each provider sorted by
 * shortcut. The constructor runs LoadHierarchies, which walks the subkeys through
 * RegistryKeyEnumerator. For each subkey with a valid ProviderId and DirectoryPath it builds a
 * SnippetHierarchy, then fills snippetsByProvider through RefreshSnippets. hierarchiesById,
 * hierarchyList and snippetsByProvider are shared state: UpdateHierarchy and Unload change them,
 * and the lookup methods only read them. When the current-user branch has no subkeys, the
 * enumerator reads the local-machine branch instead, or, in writable mode, first copies that
 * branch into the current user.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using Microsoft.Win32;
using Wintellect.PowerCollections;
using Devart.SytaTor;
using Devart.Shell;
using Devart.Shell.Utils;
using Environment = System.Environment;
namespace CodeSnippetProviders
{
    /// <summary>
    /// Lookups answer only from the collections filled in the constructor. Registry edits made
    /// later, such as those from SetRootPath, are not read back by this instance.
    /// </summary>
    internal class CodeSnippetService : ICodeSnippetService, IService
    {
        /// <summary>
        /// Maps a provider Guid to its hierarchy. Each Guid is added once, and the first registry
        /// subkey that names it wins.
        /// </summary>
        private System.Collections.Generic.Dictionary<System.Guid, QhSDemfWdxXruuHUHqG.SnippetHierarchy> hierarchiesById = new System.Collections.Generic.Dictionary<System.Guid, QhSDemfWdxXruuHUHqG.SnippetHierarchy>();
        /// <summary>
        /// Maps a provider Guid to its snippets sorted by shortcut. It holds entries only for Guids
        /// in hierarchiesById, and only RefreshSnippets writes it.
        /// </summary>
        private System.Collections.Generic.Dictionary<System.Guid, System.Collections.Generic.List<Devart.SytaTor.ICodeFragment>> snippetsByProvider = new System.Collections.Generic.Dictionary<System.Guid, System.Collections.Generic.List<Devart.SytaTor.ICodeFragment>>();
        /// <summary>
        /// Holds the same hierarchies as hierarchiesById, in registry enumeration order.
        /// Hierarchies returns this list as it is.
        /// </summary>
        private System.Collections.Generic.List<Devart.Shell.IHierarchy> hierarchyList = new System.Collections.Generic.List<Devart.Shell.IHierarchy>();
        
        [global::System.Runtime.CompilerServices.MethodImpl ( global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining )]
        public CodeSnippetService()
        {
            // Loading runs eagerly, so the service is populated once it is constructed. If neither
            // hive has the branch, it is simply empty.
            LoadHierarchies();
        }
        
        /// <summary>
        /// Only UpdateHierarchy raises this, and only when changes are accepted. The argument is
        /// the registered hierarchy, not the one that was passed in.
        /// </summary>
        public event System.EventHandler<Devart.Shell.EventArgs<QhSDemfWdxXruuHUHqG.SnippetHierarchy>> HierarchyChanged;
        
        /// <summary>
        /// Compares shortcuts ordinally and ignores case. A null snippet counts as a null shortcut,
        /// and null sorts before any string. So "sel" and "SEL" compare equal, and the stable sort
        /// leaves them in their incoming order.
        /// </summary>
        [global::System.Runtime.CompilerServices.MethodImpl ( global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining )]
        private int CompareByShortcut(Devart.SytaTor.ICodeFragment first, Devart.SytaTor.ICodeFragment second)
        {
            string firstShortcut = first != null ? first.Shortcut : null;
            string secondShortcut = second != null ? second.Shortcut : null;
            return System.StringComparer.OrdinalIgnoreCase.Compare(firstShortcut, secondShortcut);
        }
        
        /// <summary>
        /// Rebuilds the sorted list for one provider from its hierarchy and replaces any earlier
        /// list instead of merging into it. For a Guid that is not registered it does nothing, so
        /// an older list, if any, remains.
        /// </summary>
        [global::System.Runtime.CompilerServices.MethodImpl ( global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining )]
        private void RefreshSnippets(System.Guid providerId)
        {
            QhSDemfWdxXruuHUHqG.SnippetHierarchy hierarchy;
            if (hierarchiesById.TryGetValue(providerId, out hierarchy))
            {
                System.Collections.Generic.List<Devart.SytaTor.ICodeFragment> snippets = yNwgcLfFI93tVOest8L.SnippetExtensions.zRJTMVx3l2 ( hierarchy );
                // A stable sort keeps snippets with equal shortcuts in the order the hierarchy
                // produced them.
                Wintellect.PowerCollections.Algorithms.StableSortInPlace(snippets, new System.Comparison<Devart.SytaTor.ICodeFragment>(CompareByShortcut));
                snippetsByProvider[providerId] = snippets;
            }
        }
        
        /// <summary>
        /// Registers one hierarchy per distinct provider Guid, skipping subkeys with an empty
        /// DirectoryPath. Snippet lists are built only after every subkey has been read.
        /// </summary>
        [global::System.Runtime.CompilerServices.MethodImpl ( global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining )]
        private void LoadHierarchies()
        {
            // In read-only mode an empty current-user branch falls back to reading local-machine
            // names directly, and nothing is copied.
            using (RegistryKeyEnumerator keys = new RegistryKeyEnumerator (false))
            {
                // Current opens a new RegistryKey on each access, and it can be null when the
                // subkey cannot be opened, hence the null check.
                foreach (Microsoft.Win32.RegistryKey key in keys)
                {
                    if (key != null)
                    {
                        try
                        {
                            // A missing or invalid ProviderId becomes an empty Guid, so the entry is
                            // skipped below.
                            System.Guid providerId;
                            System.Guid.TryParse(key.GetValue(@"ProviderId", string.Empty).ToString(), out providerId);
                            string directoryPath = key.GetValue(@"DirectoryPath", string.Empty).ToString();
                            if (string.IsNullOrEmpty(directoryPath) || providerId == System.Guid.Empty)
                            {
                                continue;
                            }
                            
                            QhSDemfWdxXruuHUHqG.SnippetHierarchy existing ;
                            // Skipping a Guid that is already held keeps the first subkey's
                            // directory and keeps Dictionary.Add from throwing on a repeated key.
                            if (hierarchiesById.TryGetValue(providerId, out existing) && existing != null)
                            {
                                continue;
                            }
                            
                            QhSDemfWdxXruuHUHqG.SnippetHierarchy hierarchy = new QhSDemfWdxXruuHUHqG.SnippetHierarchy(providerId, directoryPath);
                            hierarchiesById.Add(providerId, hierarchy);
                            hierarchyList.Add(hierarchy);
                        }
                        finally
                        {
                            // The finally block also runs when continue skips an entry, so every
                            // opened subkey gets closed.
                            key.Close();
                        }
                    }
                }
            }
            // Enumerating Keys while calling RefreshSnippets works because RefreshSnippets writes
            // only to snippetsByProvider. Changing hierarchiesById inside this loop would break
            // the enumeration.
            foreach (System.Guid providerId in hierarchiesById.Keys)
            {
                RefreshSnippets(providerId);
            }
        }
        
        /// <summary>
        /// Works with the hierarchy registered for the same provider Guid as the argument; a null
        /// argument or an unregistered Guid does nothing. With discardChanges, the two calls are
        /// applied to the passed hierarchy, using the registered one and its path as the source.
        /// Otherwise they run the other way round, on the registered hierarchy from the passed one.
        /// Only in that second case are snippets rebuilt and HierarchyChanged raised.
        /// </summary>
        [global::System.Runtime.CompilerServices.MethodImpl ( global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining )]
        public void UpdateHierarchy(QhSDemfWdxXruuHUHqG.SnippetHierarchy hierarchy, bool discardChanges)
        {
            QhSDemfWdxXruuHUHqG.SnippetHierarchy registered = null;
            if (hierarchy == null)
            {
                return;
            }
            System.Guid providerId = hierarchy.ProviderId;
            if (hierarchiesById.TryGetValue(providerId, out registered) && registered != null)
            {
                if (discardChanges)
                {
                    hierarchy.Gc21AVJPgl ( registered.rj0pLJsaZJ ( ).Path );
                    hierarchy.yH5p7mU8gs ( registered );
                }
                else
                {
                    registered.Gc21AVJPgl ( hierarchy.rj0pLJsaZJ ( ).Path );
                    registered.yH5p7mU8gs (hierarchy);
                    // Snippets are rebuilt before the event fires, so a handler that calls
                    // GetSnippets already sees the new list.
                    RefreshSnippets(providerId);
                    if (HierarchyChanged != null)
                    {
                        HierarchyChanged(this, new Devart.Shell.EventArgs<QhSDemfWdxXruuHUHqG.SnippetHierarchy>(registered));
                    }
                }
            }
        }
        
        /// <summary>
        /// Returns the list itself, not a copy, so Unload also empties what callers already hold.
        /// </summary>
        public System.Collections.Generic.IList<Devart.Shell.IHierarchy> Hierarchies
        {
            [global::System.Runtime.CompilerServices.MethodImpl ( global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining )]
            get
            {
                return hierarchyList;
            }
        }
        
        /// <summary>
        /// Returns null for an unknown Guid, because TryGetValue sets its out value to default on a
        /// miss.
        /// </summary>
        [global::System.Runtime.CompilerServices.MethodImpl ( global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining )]
        public IHierarchy GetHierarchy (System.Guid providerId)
        {
            QhSDemfWdxXruuHUHqG.SnippetHierarchy hierarchy = null;
            hierarchiesById.TryGetValue ( providerId , out hierarchy );
            return hierarchy;
        }
        
        /// <summary>
        /// An unknown provider gets a new empty list each call. A known provider gets the stored
        /// sorted list instance, which RefreshSnippets later replaces rather than edits.
        /// </summary>
        [global::System.Runtime.CompilerServices.MethodImpl ( global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining )]
        public System.Collections.Generic.IList<Devart.SytaTor.ICodeFragment> GetSnippets ( System.Guid providerId )
        {
            System.Collections.Generic.List<Devart.SytaTor.ICodeFragment> snippets = null;
            if (!snippetsByProvider.TryGetValue(providerId, out snippets))
            {
                return new System.Collections.Generic.List<Devart.SytaTor.ICodeFragment>();
            }
            return snippets;
        }
        
        /// <summary>
        /// Unlike GetSnippets, this returns null for an unregistered provider Guid. The lookup by
        /// shortcut goes to the hierarchy's extension method and does not use the sorted
        /// snippetsByProvider list.
        /// </summary>
        [global::System.Runtime.CompilerServices.MethodImpl ( global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining )]
        public IList<Devart.SytaTor.ICodeFragment> FindSnippet(System.Guid providerId, string shortcut)
        {
            QhSDemfWdxXruuHUHqG.SnippetHierarchy hierarchy = null;
            if (hierarchiesById.TryGetValue(providerId, out hierarchy))
            {
                return yNwgcLfFI93tVOest8L.SnippetExtensions.LGwTj0QMhI ( hierarchy , shortcut);
            }
            return null;
        }
        
        /// <summary>
        /// Builds a snippet object from the given path without adding it to any hierarchy or cache.
        /// </summary>
        [global::System.Runtime.CompilerServices.MethodImpl ( global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining )]
        public Devart.SytaTor.ICodeFragment CreateSnippet ( string path )
        {
            return new Devart.SytaTor.ZalbeLia.CodeSnippet (path);
        }
        
        /// <summary>
        /// Writes DirectoryPath into every registry subkey whose ProviderId parses to the given
        /// Guid. Keys are opened writable, which can first copy the local-machine branch into the
        /// current user. The in-memory hierarchies and snippet lists are not changed.
        /// </summary>
        [global::System.Runtime.CompilerServices.MethodImpl ( global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining )]
        public void SetRootPath ( System.Guid providerId, string directoryPath)
        {
            using (CodeSnippetService.RegistryKeyEnumerator keys = new CodeSnippetService.RegistryKeyEnumerator(true))
            {
                foreach (Microsoft.Win32.RegistryKey key in keys)
                {
                    if (key != null)
                    {
                        try
                        {
                            System.Guid keyProviderId;
                            // A subkey with an unparsable ProviderId or a different Guid is
                            // skipped, and the finally block still closes it.
                            if (!System.Guid.TryParse ( key.GetValue ( @"ProviderId", string.Empty ).ToString ( ), out keyProviderId ) || keyProviderId != providerId)
                            {
                                continue;
                            }
                            key.SetValue(@"DirectoryPath", directoryPath);
                        }
                        finally
                        {
                            key.Close ( );
                        }
                    }
                }
            }
        }
        
        /// <summary>
        /// Empties all three collections. Afterwards GetHierarchy and FindSnippet return null and
        /// GetSnippets returns empty lists. Only the constructor loads, so nothing refills this
        /// instance.
        /// </summary>
        [global::System.Runtime.CompilerServices.MethodImpl ( global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining )]
        public void Unload()
        {
            hierarchiesById.Clear();
            hierarchyList.Clear();
            snippetsByProvider.Clear();
        }
        
        /// <summary>
        /// Enumerates the subkeys under the CodeSnippets branch and acts as its own enumerator.
        /// GetEnumerator resets and returns this same object, so two loops over one instance share
        /// position. rootKey stays open during iteration because Current opens subkeys from it;
        /// Dispose closes it.
        /// </summary>
        internal  class RegistryKeyEnumerator : IEnumerable < Microsoft.Win32.RegistryKey > , IEnumerable , IEnumerator < Microsoft.Win32.RegistryKey > , IEnumerator , IDisposable
        {
            private Microsoft.Win32.RegistryKey rootKey;
            private IEnumerator < string > subKeyNames;
            /// <summary>
            /// Decides both whether subkeys are opened for writing and what Reset does when the
            /// current-user branch has no subkeys.
            /// </summary>
            private bool writable;
            
            [global::System.Runtime.CompilerServices.MethodImpl ( global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining )]
            public RegistryKeyEnumerator(bool writable = false )
            {
                this.writable = writable;
            }
            
            [global::System.Runtime.CompilerServices.MethodImpl ( global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining )]
            public IEnumerator<Microsoft.Win32.RegistryKey> GetEnumerator()
            {
                // Reset reads the subkey names again, so each foreach starts from a fresh list.
                Reset();
                return this;
            }
            
            [global::System.Runtime.CompilerServices.MethodImpl ( global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining )]
            System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
            {
                return this.GetEnumerator();
            }
            
            /// <summary>
            /// Opens the named subkey on every call, so each access returns a new key that the
            /// caller has to close. If the subkey cannot be opened, the result is null.
            /// </summary>
            public Microsoft.Win32.RegistryKey Current
            {
                [global::System.Runtime.CompilerServices.MethodImpl ( global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining )]
                get
                {
                    return rootKey.OpenSubKey(subKeyNames.Current, writable);
                }
            }
            
            [global::System.Runtime.CompilerServices.MethodImpl ( global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining )]
            public void Dispose()
            {
                // The name enumerator is disposed and rootKey is closed.
                if (subKeyNames != null)
                {
                    subKeyNames.Dispose();
                }
                if (rootKey != null)
                {
                    rootKey.Close();
                    rootKey = null;
                }
            }
            
            object System.Collections.IEnumerator.Current
            {
                [global::System.Runtime.CompilerServices.MethodImpl ( global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining )]
                get
                {
                    return this.Current;
                }
            }
            
            /// <summary>
            /// If neither hive had the branch, subKeyNames is null and this returns false, so a
            /// loop over a missing branch yields nothing.
            /// </summary>
            [global::System.Runtime.CompilerServices.MethodImpl ( global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining )]
            public bool MoveNext()
            {
                if (subKeyNames == null)
                {
                    return false;
                }
                return subKeyNames.MoveNext();
            }
            
            /// <summary>
            /// Chooses where subkey names come from. The current user is tried first. If it has
            /// none, a writable enumerator copies the local-machine branch into the current user
            /// and reads the user again, while a read-only one reads local machine directly. For
            /// example, on a profile without the branch, reading lists local-machine names, but
            /// writing first creates the user copy, so the writes go to the current user.
            /// </summary>
            [global::System.Runtime.CompilerServices.MethodImpl ( global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining )]
            public void Reset()
            {
                string[] array = ReadSnippetKeyNames(Microsoft.Win32.Registry.CurrentUser, RegistryHive.CurrentUser);
                // An empty array counts the same as a missing branch, so an existing but empty
                // current-user branch also falls back.
                if (Devart.SytaTor.ZalbeLia.ZalbeLiaExtensionUtils.IsNullOrEmpty(array))
                {
                    if (writable)
                    {
                        try
                        {
                            // After the copy the current-user branch should have names, so they
                            // are read again; if the copy throws, enumeration goes on
                            // with whatever was read from the current user.
                            CopyLocalMachineSettings();
                            array = ReadSnippetKeyNames(Microsoft.Win32.Registry.CurrentUser, RegistryHive.CurrentUser);
                        }
                        catch (ArgumentException err)
                        {
                            Tracer.WriteException ( err );
                        }
                        catch (System.Security.SecurityException ex)
                        {
                            Tracer.WriteException(ex);
                        }
                    }
                    else
                    {
                        array = ReadSnippetKeyNames(Microsoft.Win32.Registry.LocalMachine, RegistryHive.LocalMachine);
                    }
                }
                // A null array leaves subKeyNames null, which MoveNext treats as an empty
                // sequence.
                subKeyNames = array != null ? ((IEnumerable < string > ) array).GetEnumerator() : null;
            }
            
            /// <summary>
            /// Appends \CodeSnippets to the shell's registry root for the given hive.
            /// </summary>
            [global::System.Runtime.CompilerServices.MethodImpl ( global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining )]
            private string GetSnippetsRegistryPath(RegistryHive hive )
            {
                return Devart.Shell.ServiceManager.Shell.GetRegistryRoot ( hive ) + @"\CodeSnippets";
            }
            
            /// <summary>
            /// Closes any earlier rootKey and opens the branch read-only in the given hive. Returns
            /// its subkey names, or null when the branch is absent, in which case rootKey is left
            /// null.
            /// </summary>
            [global::System.Runtime.CompilerServices.MethodImpl ( global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining )]
            private string [ ] ReadSnippetKeyNames(RegistryKey baseKey,  RegistryHive hive )
            {
                if (rootKey != null)
                {
                    rootKey.Close();
                }
                rootKey = baseKey.OpenSubKey(Devart.Shell.ServiceManager.Shell.GetRegistryRoot(hive) + @"\CodeSnippets", false);
                if (rootKey != null)
                {
                    return rootKey.GetSubKeyNames();
                }
                return null;
            }
            
            /// <summary>
            /// Creates the current-user branch if needed and clones the local-machine branch into
            /// it. If local machine has no branch, the user branch is left empty, so the next read
            /// still finds no names. Both keys are closed in finally blocks, the machine key first.
            /// </summary>
            [global::System.Runtime.CompilerServices.MethodImpl ( global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining )]
            private void CopyLocalMachineSettings()
            {
                RegistryKey userKey = Registry.CurrentUser.CreateSubKey(GetSnippetsRegistryPath(Microsoft.Win32.RegistryHive.CurrentUser));
                try
                {
                    RegistryKey machineKey = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(GetSnippetsRegistryPath(Microsoft.Win32.RegistryHive.LocalMachine));
                    if (machineKey != null)
                    {
                        try
                        {
                            RegUtils.CloneBranch ( machineKey , userKey );
                        }
                        finally
                        {
                            machineKey.Close ( );
                        }
                    }
                }
                finally
                {
                    userKey.Close();
                }
            }
        }
    }
}
