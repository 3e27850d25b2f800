/*
 * Keeps a table of project factories keyed by GUID, each held as a ProjectFactoryInfo with name,
 * module ID, dialog filters and extensions, plus an index from extension to the factory IDs that
 * claim it. The table is filled from a binary cache stream by LoadFromCache or by scanning the
 * machine registry, which SaveToCache does before writing the cache. RegisterProjectFactory can
 * attach a live factory instance to an entry. CreateProject picks a factory by ID or by the path's
 * extension, resolves the factory instance lazily through its module or the global service
 * manager, and then hands creation to it. Project lifecycle events are raised through protected
 * On* methods for derived classes, and closing handlers can veto a close.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using Microsoft.Win32;
using Devart.Shell.Utils;

namespace Devart.Shell
{
    /// <summary>
    /// Provides abstract project service.
    /// </summary>
    public class AbstractProjectService : IProjectService, ICacheable
    {
        /// <summary>
        /// Projects window.
        /// </summary>
        protected IToolWindow window = null;

        /// <summary>
        /// Collection of projects.
        /// </summary>
        protected ProjectCollection projects = new ProjectCollection();

        /// <summary>
        /// Project factories.
        /// </summary>
        protected Hashtable projectFactories = new Hashtable();

        /// <summary>
        /// Factories by extension.
        /// </summary>
        protected Hashtable factoriesByExtension = new Hashtable();
        
        /// <summary>
        /// Gets current project.
        /// </summary>
        virtual public IProject CurrentProject
        {
            // The base class has no current project and always returns null here; derived classes
            // override this property.
            get { return null; }
        }

        /// <summary>
        /// Gets collection of projects.
        /// </summary>
        virtual public IProjectCollection Projects
        {
            get { return projects; }
        }

        /// <summary>
        /// Returns tool window.
        /// </summary>
        public IToolWindow Window
        {
            get { return window; }
        }

        /// <summary>
        /// Occurs when current project has been changed.
        /// </summary>
        public event ProjectEventHandler CurrentProjectChanged
        {
            add { currentProjectChanged += value; }
            remove { currentProjectChanged -= value; } 
        }
        /// <summary>
        /// Backing delegate for CurrentProjectChanged; it stays null while nobody subscribes, which
        /// is what OnCurrentProjectChanged checks.
        /// </summary>
        private ProjectEventHandler currentProjectChanged;

        /// <summary>
        /// Occurs when project is added.
        /// </summary>
        public event ProjectEventHandler ProjectAdded
        {
            add { projectAdded += value; }
            remove { projectAdded -= value; } 
        }
        private ProjectEventHandler projectAdded;

        /// <summary>
        /// Occurs when project is removed.
        /// </summary>
        public event ProjectEventHandler ProjectRemoved
        {
            add { projectRemoved += value; }
            remove { projectRemoved -= value; }
        }
        private ProjectEventHandler projectRemoved;

        /// <summary>
        /// Occurs when project is saved.
        /// </summary>
        public event ProjectEventHandler ProjectSaved
        {
            add { projectSaved += value; }
            remove { projectSaved -= value; }
        }
        private ProjectEventHandler projectSaved;

        /// <summary>
        /// Occurs when project is closing.
        /// </summary>
        public event ProjectClosingEventHandler ProjectClosing
        {
            add
            {
                // Closing handlers are kept in a list rather than a multicast delegate so
                // OnProjectClosing can call them one by one and stop at the first veto. The list
                // is created on the first subscription.
                if (projectClosing == null)
                {
                    projectClosing = new List<ProjectClosingEventHandler>();
                }
                projectClosing.Add(value);
            }
            remove
            {
                if (projectClosing != null)
                {
                    projectClosing.Remove(value);
                    // Dropping the empty list restores the null state, so the null check in
                    // OnProjectClosing also means "no subscribers". Removing a handler that was
                    // never added changes nothing.
                    if (projectClosing.Count == 0)
                    {
                        projectClosing = null;
                    }
                }
            }
        }
        private List<ProjectClosingEventHandler> projectClosing;

        /// <summary>
        /// Receives project extensions for the specified project factory.
        /// </summary>
        public string[] GetProjectExtensions(Guid projectFactoryId)
        {
            // An empty ID means every factory: the extensions of all entries are concatenated in
            // the hashtable's enumeration order, and duplicates are kept.
            if (projectFactoryId == Guid.Empty)
            {
                List<string> res = new List<string>();
                foreach (ProjectFactoryInfo info in projectFactories.Values)
                {
                    if (info != null)
                        res.AddRange(info.Extensions);
                }
                string[] extensions = new string[res.Count];
                res.CopyTo(extensions);
                return extensions;
            }
            ProjectFactoryInfo projectFactoryInfo = projectFactories[projectFactoryId] as ProjectFactoryInfo;
            // An unknown ID yields null, not an empty array, so callers must check the result.
            return projectFactoryInfo == null ? null : projectFactoryInfo.Extensions;
        }

        /// <summary>
        /// Selects project factory by its extension.
        /// </summary>
        /// <param name="projectPath">Path to the project source file</param>
        /// <returns>Project factory guid</returns>
        public Guid SelectProjectFactory(string projectPath)
        {
            Guid factoryId = Guid.Empty;
            if (!string.IsNullOrEmpty(projectPath))
            {
                string extension = string.Empty;
                try
                {
                    // If GetExtension throws, the error is traced and the lookup below uses the
                    // empty-string key.
                    extension = Path.GetExtension(projectPath);
                }
                catch (Exception exception)
                {
                    Tracer.WriteException(exception);
                }
                // The dot is stripped and the text lower-cased before lookup, so
                // "C:\\work\\Model.DBP" becomes the key "dbp". When several factories claim an
                // extension, the first ID in its list wins. With no match, Guid.Empty is returned.
                ArrayList factories = factoriesByExtension[extension.TrimStart(new char[] { '.' }).ToLowerInvariant()] as ArrayList;
                if (factories != null)
                    factoryId = (Guid)factories[0];
            }
            return factoryId;
        }

        /// <summary>
        /// Creates project by path with the specified factory.
        /// </summary>
        public IProject CreateProject(Guid factoryId, string projectPath, bool createNew)
        {
            // With no ID given, the factory is chosen from the path's extension. If that also
            // fails, or no instance can be resolved, the call ends with OperationAbortedException.
            if (factoryId == Guid.Empty)
                factoryId = SelectProjectFactory(projectPath);
            IProjectFactory factory = GetFactory(factoryId);
            if (factory == null)
                throw new OperationAbortedException();
            // A path is generated only for a new project with no path given. The base
            // GenerateProjectPath returns an empty string, so the factory gets an empty path
            // unless a derived class overrides it.
            if (string.IsNullOrEmpty(projectPath) && createNew)
                projectPath = GenerateProjectPath(factoryId);
            return factory.CreateProject(projectPath, createNew);
        }

        /// <summary>
        /// Registers project factory instance.
        /// </summary>
        public void RegisterProjectFactory(Guid factoryId, IProjectFactory factory)
        {
            if (factoryId == Guid.Empty)
                throw new ArgumentException("Invalid factory ID.");
            if (factory == null)
                throw new ArgumentException("Factory cannot be null.");

            // An ID not yet known gets a bare entry with no name, module or filter. Its empty
            // module ID lets it pass the module check in AddProjectFactory.
            ProjectFactoryInfo info = projectFactories[factoryId] as ProjectFactoryInfo;

            if (info == null)
            {
                info = new ProjectFactoryInfo(null, factoryId, Guid.Empty, null);
                AddProjectFactory(info);
            }
            // An instance can be attached to an ID only once. A second call throws even for the
            // same object, and an entry created just above stays in the table either way.
            if (info.Factory != null)
                throw new Exception("Factory instance is already set and cannot be overwritten.");

            info.Factory = factory;
        }

        /// <summary>
        /// Removes register factory.
        /// </summary>
        public void DiscardLoadedData()
        {
            // Factory instances that implement IDisposable are disposed before both tables are
            // cleared. The initializationDone flag is not reset, so a later LoadFromCache refills
            // the tables without calling Initialize again.
            foreach (ProjectFactoryInfo info in projectFactories.Values)
            {
                if (info.Factory is IDisposable)
                    ((IDisposable)info.Factory).Dispose();
            }
            projectFactories.Clear();
            factoriesByExtension.Clear();
        }

        private void EnsureProjectFactories()
        {
            RegistryKey projectsKey = null;
            try
            {
                // Factories are read from the "Projects" subkey under the shell's machine registry
                // root. Any failure to open it is traced and treated as a missing key.
                projectsKey = Registry.LocalMachine.OpenSubKey(ServiceManager.Shell.GetRegistryRoot(RegistryHive.LocalMachine) + "Projects");
            }
            catch (Exception exception)
            {
                Tracer.WriteException(exception);
            }
            // Without the key there is nothing to scan, and the table keeps what it already holds.
            if (projectsKey == null)
                return;
            string[] factories = null;
            try
            {
                factories = projectsKey.GetSubKeyNames();
            }
            catch (Exception exception)
            {
                Tracer.WriteException(exception);
            }
            try
            {
                if (factories != null)
                {
                    foreach (string factoryKeyName in factories)
                    {
                        Guid factoryId = Guid.Empty;
                        try
                        {
                            // Each subkey name must parse as a GUID, which becomes the factory ID.
                            // Other names are traced and skipped.
                            factoryId = new Guid(factoryKeyName);
                        }
                        catch (Exception exception)
                        {
                            Tracer.WriteException(exception);
                        }
                        if (factoryId == Guid.Empty)
                            continue;
                        RegistryKey factoryKey = null;
                        try
                        {
                            factoryKey = projectsKey.OpenSubKey(factoryKeyName);
                        }
                        catch (Exception exception)
                        {
                            Tracer.WriteException(exception);
                        }
                        if (factoryKey == null)
                            continue;
                        try
                        {
                            Guid moduleId = Guid.Empty;
                            try
                            {
                                // The "Module" value must hold a GUID string. A missing or
                                // malformed value throws, is traced and leaves the ID empty, so
                                // the entry is skipped below.
                                moduleId = new Guid(factoryKey.GetValue("Module", null) as string);
                            }
                            catch (Exception exception)
                            {
                                Tracer.WriteException(exception);
                            }
                            if (moduleId == Guid.Empty || !ServiceManager.Modules.IsModuleRegistered(moduleId))
                                continue;
                            // The key's default value supplies the display name, and the "Filter"
                            // value is read through the string-resource helper.
                            string name = factoryKey.GetValue(null, null) as string;
                            string filter = MiscUtils.GetStringResource(factoryKey, "Filter", null);
                            ProjectFactoryInfo info = new ProjectFactoryInfo(name, factoryId, moduleId, filter);
                            // Entries are indexed by extension through AddProjectFactory. An ID
                            // that is already stored keeps its existing entry.
                            if (projectFactories[factoryId] == null)
                                AddProjectFactory(info);
                        }
                        finally
                        {
                            // The finally block also runs on the continue above, so each opened
                            // factory key is closed on every path.
                            factoryKey.Close();
                        }
                    }
                }
            }
            finally
            {
                // The root key is closed after the scan, even if enumerating or reading the
                // subkeys threw.
                projectsKey.Close();
            }
        }

        private void AddProjectFactory(ProjectFactoryInfo info)
        {
            // An entry whose module is set but not registered is dropped without an error. Entries
            // with an empty module ID, from RegisterProjectFactory, skip this check.
            if ((info.ModuleId != Guid.Empty) && !ServiceManager.Modules.IsModuleRegistered(info.ModuleId))
                return;

            // Duplicate IDs throw. EnsureProjectFactories checks for an existing entry first, but
            // LoadFromCache does not, so loading a cache into a table that already holds those IDs
            // fails.
            if (projectFactories[info.FactoryId] != null)
                throw new ArgumentException("Another factory with the same ID is already registered.");
            projectFactories.Add(info.FactoryId, info);

            // Each extension maps to a list of factory IDs in insertion order, with no repeats.
            // For example, if A and then B both claim "sql", the list is [A, B] and
            // SelectProjectFactory picks A.
            foreach (string extension in info.Extensions)
            {
                ArrayList factories = factoriesByExtension[extension] as ArrayList;
                if (factories == null)
                {
                    factories = new ArrayList();
                    factoriesByExtension[extension] = factories;
                }
                if (!factories.Contains(info.FactoryId))
                    factories.Add(info.FactoryId);
            }
        }

        /// <summary>
        /// Receives project factory instance by its unique ID.
        /// </summary>
        protected IProjectFactory GetFactory(Guid factoryId)
        {
            // A factory instance is resolved on demand: from the owning module's services first,
            // then from the global service manager. The result is stored in the entry, so later
            // calls skip the lookup, while a null result is retried on the next call.
            ProjectFactoryInfo factoryInfo = projectFactories[factoryId] as ProjectFactoryInfo;
            if (factoryInfo == null)
                return null;
            // try to find factory in its module first
            if (factoryInfo.Factory == null)
            {
                IModule module = ServiceManager.Modules.LoadModule(factoryInfo.ModuleId);
                if (factoryInfo.Factory == null && module != null)
                    factoryInfo.Factory = module.GetService(factoryId) as IProjectFactory;

                // try to find factory in "this" module
                if (factoryInfo.Factory == null)
                    factoryInfo.Factory = ServiceManager.GetService(factoryId) as IProjectFactory;
            }
            return factoryInfo.Factory;
        }

        /// <summary>
        /// Generates new project path and file name.
        /// </summary>
        /// <param name="factoryId">Factory ID.</param>
        /// <returns>New project path.</returns>
        protected virtual string GenerateProjectPath(Guid factoryId)
        {
            // The base class generates no path, and CreateProject passes this empty string on to
            // the factory.
            return string.Empty;
        }

        /// <summary>
        /// Occurs when project is added.
        /// </summary>
        /// <param name="project">The project object.</param>
        protected virtual void OnProjectAdded(IProject project)
        {
            // Raised only when there are subscribers. Derived classes call this after they add a
            // project.
            if (projectAdded != null)
                projectAdded(project);
        }

        /// <summary>
        /// Occurs when project is saved.
        /// </summary>
        /// <param name="project">The project object.</param>
        protected virtual void OnProjectSaved(IProject project)
        {
            if (projectSaved != null)
                projectSaved(project);
        }

        /// <summary>
        /// Occurs when project is closing.
        /// </summary>
        /// <param name="project">The project object.</param>
        protected virtual bool OnProjectClosing(IProject project)
        {
            // Every handler receives the same cancel flag by reference. The loop runs over a
            // ToArray snapshot, so a handler may unsubscribe during the call, and handlers after
            // the first one that sets cancel are not called. A true result means the close is
            // vetoed.
            bool cancel = false;
            if (projectClosing != null)
                foreach (ProjectClosingEventHandler onClosing in projectClosing.ToArray())
                {
                    onClosing(project, ref cancel);
                    if (cancel)
                        break;
                }
            return cancel;
        }

        /// <summary>
        /// Occurs when removing project.
        /// </summary>
        /// <param name="project">The project object.</param>
        protected virtual void OnProjectRemoved(IProject project)
        {
            if (projectRemoved != null)
                projectRemoved(project);
        }

        /// <summary>
        /// Occurs when current project is changed.
        /// </summary>
        /// <param name="project">The project object.</param>
        protected virtual void OnCurrentProjectChanged(IProject project)
        {
            if (currentProjectChanged != null)
                currentProjectChanged(project);
        }

        /// <summary>
        /// Initializes project service.
        /// </summary>
        protected virtual void Initialize()
        {
            // The projects tool window is looked up only in visual GUI mode; otherwise the window
            // field stays null.
            if (ServiceManager.UIShell.GUIMode == GUIMode.Visual)
                window = ServiceManager.Windows.FindToolWindow(ShellWindowIds.ProjectsToolWindow);
        }

        /// <summary>
        /// Called when item was changed.
        /// </summary>
        virtual public void OnProjectItemChanged(IProject project, INode item, string prevMoniker)
        {
        }

        /// <summary>
        /// Unregisters service.
        /// </summary>
        virtual public void Unload()
        {
        }

        #region -- ICacheable members --

        /// <summary>
        /// Makes sure Initialize runs only once, on the first LoadFromCache call.
        /// </summary>
        private bool initializationDone = false;

        /// <summary>
        /// Loads structure from cache.
        /// </summary>
        public void LoadFromCache(Stream stream)
        {
            if (!initializationDone)
            {
                initializationDone = true;
                Initialize();
            }

            // The cache layout is an int count, then for each factory: factory GUID, module GUID,
            // name, filter count, and pairs of dialog filter and extension. It must match the
            // write order in SaveToCache exactly.
            int count = StreamHelper.ReadInt(stream);
            for (int i = 0; i < count; i++)
            {
                Guid factoryId = StreamHelper.ReadGuid(stream);
                Guid moduleId = StreamHelper.ReadGuid(stream);
                ProjectFactoryInfo info = new ProjectFactoryInfo(StreamHelper.ReadString(stream), factoryId, moduleId, null);
                int filtersCount = StreamHelper.ReadInt(stream);
                // DialogFilters and Extensions are parallel arrays of the same length;
                // GetOpenDialogFilter and SaveToCache index both with the same i.
                info.DialogFilters = new string[filtersCount];
                info.Extensions = new string[filtersCount];
                for (int j = 0; j < filtersCount; j++)
                {
                    info.DialogFilters[j] = StreamHelper.ReadString(stream);
                    info.Extensions[j] = StreamHelper.ReadString(stream);
                }
                // Entries for modules that are no longer registered are dropped here, so the
                // loaded table can be smaller than the cached count.
                AddProjectFactory(info);
            }
        }

        /// <summary>
        /// Saves structure to cache.
        /// </summary>
        public void SaveToCache(Stream stream)
        {
            // Saving rescans the registry before it writes, so the cache reflects registered
            // factories plus any already loaded into the table.
            EnsureProjectFactories();

            // Every entry in the table is written, including those added from the registry scan
            // above. For example, one factory with two filters writes the count 1, two GUIDs, the
            // name, the number 2 and four strings.
            ICollection infos = projectFactories.Values;
            StreamHelper.WriteInt(stream, infos.Count);
            foreach (ProjectFactoryInfo info in infos)
            {
                StreamHelper.WriteGuid(stream, info.FactoryId);
                StreamHelper.WriteGuid(stream, info.ModuleId);
                StreamHelper.WriteString(stream, info.Name);
                StreamHelper.WriteInt(stream, info.DialogFilters.Length);
                for (int i = 0; i < info.DialogFilters.Length; i++)
                {
                    StreamHelper.WriteString(stream, info.DialogFilters[i]);
                    StreamHelper.WriteString(stream, info.Extensions[i]);
                }
            }
        }

        #endregion

        /// <summary>
        /// Returns open dialog filter.
        /// </summary>
        public string GetOpenDialogFilter()
        {
            // Builds two strings: the dialog filter entries joined with "|", and a pattern list
            // such as "*.dbp; *.sql" joined with "; ". Count tracks how many filter entries were
            // seen across all factories.
            string extensionFilter = string.Empty, allFilters = string.Empty;
            int count = 0;
            foreach (ProjectFactoryInfo info in projectFactories.Values)
            {
                for (int i = 0; i < info.DialogFilters.Length; i++)
                {
                    if (count > 0)
                    {
                        extensionFilter += "|";
                        allFilters += "; ";
                    }
                    extensionFilter += info.DialogFilters[i];
                    allFilters += "*." + info.Extensions[i];
                    count++;
                }
            }
            // With no entries the any-file filter is used. With exactly one, that single entry is
            // returned unchanged. With two or more, both strings are passed to
            // AllProjectsFilterFormat to build a combined filter.
            if (count == 0)
                extensionFilter = GlossaryRes.AnyFileFilter;
            else if (count > 1)
                extensionFilter = string.Format(ProjectsSR.AllProjectsFilterFormat, allFilters, extensionFilter);

            return extensionFilter;
        }

    }
}
