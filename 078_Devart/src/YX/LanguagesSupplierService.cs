/*
 * Builds a catalog of language services from the Languages\Services key under the shell's
 * LocalMachine registry root when it is constructed, then creates each service on first request.
 * Each readable subkey yields one LanguageServiceInfo entry. The entry is keyed by the GUID in the
 * subkey's default value, takes the subkey name as its name, and uses the Module value to name the
 * module to load. GetLanguageService loads that module through the service manager and caches the
 * returned service in the entry. Unload disposes the cached instances and empties the catalog,
 * after which every lookup throws ArgumentException.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

using Microsoft.VisualStudio.Shell;
using Microsoft.Win32;
using Devart.Shell.LanguageService;

namespace YX
{
	internal class LanguagesSupplierService : ILanguagesSupplierService, Devart.Shell.IService
	{
        [MethodImpl(MethodImplOptions.NoInlining)]
        public LanguagesSupplierService()
		{
            this.LoadLanguageServices();
		}

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void LoadLanguageServices()
		{
            RegistryKey basekey = null;

            try
            {
                // Opens the key read-only. An exception here is traced and leaves basekey null, so
                // the method returns without loading anything.
                basekey = Registry.LocalMachine.OpenSubKey(Devart.Shell.ServiceManager.Shell.GetRegistryRoot(RegistryHive.LocalMachine) + @"Languages\Services", false);
            }
            catch (Exception ex)
            {
                Devart.Shell.ServiceManager.TraceException(this, ex);
            }

			if (basekey == null)
				return;

			string[] subkeys = null;

            try
            {
                // If enumeration fails, subkeys stays null and the loop is skipped, but the outer
                // finally still closes basekey.
                subkeys = basekey.GetSubKeyNames();
            }
            catch (Exception ex)
            {
                Devart.Shell.ServiceManager.TraceException(this, ex);
            }

            try
			{
                if (subkeys != null)
                {
                    foreach (string subkey in subkeys)
                    {
                        RegistryKey regKey = null;

                        try
                        {
                            regKey = basekey.OpenSubKey(subkey, false);
                        }
                        catch (Exception ex)
                        {
                            Devart.Shell.ServiceManager.TraceException(this, ex);
                        }

                        if (regKey != null)
                        {
                            try
                            {
                                LanguageServiceInfo serviceInfo = new LanguageServiceInfo();
                                serviceInfo.id = subkey;
                                // A missing default or Module value yields an empty string, which
                                // the Guid constructor rejects; the exception is traced and that
                                // subkey is skipped. Two subkeys with the same service GUID make
                                // SortedList.Add throw, so only the first one read is kept.
                                serviceInfo.ServiceId = new Guid(regKey.GetValue(null, "") as string);
                                serviceInfo.ModuleId = new Guid(regKey.GetValue("Module", "") as string);

                                this.languageServices.Add(serviceInfo.ServiceId, serviceInfo);
                            }
                            catch (Exception ex)
                            {
                                Devart.Shell.ServiceManager.TraceException(this, ex);
                            }
                            finally
                            {
                                // Closes the subkey whether or not the entry was added.
                                regKey.Close();
                            }
                        }
                    }
                }
			}
			finally
			{
				basekey.Close();
			}
		}

		#region ILanguagesSupplierService Members

		public IList<Guid> LanguageServices
		{
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                // Returns the sorted list's keys, so the GUIDs come in Guid sort order rather than
                // registry order.
                return this.languageServices.Keys;
            }
		}

        [MethodImpl(MethodImplOptions.NoInlining)]
        public string GetLanguageServiceName(Guid serviceId)
		{
			LanguageServiceInfo info;

            if (!this.languageServices.TryGetValue(serviceId, out info))
				throw new ArgumentException("Invalid language service ID");

			return info.id;
		}

        [MethodImpl(MethodImplOptions.NoInlining)]
        public ILanguageService GetLanguageService(Guid serviceId)
		{
			LanguageServiceInfo info;

            if (!this.languageServices.TryGetValue(serviceId, out info))
				throw new ArgumentException("Invalid language service ID");

			// The service is created lazily and cached. A null result, from a module that did not
			// load or from GetService throwing NotImplementedException, is not cached, so the next
			// call tries again. Any other exception propagates to the caller.
			if (info.service == null)
			{
                Devart.Shell.IModule module = Devart.Shell.ServiceManager.Modules.LoadModule(info.ModuleId);

				if (module != null)
				{
					try
					{
						info.service = (ILanguageService)module.GetService(serviceId);
					}
					catch (NotImplementedException ex)
					{
                        Devart.Shell.ServiceManager.TraceException(module, ex);
					}
				}
			}

			return info.service;
		}

		#endregion

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Unload()
		{
            foreach (LanguageServiceInfo info in this.languageServices.Values)
			{
                // Only services already created by GetLanguageService are disposed. The list is
                // then cleared, so later lookups throw ArgumentException.
                if ((object)info.service != null)
					((IDisposable)info.service).Dispose();
			}

            this.languageServices.Clear();
		}

        private SortedList<Guid, LanguageServiceInfo> languageServices = new SortedList<Guid, LanguageServiceInfo>();
    }
}
