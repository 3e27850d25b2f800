/*
 * Maps object types to popup providers using two tiers. The first holds live provider instances
 * keyed by Type. The second holds entries read from a cache stream, keyed by assembly-qualified
 * name, which are instantiated only when first requested. SaveToCache writes both tiers, so
 * entries never requested still survive a save and reload.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Devart.Shell.Common;

namespace Devart.Shell {

	internal class PopupProviderCache {
		private Dictionary<Type, IPopupProvider> providers = new Dictionary<Type, IPopupProvider>();
		private Dictionary<string, PopupProviderInfo> providersInfo = new Dictionary<string, PopupProviderInfo>();

		/// <summary>
		/// The stream format is a count followed by four strings per entry: object type, provider
		/// type, command group and command prefix. Every live provider must be a PopupProvider, or
		/// the cast throws.
		/// </summary>
		public void SaveToCache(Stream stream) {
			StreamHelper.WriteInt(stream, providers.Count + providersInfo.Count);
			foreach (KeyValuePair<Type, IPopupProvider> pair in providers) {
				PopupProvider provider = (PopupProvider)pair.Value;
				SavePopupProvider(stream, pair.Key.AssemblyQualifiedName,
					provider.GetType().AssemblyQualifiedName, provider.CommandGroup, provider.CommandPrefix);
			}
			foreach (KeyValuePair<string, PopupProviderInfo> pair in providersInfo) {
				SavePopupProvider(stream, pair.Key, pair.Value.Type, pair.Value.CommandGroup, pair.Value.CommandPrefix);
			}
		}

		/// <summary>
		/// Entries are merged into the pending tier without clearing it, so a repeated object type
		/// overwrites the earlier entry.
		/// </summary>
		public void LoadFromCache(Stream stream) {
			int count = StreamHelper.ReadInt(stream);
			for (int i = 0; i < count; i++) {
				LoadPopupProvider(stream);
			}
		}

		/// <summary>
		/// Re-registering with the same concrete provider type replaces the instance. A different
		/// type raises MessageException. The lookup may first create a provider from a cached
		/// entry.
		/// </summary>
		public void AddPopupProvider(Type objectType, IPopupProvider newPopupProvider) {
			IPopupProvider current = GetPopupProvider(objectType);
			if (current != null && current.GetType() != newPopupProvider.GetType()) {
				throw new MessageException(string.Format(ServiceManager.CultureInfo, "Popup provider for \"{0}\" already registered.", objectType));
			}
			providers[objectType] = newPopupProvider;
		}

		public void Clear() {
			providers.Clear();
			providersInfo.Clear();
		}

		/// <summary>
		/// A cached entry is removed once a provider has been created from it, so later lookups
		/// find the live instance in the first tier.
		/// </summary>
		public IPopupProvider GetPopupProvider(Type objectType) {
			if (providers.ContainsKey(objectType)) {
				return providers[objectType];
			}
			var type = objectType.AssemblyQualifiedName;
			if (providersInfo.ContainsKey(type)) {
				var providerInfo = providersInfo[type];
				providersInfo.Remove(type);
				var popupProvider = (PopupProvider)Activator.CreateInstance(Type.GetType(providerInfo.Type));
				popupProvider.CommandGroup = providerInfo.CommandGroup;
				popupProvider.CommandPrefix = providerInfo.CommandPrefix;
				providers[objectType] = popupProvider;
				return popupProvider;
			}
			return null;
		}

		private class PopupProviderInfo {
			public string Type;
			public string CommandGroup;
			public string CommandPrefix;

			public PopupProviderInfo(string type, string commandGroup, string commandPrefix) {
				Type = type;
				CommandGroup = commandGroup;
				CommandPrefix = commandPrefix;
			}
		}

		private void SavePopupProvider(Stream stream, string objectType, string popupProviderType, string commandGroup, string commandPrefix) {
			StreamHelper.WriteString(stream, objectType);
			StreamHelper.WriteString(stream, popupProviderType);
			StreamHelper.WriteString(stream, commandGroup);
			StreamHelper.WriteString(stream, commandPrefix);
		}

		/// <summary>
		/// Reads the strings in the order SavePopupProvider writes them.
		/// </summary>
		private void LoadPopupProvider(Stream stream) {
			var type = StreamHelper.ReadString(stream);
			var providerInfo = new PopupProviderInfo(StreamHelper.ReadString(stream),
				StreamHelper.ReadString(stream), StreamHelper.ReadString(stream));
			providersInfo[type] = providerInfo;
		}
	}
}
