/*
 * Builds a set of code snippet providers when the service is constructed. It reads provider ids
 * and directory paths from the shell's machine-wide registry settings and keeps only entries whose
 * directory exists. Each provider is stored by id and listed as a hierarchy. Its snippets are
 * loaded and sorted by shortcut into a per-provider list. Callers read those lists with
 * GetSnippets, search them through FindSnippet, or push edits with ApplyProviderChanges, which
 * rebuilds the list and raises ProviderDirChanged. Unload empties the three collections together.
 */
using System;
using System.Collections.Generic;

using Devart.SytaTor;
using Devart.Shell;
using Devart.Shell.Utils;

namespace yj
{
    internal class CodeSnippetService : ICodeSnippetService, IService
    {
        /// <summary>
        /// Keyed by provider id; the first registry entry for an id wins and later duplicates are
        /// skipped.
        /// </summary>
        Dictionary<Guid, LjD> providers = new Dictionary<Guid, LjD>(); // dictionary of registered providers and code snippets they support
        /// <summary>
        /// Holds lists already sorted by shortcut; each reload replaces an entry whole.
        /// </summary>
        Dictionary<Guid, List<ICodeFragment>> snippets = new Dictionary<Guid, List<ICodeFragment>>(); // dictionary of code snippets for registered providers
        /// <summary>
        /// Holds the same provider objects as providers, in the order they were registered.
        /// </summary>
        List<IHierarchy> hierarchies = new List<IHierarchy>(); // provider hierarchies

        EventHandler<EventArgs<LjD>> providerDirChanged; // inform subscribers that provider's dir changed
        public event EventHandler<EventArgs<LjD>> ProviderDirChanged
        {
            add { providerDirChanged += value; }
            remove { providerDirChanged -= value; }
        }

        public CodeSnippetService()
        {
            // Discovery runs here, so the service is populated once constructed, or stays empty if
            // the registry root cannot be opened.
            DiscoverSnippetCollections();
        }

        // sorting
        private int CompareSnippets(ICodeFragment first, ICodeFragment second)
        {
            // A null fragment yields a null shortcut, which StringComparer orders before any
            // string; otherwise the comparison is ordinal ignoring case, so "For" sorts before
            // "foreach" as a shorter equal prefix.
            string firstShortcut = (first != null) ? first.Shortcut : null;
            string secondShortcut = (second != null) ? second.Shortcut : null;
            return StringComparer.OrdinalIgnoreCase.Compare(firstShortcut, secondShortcut);
        }
        // sorting
        private void LoadSnippets(Guid providerId)
        {
            LjD provider = null;
            // An id with no registered provider leaves the snippet lists untouched.
            if (providers.TryGetValue(providerId, out provider))
            {
                List<ICodeFragment> list = Ijm.Ugo(provider);
                // The stable sort keeps snippets with equal shortcuts in the order Ijm.Ugo
                // returned them.
                Wintellect.PowerCollections.Algorithms.StableSortInPlace<ICodeFragment>(list, CompareSnippets);
                // force replace
                snippets[providerId] = list;
            }
        }





        // shell ICodeSnippetService methods ///////////////////////////////////


        // discover snippet collections
        private void DiscoverSnippetCollections()
        {
            // detect available snippet paths
            // add these paths to collection
            Microsoft.Win32.RegistryKey rootKey = null;
            // Opens the shell's root under HKLM read-only; security and argument errors are traced
            // and handled as if no settings existed.
            try { rootKey = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(Devart.Shell.ServiceManager.Shell.GetRegistryRoot(Microsoft.Win32.RegistryHive.LocalMachine) + @"\CodeSnippets", false); }
            catch (System.Security.SecurityException ex) { Tracer.WriteException(ex); }
            catch (ArgumentException ex) { Tracer.WriteException(ex); }
            if (rootKey == null)
            {
                return; // no shell registry settings found
            }

            try
            {
                // enumerate snippet collections in this folder
                string[] subKeyNames = null;

                // If the names cannot be read, the loop is skipped but the finally still closes
                // the root key.
                try { subKeyNames = rootKey.GetSubKeyNames(); }
                catch (ArgumentException ex) { Tracer.WriteException(ex); }
                catch (System.Security.SecurityException ex) { Tracer.WriteException(ex); }

                if (subKeyNames != null)
                {
                    foreach (string subKeyName in subKeyNames)
                    {
                        Microsoft.Win32.RegistryKey collectionKey = null;
                        try { collectionKey = rootKey.OpenSubKey(subKeyName, false); }
                        catch (ArgumentException ex) { Tracer.WriteException(ex); }
                        catch (System.Security.SecurityException ex) { Tracer.WriteException(ex); }
                        if (collectionKey != null)
                        {
                            try
                            {
                                // A missing or malformed ProviderId throws from the Guid
                                // constructor here; it is traced, the id stays empty and the key
                                // is skipped.
                                Guid providerId = Guid.Empty;
                                try { providerId = new Guid(collectionKey.GetValue("ProviderId", string.Empty).ToString()); }
                                catch (FormatException ex) { Tracer.WriteException(ex); }
                                catch (OverflowException ex) { Tracer.WriteException(ex); }
                                string directoryPath = collectionKey.GetValue("DirectoryPath", string.Empty).ToString();
                                // Both a directory path and a parsed id are required; if either is
                                // missing, the key is skipped.
                                if (!string.IsNullOrEmpty(directoryPath) && providerId != Guid.Empty)
                                {
                                    LjD existing;
                                    if (providers.TryGetValue(providerId, out existing) && existing != null)
                                    {
                                        continue;
                                    }
                                    // A path that does not exist on disk is ignored, so no
                                    // provider is created for it.
                                    if (System.IO.Directory.Exists(directoryPath))
                                    {
                                        LjD provider = new LjD(providerId, directoryPath);
                                        providers.Add(providerId, provider);
                                        hierarchies.Add(provider); // add provider to the list
                                    }
                                }
                            }
                            finally
                            {
                                collectionKey.Close();
                            }
                        }
                    }
                }
            }
            finally
            {
                rootKey.Close();
            }

            // load available snippets
            foreach (Guid providerId in providers.Keys)
            {
                // Loading runs after every key is closed, once for each registered provider.
                LoadSnippets(providerId);
            }
        }

        // apply snippet changes and send notification
        public void ApplyProviderChanges(LjD changed, bool added)
        {
            LjD provider = null;
            Guid providerId = (changed != null) ? changed.ProviderId : Guid.Empty;
            // A null argument or an id with no registered provider does nothing.
            if (changed != null && providers.TryGetValue(providerId, out provider) && provider != null)
            {
                if (added)
                {
                    // For an added folder the copy goes into the argument, and the method returns
                    // before reloading or raising the event.
                    changed.CvK(provider); // "folder" added - copy content internally
                    return;
                }

                // Otherwise the registered instance takes the changes and its snippet list is
                // rebuilt and resorted. Subscribers then receive that registered instance rather
                // than the argument.
                provider.CvK(changed); // copy "folder" internaly
                LoadSnippets(providerId);

                if (providerDirChanged != null)
                {
                    providerDirChanged(this, new EventArgs<LjD>(provider)); // update codesnippetservice
                }
            }
        }


        // IShellService members

        public IList<IHierarchy> Hierarchies
        {
            get
            {
                // Returns the internal list itself, so its contents follow later registration and
                // Unload.
                return hierarchies;
            }
        }

        public IHierarchy GetHierarchy(Guid providerId)
        {
            LjD provider = null;
            // TryGetValue leaves provider null for an unknown id, so null is returned.
            providers.TryGetValue(providerId, out provider);
            return provider;
        }

        // ICodeSnippetService members


        // return IList<ICodeFragment>
        public IList<ICodeFragment> GetSnippets(Guid providerId)
        {
            List<ICodeFragment> list = null;
            if (!snippets.TryGetValue(providerId, out list))
            {
                // Unknown ids get a fresh empty list; known ids get the stored sorted list itself.
                return new List<ICodeFragment>();
            }
            return list;
        }

        public IList<ICodeFragment> FindSnippet(Guid providerId, string shortcut)
        {
            LjD provider = null;
            if (providers.TryGetValue(providerId, out provider))
            {
                return Ijm.Ygl(provider, shortcut);
            }
            // Unlike GetSnippets, an unknown provider id yields null rather than an empty list.
            return null;
        }

        public ICodeFragment CreateSnippet(string text)
        {
            return new Devart.SytaTor.ZalbeLia.CodeSnippet(text);
        }

        // IService members

        public void Unload()
        {
            // After clearing, lookups return empty lists or null; nothing in this class refills
            // the collections afterwards.
            providers.Clear();
            hierarchies.Clear();
            snippets.Clear();
        }
    }
}
