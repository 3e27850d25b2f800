/*
 * Builds a catalog of language services from the registry and hands out their implementations on
 * demand. The constructor scans the shell's LocalMachine "Languages\Services" key once. Each
 * subkey name becomes the language name, its default value the service ID and its "Module" value
 * the owning module ID, all kept sorted by ID. GetLanguageService loads the owning module the
 * first time a service is asked for and caches the object in its holder. Unload disposes the
 * cached objects and empties the catalog.
 */
using System;
using System.Collections.Generic;
using Microsoft.Win32;
using Devart.Shell.Common;

namespace Devart.Shell.LanguageService
{
  /// <summary>
  /// One catalog entry; Service stays null until GetLanguageService first loads it.
  /// </summary>
  class LangServiceHolder
  {
    public Guid ID;
    public string Name;
    public Guid ModuleId;
    public ILanguageService Service;
  }

  class LanguagesSupplierService : ILanguagesSupplierService, IService
  {
    /// <summary>
    /// Keyed by service ID, so LanguageServices lists IDs in Guid order and a second subkey with
    /// the same ID is rejected by Add.
    /// </summary>
    SortedList<Guid, LangServiceHolder> languages = new SortedList<Guid, LangServiceHolder>();

    public LanguagesSupplierService()
    {
      DetectLanguageServices();
    }

    private void DetectLanguageServices()
    {
      RegistryKey key = null;

      try
      {
        key = Registry.LocalMachine.OpenSubKey(ServiceManager.Shell.GetRegistryRoot(RegistryHive.LocalMachine) + "Languages\\Services", false);
      }
      catch (Exception ex)
      {
        ServiceManager.TraceException(this, ex);
      }

      // A missing or unreadable root key leaves the catalog empty.
      if (key == null)
        return;

      string[] subKeys = null;

      try
      {
        subKeys = key.GetSubKeyNames();
      }
      catch (Exception ex)
      {
        ServiceManager.TraceException(this, ex);
      }

      // The outer finally closes the root key even when listing subkeys failed and subKeys stayed
      // null.
      try
      {
        if (subKeys != null)
        {
          foreach (string itemName in subKeys)
          {
            RegistryKey itemKey = null;

            try
            {
              itemKey = key.OpenSubKey(itemName, false);
            }
            catch (Exception ex)
            {
              ServiceManager.TraceException(this, ex);
            }

            if (itemKey != null)
            {
              // A bad entry is traced and skipped. An absent value gives an empty string and a
              // non-string value gives null, and the Guid constructor rejects both. A duplicate ID
              // makes Add throw.
              try
              {
                LangServiceHolder holder = new LangServiceHolder();
                holder.Name = itemName;
                holder.ID = new Guid(itemKey.GetValue(null, string.Empty) as string);
                holder.ModuleId = new Guid(itemKey.GetValue("Module", string.Empty) as string);
                languages.Add(holder.ID, holder);
              }
              catch (Exception ex)
              {
                ServiceManager.TraceException(this, ex);
              }
              finally
              {
                itemKey.Close();
              }
            }
          }
        }
      }
      finally
      {
        key.Close();
      }
    }

    public System.Collections.Generic.IList<Guid> LanguageServices
    {
      get { return languages.Keys; }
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

      // The module is loaded only until a lookup succeeds. When the module is not loaded or throws
      // NotImplementedException, Service stays null, null is returned and the next call tries
      // again.
      if (holder.Service == null)
      {
        IModule module = ServiceManager.Modules.LoadModule(holder.ModuleId);
        if (module != null)
        {
          try
          {
            holder.Service = (ILanguageService)module.GetService(languageServiceId);
          }
          catch (NotImplementedException ex)
          {
            ServiceManager.TraceException(module, ex);
          }
        }
      }

      return holder.Service;
    }

    #region IService Members

    public void Unload()
    {
      // Every cached service must implement IDisposable, or the cast throws.
      foreach (LangServiceHolder holder in languages.Values)
      {
        if (holder.Service != null)
          ((IDisposable)holder.Service).Dispose();
      }

      languages.Clear();
    }

    #endregion
  }
}
