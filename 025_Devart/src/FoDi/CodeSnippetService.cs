/*
 * Serves code snippet hierarchies and flat snippet lists, keyed by location provider id. Its
 * SnippetStorage is built on first use. The storage gathers ISnippetLocationProvider instances
 * from the service container and its child containers, creates one hierarchy per provider that has
 * a path and a non-empty id, and caches each hierarchy's snippets sorted by shortcut.
 * UpdateHierarchy syncs a hierarchy with its stored counterpart and raises HierarchyUpdated when
 * it reloads. SetRootPath changes a provider's path and, if the storage already exists, the stored
 * hierarchy's root; Unload empties the storage without discarding it.
 */
namespace FoDi
{
    #region Using Directives
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using Wintellect.PowerCollections;

    using Devart.Shell;
    using Devart.SytaTor;
    using Devart.SytaTor.ZalbeLia;
    #endregion

    /// <summary>
    /// Represents the code snippets service.
    /// </summary>
    internal class CodeSnippetService : ICodeSnippetService, Devart.Shell.IService
    {
        /// <summary>
        /// Lazy defers scanning providers and building hierarchies until something asks for them.
        /// </summary>
        private readonly Lazy<SnippetStorage> storage =
            new Lazy<SnippetStorage>(() => new SnippetStorage());

        public CodeSnippetService()
        {
        }

        /// <summary>
        /// Raised with the stored hierarchy, and only when UpdateHierarchy reloaded it.
        /// </summary>
        public event EventHandler<EventArgs<CodeSnippetHierarchy>> HierarchyUpdated;

        public void UpdateHierarchy(CodeSnippetHierarchy hierarchy, bool reload)
        {
            // A null hierarchy is ignored.
            if (hierarchy != null)
            {
                // Returns the stored hierarchy only on reload; without reload, the passed
                // hierarchy is filled from storage and no event is raised.
                CodeSnippetHierarchy updated = this.storage.Value.UpdateHierarchy(hierarchy, reload);
                if (updated != null)
                {
                    HierarchyUpdated?.Invoke(this, new EventArgs<CodeSnippetHierarchy>(updated));
                }
            }
        }

        #region Properties

        public IList<IHierarchy> Hierarchies
        {
            // The storage's own list is returned, so callers see later additions and clearing.
            get { return this.storage.Value.GetHierarchies(); }
        }

		#endregion

        #region Methods

        public IHierarchy GetHierarchy(Guid providerId)
        {
            return this.storage.Value.GetHierarchy(providerId);
        }

        public IList<ICodeFragment> GetSnippets(Guid providerId)
        {
            return this.storage.Value.GetSnippets(providerId);
        }

        public IList<ICodeFragment> FindSnippet(Guid providerId, string text)
        {
            // Searches the provider's stored hierarchy; an unknown id passes null to
            // CodeSnippetSearch.
            return CodeSnippetSearch.FindSnippet(this.storage.Value.GetHierarchy(providerId), text);
        }

        public ICodeFragment CreateSnippet(string fileName)
        {
            return new CodeSnippet(fileName);
        }

        public void SetRootPath(Guid providerId, string path)
        {
            // Every matching provider in the container tree gets the new path; when the storage is
            // not yet built, the path is read later when it is created.
            foreach (ISnippetLocationProvider provider in new SnippetLocationProviders())
            {
                if (provider.ProviderId == providerId)
                {
                    provider.Path = path;
                    if (this.storage.IsValueCreated)
                    {
                        // An id with no stored hierarchy is skipped.
                        this.storage.Value.GetHierarchy(providerId)?.SetRootPath(path);
                    }
                }
            }
        }

        public void Load()
        {
        }

        public void Unload()
        {
            // Clears cached data without forcing the storage to be built; the Lazy stays created,
            // so later calls see empty storage rather than a reload.
            if (this.storage.IsValueCreated)
            {
                this.storage.Value.Clear();
            }
        }

        #endregion

        #region Nested types

        /// <summary>
        /// Enumerates location providers from the global container and then from its direct
        /// children, one per container where the interface is registered.
        /// </summary>
        private class SnippetLocationProviders : IEnumerable<ISnippetLocationProvider>
        {
            private IIocContainer container;

            public SnippetLocationProviders()
            {
                this.container = ServiceManager.Container;
            }

            public IEnumerator<ISnippetLocationProvider> GetEnumerator()
            {
                // The cast requires the container to also implement IIocContainerBuilder.
                if (((IIocContainerBuilder)this.container).IsRegistered<ISnippetLocationProvider>())
                {
                    yield return this.container.Resolve<ISnippetLocationProvider>();
                }
                // A container without child support yields at most its own provider.
                IIocContainerHierarchyItem hierarchyItem = this.container as IIocContainerHierarchyItem;
                if (hierarchyItem != null)
                {
                    foreach (IIocContainer child in hierarchyItem.GetChilden())
                    {
                        if (((IIocContainerBuilder)child).IsRegistered<ISnippetLocationProvider>())
                        {
                            yield return child.Resolve<ISnippetLocationProvider>();
                        }
                    }
                }
            }

            IEnumerator IEnumerable.GetEnumerator()
            {
                return GetEnumerator();
            }
        }

        /// <summary>
        /// Holds hierarchies by provider id, the same hierarchies in insertion order for
        /// Hierarchies, and one snippet list per id; Clear empties all three together.
        /// </summary>
        private class SnippetStorage
        {
            private readonly Dictionary<Guid, CodeSnippetHierarchy> hierarchies =
                new Dictionary<Guid, CodeSnippetHierarchy>();
            private readonly Dictionary<Guid, List<ICodeFragment>> snippets =
                new Dictionary<Guid, List<ICodeFragment>>();
            private readonly List<IHierarchy> hierarchyList = new List<IHierarchy>();

            public SnippetStorage()
            {
                LoadHierarchies();
            }

            public void AddHierarchy(Guid providerId, CodeSnippetHierarchy hierarchy)
            {
                // Dictionary.Add throws on a duplicate id, and LoadHierarchies avoids that by
                // checking GetHierarchy first.
                this.hierarchies.Add(providerId, hierarchy);
                this.hierarchyList.Add(hierarchy);
            }

            public void Clear()
            {
                this.hierarchies.Clear();
                this.hierarchyList.Clear();
                this.snippets.Clear();
            }

            public IList<IHierarchy> GetHierarchies()
            {
                return this.hierarchyList;
            }

            public CodeSnippetHierarchy GetHierarchy(Guid providerId)
            {
                CodeSnippetHierarchy hierarchy;
                if (!this.hierarchies.TryGetValue(providerId, out hierarchy))
                    return null;
                return hierarchy;
            }

            public IList<ICodeFragment> GetSnippets(Guid providerId)
            {
                List<ICodeFragment> list;
                // An unknown id gets a new empty list rather than a cached one, so changes made to
                // it are not kept.
                if (!this.snippets.TryGetValue(providerId, out list))
                    return new List<ICodeFragment>();
                return list;
            }

            public CodeSnippetHierarchy UpdateHierarchy(CodeSnippetHierarchy hierarchy, bool reload)
            {
                CodeSnippetHierarchy existing;
                // Only hierarchies whose provider id is already stored take part; any other
                // hierarchy is left untouched and null is returned.
                if (this.hierarchies.TryGetValue(hierarchy.GetProviderId(), out existing))
                {
                    // On reload, the stored hierarchy takes the passed one's root path and
                    // content, and its snippet list is rebuilt.
                    if (reload)
                    {
                        existing.SetRootPath(hierarchy.GetRootFolder().Path);
                        existing.CopyFrom(hierarchy);
                        RebuildSnippets(hierarchy.GetProviderId(), existing);
                        return existing;
                    }
                    // Without reload the direction reverses: the caller's hierarchy takes the
                    // stored root and content.
                    hierarchy.SetRootPath(existing.GetRootFolder().Path);
                    hierarchy.CopyFrom(existing);
                }
                return null;
            }

            private void LoadHierarchies()
            {
                foreach (ISnippetLocationProvider provider in new SnippetLocationProviders())
                {
                    Guid providerId = provider.ProviderId;
                    string path = provider.Path;
                    // Providers with no path or an empty id are skipped, and the first provider
                    // for an id wins.
                    if (!string.IsNullOrEmpty(path) && providerId != Guid.Empty && GetHierarchy(providerId) == null)
                    {
                        CodeSnippetHierarchy hierarchy = new CodeSnippetHierarchy(providerId, path);
                        AddHierarchy(providerId, hierarchy);
                    }
                }
                // Snippet lists are built here and afterwards only when UpdateHierarchy reloads.
                RebuildAllSnippets();
            }

            private void RebuildAllSnippets()
            {
                LinqExtensions.ForEach<KeyValuePair<Guid, CodeSnippetHierarchy>>(this.hierarchies, this.RebuildSnippets);
            }

            private void RebuildSnippets(Guid providerId, CodeSnippetHierarchy hierarchy)
            {
                List<ICodeFragment> list = CodeSnippetSearch.GetAllSnippets(hierarchy);
                // The stable sort keeps the search order among snippets with equal shortcuts.
                Algorithms.StableSortInPlace<ICodeFragment>(list, CompareByShortcut);
                this.snippets[providerId] = list;
            }

            private static int CompareByShortcut(ICodeFragment x, ICodeFragment y)
            {
                // A null fragment compares by a null shortcut, which StringComparer orders before
                // any string.
                string xShortcut = x != null ? x.Shortcut : null;
                string yShortcut = y != null ? y.Shortcut : null;
                return StringComparer.OrdinalIgnoreCase.Compare(xShortcut, yShortcut);
            }

            /// <summary>
            /// Adapter so that the dictionary's key-value pairs can be passed to ForEach.
            /// </summary>
            private void RebuildSnippets(KeyValuePair<Guid, CodeSnippetHierarchy> pair)
            {
                RebuildSnippets(pair.Key, pair.Value);
            }
        }

        #endregion
	}
}
