/*
 * Keeps popup providers per view type in two tiers. Live providers are registered in code. Pending
 * entries are read from a stream and hold only the provider's type name, command group and prefix.
 * Save writes both tiers in one format, Read brings every entry back as pending, and
 * GetPopupProvider turns a pending entry into a live provider by reflection the first time its
 * view type is requested.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Devart.Shell.Common;
using System.Diagnostics;
using System.Windows.Forms;
using System.Resources;
using System.Globalization;
using Devart.Shell.Common.OptionGroup;

namespace Devart.Shell
{
    internal class PopupProviderStorage
    {
        /// <summary>
        /// The stream holds an int count, then four strings per provider: the view type's
        /// assembly-qualified name, the provider type's assembly-qualified name, the command group
        /// and the command prefix. For example, two live providers and one pending entry write a
        /// count of 3 followed by 12 strings.
        /// </summary>
        public void Save(Stream stream)
        {
            StreamHelper.WriteInt(stream, m_nativeProviders.Count + m_gateProviders.Count);

            foreach (KeyValuePair<Type, IPopupProvider> pair in m_nativeProviders)
            {
                // The cast requires every live provider to derive from PopupProvider; any other
                // IPopupProvider makes Save throw InvalidCastException.
                PopupProvider provider = (PopupProvider)pair.Value;
                WritePopupProvider(stream, pair.Key.AssemblyQualifiedName, provider.GetType().AssemblyQualifiedName, provider.CommandGroup, 
                    provider.CommandPrefix);
            }

            // Pending entries that have not been requested since Read are written back unchanged,
            // so they survive a save even though no provider was ever created for them.
            foreach (KeyValuePair<string, PopupProviderData> pair in m_gateProviders)
            {
                WritePopupProvider(stream, pair.Key, pair.Value.ProviderName, pair.Value.CommandGroup, pair.Value.CommandPrefix);
            }
        }

        private void WritePopupProvider(Stream stream, string typeName, string providerName, string commandGroup, string commandPrefix)
        {
            StreamHelper.WriteString(stream, typeName);
            StreamHelper.WriteString(stream, providerName);
            StreamHelper.WriteString(stream, commandGroup);
            StreamHelper.WriteString(stream, commandPrefix);
        }

        /// <summary>
        /// Entries are added to the pending tier without clearing it first, and a type name read
        /// twice keeps the later entry. Live providers are left alone, so a live provider for the
        /// same type still takes precedence in GetPopupProvider.
        /// </summary>
        public void Read(Stream stream)
        {
            int providerCount = StreamHelper.ReadInt(stream);
            for (int i = 0; i < providerCount; i++)
            {
                ReadPopupProvider(stream);
            }
        }

        private void ReadPopupProvider(Stream stream)
        {
            string typeName = StreamHelper.ReadString(stream);
            string providerName = StreamHelper.ReadString(stream);
            string commandGroup = StreamHelper.ReadString(stream);
            string commandPrefix = StreamHelper.ReadString(stream);

            PopupProviderData data = new PopupProviderData(providerName, commandGroup, commandPrefix);
            m_gateProviders[typeName] = data;
        }

        public void RegisterPopupProvider(Type type, IPopupProvider provider)
        {
            Debug.Assert(type != null);
            Debug.Assert(provider != null);

            // This lookup can turn a pending entry into a live provider first. Registering again
            // with a provider of the same concrete type replaces the old one; a different concrete
            // type throws MessageException. The asserts run only in debug builds.
            IPopupProvider oldProvider = GetPopupProvider(type);
            if (oldProvider != null && (oldProvider.GetType() != provider.GetType()))
                throw new MessageException(
                    String.Format(ServiceManager.CultureInfo, "Popup provider for \"{0}\" already registered.", type));

            m_nativeProviders[type] = provider;
        }

        public void Reset()
        {
            m_nativeProviders.Clear();
            m_gateProviders.Clear();
        }

        public IPopupProvider GetPopupProvider(Type type)
        {
            // Live providers take priority over a pending entry for the same type.
            if (m_nativeProviders.ContainsKey(type))
                return m_nativeProviders[type];

            string typeName = type.AssemblyQualifiedName;
            if (m_gateProviders.ContainsKey(typeName))
            {
                PopupProviderData data = m_gateProviders[typeName];
                // The pending entry is removed and the created provider is stored as live, so each
                // saved entry is instantiated at most once. Because removal comes first, a failed
                // creation below also drops the entry.
                m_gateProviders.Remove(typeName);

                // Type.GetType returns null for a name it cannot resolve, and CreateInstance then
                // throws. The provider type needs a public parameterless constructor and must
                // derive from PopupProvider.
                Type viewType = Type.GetType(data.ProviderName);
                PopupProvider viewProvider = (PopupProvider)Activator.CreateInstance(viewType);
                viewProvider.CommandGroup = data.CommandGroup;
                viewProvider.CommandPrefix = data.CommandPrefix;
                m_nativeProviders[type] = viewProvider;

                return viewProvider;
            }

            return null;
        }

        /// <summary>
        /// Live providers, keyed by view type.
        /// </summary>
        private readonly Dictionary<Type, IPopupProvider> m_nativeProviders = new Dictionary<Type, IPopupProvider>();
        /// <summary>
        /// Pending entries from Read, keyed by the view type's assembly-qualified name.
        /// </summary>
        private readonly Dictionary<string, PopupProviderData> m_gateProviders = new Dictionary<string, PopupProviderData>();

        private class PopupProviderData
        {
            public PopupProviderData(string name, string commandGroup, string commandPrefix)
            {
                ProviderName = name;
                CommandGroup = commandGroup;
                CommandPrefix = commandPrefix;
            }

            public string ProviderName;
            public string CommandGroup;
            public string CommandPrefix;
        }
    }
}
