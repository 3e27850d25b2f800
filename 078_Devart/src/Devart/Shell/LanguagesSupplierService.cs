/*
 * Builds a table of language services from the shell's registry root under Languages\Services when
 * constructed, and loads the service objects only when they are asked for. Each subkey name
 * becomes the service name, its default value the GUID key, and its Module value the module that
 * supplies it. GetLanguageService loads that module on the first request and writes the service
 * back into the table. Unload disposes the loaded services and empties the table, after which both
 * lookups throw ArgumentException.
 */
using System;
using System.Collections.Generic;
using Devart.Shell;
using Devart.Shell.Studio;
using Microsoft.Win32;
using Microsoft.VisualStudio.TextManager.Interop;
using Microsoft.VisualStudio.Shell.Interop;

namespace Devart.Shell
{
    /// <summary>
    /// Value type: changing a copy read from the list has no effect until it is stored back.
    /// </summary>
    internal struct LangServiceHolder
    {
    	public Guid ID;
    	public string Name;
        public Guid ModuleId;
        public ILanguageService Service;
    }
    
	internal class LanguagesSupplierService : ILanguagesSupplierService
	{
		/// <summary>
		/// Keyed and sorted by GUID; a duplicate GUID makes Add throw, so the later subkey is
		/// traced and skipped.
		/// </summary>
		SortedList<Guid, LangServiceHolder> languages = new SortedList<Guid, LangServiceHolder>();

		public LanguagesSupplierService()
		{
			DetectLanguageServices();
		}
        
		private void DetectLanguageServices() 
		{
			RegistryKey services = null;
			try
			{
				services = Registry.LocalMachine.OpenSubKey(ServiceManager.Shell.GetRegistryRoot(RegistryHive.LocalMachine) + "Languages\\Services", false);
			}
			catch (Exception exc)
			{ 
			    ServiceManager.TraceException(this, exc);
			}
			// If the key is missing or cannot be opened, the table stays empty.
			if (services == null) return;
			string[] languages_keys = null;
			try
			{
				languages_keys = services.GetSubKeyNames();
			}
			catch (Exception exc)
			{ 
                ServiceManager.TraceException(this, exc);
            }
			
			try
			{
    			if (languages_keys != null)
    				foreach (string s in languages_keys)
    				{
    					RegistryKey lang = null;
    					try
    					{
    						lang = services.OpenSubKey(s, false);
    					}
    					catch (Exception exc)
    					{ 
                            ServiceManager.TraceException(this, exc);
                        }
    					
    					if (lang == null) continue;
    					
    					try 
    					{
    						LangServiceHolder holder = new LangServiceHolder();
    						holder.Name = s;
    						// A missing default value yields an empty string and a non-string
    						// value yields null, and either makes the Guid constructor throw, so
    						// that subkey is traced and skipped.
    						holder.ID = new Guid(lang.GetValue(null, "") as string);
    						holder.ModuleId = new Guid(lang.GetValue("Module", "") as string);
    						languages.Add(holder.ID, holder);
    					}
    					catch (Exception exc)
    					{ 
                            ServiceManager.TraceException(this, exc);
    					}
    					finally
    					{
    					    // Runs even when parsing fails; lang is never null here because null
    					    // keys are skipped by the continue above.
    					    lang.Close();
    					}
    				}
			} 
			finally
			{
			    services.Close();
			}
		
		}
	    #region ILanguagesSupplierService Members

        public IList<Guid> LanguageServices
        {
        	get
        	{
        		// Returns the sorted list's live, read-only key view, in GUID order.
        		return languages.Keys;
        	}
        }
        
        public string GetLanguageServiceName(Guid languageServiceId)
        {
            LangServiceHolder holder;
            if (!languages.TryGetValue(languageServiceId, out holder))
                throw new ArgumentException("Invalid language service ID");
            return holder.Name;
        }
        
        public ILanguageService GetLanguageService(Guid languageServiceId)
        {
            LangServiceHolder holder;
            if (!languages.TryGetValue(languageServiceId, out holder))
                throw new ArgumentException("Invalid language service ID");
            // The module is loaded only until a service has been cached.
            if (holder.Service == null)
            {
                IModule module = ServiceManager.Modules.LoadModule(holder.ModuleId);
                if (module != null)
                {
                    try
                    {
                        holder.Service = (ILanguageService)module.GetService(languageServiceId); 
                        // Because holder is a struct, the service must be written back, or every
                        // call would load the module again.
                        languages[languageServiceId] = holder;
                    }
                    catch (System.NotImplementedException exc)
                    {
                        // A module that does not provide the service leaves Service null, so the
                        // caller gets null and the next call tries again.
                        ServiceManager.TraceException(module, exc);
                    }
                }
            }
            return holder.Service;
            
        }
        
        public void Unload() 
        {
            foreach (LangServiceHolder loaded in languages.Values)
            {
                // Services that were never loaded are null and are skipped.
                IDisposable disposable = loaded.Service as IDisposable;
                if (disposable != null)
                    disposable.Dispose();
            }
            languages.Clear();
        }


        #endregion
    }
}
