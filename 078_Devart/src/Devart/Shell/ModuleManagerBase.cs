using System;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using System.IO;
using System.Diagnostics;
using Devart.Shell.Utils;

namespace Devart.Shell
{
	/// <summary>
	/// Descibes a Module Manager.
	/// </summary>
	internal abstract class ModuleManagerBase : IModuleManager
	{
		#region Construction

		/// <summary>
		/// Initializes a new instance of the <c>ModuleManagerBase</c> class.
		/// </summary>
		public ModuleManagerBase()
		{
			// The resolver is hooked before DetectModules so assemblies touched during detection
			// can already be found in the shared directories.
			AppDomain.CurrentDomain.AssemblyResolve += new ResolveEventHandler(CurrentDomain_AssemblyResolve);

			DetectModules();

			foreach (ModuleEntry entry in modules.Values)
			{
				// Seeds the shared directory list from every detected module, so later resolves
				// can probe their folders before any module is loaded.
				CheckModuleForSharedDirectory(entry);
			}
		}

		/// <summary>
		/// Detects the installed modules.
		/// </summary>
		abstract protected void DetectModules();

		#endregion

		#region Member variables

		/// <summary>
		/// Holds registered modules.
		/// </summary>
		protected Dictionary<Guid, ModuleEntry> modules = new Dictionary<Guid, ModuleEntry>();
		/// <summary>
		/// Holds identifiers of loading modules.
		/// </summary>
		protected List<Guid> loadingModules = new List<Guid>();
		/// <summary>
		/// Holds identifiers of loaded modules.
		/// </summary>
		private List<Guid> moduleLoadSequence = new List<Guid>();
		/// <summary>
		/// Holds paths to directrories which may contain modules
		/// </summary>
		protected List<string> sharedDirectories = new List<string>();

		#endregion

		#region Module Detection

		/// <summary>
		/// Loads the marked at startup modules.
		/// </summary>
		public void LoadStartupModules()
		{
			foreach (ModuleEntry moduleEntry in modules.Values)
			{
				if ((moduleEntry.LoadBehavior & (int)LoadBehavior.AtStartup) != 0)
					LoadModule(moduleEntry.Id);
			}
		}
		#endregion

		#region Unloading
		/// <summary>
		/// Unloads all loaded modules in current appdomain.
		/// </summary>
		internal void UnloadAllModules()
		{
			// Unloads in reverse load order, so a module is detached before the modules it was
			// loaded after.
			for (int i = moduleLoadSequence.Count - 1; i >= 0; i--)
				UnloadModule(moduleLoadSequence[i]);
			moduleLoadSequence.Clear();
		}

		#endregion Unloading

		#region Instance creation

		/// <summary>
		/// Reports module loading failed.
		/// </summary>
		/// <param name="entry">Information about module.</param>
		/// <param name="notExists">Report that module not exists.</param>
		protected virtual void ReportModuleLoadingError(ModuleEntry entry, bool notExists)
		{
		}

		/// <summary>
		/// Reports module loading failed.
		/// </summary>
		/// <param name="entry">Information about module.</param>
		protected void ReportModuleLoadingError(ModuleEntry entry)
		{
			ReportModuleLoadingError(entry, false);
		}

		/// <summary>
		/// Create instance of module and assign it to <c>entry.Module</c>.
		/// </summary>
		/// <param name="entry">Information about module.</param>
		protected void LoadModuleInstance(ModuleEntry entry)
		{
			if (entry.Module != null || entry.SkipLoading)
				return;
			try
			{
				// Load the assemble.
				LoadModuleAssembly(entry);
				if (entry.AssemblyLoadingFailed)
					return;

				// A null type from GetType falls through CreateModule as null and is reported as
				// an unknown module below.
				entry.Module = CreateModule(entry.Assembly.GetType(entry.ClassName));

				if (entry.Module == null)
					throw new MessageException(string.Format(CultureInfo.CurrentCulture,
						"Unknown module \"{0}\". Class: \"{1}\" Assembly: \"{2}\"", entry.Name, entry.ClassName, entry.Assembly));

				entry.ModuleLoadingFailed = false;
				entry.LoadingFailedException = null;
				// Only successfully created instances enter the load sequence, which drives the
				// reverse-order unload.
				moduleLoadSequence.Add(entry.Id);
			}
			catch (Exception ex)
			{
				// Failures are recorded on the entry rather than thrown; LoadModule checks these
				// flags and reports them.
				entry.ModuleLoadingFailed = true;
				entry.LoadingFailedException = ex;
			}
		}

		private void CheckModuleForSharedDirectory(ModuleEntry entry)
		{
			string moduleLocation = null;
			if (entry.Module != null && entry.Assembly == null)
				entry.Assembly = entry.Module.GetType().Assembly;

			if (entry.Assembly != null && !entry.Assembly.GlobalAssemblyCache)
				moduleLocation = entry.Assembly.Location;
			else if (!string.IsNullOrEmpty(entry.CodeBase))
				moduleLocation = entry.CodeBase;

			if (moduleLocation == null)
				return;
			// Lower-cased so the same folder reached with different casing is stored once.
			moduleLocation = Path.GetDirectoryName(moduleLocation).ToLower();
			if (!sharedDirectories.Contains(moduleLocation))
				sharedDirectories.Add(moduleLocation);
		}

		internal void LoadModuleAssembly(ModuleEntry entry)
		{
			if (entry.Assembly == null)
			{
				// Serializes the lookup and load so two callers cannot load the same module
				// assembly twice.
				lock (this)
				{
					try
					{
						AssemblyName an = new AssemblyName(entry.AssemblyName);

						foreach (Assembly assembly in AppDomain.CurrentDomain.GetAssemblies())
						{
							AssemblyName currentAssemblyName = assembly.GetName();
							// Matches either a bare simple name or the full display name, so
							// AssemblyName may hold either form.
							if (currentAssemblyName.Name == entry.AssemblyName || currentAssemblyName.FullName == an.FullName)
							{
								entry.Assembly = assembly;
								break;
							}
						}

						if (entry.Assembly == null)
						{
							// In the integrated shell a path that exists on disk is loaded
							// directly; otherwise the name plus CodeBase goes through
							// Assembly.Load.
							if (ServiceManager.Shell.IdeType == IdeType.VSIntegratedShell
									&& File.Exists(entry.AssemblyName))
								entry.Assembly = Assembly.LoadFrom(entry.AssemblyName);
							else
							{
								an.CodeBase = entry.CodeBase;
								entry.Assembly = Assembly.Load(an);
							}
						}

						if (entry.Assembly == null)
							throw new Exception(string.Format(CultureInfo.CurrentCulture, "Assembly '{0}' could not be loaded.", entry.AssemblyName));
						entry.AssemblyLoadingFailed = false;
						entry.LoadingFailedException = null;

						// Adds this assembly's folder so its dependencies can be resolved from it.
						CheckModuleForSharedDirectory(entry);
					}
					catch (Exception ex)
					{
						entry.AssemblyLoadingFailed = true;
						entry.LoadingFailedException = ex;
					}
				}
			}
		}

		private IModule CreateModule(Type type)
		{
			if (type == null)
				return null;
			// A public parameterless constructor is preferred; otherwise a public static property
			// returning the type itself serves as a singleton accessor.
			ConstructorInfo ci = type.GetConstructor(Type.EmptyTypes);
			if (ci != null)
				return (IModule)ci.Invoke(Type.EmptyTypes);

			foreach (PropertyInfo pi in type.GetProperties())
			{
				MethodInfo mi = pi.GetGetMethod();
				if (mi != null && mi.IsPublic && mi.IsStatic && mi.ReturnType.Equals(type))
					return (IModule)mi.Invoke(null, Type.EmptyTypes);
			}

			return null;
		}

		private Assembly CurrentDomain_AssemblyResolve(object sender, ResolveEventArgs args)
		{
			Assembly result = null;
			if (sharedDirectories.Count == 0)
				return null;

			// Only plain assembly names are probed; a name that already carries a directory part
			// is left to the default loader.
			if (string.IsNullOrEmpty(Path.GetDirectoryName(args.Name)))
			{
				AssemblyName aname = new AssemblyName(args.Name);

				string path = null;
				foreach (string dir in sharedDirectories)
				{
					// Probes each shared directory in registration order for "<simple name>.dll";
					// the first that loads wins.
					path = Path.Combine(dir, aname.Name + ".dll");
					if (File.Exists(path) && CanLoadAssemblyFrom(path, aname.Version))
					{
						try
						{
							result = Assembly.LoadFrom(path);
						}
						catch (Exception e)
						{
							// A load failure is traced and the next directory is tried instead of
							// failing the resolve.
							Tracer.WriteException(e);
						}
					}
					if (result != null)
						break;
				}
			}
			return result;
		}

		/// <summary>
		/// Check if the file exists and corresponds to the version
		/// </summary>
		/// <param name="path">Fully qualified file path.</param>
		/// <param name="version">Required version. If equals null - any version is OK.</param>
		/// <returns>True if assembly file exists and could be loaded. Otherwise - false.</returns>
		private static bool CanLoadAssemblyFrom(string path, Version version)
		{
			if (File.Exists(path))
			{
				if (version == null)
					return true;

				// ProductVersion must parse as a Version or this throws; with none requested any
				// file is accepted.
				Version fileVersion = new Version(FileVersionInfo.GetVersionInfo(path).ProductVersion);
				return fileVersion.Major == version.Major
					&& fileVersion.MajorRevision == version.MajorRevision
					&& fileVersion.Revision == version.Revision;
			}
			return false;
		}

		#endregion

		#region IModuleManager Members

		/// <summary>
		/// Returns identifiers of registered modules.
		/// </summary>
		public Guid[] GetModuleList()
		{
			System.Collections.Generic.ICollection<Guid> keys = modules.Keys;
			Guid[] result = new Guid[keys.Count];
			int i = 0;
			foreach (Guid moduleId in keys)
				result[i++] = moduleId;
			return result;
		}

		/// <summary>
		/// Returns an <see cref="IModuleInfo"/> object for specified module.
		/// </summary>
		/// <param name="moduleId">Unique module identifier.</param>
		public IModuleInfo GetModuleInfo(Guid moduleId)
		{
			ModuleEntry module;
			if (!modules.TryGetValue(moduleId, out module))
				throw new ArgumentException("The module " + moduleId.ToString("D") + " is not registered.");
			return module;
		}

		/// <summary>
		/// Returns whether specified module is loaded or not.
		/// </summary>
		/// <param name="moduleId">Unique module identifier.</param>
		public bool IsModuleLoaded(Guid moduleId)
		{
			ModuleEntry module;
			return modules.TryGetValue(moduleId, out module) && (module.Module != null);
		}

		/// <summary>
		/// Returns whether specified module is registered or not.
		/// </summary>
		/// <param name="moduleId">Unique module identifier.</param>
		public bool IsModuleRegistered(Guid moduleId)
		{
			return modules.ContainsKey(moduleId);
		}

		/// <summary>
		/// Loads specified module.
		/// </summary>
		/// <param name="moduleId">Unique module identifier.</param>
		/// <returns>Returns a reference to the new module instance.</returns>
		public virtual IModule LoadModule(Guid moduleId)
		{
			lock (modules)
			{
				ModuleEntry entry;

				if (!modules.TryGetValue(moduleId, out entry))
				{
					ReportModuleLoadingError(new ModuleEntry(moduleId), true);
					return null;
				}

				if (entry.Module == null && !entry.SkipLoading)
				{
					// Guards against a module whose Attach, directly or indirectly, loads itself
					// again.
					if (loadingModules.Contains(moduleId))
						throw new InvalidOperationException(string.Format(CultureInfo.CurrentCulture,
							"You cannot recursively loading the same module {0}.", moduleId.ToString("B")));

					loadingModules.Add(moduleId);
					try
					{
						LoadModuleInstance(entry);
						if (entry.AssemblyLoadingFailed || entry.ModuleLoadingFailed)
							ReportModuleLoadingError(entry);
						else
						{
							entry.Module.Attach();
							entry.Attached = true;
						}
					}
					catch
					{
						// A throwing Attach leaves no half-attached instance on the entry.
						entry.Module = null;
						throw;
					}
					finally
					{
						// Removing the last element is valid because nested loads push and pop in
						// strict stack order.
						loadingModules.RemoveAt(loadingModules.Count - 1);
					}
				}
				return entry.Module;
			}
		}

		/// <summary>
		/// Unloads the specified module.
		/// </summary>
		/// <param name="moduleId">The module Identifier.</param>
		public void UnloadModule(Guid moduleId)
		{
			lock (modules)
			{
				// The indexer throws KeyNotFoundException for an unregistered id.
				ModuleEntry entry = modules[moduleId];
				if (entry != null && entry.Module != null)
				{
					try
					{
						if (entry.Attached)
						{
							entry.Module.Detach();
							entry.Attached = false;
						}
					}
					catch (Exception e)
					{
						Tracer.WriteException(e);
					}
					// The instance is dropped even if Detach failed, so the module can be loaded
					// afresh.
					entry.Module = null;
					moduleLoadSequence.Remove(moduleId);
				}
			}
		}

		/// <summary>
		/// Sets a module instance to a specified module.
		/// </summary>
		/// <param name="moduleId">The unique module identifier.</param>
		/// <param name="module">The module instance.</param>
		public void SetModuleInstance(Guid moduleId, IModule module)
		{
			lock (modules)
			{
				// An unregistered id throws KeyNotFoundException here, before the null check.
				ModuleEntry entry = modules[moduleId];
				if (entry == null)
					throw new ArgumentException("Module must be registered.");
				if (entry.Module != null)
					throw new InvalidOperationException("Module instance is already created and cannot be replaced.");
				if (module == null)
					throw new ArgumentException("Parameter 'module' must be a reference to an instance of an object.");

				entry.Module = module;
				entry.AssemblyLoadingFailed = false;
				entry.ModuleLoadingFailed = false;
				entry.LoadingFailedException = null;
				// An externally supplied instance joins the load sequence so UnloadAllModules also
				// unloads it.
				moduleLoadSequence.Add(moduleId);
				CheckModuleForSharedDirectory(entry);
			}
		}
		#endregion

		#region IService Members

		/// <summary>
		/// Prepares for exit.
		/// </summary>
		public void Unload()
		{
			// Must run at exit so the domain no longer calls into this manager to resolve
			// assemblies.
			AppDomain.CurrentDomain.AssemblyResolve -= new ResolveEventHandler(CurrentDomain_AssemblyResolve);
		}

		#endregion
	}
}
