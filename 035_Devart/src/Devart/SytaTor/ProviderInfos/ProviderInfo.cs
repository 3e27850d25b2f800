/*
 * Describes one database provider, built either from a cache record or from its IoC container, and
 * resolves the real IDatabaseProvider only when needed. Cache-built instances answer Guid,
 * DisplayName and ModuleId from stream data, while container-built ones ask the resolved provider.
 * GetProvider resolves once, looks up the container by Guid when none was given, and relays the
 * provider's Initialized event.
 */
using System;
using System.IO;
using Devart.SytaTor;
using Devart.Shell;
using Devart.Shell.Utils;

namespace Devart.SytaTor.ProviderInfos
{
    internal class ProviderInfo : IDatabaseProvider, IFactory
    {
        IDatabaseProvider provider;

        string displayName;

        Guid id;

        Guid moduleId;

        IIocContainer container;

        /// <summary>
        /// Reads the fields in the same order that WriteToCache writes them: id, module id, then
        /// display name.
        /// </summary>
        public ProviderInfo(Stream stream)
        {
            id = StreamHelper.ReadGuid(stream);
            moduleId = StreamHelper.ReadGuid(stream);
            displayName = StreamHelper.ReadString(stream);
        }

        public ProviderInfo(IIocContainer container)
        {
            this.container = container;
        }

        /// <summary>
        /// Guid.Empty means the value was never read from cache. A container-built instance asks
        /// its provider instead, since only the stream constructor sets the field.
        /// </summary>
        public Guid Guid
        {
            get
            {
                if (id == Guid.Empty && container != null)
                {
                    return GetProvider().Guid;
                }
                if (id == Guid.Empty)
                {
                    throw new InvalidOperationException("Database provider ID wasn't loaded from cache properly.");
                }
                return id;
            }
        }

        /// <summary>
        /// Uses the same fallback as Guid, and a null or empty name counts as not loaded.
        /// </summary>
        public string DisplayName
        {
            get
            {
                if (string.IsNullOrEmpty(displayName) && container != null)
                {
                    return GetProvider().DisplayName;
                }
                if (string.IsNullOrEmpty(displayName))
                {
                    throw new InvalidOperationException("Database provider display name wasn't loaded from cache properly.");
                }
                return displayName;
            }
        }

        /// <summary>
        /// Has no container fallback, so it throws unless the stream constructor read a non-empty
        /// module id.
        /// </summary>
        public Guid ModuleId
        {
            get
            {
                if (moduleId == Guid.Empty)
                {
                    throw new InvalidOperationException("Database provider module ID wasn't loaded from cache properly.");
                }
                return moduleId;
            }
        }

        /// <summary>
        /// Always resolves the provider, so writing a cache-built instance looks up its container
        /// by Guid.
        /// </summary>
        public void WriteToCache(Stream stream)
        {
            var provider = GetProvider();
            StreamHelper.WriteGuid(stream, provider.Guid);
            StreamHelper.WriteGuid(stream, provider.ModuleId);
            StreamHelper.WriteString(stream, provider.DisplayName);
        }

        public object CreateObject(string classType)
        {
            return GetProvider().CreateObject(classType);
        }

        /// <summary>
        /// Subscribes to Initialized only when a provider is first resolved, so once per instance.
        /// If Resolve returns null, the exception leaves provider unset and the next call tries
        /// again.
        /// </summary>
        protected virtual IDatabaseProvider GetProvider()
        {
            if (provider == null)
            {
                if (container == null)
                {
                    container = ServiceManager.Container[Guid];
                }
                provider = container.Resolve<IDatabaseProvider>();
                if (provider == null)
                {
                    throw new InvalidOperationException("Container doesn't contain database provider object.");
                }

                provider.Initialized += DatabaseProviderInitialized;
            }
            return provider;
        }

        public event EventHandler Initialized;

        /// <summary>
        /// Relays the event with the provider as sender.
        /// </summary>
        void DatabaseProviderInitialized(object sender, EventArgs e)
        {
            if (Initialized != null)
            {
                Initialized(sender, e);
            }
        }
    }
}
