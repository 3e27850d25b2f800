/*
 * Keeps the popup provider assigned to each popup type and saves the set to a stream. Saving
 * writes a count and then four strings per provider; loading only keeps those strings as pending
 * entries, keyed by the popup type's assembly-qualified name. GetPopupProvider turns a pending
 * entry into a live instance through reflection the first time its type is asked for. Registration
 * goes through that lookup first, so on those paths a type sits in one dictionary at a time.
 * Pending entries are written back unchanged, so providers that were never looked up survive a
 * save.
 */
using Devart.Shell;
using Devart.Shell.Common;
using Devart.Shell.UI;
using System;
using System.Collections.Generic;
using System.IO;

namespace RP
{
    internal class PopupProviderRegistry
    {
        public void SaveData(Stream output)
        {
            // The count must match the number of records written by the two loops below, because
            // LoadData reads exactly that many records.
            StreamHelper.WriteInt(output, _popupProviders.Count + _unregisteredPopupProviders.Count);
            foreach (KeyValuePair<Type, IPopupProvider> pair in _popupProviders)
            {
                // Every live provider has to derive from PopupProvider, or this cast throws
                // InvalidCastException.
                PopupProvider popupProvider = (PopupProvider)pair.Value;
                SavePopupProvider(output, pair.Key.AssemblyQualifiedName, popupProvider.GetType().AssemblyQualifiedName, popupProvider.CommandGroup, popupProvider.CommandPrefix);
            }
            foreach (KeyValuePair<string, UnregisteredPopupProvider> pair in _unregisteredPopupProviders)
            {
                SavePopupProvider(output, pair.Key, pair.Value.TypeName, pair.Value.Name, pair.Value.MenuPrefix);
            }
        }

        public void LoadData(Stream input)
        {
            int count = StreamHelper.ReadInt(input);
            for (int i = 0; i < count; i++)
            {
                LoadPopupProvider(input);
            }
        }

        public void RegisterPopupProvider(Type popupType, IPopupProvider popupProvider)
        {
            IPopupProvider unregisteredPopupProvider = GetPopupProvider(popupType);
            // Calling GetPopupProvider first turns any pending entry for the type into a live one.
            // Registering an instance of the same class then replaces it, while a different class
            // throws MessageException.
            if (unregisteredPopupProvider != null && unregisteredPopupProvider.GetType() != popupProvider.GetType())
            {
                throw new MessageException(string.Format("Popup provider for \"{0}\" already registered.", popupType));
            }
            _popupProviders[popupType] = popupProvider;
        }

        public void Clear()
        {
            _popupProviders.Clear();
            _unregisteredPopupProviders.Clear();
        }

        public IPopupProvider GetPopupProvider(Type popupType)
        {
            if (_popupProviders.ContainsKey(popupType))
            {
                return _popupProviders[popupType];
            }
            string key = popupType.AssemblyQualifiedName;
            if (_unregisteredPopupProviders.ContainsKey(key))
            {
                UnregisteredPopupProvider unregisteredPopupProvider = _unregisteredPopupProviders[key];
                // The entry is removed before construction, so it is consumed even if creating the
                // instance throws.
                _unregisteredPopupProviders.Remove(key);
                // The stored provider type name must resolve through Type.GetType, and the class
                // needs a public parameterless constructor.
                PopupProvider popupProvider = (PopupProvider)Activator.CreateInstance(System.Type.GetType(unregisteredPopupProvider.TypeName));
                popupProvider.CommandGroup = unregisteredPopupProvider.Name;
                popupProvider.CommandPrefix = unregisteredPopupProvider.MenuPrefix;
                _popupProviders[popupType] = popupProvider;
                return popupProvider;
            }
            return null;
        }

        private Dictionary<Type, IPopupProvider> _popupProviders = new Dictionary<Type, IPopupProvider>();
        private Dictionary<string, UnregisteredPopupProvider> _unregisteredPopupProviders = new Dictionary<string, UnregisteredPopupProvider>();

        private class UnregisteredPopupProvider
        {
            public UnregisteredPopupProvider(string typeName, string commandName, string menuPrefix)
            {
                this.TypeName = typeName;
                this.Name = commandName;
                this.MenuPrefix = menuPrefix;
            }

            public string TypeName;
            public string Name;
            public string MenuPrefix;
        }

        private void SavePopupProvider(Stream output, string typeName, string providerTypeName, string commandName, string menuPrefix)
        {
            StreamHelper.WriteString(output, typeName);
            StreamHelper.WriteString(output, providerTypeName);
            StreamHelper.WriteString(output, commandName);
            StreamHelper.WriteString(output, menuPrefix);
        }

        private void LoadPopupProvider(Stream input)
        {
            string key = StreamHelper.ReadString(input);
            // Arguments are evaluated left to right, so the three reads fill the type name,
            // command name and prefix in the order SavePopupProvider wrote them.
            UnregisteredPopupProvider unregisteredPopupProvider = new UnregisteredPopupProvider(StreamHelper.ReadString(input), StreamHelper.ReadString(input), StreamHelper.ReadString(input));
            // A repeated key overwrites the earlier record, so the last one read wins.
            _unregisteredPopupProviders[key] = unregisteredPopupProvider;
        }
    }
}
