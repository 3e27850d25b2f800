/*
 * Routes message providers by host type, so each host added or removed goes to the provider for
 * its HostType. The native provider exists from construction, while the WPF one is created for the
 * first Olap host and then reused.
 */
using System.Collections.Generic;
using Devart.SytaTor.Interfaces;
using Devart.Shell.Interfaces;
using Devart.SytaTor.LanguageService;
using Devart.Shell.Controls;

namespace Devart.SytaTor.ZalbeLia {
    internal class GeneralMessagesProvider: IMessagesProvider {
        /// <summary>
        /// Only Native has an entry at first, and Olap gets one after its first AddHost. Any other
        /// host type, or removing an Olap host before one was added, makes the dictionary indexer
        /// throw KeyNotFoundException.
        /// </summary>
        private Dictionary<ZalbeLiaHostType, IMessagesProvider> providers = new Dictionary<ZalbeLiaHostType, IMessagesProvider>();

        [NoInterface]
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public GeneralMessagesProvider() {
            providers.Add(ZalbeLiaHostType.Native, new NativeMessagesProvider());
        }

        // The WPF provider is made when the first WPF (Olap) host comes, in its own method, so
        // that WPF's assemblies are loaded only on a host that has them.
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private static IMessagesProvider CreateWpfMessagesProvider() {
            return new WpfMessagesProvider();
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void AddHost(IHostManager hostManager) {
            ZalbeLiaHostType hostType = hostManager.Host.HostType;
            if (hostType == ZalbeLiaHostType.Olap && !providers.ContainsKey(hostType))
                providers.Add(hostType, CreateWpfMessagesProvider());
            providers[hostType].AddHost(hostManager);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void RemoveHost(IHostManager hostManager) {
            ZalbeLiaHostType hostType = hostManager.Host.HostType;
            providers[hostType].RemoveHost(hostManager);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void Dispose() {
            // Disposes every provider created so far and clears the map. After that, AddHost for a
            // Native host throws KeyNotFoundException, while an Olap host gets a new WPF provider.
            foreach(IMessagesProvider messagesProvider in providers.Values)
                messagesProvider.Dispose();
            providers.Clear();
        }
    }
}
