/*
 * Backs IDatabaseProviderService with a list of ProviderInfo entries taken either from the root
 * container's children or from a cache stream. The cache format is a count followed by one record
 * per entry. SaveToCache writes it through ProviderInfo.WriteToCache, and LoadFromCache reads it
 * back through CreateProviderInfo(Stream). DiscardLoadedData empties the list and clears isLoaded,
 * so the next access reloads from the containers.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using Devart.SytaTor;
using Devart.SytaTor.ProviderInfos;
using Devart.Shell;
using Devart.Shell.Utils;

namespace Devart.SytaTor.ProviderCache
{
    /// <summary>
    /// Provider list that fills lazily from child IoC containers or from a cache stream, on the first
    /// Count, indexer or SaveToCache, unless LoadFromCache has run.
    /// </summary>
    internal class ProviderCollection : IDatabaseProviderService, ICacheable
    {
        /// <summary>
        /// Set by either loading path. While it is false, Count, the indexers and SaveToCache first
        /// fill the list from the containers.
        /// </summary>
        bool isLoaded;

        List<ProviderInfo> items;

        public ProviderCollection()
        {
            items = new List<ProviderInfo>();
        }

        public int Count
        {
            get
            {
                if (!isLoaded)
                {
                    LoadProviders();
                }
                return items.Count;
            }
        }

        public bool IsSynchronized
        {
            get { return false; }
        }

        public object SyncRoot
        {
            get { throw new NotSupportedException(); }
        }

        public IDatabaseProvider this[int index]
        {
            get
            {
                if (!isLoaded)
                {
                    LoadProviders();
                }
                return items[index];
            }
        }

        /// <summary>
        /// Any parse failure, such as a null or malformed string, is rethrown as ArgumentException
        /// with the original as its inner exception. A well-formed id then goes through the Guid
        /// indexer.
        /// </summary>
        public IDatabaseProvider this[string idString]
        {
            get
            {
                if (!isLoaded)
                {
                    LoadProviders();
                }
                Guid id;
                try
                {
                    id = new Guid(idString);
                }
                catch (Exception ex)
                {
                    throw new ArgumentException("Unknown format of string to identify database provider.",
                        "idString", ex);
                }

                return this[id];
            }
        }

        /// <summary>
        /// Searches linearly and returns the first entry with a matching Guid. No match raises
        /// MessageException with the unknown-provider message.
        /// </summary>
        public IDatabaseProvider this[Guid guid]
        {
            get
            {
                if (!isLoaded)
                {
                    LoadProviders();
                }
                foreach (var provider in items)
                {
                    if (provider.Guid.Equals(guid))
                    {
                        return provider;
                    }
                }
                throw new MessageException(CommonServicesSR.UnknownProvider);
            }
        }

        public void DiscardLoadedData()
        {
            items.Clear();
            isLoaded = false;
        }

        /// <summary>
        /// Appends to the current list without clearing it, so it expects an empty collection, as
        /// after construction or DiscardLoadedData.
        /// </summary>
        public void LoadFromCache(Stream stream)
        {
            int count = StreamHelper.ReadInt(stream);
            for (int i = 0; i < count; i++)
            {
                items.Add(CreateProviderInfo(stream));
            }
            isLoaded = true;
        }

        public void SaveToCache(Stream stream)
        {
            if (!isLoaded)
            {
                LoadProviders();
            }
            StreamHelper.WriteInt(stream, Count);
            foreach (var provider in items)
            {
                provider.WriteToCache(stream);
            }
        }

        /// <summary>
        /// CopyTo and GetEnumerator do not trigger loading, so before either loading path has run
        /// they see an empty list.
        /// </summary>
        public void CopyTo(Array array, int index)
        {
            Guard.ArgumentNotNull(array, "array");

            for (int i = 0; i < items.Count; i++)
            {
                array.SetValue(items[i], index + i);
            }
        }

        public IEnumerator GetEnumerator()
        {
            return items.GetEnumerator();
        }

        protected virtual ProviderInfo CreateProviderInfo(Stream stream)
        {
            return new ProviderInfo(stream);
        }

        protected virtual ProviderInfo CreateProviderInfo(IIocContainer container)
        {
            return new ProviderInfo(container);
        }

        /// <summary>
        /// Adds one ProviderInfo per child of the root container, so each child container stands
        /// for one provider.
        /// </summary>
        void LoadProviders()
        {
            var container = ServiceManager.Container;
            var providers = ((IIocContainerHierarchyItem)container).GetChilden();
            foreach (IIocContainer item in providers)
            {
                items.Add(CreateProviderInfo(item));
            }
            isLoaded = true;
        }
    }
}
