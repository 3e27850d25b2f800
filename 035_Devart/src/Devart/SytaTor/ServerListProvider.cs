/*
 * Keeps lists of discovered database servers per provider in the current user's registry and runs
 * network scans that refresh them. Entries live under RootKeyPath\Servers\<provider display
 * name>\<host>, with each instance stored as a value name. The static constructor maps provider
 * Guids to the display names that name these keys. ScanServers starts one retriever per provider.
 * ScanCompleted writes its results through SaveSourceList, and ScanDone drops the retriever from
 * activeRetrievers and raises ServersCollectionLoaded.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Devart.Shell;
using Devart.Shell.Utils;
using Microsoft.Win32;

namespace Devart.SytaTor
{
    public static class ServerListProvider
    {
        internal static string GetServersRegistryPath()
        {
            return DataConnectionService.RootKeyPath() + @"\Servers";
        }

        /// <summary>
        /// Maps provider Guid to display name. It stays null when the provider service is absent or
        /// empty at type initialization, because UpdateProviders runs only from the static
        /// constructor.
        /// </summary>
        static Dictionary<Guid, string> providers;
        /// <summary>
        /// Running retrievers. ScanServers keeps at most one per provider id, and ScanDone removes
        /// them by id.
        /// </summary>
        static List<INetworkServersRetriever> activeRetrievers = new List<INetworkServersRetriever>();

        static ServerListProvider()
        {
            UpdateProviders();
        }

        /// <summary>
        /// Providers sharing a Guid collapse into one entry, and the later display name wins.
        /// </summary>
        private static void UpdateProviders()
        {
            IDatabaseProviderService providerService = ServiceManager.GetService<IDatabaseProviderService>();
            if (providerService != null && providerService.Count > 0)
            {
                providers = new Dictionary<Guid, string>(providerService.Count);
                for (int i = 0; i < providerService.Count; i++)
                {
                    IDatabaseProvider provider = providerService[i];
                    providers[provider.Guid] = provider.DisplayName;
                }
            }
        }

        /// <summary>
        /// Maps host names to their instance names; for example, host1 with values inst1 and inst2
        /// gives {host1: [inst1, inst2]}. A missing Servers key, or a failure to open it, gives an
        /// empty result. A Guid not in providers throws KeyNotFoundException, which the second
        /// catch logs, again leaving the result empty.
        /// </summary>
        static public Dictionary<string, List<string>> GetServers(Guid providerId)
        {
            Dictionary<string, List<string>> servers = new Dictionary<string, List<string>>();

            RegistryKey baseKey = null;
            try
            {
                baseKey = Registry.CurrentUser.OpenSubKey(GetServersRegistryPath(), false);
                if (baseKey == null)
                {
                    return servers;
                }
            }
            catch (Exception ex)
            {
                Tracer.WriteException(ex);
                return servers;
            }

            RegistryKey key = null;
            try
            {
                key = baseKey.OpenSubKey(providers[providerId], false);
                if (key != null)
                {
                    foreach (string hostName in key.GetSubKeyNames())
                    {
                        RegistryKey serverKey = null;
                        try
                        {
                            serverKey = key.OpenSubKey(hostName, false);
                            if (serverKey != null)
                            {
                                servers.Add(hostName, new List<string>());
                                servers[hostName].AddRange(serverKey.GetValueNames());
                            }
                        }
                        finally
                        {
                            if (serverKey != null)
                            {
                                serverKey.Close();
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Tracer.WriteException(ex);
            }
            finally
            {
                if (key != null)
                {
                    key.Close();
                }
                // Reached only when baseKey was opened, since the earlier failure paths return
                // before this try.
                baseKey.Close();
            }

            return servers;
        }

        /// <summary>
        /// A null list scans every known provider. Providers whose container has no
        /// INetworkServersRetriever are skipped, and a provider with a retriever already running is
        /// not started again. Handlers are attached and the retriever recorded before Start, so its
        /// events find it in activeRetrievers.
        /// </summary>
        public static void ScanServers(IEnumerable<Guid> providerIdList = null)
        {
            foreach (var provider in providers)
            {
                if (providerIdList != null)
                {
                    if (!providerIdList.Contains(provider.Key))
                    {
                        continue;
                    }
                }
                IIocContainer container = ServiceManager.GetContainer(provider.Key);

                if (container.IsRegistered<INetworkServersRetriever>())
                {
                    // If there isn't retriever with this provider in list, create and start new.
                    if (activeRetrievers.FirstOrDefault(p => p.ProviderId == provider.Key) == null)
                    {
                        INetworkServersRetriever retriever = container.Resolve<INetworkServersRetriever>();
                        retriever.ProviderId = provider.Key;

                        retriever.Completed += ScanCompleted;
                        retriever.Done += ScanDone;
                        // Forwards each change with the retriever as sender, and with no
                        // subscriber the change is dropped.
                        retriever.ServersCollectionChanged += (sender, e) => ServersCollectionChanged?.Invoke(sender, e);

                        activeRetrievers.Add(retriever);
                        retriever.Start(false);
                    }
                }
            }
        }

        /// <summary>
        /// With no list, reports whether any scan is running; otherwise, whether any listed
        /// provider has a running retriever.
        /// </summary>
        public static bool IsScanningServers(IEnumerable<Guid> providerIdList = null)
        {
            if (providerIdList == null)
            {
                return activeRetrievers.Count > 0;
            }
            foreach (var providerId in providerIdList)
            {
                if (activeRetrievers.FirstOrDefault(p => p.ProviderId == providerId) != null)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Replaces the provider's whole subtree: the old key is deleted and rebuilt, so hosts
        /// missing from servers disappear. Instances are stored as value names with empty data,
        /// which is all that GetServers reads back.
        /// </summary>
        static private void SaveSourceList(Guid providerId, IDictionary<string, IList<string>> servers)
        {
            RegistryKey baseKey = Registry.CurrentUser.CreateSubKey(GetServersRegistryPath());
            if (baseKey == null)
            {
                return;
            }
            try
            {
                if (baseKey.GetSubKeyNames().Contains(providers[providerId]))
                {
                    baseKey.DeleteSubKeyTree(providers[providerId]);
                }
                using (var key = baseKey.CreateSubKey(providers[providerId]))
                {
                    foreach (string hostname in servers.Keys)
                    {
                        using (var subkey = key.CreateSubKey(hostname))
                        {
                            foreach (string instance in servers[hostname])
                            {
                                subkey.SetValue(instance, "", RegistryValueKind.String);
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Tracer.WriteException(ex);
            }
            finally
            {
                baseKey.Close();
            }
        }

        private static void ScanDone(object sender, AsyncOperationEventArgs e)
        {
            // Removes the finished retriever from activeRetrievers.
            INetworkServersRetriever retriever = (INetworkServersRetriever)sender;
            // Matches by ProviderId rather than by reference, so every entry for that provider is
            // removed.
            activeRetrievers.RemoveAll(p => p.ProviderId == retriever.ProviderId);
            ServersCollectionLoaded?.Invoke(sender, EventArgs.Empty);
        }

        /// <summary>A scan's changes of a server group, and its end (000_Core ServerListService hands them to the editors).</summary>
        internal static event ServersListChanged ServersCollectionChanged;

        internal static event EventHandler ServersCollectionLoaded;

        /// <summary>
        /// Saves the retriever's Servers under its provider id through SaveSourceList.
        /// </summary>
        private static void ScanCompleted(object sender, AsyncOperationEventArgs e)
        {
            INetworkServersRetriever retriever = (INetworkServersRetriever)sender;
            SaveSourceList(retriever.ProviderId, retriever.Servers);
        }
    }
}
