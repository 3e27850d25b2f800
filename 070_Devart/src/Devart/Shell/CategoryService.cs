/*
 * Collects category providers from the child containers of the shell's IoC container and answers
 * category, provider and image-provider lookups across all of them. Loading is lazy: every lookup
 * first calls LoadCategoryProvider while m_isLoad is false, so providers are gathered on the first
 * query rather than in Load. Each storable provider's state is read from a per-user registry key
 * when loaded and written back on Unload. Each provider's added, changed and removed events are
 * relayed through the service's own events with the service as sender.
 */
using System;
using System.Collections.Generic;
using Microsoft.Win32;
using Devart.Shell.Common.ObjectSerializer;
using Devart.Shell.Common.OptionGroup;

namespace Devart.Shell
{
    internal class CategoryService : ICategoryService
    {
        public CategoryService()
        {
            m_imageProviders = new Dictionary<Guid, ICategoryImageProvider>();
            m_providers = new Dictionary<Guid, ICategoryProvider>();
        }

        public event EventHandler<EventArgs<ICategory>> CategoryAdded
        {
            add { m_categoryAdded += value; }
            remove { m_categoryAdded -= value; }
        }

        public event EventHandler<EventArgs<ICategory>> CategoryRemoved
        {
            add { m_categoryRemoved += value; }
            remove { m_categoryRemoved -= value; }
        }

        public event EventHandler<EventArgs<ICategory>> CategoryChanged
        {
            add { m_categoryChanged += value; }
            remove { m_categoryChanged -= value; }
        }


        public ICategoryImageProvider GetCategoryImageProvider(Guid id)
        {
            if (!m_isLoad)
                LoadCategoryProvider();

            ICategoryImageProvider result;
            return m_imageProviders.TryGetValue(id, out result) ? result : null;
        }

        /// <summary>
        /// Finds the first provider, in dictionary enumeration order, whose GetCategory returns
        /// non-null for categoryId, then returns the image provider stored under that same
        /// container id. This works because LoadCategoryProvider adds entries to both dictionaries
        /// together under one key. Returns null when no provider knows the category.
        /// </summary>
        public ICategoryImageProvider GetCategoryImageProviderByCategory(Guid categoryId)
        {
            if (!m_isLoad)
                LoadCategoryProvider();

            foreach (KeyValuePair<Guid, ICategoryProvider> pair in m_providers)
            {
                if (pair.Value.GetCategory(categoryId) != null)
                    return GetCategoryImageProvider(pair.Key);
            }

            return null;
        }

        public ICategoryProvider GetCategoryProvider(Guid id)
        {
            if (!m_isLoad)
                LoadCategoryProvider();

            ICategoryProvider result;
            return m_providers.TryGetValue(id, out result) ? result : null;
        }

        /// <summary>
        /// Same search as GetCategoryImageProviderByCategory, but returns the provider itself; if
        /// two providers both know the id, the one enumerated first wins.
        /// </summary>
        public ICategoryProvider GetCategoryProviderByCategory(Guid categoryId)
        {
            if (!m_isLoad)
                LoadCategoryProvider();

            foreach (KeyValuePair<Guid, ICategoryProvider> pair in m_providers)
            {
                if (pair.Value.GetCategory(categoryId) != null)
                    return pair.Value;
            }

            return null;
        }

        /// <summary>
        /// Asks each provider in turn and returns the first non-null category, so an id known to
        /// several providers resolves to whichever is enumerated first; null if none knows it.
        /// </summary>
        public ICategory GetCategory(Guid id)
        {
            if (!m_isLoad)
                LoadCategoryProvider();

            foreach (KeyValuePair<Guid, ICategoryProvider> pair in m_providers)
            {
                ICategory result = pair.Value.GetCategory(id);
                if (result != null)
                    return result;
            }

            return null;
        }

        public void Load()
        {

        }

        public void Unload()
        {
            foreach (KeyValuePair<Guid, ICategoryProvider> pair in m_providers)
            {
                ICategoryProvider provider = pair.Value;
                provider.CategoryAdded -= OnCategoryAdded;
                provider.CategoryChanged -= OnCategoryChanged;
                provider.CategoryRemoved -= OnCategoryRemoved;
            }

            // SaveState has to run before the dictionaries are cleared, because it walks
            // m_providers to find the storable providers; after Clear there would be nothing left
            // to save.
            SaveState();

            m_providers.Clear();
            m_imageProviders.Clear();
        }

        /// <summary>
        /// Only providers implementing IStorableObject are saved. The key under HKEY_CURRENT_USER
        /// is opened, or created, once per such provider and disposed right after its Save, so all
        /// providers write into the same key.
        /// </summary>
        private void SaveState()
        {
            foreach (KeyValuePair<Guid, ICategoryProvider> pair in m_providers)
            {
                IStorableObject storableObject = pair.Value as IStorableObject;
                if (storableObject != null)
                {
                    using (RegistryKey key = Registry.CurrentUser.CreateSubKey(RegistryKey))
                    {
                        CategoryRegistryStorage storage = new CategoryRegistryStorage(key);
                        storableObject.Save(storage, true);
                    }
                }
            }
        }

        private void LoadCategoryProvider()
        {
            // The flag is set before any work, so a lookup made during loading does not start a
            // second load, and an exception partway through leaves it set, so loading is not
            // attempted again.
            m_isLoad = true;
            {
                IIocContainerHierarchyItem container = ServiceManager.Container;
                foreach (IIocContainer childContainer in container.GetChilden())
                {
                    // The cast requires every child container to also implement
                    // IIocContainerBuilder; a child that doesn't throws InvalidCastException. Only
                    // children with an ICategoryProvider registration contribute a provider.
                    if (((IIocContainerBuilder)childContainer).IsRegistered<ICategoryProvider>())
                    {
                        var provider = childContainer.Resolve<ICategoryProvider>();
                        // Both dictionaries are keyed by the child container's Id; Dictionary.Add
                        // throws ArgumentException if two children share an Id.
                        m_providers.Add(childContainer.Id, provider);
                        m_imageProviders.Add(childContainer.Id, new CategoryImageProvider(provider));

                         // Stored state is loaded before the handlers below are attached, so
                         // events the provider raises while loading are not relayed to this
                         // service's subscribers.
                         IStorableObject storableObject = provider as IStorableObject;
                        if (storableObject != null)
                        {
                            using (RegistryKey key = Registry.CurrentUser.CreateSubKey(RegistryKey))
                            {
                                storableObject.Load(new RegistryStorage(key));
                            }
                        }

                        provider.CategoryAdded += OnCategoryAdded;
                        provider.CategoryChanged += OnCategoryChanged;
                        provider.CategoryRemoved += OnCategoryRemoved;
                    }
                }
            }
        }

        /// <summary>
        /// These three handlers re-raise a provider's event through the matching event of this
        /// service, so subscribers see the service, not the provider, as sender.
        /// </summary>
        private void OnCategoryRemoved(object sender, EventArgs<ICategory> e)
        {
            OnCategoryRemoved(e);
        }

        private void OnCategoryChanged(object sender, EventArgs<ICategory> e)
        {
            OnCategoryChanged(e);
        }

        private void OnCategoryAdded(object sender, EventArgs<ICategory> e)
        {
            OnCategoryAdded(e);
        }


        private void OnCategoryAdded(EventArgs<ICategory> args)
        {
            // The field is null when nobody has subscribed, so raising without this check would
            // throw NullReferenceException.
            if (m_categoryAdded != null)
                m_categoryAdded(this, args);
        }

        private void OnCategoryRemoved(EventArgs<ICategory> args)
        {
            if (m_categoryRemoved != null)
                m_categoryRemoved(this, args);
        }

        private void OnCategoryChanged(EventArgs<ICategory> args)
        {
            if (m_categoryChanged != null)
                m_categoryChanged(this, args);
        }

        /// <summary>
        /// Key path used both when loading and when saving provider state; CreateSubKey opens it or
        /// creates it if absent.
        /// </summary>
        private static string RegistryKey => @"SOFTWARE\Devart\sytaTor Common Settings\Categories";

        /// <summary>
        /// Holds one image provider per category provider, under the same container Id as
        /// m_providers.
        /// </summary>
        private readonly Dictionary<Guid, ICategoryImageProvider> m_imageProviders;
        private readonly Dictionary<Guid, ICategoryProvider> m_providers;
        /// <summary>
        /// Set to true when LoadCategoryProvider starts; every lookup checks it to load providers
        /// on first use.
        /// </summary>
        private bool m_isLoad;
        private EventHandler<EventArgs<ICategory>> m_categoryAdded;
        private EventHandler<EventArgs<ICategory>> m_categoryRemoved;
        private EventHandler<EventArgs<ICategory>> m_categoryChanged;
    }
}
