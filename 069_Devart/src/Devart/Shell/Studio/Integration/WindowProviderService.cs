/*
 * Maps class types to popup providers and persists those mappings as strings. Entries read by
 * LoadState wait in a pending map keyed by assembly-qualified type name. FindPopupProvider creates
 * the provider the first time that type is looked up and moves it into the live map. SaveState
 * writes a record count, then four strings for each live and each pending entry, so both kinds
 * survive another save and load.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Devart.Shell.Common;

namespace Devart.Shell.Studio.Integration
{
	class WindowProviderService
	{
		/// <summary>
		/// Live providers keyed by the class type they serve.
		/// </summary>
		private Dictionary<Type, IPopupProvider> _popupProviders = new Dictionary<Type, IPopupProvider>();
		/// <summary>
		/// Loaded entries not yet instantiated, keyed by assembly-qualified class name.
		/// </summary>
		private Dictionary<string, PopupProviderInfo> _popupProvidersForSave = new Dictionary<string, PopupProviderInfo>();

		public void SaveState(Stream s)
		{
			// LoadState reads exactly this many records, so the count must match the
			// WriteProviderInfo calls below.
			StreamHelper.WriteInt(s, _popupProviders.Count + _popupProvidersForSave.Count);

            foreach (KeyValuePair<Type, IPopupProvider> nPair in _popupProviders)
            {
                // Registered providers must derive from PopupProvider to supply CommandGroup and
                // CommandPrefix; any other IPopupProvider makes this cast throw.
                PopupProvider nProvider = (PopupProvider)nPair.Value;
                WriteProviderInfo(s, nPair.Key.AssemblyQualifiedName, nProvider.GetType().AssemblyQualifiedName, nProvider.CommandGroup, nProvider.CommandPrefix);
            }

            foreach (KeyValuePair<string, PopupProviderInfo> nPair in _popupProvidersForSave)
            {
                WriteProviderInfo(s, nPair.Key, nPair.Value.popupProviderType, nPair.Value.popupProviderCommandGroup, nPair.Value.popupProviderCommandPrefix);
            }
		}

		public void LoadState(Stream s)
		{
			int nProvidersCount = StreamHelper.ReadInt(s);

			for (int i = 0; i < nProvidersCount; i++)
			{
				ReadProviderInfo(s);
			}
		}

		public void RegisterPopupProvider(Type classType, IPopupProvider provider)
		{
			var existingProvider = FindPopupProvider(classType);
			// Registering the same concrete provider type again replaces the instance, while a
			// different type throws. The lookup also promotes any pending loaded entry for this
			// class before it is overwritten.
			if (existingProvider != null && existingProvider.GetType() != provider.GetType())
			{
				throw new MessageException(string.Format("Popup provider for \"{0}\" already registered.", classType));
			}

			_popupProviders[classType] = provider;
		}

		public void ClearPopupProviders()
		{
			_popupProviders.Clear();
			_popupProvidersForSave.Clear();
		}

		public IPopupProvider FindPopupProvider(Type classType)
		{
			if (_popupProviders.ContainsKey(classType))
				return _popupProviders[classType];

			string nTypeStr = classType.AssemblyQualifiedName;

			if (_popupProvidersForSave.ContainsKey(nTypeStr))
			{
				PopupProviderInfo nInfo = _popupProvidersForSave[nTypeStr];
				// The entry leaves the pending map before the instance is created, so each class
				// is instantiated at most once.
				_popupProvidersForSave.Remove(nTypeStr);

				// The stored provider type name must resolve and the type needs a parameterless
				// constructor.
				var nProvider = (PopupProvider)Activator.CreateInstance(Type.GetType(nInfo.popupProviderType));
				nProvider.CommandGroup = nInfo.popupProviderCommandGroup;
				nProvider.CommandPrefix = nInfo.popupProviderCommandPrefix;
				_popupProviders[classType] = nProvider;

				return nProvider;
			}

			return null;
		}

		private void WriteProviderInfo(Stream s, string nKey, string nValue, string nCommandGroup, string nCommandPrefix)
		{
			StreamHelper.WriteString(s, nKey);
			StreamHelper.WriteString(s, nValue);
			StreamHelper.WriteString(s, nCommandGroup);
			StreamHelper.WriteString(s, nCommandPrefix);
		}

		private void ReadProviderInfo(Stream s)
		{
			string nType = StreamHelper.ReadString(s);
			// C# evaluates arguments left to right, so the three reads follow the order
			// WriteProviderInfo used: provider type, command group, command prefix.
			PopupProviderInfo nNewProviderInfo = new PopupProviderInfo(StreamHelper.ReadString(s), StreamHelper.ReadString(s), StreamHelper.ReadString(s));
			_popupProvidersForSave[nType] = nNewProviderInfo;
		}

		private class PopupProviderInfo
		{
			public string popupProviderType;
			public string popupProviderCommandGroup;
			public string popupProviderCommandPrefix;

			public PopupProviderInfo(string type, string commandGroup, string commandPrefix)
			{
				popupProviderType = type;
				popupProviderCommandGroup = commandGroup;
				popupProviderCommandPrefix = commandPrefix;
			}
		}
	}
}
