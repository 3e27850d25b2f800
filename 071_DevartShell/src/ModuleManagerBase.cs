/*
 * Keeps a registry of modules, keyed by Guid and filled by a subclass in DetectModules, and turns
 * entries into running IModule instances on demand. LoadModule finds or loads the entry's
 * assembly, builds the module through CreateModule, attaches it, then loads the modules recorded
 * as its dependencies. Each created or injected id is appended to moduleLoadSequence so
 * UnloadAllModules can detach in reverse order. Directories of module assemblies are collected
 * into sharedDirectories, which the AssemblyResolve handler probes when the runtime cannot find an
 * assembly.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Reflection;
using Devart.Shell.Common;

namespace Devart.Shell {
	internal abstract class ModuleManagerBase : IModuleManager, IService, ICacheable {
		/// <summary>
		/// The resolve handler stays registered until Unload removes it; after DetectModules fills
		/// modules, the directory of each entry is recorded for probing.
		/// </summary>
		public ModuleManagerBase() {
			AppDomain.CurrentDomain.AssemblyResolve += CurrentDomain_AssemblyResolve;
			DetectModules();
			foreach (ModuleEntry entry in modules.Values) {
				CheckModuleForSharedDirectory(entry);
			}
		}

		protected abstract void DetectModules();

		/// <summary>
		/// Loads each entry whose LoadBehavior has the LoadAtStartup flag, in dictionary order;
		/// their dependencies follow through LoadModule.
		/// </summary>
		public void LoadStartupModules() {
			foreach (ModuleEntry entry in modules.Values) {
				if ((entry.LoadBehavior & ModuleLoadBehavior.LoadAtStartup) != 0)
					LoadModule(entry.Id);
			}
		}

		internal void UnloadAllModules() {
			// Walks backward so the most recently loaded module is detached first; UnloadModule
			// removes the id from this list, which only shifts entries already visited.
			for (int i = moduleLoadSequence.Count - 1; i >= 0; i--) {
				UnloadModule(moduleLoadSequence[i]);
			}
			moduleLoadSequence.Clear();
		}

		protected virtual void ReportModuleLoadingError(ModuleEntry entry, bool notExists = false) { }

		/// <summary>
		/// Does nothing if an instance exists or SkipLoading is set. Any failure, including the
		/// MessageException raised when CreateModule yields null, is caught and stored in
		/// ModuleLoadingFailed and LoadingFailedException instead of propagating; an assembly
		/// failure returns early with only AssemblyLoadingFailed set.
		/// </summary>
		protected void LoadModuleInstance(ModuleEntry entry) {
			if (entry.Module != null || entry.SkipLoading) return;
			try {
				LoadModuleAssembly(entry);
				if (entry.AssemblyLoadingFailed)
					return;
				entry.Module = CreateModule(entry.Assembly.GetType(entry.ClassName));
				if (entry.Module == null)
					throw new MessageException(string.Format(CultureInfo.CurrentCulture,
						"Unknown module \"{0}\". Class: \"{1}\" Assembly: \"{2}\"",
						entry.Name, entry.ClassName, entry.Assembly));
				else {
					entry.ModuleLoadingFailed = false;
					entry.LoadingFailedException = null;
					moduleLoadSequence.Add(entry.Id);
				}
			}
			catch (Exception e) {
				entry.ModuleLoadingFailed = true;
				entry.LoadingFailedException = e;
				Tracer.WriteException(e);
			}
		}

		/// <summary>
		/// An assembly outside the GAC contributes its file location, otherwise a non-empty
		/// CodeBase is used. The directory is lowercased and added once, e.g. C:\Mods\A.dll gives
		/// c:\mods.
		/// </summary>
		void CheckModuleForSharedDirectory(ModuleEntry entry) {
			string directory = null;
			if (entry.Module != null && entry.Assembly == null) {
				entry.Assembly = entry.Module.GetType().Assembly;
			}
			if (entry.Assembly != null && !entry.Assembly.GlobalAssemblyCache)
				directory = entry.Assembly.Location;
			else if (!string.IsNullOrEmpty(entry.CodeBase))
				directory = entry.CodeBase;
			if (directory == null) 
				return;
			directory = Path.GetDirectoryName(directory).ToLower();
			if (!sharedDirectories.Contains(directory))
				sharedDirectories.Add(directory);
		}

		/// <summary>
		/// Reuses an assembly already in the AppDomain whose short name equals entry.AssemblyName
		/// or whose full name matches the parsed name; only if none matches is Assembly.Load called
		/// with CodeBase set. Errors are logged and stored rather than thrown.
		/// </summary>
		void LoadModuleAssembly(ModuleEntry entry) {
			if (entry.Assembly == null) {
				lock (this) {
					try {
						AssemblyName assemblyName = new AssemblyName(entry.AssemblyName);
						foreach (Assembly assembly in AppDomain.CurrentDomain.GetAssemblies()) {
							AssemblyName name = assembly.GetName();
							if (name.Name == entry.AssemblyName || name.FullName == assemblyName.FullName) {
								entry.Assembly = assembly;
								break;
							}
						}
						if (entry.Assembly == null) {
							assemblyName.CodeBase = entry.CodeBase;
							entry.Assembly = Assembly.Load(assemblyName);
						}
						if (entry.Assembly == null)
							throw new Exception(string.Format(CultureInfo.CurrentCulture,
								"Assembly '{0}' could not be loaded.", entry.AssemblyName));
						entry.AssemblyLoadingFailed = false;
						entry.LoadingFailedException = null;
						CheckModuleForSharedDirectory(entry);
					}
					catch (Exception e) {
						entry.AssemblyLoadingFailed = true;
						entry.LoadingFailedException = e;
						Tracer.WriteException(e);
					}
				}
			}
		}

		/// <summary>
		/// Tries, in order, a constructor taking IIocContainer, given the container
		/// ServiceManager.Container returns for the type's GUID; a parameterless constructor; then
		/// the first public static property whose type is the class itself. A null type or no match
		/// yields null.
		/// </summary>
		private IModule CreateModule(Type type) {
			if (type == null)
				return null;
			ConstructorInfo constructor;
			constructor = type.GetConstructor(new Type[] { typeof(IIocContainer) });
			if (constructor != null)
				return (IModule) constructor.Invoke(new object[] { ServiceManager.Container[type.GUID] });
			constructor = type.GetConstructor(new Type[0] { });
			if (constructor != null)
				return (IModule) constructor.Invoke(new object[] { });
			foreach (PropertyInfo property in type.GetProperties()) {
				MethodInfo method = property.GetGetMethod();
				if (method != null && method.IsPublic && method.IsStatic && method.ReturnType.Equals(type))
					return (IModule) method.Invoke(null, new object[] { });
			}
			return null;
		}

		private Assembly CurrentDomain_AssemblyResolve(object sender, ResolveEventArgs args) {
			Assembly assembly = null;
			Tracer.WriteLine(string.Format("CLR failed to load assembly {0};", args.Name));
			if (sharedDirectories.Count == 0) return null;
			string shortName = Path.GetDirectoryName(args.Name);
			AssemblyName assemblyName = null;
			// Only a name with no directory part is probed: its short name plus .dll is tried in
			// each shared directory until one loads.
			if (string.IsNullOrEmpty(shortName)) {
				assemblyName = new AssemblyName(args.Name);
				foreach (string directory in sharedDirectories) {
					string path = Path.Combine(directory, assemblyName.Name + ".dll");
					if (File.Exists(path) && CanLoadAssemblyFrom(path, assemblyName.Version)) {
						try {
							Tracer.WriteLine(string.Format("Force load assembly from: {0};", path));
							assembly = Assembly.LoadFrom(path);
						}
						catch (Exception e) {
							Tracer.WriteException(e);
						}
					}
					if (assembly != null)
						break;
				}
			}
			return assembly;
		}

		private bool CanLoadAssemblyFrom(string path, Version version) {
			if (File.Exists(path)) {
				if (version == null)
					return true;
				var assemblyInfo = FileVersionInfo.GetVersionInfo(path);
				if (assemblyInfo.ProductName == null) {
					Tracer.WriteLine(string.Format("Can't get version of assembly, Path: {0}", path));
					Tracer.WriteLine(string.Format("Shared directories: {0}", string.Join(";", sharedDirectories)));
					return false;
				}
				Version assemblyVersion;
				if (!Version.TryParse(assemblyInfo.ProductVersion, out assemblyVersion))
					return false;
				return assemblyVersion.CompareTo(version) == 0;
			}
			return false;
		}

		protected Dictionary<Guid, ModuleEntry> modules = new Dictionary<Guid, ModuleEntry>();
		/// <summary>
		/// Ids whose instance is being created; LoadModule uses it as a stack to refuse a module
		/// re-entering its own load.
		/// </summary>
		protected List<Guid> loadingModules = new List<Guid>();
		List<Guid> moduleLoadSequence = new List<Guid>();

		protected List<string> sharedDirectories = new List<string>();

		/// <summary>
		/// Parent id to the child ids that LoadModule loads after the parent.
		/// </summary>
		private Dictionary<Guid, List<Guid>> modulesDependency = new Dictionary<Guid, List<Guid>>();
		private HashSet<Guid> dependencyLoadingModules = new HashSet<Guid>();

		public Guid[] GetModuleList() {
			Dictionary<Guid, ModuleEntry>.KeyCollection moduleIDs = modules.Keys;
			Guid[] array = new Guid[moduleIDs.Count];
			int index = 0;
			foreach (Guid id in moduleIDs)
				array[index++] = id;
			return array;
		}

		public IModuleInfo GetModuleInfo(Guid moduleId) {
			ModuleEntry entry;
			if (!modules.TryGetValue(moduleId, out entry))
				throw new ArgumentException(string.Format("The module {0} is not registered.", moduleId.ToString("D")));
			return entry;
		}

		/// <summary>
		/// True only for a registered id whose instance exists; a failed or skipped module reports
		/// false.
		/// </summary>
		public bool IsModuleLoaded(Guid moduleId) {
			ModuleEntry entry;
			return modules.TryGetValue(moduleId, out entry) && (entry.Module != null);
		}
		/// <summary>
		/// Проверяет, что модуль с идентификатором <paramref name="moduleId">moduleId</paramref> зарегистрирован.
		/// </summary>
		public bool IsModuleRegistered(Guid moduleId) {
			return modules.ContainsKey(moduleId);
		}

		/// <summary>
		/// An unknown id is reported with notExists set and gives null. All work runs under
		/// ServicesAndModulesSyncRoot; the result is null when loading failed or was skipped.
		/// </summary>
		public virtual IModule LoadModule(Guid moduleId) {
			lock (ServiceManager.ServicesAndModulesSyncRoot) {
				ModuleEntry entry;
				if (!modules.TryGetValue(moduleId, out entry)) {
					ReportModuleLoadingError(new ModuleEntry(moduleId), true);
					return null;
				}
				if (entry.Module == null && !entry.SkipLoading) {
					if (loadingModules.Contains(moduleId))
						throw new InvalidOperationException(string.Format(CultureInfo.CurrentCulture,
							"You cannot recursively loading the same module {0}.", moduleId.ToString("B")));
					loadingModules.Add(moduleId);
					try {
						LoadModuleInstance(entry);
						// Attach runs only after a successful creation; an exception from Attach
						// or the error report clears the instance and is rethrown.
						if (entry.AssemblyLoadingFailed || entry.ModuleLoadingFailed)
							ReportModuleLoadingError(entry);
						else {
							entry.Module.Attach();
							entry.Attached = true;
						}
					}
					catch (Exception) {
						entry.Module = null;
						throw;
					}
					finally {
						// Removes the last pushed id, which is this one because nested loads pop
						// their own ids first.
						loadingModules.RemoveAt(loadingModules.Count - 1);
					}
				}

				// Dependencies are loaded even when this module was already loaded or failed to
				// load. A cycle between modules is cut off, because an id whose dependencies are
				// already being loaded is skipped.
				if (modulesDependency.ContainsKey(moduleId) && !dependencyLoadingModules.Contains(moduleId)) {
					dependencyLoadingModules.Add(moduleId);
					try {
						modulesDependency[moduleId].ForEach(dependentModuleId => {
							LoadModule(dependentModuleId);
						});
					}
					finally {
						dependencyLoadingModules.Remove(moduleId);
					}
				}

				return entry.Module;
			}
		}

		/// <summary>
		/// Detach is called only when Attached is set; a Detach exception is logged and the
		/// instance is dropped anyway.
		/// </summary>
		public void UnloadModule(Guid moduleId) {
			lock (ServiceManager.ServicesAndModulesSyncRoot) {
				ModuleEntry entry;
				modules.TryGetValue(moduleId, out entry);
				if (entry != null && entry.Module != null) {
					try {
						if (entry.Attached) {
							entry.Module.Detach();
							entry.Attached = false;
						}
					}
					catch (Exception e) {
						Tracer.WriteException(e);
					}
					entry.Module = null;
					moduleLoadSequence.Remove(moduleId);
				}
			}
		}

		/// <summary>
		/// Injects an external instance into a registered entry that has none; it joins the load
		/// sequence, but this method does not set Attached.
		/// </summary>
		public void SetModuleInstance(Guid moduleId, IModule module) {
			lock (ServiceManager.ServicesAndModulesSyncRoot) {
				ModuleEntry entry;
				modules.TryGetValue(moduleId, out entry);
				if (entry == null)
					throw new ArgumentException("Module must be registered.");
				else if (entry.Module != null)
					throw new InvalidOperationException("Module instance is already created and cannot be replaced.");
				else if (module == null)
					throw new ArgumentException("Parameter 'module' must be a reference to an instance of an object.");
				else {
					entry.Module = module;
					entry.AssemblyLoadingFailed = false;
					entry.ModuleLoadingFailed = false;
					entry.LoadingFailedException = null;
					moduleLoadSequence.Add(moduleId);
					CheckModuleForSharedDirectory(entry);
				}
			}
		}

		/// <summary>
		/// Appends the child to the parent's list; duplicates are kept.
		/// </summary>
		public void AddModuleDependency(Guid parentModuleId, Guid childModuleId) {
			if (!modulesDependency.ContainsKey(parentModuleId)) {
				modulesDependency.Add(parentModuleId, new List<Guid> {childModuleId});
			}else {
				modulesDependency[parentModuleId].Add(childModuleId);
			}
		}

		public void Unload() {
			AppDomain.CurrentDomain.AssemblyResolve -= CurrentDomain_AssemblyResolve;
		}

		public void SaveToCache(Stream stream) {
			// The count written is the number of guid pairs, one pair for each child.
			// LoadFromCache reads the count as a number of pairs.
			int pairCount = 0;
			foreach (var children in modulesDependency.Values)
				pairCount += children.Count;
			StreamHelper.WriteInt(stream, pairCount);
			// For parent A with children B and C the stream holds 2, then A, B, A, C.
			foreach (var pair in modulesDependency) {
				pair.Value.ForEach(dependentGuid => {
					StreamHelper.WriteGuid(stream, pair.Key);
					StreamHelper.WriteGuid(stream, dependentGuid);
				});
			}
		}

		/// <summary>
		/// Each pair goes through AddModuleDependency, so entries are added to any already present.
		/// </summary>
		public void LoadFromCache(Stream stream) {
			int modulesDependencyCount = StreamHelper.ReadInt(stream);
			for (int i = 0; i < modulesDependencyCount; i++) {
				var parentGuid = StreamHelper.ReadGuid(stream);
				var dependentGuid = StreamHelper.ReadGuid(stream);
				AddModuleDependency(parentGuid, dependentGuid);
			}
		}

		public void DiscardLoadedData() { }
	}
}
