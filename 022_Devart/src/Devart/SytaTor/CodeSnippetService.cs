/*
 * Finds snippet location providers in the IoC container and its direct children, keeps one
 * SytaTorHierarchy per provider id, and serves each provider's snippets sorted by shortcut. Load
 * must run before lookups return anything: LoadSnippets fills folders and hierarchies, then Sort
 * builds each provider's cache entry. UpdateHierarchy copies an edited hierarchy into the stored
 * one, or the other way when reverting, then re-sorts that provider and raises RootFolderChanged.
 * Unload empties all three collections, so later lookups return an empty list or null until Load
 * runs again.
 */
using System;
using System.Collections.Generic;
using Devart.SytaTor.ZalbeLia;
using Devart.Shell;
using Wintellect.PowerCollections;

namespace Devart.SytaTor
{
    #region CodeSnippetService

    internal class CodeSnippetService : ICodeSnippetService, IService
    {
        #region Private Fields

        /// <summary>
        /// Raised only by a non-revert UpdateHierarchy, and it carries the stored hierarchy, not
        /// the edited copy that was passed in.
        /// </summary>
        public event EventHandler<EventArgs<SytaTorHierarchy>> RootFolderChanged;

        /// <summary>
        /// Keyed by provider id, with at most one hierarchy per id. Its values are the same objects
        /// that are held in hierarchies.
        /// </summary>
        private Dictionary<Guid, SytaTorHierarchy> folders = new Dictionary<Guid, SytaTorHierarchy>();

        /// <summary>
        /// Holds each provider's snippet list sorted by Sort. GetSnippets returns this same list
        /// instance, so a caller that changes it changes the cache.
        /// </summary>
        private Dictionary<Guid, List<ICodeFragment>> cache = new Dictionary<Guid, List<ICodeFragment>>();
        /// <summary>
        /// Holds hierarchies in discovery order and is exposed as is through Hierarchies.
        /// </summary>
        private List<IHierarchy> hierarchies = new List<IHierarchy>();

        #endregion

        #region Constructors & Destructors

        public CodeSnippetService()
        {            
        }

        /// <summary>
        /// A second call skips ids that are already loaded but re-sorts every provider.
        /// </summary>
        public void Load()
        {
            LoadSnippets();
        }

        #endregion Constructors & Destructors
        
        #region Methods
        
        #region Private Methods

        /// <summary>
        /// Null fragments and null shortcuts sort before any string. Case is ignored, so "If" and
        /// "if" compare equal and keep their incoming order under the stable sort.
        /// </summary>
        private int CompareSnippet(ICodeFragment x, ICodeFragment y)
        {
            string sx = x != null ? x.Shortcut : null;
            string sy = y != null ? y.Shortcut : null;

            return StringComparer.OrdinalIgnoreCase.Compare(sx, sy);
        }

        /// <summary>
        /// Unknown ids leave the cache untouched. The cast requires the list from
        /// CreateSnippetsList to be a List&lt;ICodeFragment&gt; at runtime.
        /// </summary>
        private void Sort(Guid providerId)
        {
            SytaTorHierarchy folder = null;

            if(!folders.TryGetValue(providerId, out folder))
                return;

            IList<ICodeFragment> snippets = folder.CreateSnippetsList();
            Algorithms.StableSortInPlace(snippets, CompareSnippet);

            cache[providerId] = (List<ICodeFragment>)snippets;
        }

        /// <summary>
        /// Skips providers with an empty path or an empty Guid. When two providers share an id, the
        /// first one seen wins and later ones are ignored.
        /// </summary>
        private void LoadSnippets()
        {
            foreach (ISnippetLocationProvider provider in new AllContainers())
            {
                Guid id = provider.ProviderId;
                string path = provider.Path;

                if (string.IsNullOrEmpty(path))
                    continue;

                if (id == Guid.Empty)
                    continue;

                SytaTorHierarchy folder;

                if (folders.TryGetValue(id, out folder) && folder != null)
                    continue;

                folder = new SytaTorHierarchy(id, path);
                folders.Add(id, folder);
                hierarchies.Add(folder);
            }

            // Sorting runs after discovery is finished, so every loaded provider gets a cache
            // entry, including those from an earlier Load.
            foreach (Guid id in folders.Keys)
            {
                Sort(id);
            }
        }

        #endregion

        /// <summary>
        /// With revert set to true, the stored state is copied into the caller's hierarchy, which
        /// discards its edits, and nothing is re-sorted or raised. With revert set to false, the
        /// edit is copied into the stored hierarchy, the cache is rebuilt and listeners are
        /// notified. An unknown provider id does nothing.
        /// </summary>
        public void UpdateHierarchy(SytaTorHierarchy hierarchy, bool revert)
        {
            SytaTorHierarchy current = null;
            // A null hierarchy returns before ProviderId is read.
            if (hierarchy == null)
                return;

            Guid providerId = hierarchy.ProviderId;

            if (hierarchy == null || !folders.TryGetValue(providerId, out current) || current == null)
                return;

            if (revert)
            {
                hierarchy.SetRootPath(current.RootFolder.Path);
                hierarchy.UpdateFrom(current);
                return;
            }

            // The root path is copied first and the folder contents second. The same order is used
            // in the revert branch.
            current.SetRootPath(hierarchy.RootFolder.Path);
            current.UpdateFrom(hierarchy);
            Sort(providerId);

            // The handler is copied to a local so that a subscriber removed between the null check
            // and the call cannot cause a null invocation.
            EventHandler<EventArgs<SytaTorHierarchy>> handler = RootFolderChanged;
            if (handler != null)
                handler(this, new EventArgs<SytaTorHierarchy>(current));
        }

        #region ICodeSnippetService Members

        public IList<IHierarchy> Hierarchies
        {
            get { return hierarchies; }
        }

        public IHierarchy GetHierarchy(Guid providerId)
        {
            SytaTorHierarchy hierarchy = null;

            folders.TryGetValue(providerId, out hierarchy);

            return hierarchy;
        }

        /// <summary>
        /// An unknown id gets a new empty list rather than null.
        /// </summary>
        public IList<ICodeFragment> GetSnippets(Guid providerId)
        {
            List<ICodeFragment> list = null;

            if (!cache.TryGetValue(providerId, out list))
                return new List<ICodeFragment>();

            return list;
        }

        /// <summary>
        /// Unlike GetSnippets, this returns null for an unknown provider id.
        /// </summary>
        public IList<ICodeFragment> FindSnippet(Guid providerId, string snippetName)
        {
            SytaTorHierarchy rootFolder = null;
            
            if (!folders.TryGetValue(providerId, out rootFolder))
                return null;
            
            return rootFolder.FindSnippet(snippetName);
        }

        public ICodeFragment CreateSnippet(string snippetPath)
        {
            return new Devart.SytaTor.ZalbeLia.CodeSnippet(snippetPath);
        }

        #endregion

        #endregion Methods
        
        #region IService Members
        
        /// <summary>
        /// Writes the path to every provider with this id, but loaded hierarchies keep their old
        /// root. LoadSnippets reads the new path only when it next creates a hierarchy for this id,
        /// for example after Unload.
        /// </summary>
        public void SetRootPath(Guid providerId, string path)
        {
            foreach (var provider in new AllContainers())
            {
                if (provider.ProviderId != providerId)
                    continue;

                provider.Path = path;
            }
        }

        /// <summary>
        /// Yields the provider registered in the root container, then one from each direct child
        /// container; deeper descendants are not visited. Because of yield, providers are resolved
        /// lazily as iteration advances, from the container captured at construction.
        /// </summary>
        private class AllContainers : IEnumerable<ISnippetLocationProvider>
        {
            private IIocContainer container;

            public AllContainers()
            {
                container = ServiceManager.Container;
            }

            public IEnumerator<ISnippetLocationProvider> GetEnumerator()
            {
                if (((IIocContainerBuilder)container).IsRegistered<ISnippetLocationProvider>())
                    yield return container.Resolve<ISnippetLocationProvider>();

                if (container is IIocContainerHierarchyItem)
                {
                    foreach (IIocContainer child in ((IIocContainerHierarchyItem)container).GetChilden())
                    {
                        if (((IIocContainerBuilder)child).IsRegistered<ISnippetLocationProvider>())
                            yield return child.Resolve<ISnippetLocationProvider>();
                    }
                }
            }

            System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
            {
                return GetEnumerator();
            }
        }

        /// <summary>
        /// Clears everything that Load built. The RootFolderChanged subscribers are kept.
        /// </summary>
        public void Unload()
        {
            this.folders.Clear();
            this.hierarchies.Clear();
            this.cache.Clear();
        }
        #endregion
    }

    #endregion CodeSnippetService
}
