/*
 * Builds a map of language services from the registry at construction, keyed by service GUID, and
 * hands out service objects on demand. Each subkey of Languages\Services under the shell's
 * registry root supplies a name, a service id and a module id; entries that fail to read are
 * traced and skipped. GetLanguageService loads the owning module through ServiceManager.Modules
 * the first time and caches the service, and Unload disposes cached services and empties the map.
 */
using System;
using System.Collections.Generic;
using Microsoft.Win32;

namespace Devart.Shell.LanguageService
{
	internal class LanguagesSupplierService:ILanguagesSupplierService
	{
		#region Member variables

		private SortedList<Guid, LangServiceHolder> languages = new SortedList<Guid, LangServiceHolder>();

		#endregion Member variables

		#region Construction/destruction

		/// <summary>
		/// Initializes a new instance of the <c>LanguagesSupplierService</c> class.
		/// </summary>
		public LanguagesSupplierService()
		{
			DetectLanguageServices();
		}

		#endregion Construction/destruction

		/// <summary>
		/// Enumerates language services from registry 
		/// </summary>
		private void DetectLanguageServices()
		{
			RegistryKey langServicesKey = null;
			try
			{
				// Opened read-only under HKLM; if the open fails or the key is absent, the service
				// just has no languages.
				langServicesKey = Registry.LocalMachine.OpenSubKey(ServiceManager.Shell.RegistryRoot + "Languages\\Services", false);
			}
			catch (Exception ex)
			{
				ServiceManager.TraceException(this, ex);
			}
			if (langServicesKey == null)
				return;

			string[] langSubKeys = null;
			try
			{
				langSubKeys = langServicesKey.GetSubKeyNames();
			}
			catch (Exception ex)
			{
				ServiceManager.TraceException(this, ex);
			}

			try
			{
				if (langSubKeys != null)
				{
					foreach (string name in langSubKeys)
					{
						RegistryKey currentLang = null;
						try
						{
							currentLang = langServicesKey.OpenSubKey(name, false);
						}
						catch (Exception ex)
						{
							ServiceManager.TraceException(this, ex);
						}

						if (currentLang != null)
						{
							try
							{
								LangServiceHolder currentHolder = new LangServiceHolder();
								currentHolder.Name = name;
								// The key's default value holds the service GUID and the Module
								// value the module GUID; a missing or malformed value, or an id
								// already added, throws inside this try and only this subkey is
								// skipped.
								currentHolder.ID = new Guid(currentLang.GetValue(null, "") as string);
								currentHolder.ModuleId = new Guid(currentLang.GetValue("Module", "") as string);
								languages.Add(currentHolder.ID, currentHolder);
							}
							catch (Exception ex)
							{
								ServiceManager.TraceException(this, ex);
							}
							finally
							{
								// Each subkey is closed whether or not its entry was added; the
								// outer finally does the same for the parent key.
								currentLang.Close();
							}
						}
					}
				}
			}
			finally
			{
				langServicesKey.Close();
			}
		}
		#region ILanguageServicesSupplierService Members

		/// <summary>
		/// Identifiers of registered language services.
		/// </summary>
		public IList<Guid> LanguageServices
		{
			// SortedList keys come back in ascending GUID order as a read-only list.
			get { return languages.Keys; }
		}

		/// <summary>
		/// Returns name of specified language service.
		/// </summary>
		/// <param name="languageServiceId">Unique language service identifier.</param>
		/// <returns>Returns name of language service</returns>
		public string GetLanguageServiceName(Guid languageServiceId)
		{
			LangServiceHolder result;
			if (!languages.TryGetValue(languageServiceId, out result))
				throw new ArgumentException("Invalid language service ID");
			return result.Name;
		}

		/// <summary>
		/// Returns language service.
		/// </summary>
		/// <param name="languageServiceId">Unique language service identifier.</param>
		/// <returns>Returns an object that implements the <see cref="Devart.Shell.LanguageService.ILanguageService"/> interface.</returns>
		public ILanguageService GetLanguageService(Guid languageServiceId)
		{
			LangServiceHolder result;
			if (!languages.TryGetValue(languageServiceId, out result))
				throw new ArgumentException("Invalid language service ID");
			// A null Service triggers loading the module; if the module is unavailable or
			// GetService throws NotImplementedException, null is returned and the next call tries
			// again.
			if (result.Service == null)
			{
				IModule module = ServiceManager.Modules.LoadModule(result.ModuleId);
				if (module != null)
				{
					try
					{
						result.Service = (ILanguageService)module.GetService(languageServiceId);
						languages[languageServiceId] = result;
					}
					catch (NotImplementedException e)
					{
						ServiceManager.TraceException(module, e);
					}
				}
			}
			return result.Service;
		}

		#endregion

		#region IService Members

		/// <summary>
		/// Disposing service
		/// </summary>
		public void Unload()
		{
			foreach (LangServiceHolder langServiceInfo in languages.Values)
			{
				if (langServiceInfo.Service!=null)
					langServiceInfo.Service.Dispose();
			}
			languages.Clear();
		}

		#endregion
	}
}
