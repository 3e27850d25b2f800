/*
 * Keeps a project's configurations and platform names in two in-memory lists and serves them
 * through IVsCfgProvider2. Registered IVsCfgProviderEvents sinks are notified after each add,
 * delete or rename. Names are compared case-insensitively by lower-casing both sides.
 * Configuration objects come from the CreateConfig hook, which subclasses can replace along with
 * the CanModify flags. The enumeration methods follow a count-then-fill protocol: a call with celt
 * 0 reports how many entries exist, and a second call with a matching array receives them.
 */
using System;
using System.Collections;
using Microsoft.VisualStudio;
using Microsoft.VisualStudio.Shell.Interop;
using Microsoft.VisualStudio.OLE.Interop;

namespace Devart.Shell.Vs
{
	public class VsProjCfgProvider : IVsCfgProvider2
	{
		// class fields /////////////////////////////////////////////////////////
		private VsProject		project;
		/// <summary>
		/// Sinks are keyed by the uint cookie returned from AdviseCfgProviderEvents.
		/// </summary>
		private Hashtable		events			= new Hashtable();
		private uint			eventCookie		= 1;
		protected ArrayList		platforms		= new ArrayList();
		protected ArrayList		configs			= new ArrayList();
		
		// ctor-s ///////////////////////////////////////////////////////////////

		public VsProjCfgProvider(VsProject project)
		{
			this.project = project;
		}

		// properties ///////////////////////////////////////////////////////////
		public virtual VsProject Project
		{
			get { return project; }
		}

		/// <summary>
		/// Return configuration by name.
		/// </summary>
		/// <param name="name"></param>
		/// <returns></returns>
		public VsProjConfig GetConfig(string name)
		{
			// Returns the first configuration whose name matches ignoring case, or null for a null
			// or unknown name.
			if(name == null) return null;

			name = name.ToLower();
			foreach(VsProjConfig c in configs)
				if(c.Name.ToLower() == name)
					return c;

			return null;
		}

		public bool IsPlatformExists(string name)
		{
			if(name == null) return false;
			
			name = name.ToLower();
			foreach(object p in platforms)
				if(((string)p).ToLower() == name)
					return true;

			return false;
		}
		
		public ArrayList Configs
		{
			get { return configs; }
		}

		public ArrayList Platforms
		{
			get { return platforms; }
		}

		/// <summary>
		/// Both flags default to false and are reported through GetCfgProviderProperty; subclasses
		/// override them to allow editing.
		/// </summary>
		protected virtual bool CanModifyConfigs 
		{
			get { return false; }
		}

		protected virtual bool CanModifyPlatforms
		{
			get { return false; }
		}

		protected virtual VsProjConfig CreateConfig(string name, string copyFromName)
		{
			// The default builds a configuration that carries only the new name.
			return new VsProjConfig(this, name);
		}


		protected virtual void RemoveConfig(VsProjConfig config, int index)
		{
			// index must be the position of config in configs; the entry is removed before the
			// sinks hear of the deletion.
			configs.RemoveAt(index);
			
			foreach(DictionaryEntry e in this.events)
				((IVsCfgProviderEvents)e.Value).OnCfgNameDeleted(config.Name);
		}

		// methods //////////////////////////////////////////////////////////////
		public int AddCfgsOfCfgName(string pszCfgName, string pszCloneCfgName, int fPrivate)
		{
			// A name that is already present, in any letter case, is refused with E_FAIL before
			// anything is created.
			if(this.GetConfig(pszCfgName) != null)
				return VSConstants.E_FAIL;
			
			VsProjConfig c = CreateConfig(pszCfgName, pszCloneCfgName);
			configs.Add(c);
		
			foreach(DictionaryEntry e in this.events)
				((IVsCfgProviderEvents)e.Value).OnCfgNameAdded(pszCfgName);
			
			return VSConstants.S_OK;
		}

		public int AddCfgsOfPlatformName(string pszPlatformName, string pszClonePlatformName)
		{
			if(this.IsPlatformExists(pszPlatformName))
				return VSConstants.E_FAIL;

			platforms.Add(pszPlatformName);

			foreach(DictionaryEntry e in this.events)
				((IVsCfgProviderEvents)e.Value).OnPlatformNameAdded(pszPlatformName);

			return VSConstants.S_OK;
		}

		public int DeleteCfgsOfCfgName(string pszCfgName)
		{
			pszCfgName = pszCfgName.ToLower();
			// Only the first case-insensitive match is removed; RemoveConfig updates the list and
			// notifies the sinks.
			for(int i = 0; i < configs.Count; i++)
			{
				VsProjConfig p = (VsProjConfig)configs[i];
				if(p.Name.ToLower() == pszCfgName)
				{
					RemoveConfig(p, i);
					return VSConstants.S_OK;
				}
			}
			return VSConstants.E_INVALIDARG;
		}

		public int DeleteCfgsOfPlatformName(string pszPlatformName)
		{
			pszPlatformName = pszPlatformName.ToLower();
			for(int i = 0; i < platforms.Count; i++)
			{
				if(((string)platforms[i]).ToLower() == pszPlatformName)
				{
					// The stored spelling is kept so that sinks receive the original name, not the
					// lower-cased search key.
					string name = (string)platforms[i];
					platforms.RemoveAt(i);
					
					foreach(DictionaryEntry e in this.events)
						((IVsCfgProviderEvents)e.Value).OnPlatformNameDeleted(name);

					return VSConstants.S_OK;
				}
			}
			return VSConstants.E_INVALIDARG;
		}

		public int GetCfgNames(uint celt, string[] rgbstr, uint[] pcActual)
		{
			// With celt 0, or an array whose length differs from celt, only the total count is
			// written. Otherwise up to celt names are copied: with three configurations, celt 2
			// fills two and reports 2, while celt 5 fills three and reports 3.
			if(celt != 0 && rgbstr.Length == celt)
			{
				int i = 0;
				for(; i < celt && i < configs.Count; i++)
					rgbstr[i] = ((VsProjConfig)configs[i]).Name;
					
				pcActual[0] = (uint)i;
			}
			else
				pcActual[0] = (uint)configs.Count;
			
			return VSConstants.S_OK;
		}

		public int	GetCfgOfName(string pszCfgName, string pszPlatformName, out IVsCfg ppCfg)
		{
			ppCfg = null;
			// A null platform skips the check. Configurations are not kept per platform, so every
			// existing platform returns the same object.
			if(pszPlatformName != null && !this.IsPlatformExists(pszPlatformName))
				return VSConstants.E_INVALIDARG;

			VsProjConfig cfg = GetConfig(pszCfgName);
			if(cfg == null)
				return VSConstants.E_INVALIDARG;

			ppCfg = cfg;
			return VSConstants.S_OK;
		}

		public int GetCfgs(uint celt, IVsCfg[] rgpcfg, uint[] pcActual, uint[] prgfFlags)
		{
			if(celt != 0 && celt == rgpcfg.Length)
			{
				int i = 0;
				for(; i < celt && i < configs.Count; i++)
				{
					rgpcfg[i] = configs[i] as IVsCfg;
					// Flags are cleared only when the flags array has the same length as celt.
					if(prgfFlags != null && prgfFlags.Length == celt)
						prgfFlags[i] = 0;
				}
					
				pcActual[0] = (uint)i;
			}
			else
				pcActual[0] = (uint)configs.Count;
			
			return VSConstants.S_OK;
		}

		public int	GetCfgProviderProperty(int propid, out object pvar)
		{
			pvar = null;
			// The first three listed ids read CanModifyConfigs, the next two read
			// CanModifyPlatforms, and the last is fixed at false; any other id gets E_NOTIMPL.
			switch(propid)
			{
			case -16002:
				pvar = this.CanModifyConfigs;
				break;
			case -16003:
				pvar = this.CanModifyConfigs;
				break;
			case -16004:
				pvar = this.CanModifyConfigs;
				break;
			case -16005:
				pvar = this.CanModifyPlatforms;
				break;
			case -16006:
				pvar = this.CanModifyPlatforms;
				break;
			case -16007:
				pvar = false;
				break;
			default:
				return VSConstants.E_NOTIMPL;
			}
			
			return VSConstants.S_OK;
		}

		public int	GetPlatformNames(uint celt, string[] rgbstr, uint[] pcActual)
		{
			// With no platforms registered, enumeration reports E_NOTIMPL instead of a zero count.
			if(platforms.Count == 0)
				return VSConstants.E_NOTIMPL;

			if(celt != 0 && rgbstr.Length == celt)
			{
				int i = 0;
				for(; i < celt && i < platforms.Count; i++)
					rgbstr[i] = (string)platforms[i];
					
				pcActual[0] = (uint)i;
			}
			else
				pcActual[0] = (uint)platforms.Count;
			
			return VSConstants.S_OK;
		}

		public int GetSupportedPlatformNames(uint celt, string[] rgbstr, uint[] pcActual)
		{
			if(platforms.Count == 0)
				return VSConstants.E_NOTIMPL;

			// The supported platforms are the same list as the current ones.
			pcActual[0] = 0;
			return this.GetPlatformNames(celt, rgbstr, pcActual);
		}

		public int RenameCfgsOfCfgName(string pszOldName, string pszNewName)
		{
			VsProjConfig c = this.GetConfig(pszOldName);
			if(c == null)
				return VSConstants.E_INVALIDARG;

			// Renaming onto an existing name is refused. The Name setter changes the object in
			// place, so existing references to it stay valid.
			if(this.GetConfig(pszNewName) != null)
				return VSConstants.E_FAIL;

			c.Name = pszNewName;
			
			foreach(DictionaryEntry e in this.events)
				((IVsCfgProviderEvents)e.Value).OnCfgNameRenamed(pszOldName, pszNewName);

			return VSConstants.S_OK;
		}

		public int AdviseCfgProviderEvents(IVsCfgProviderEvents pCPE, out uint pdwCookie)
		{
			pdwCookie = 0;
			// The same sink cannot be registered twice. The cookie is the value before the
			// increment, so the first sink gets 1.
			if(events.ContainsValue(pCPE))
				return VSConstants.E_FAIL;

			events.Add(this.eventCookie, pCPE);
			pdwCookie = this.eventCookie++;
			return VSConstants.S_OK;
		}

		public int UnadviseCfgProviderEvents(uint dwCookie)
		{
			// An unknown cookie gives E_INVALIDARG.
			if(events[dwCookie] == null)
				return VSConstants.E_INVALIDARG;

			events.Remove(dwCookie);
			return VSConstants.S_OK;
		}
	}
}
