namespace Devart.SytaTor
{
  using System;
  using System.IO;
  using System.Collections;
  using System.Collections.Generic;
  using System.Runtime.CompilerServices;

  using Microsoft.Win32;
  using Devart.SytaTor.Utils;
  using Devart.Shell;
  using Devart.Shell.Utils;

  /// <summary>
  /// Provides information about project factory.
  /// </summary>
  public sealed class ProjectFactoryInfo
  {
    /// <summary>
    /// Name of the project factory.
    /// </summary>
    public String Name;
    /// <summary>
    /// Project factory ID.
    /// </summary>
    public Guid FactoryId;
    /// <summary>
    /// Project factory source module ID.
    /// </summary>
    public Guid ModuleId;
    /// <summary>
    /// <see cref="IProjectFactory"/> instance.
    /// </summary>
    public IProjectFactory Factory;
    // DialogFilters and Extensions
    /// <summary>
    /// An array of dialog filters.
    /// </summary>
    public String[] DialogFilters = new String[0];
    /// <summary>
    /// An array of extensions.
    /// </summary>
    public String[] Extensions = new String[0];

    /// <summary>
    /// Constructs a new instance of the <see cref="ProjectFactoryInfo"/> class.
    /// </summary>
    /// <param name="name">Name of the project factory.</param>
    /// <param name="factoryId">Project factory ID.</param>
    /// <param name="moduleId">Project factory source module ID.</param>
    /// <param name="filters">File filters. Same format as OpenFileDlg accepts.</param>
    public ProjectFactoryInfo(String name, Guid factoryId, Guid moduleId, String filters)
    {
      Name = name;
      FactoryId = factoryId;
      ModuleId = moduleId;
      if (!String.IsNullOrEmpty(filters))
      {
        String[] parts = filters.Split('|');
        // Filters come as "description|pattern" pairs, so an odd part count is treated as
        // malformed and leaves both arrays empty.
        if ((parts.Length & 1) == 0)
        {
          // Example: "A (*.x)|*.x|B (*.y)|*.y" splits into 4 parts, giving 2 filters "A (*.x)|*.x"
          // and "B (*.y)|*.y" and extensions "x" and "y".
          int count = parts.Length >> 1;
          DialogFilters = new String[count];
          Extensions = new String[count];
          for (int i = 0; i < count; i++)
          {
            String filter = parts[i << 1];
            String ext = parts[(i << 1) + 1];
            DialogFilters[i] = filter + "|" + ext;
            // Leading '*' and '.' are stripped and the result lowercased so it matches the keys of
            // factoriesByExtension and the lookup in SelectProjectFactory.
            Extensions[i] = ext.TrimStart('*', '.').ToLower();
          }
        }
      }
    }
  }

  /// <summary>
  /// Represents a collection of project.
  /// </summary>
  public sealed class ProjectCollection : List<IProject>, IProjectCollection
  {
    /// <summary>
    /// Constructs a new instance of the <see cref="ProjectCollection"/> class.
    /// </summary>
    public ProjectCollection()
      : base()
    {
    }

    /// <summary>
    /// Indexes project in the collection by GUID.
    /// </summary>
    /// <param name="guid">GUID.</param>
    /// <returns><b>IProject</b>.</returns>
    public IProject this[Guid guid]
    {
      get
      {
        foreach (IProject project in this)
          if (project.FactoryId == guid)
            return project;
        return null;
      }
    }

    /// <summary>
    /// Indexes project in the collection by moniker.
    /// </summary>
    /// <param name="moniker">Moniker.</param>
    /// <returns><b>IProject</b>.</returns>
    public IProject this[String moniker]
    {
      get
      {
        foreach (IProject project in this)
        {
          // Project paths are matched case-insensitively, so paths that differ only in letter case
          // name the same project.
          if (String.Compare(project.ProjectPath, moniker, StringComparison.InvariantCultureIgnoreCase) == 0)
            return project;
        }

        return null;
      }
    }

  }

  /// <summary>
  /// Provides a base class for project services.
  /// </summary>
  public class AbstractProjectService : IProjectService, ICacheable
  {
    //
    // Fields
    //
    protected IToolWindow window;
    private Boolean isInit;

    //
    // Events
    //
    private List<ProjectClosingEventHandler> projectClosing;
    private ProjectEventHandler curProjectChanged;
    private ProjectEventHandler projectAdded;
    private ProjectEventHandler projectRemoved;
    private ProjectEventHandler projectSaved;

    /// <summary>
    /// Project collection.
    /// </summary>
    protected ProjectCollection projects = new ProjectCollection();
    /// <summary>
    /// Project factory collection.
    /// </summary>
    protected Hashtable projectFactories = new Hashtable();
    /// <summary>
    /// Extension factories.
    /// </summary>
    protected Hashtable factoriesByExtension = new Hashtable();

    /// <summary>
    /// Constructs a new instance of the <see cref="AbstractProjectService"/> class.
    /// </summary>
    public AbstractProjectService()
    {
    }

    /// <summary>
    /// Selects a project factory by project moniker.
    /// </summary>
    /// <param name="projectPath">Project path.</param>
    /// <returns>Factory ID.</returns>
    public Guid SelectProjectFactory(String projectPath)
    {
      Guid factoryId = Guid.Empty;
      if (!String.IsNullOrEmpty(projectPath))
      {
        String ext = String.Empty;
        try
        {
          ext = Path.GetExtension(projectPath);
        }
        catch (Exception e)
        {
          Tracer.WriteException(e);
        }
        // If GetExtension throws, ext stays empty and the lookup runs with an empty key. When
        // several factories claim one extension, the first one registered wins.
        ArrayList list = factoriesByExtension[ext.TrimStart('.').ToLower()] as ArrayList;
        if (list != null)
          factoryId = (Guid)list[0];
      }
      return factoryId;
    }

    /// <summary>
    /// Gets a filter string for OpenFiileDialog.
    /// </summary>
    /// <returns>Filter string.</returns>
    public String GetOpenDialogFilter()
    {
      String filters = String.Empty;
      String exts = String.Empty;
      int count = 0;
      // Hashtable enumeration order is not defined, so the order of the filter entries can vary
      // between runs.
      foreach (ProjectFactoryInfo factory in projectFactories.Values)
      {
        for (int i = 0; i < factory.DialogFilters.Length; i++)
        {
          if (count != 0)
          {
            filters += "|";
            exts += "; ";
          }
          filters += factory.DialogFilters[i];
          exts += "*." + factory.Extensions[i];
          count++;
        }
      }

      // With no filters at all, an any-file filter is returned. With exactly one, it is returned
      // unchanged. With more, an extra combined entry listing every "*.ext" joined by "; " is
      // built from the format resource.
      if (count == 0)
        filters = GlossaryRes.AnyFileFilter;
      else if (count > 1)
        filters = string.Format(GlossaryRes.AllProjectsFilterFormat, exts, filters);

      return filters;
    }

    /// <summary>
    /// Adds project to the service.
    /// </summary>
    /// <param name="project">Project</param>
    /// <returns>Whether the project was successfully added to the service.</returns>
    public virtual Boolean AddProject(IProject project)
    {
      return false;
    }

    /// <summary>
    /// Removes project from the service.
    /// </summary>
    /// <param name="project">Project</param>
    /// <returns>Whether the project was successfully removed from the service.</returns>
    public virtual Boolean RemoveProject(IProject project)
    {
      return false;
    }

    /// <summary>
    /// Determines whether the project is opened now.
    /// </summary>
    /// <param name="project">Project.</param>
    /// <returns><b>true</b> if project is opened; otherwise, <b>false</b>.</returns>
    public virtual Boolean IsProjectOpened(IProject project)
    {
      foreach (IProject prj in Projects)
        if (prj == project)
          return true;
      return false;
    }

    /// <summary>
    /// Before project saving.
    /// </summary>
    /// <param name="project">Project path.</param>
    /// <param name="saveOptions">Save options. Specfies whether save as used.</param>
    /// <param name="newMoniker">New project path.</param>
    /// <returns>Whether project saved.</returns>
    public virtual Boolean PreSaveProject(IProject project, ref SaveOptions saveOptions, ref String newMoniker)
    {
      return false;
    }

    /// <summary>
    /// Saves project.
    /// </summary>
    /// <param name="project">Project.</param>
    /// <param name="saveOptions">Save options.</param>
    /// <param name="newMoniker">New project path.</param>
    /// <returns>Whether project is saved.</returns>
    public virtual Boolean SaveProject(IProject project, ref SaveOptions saveOptions, ref String newMoniker)
    {
      return false;
    }

    /// <summary>
    /// Called when workspace has been saved.
    /// </summary>
    public virtual void OnWorkspaceSaved()
    {
    }

    /// <summary>
    /// Gets a project factory.
    /// </summary>
    /// <param name="factoryId">The project factory ID.</param>
    /// <returns><see cref="IProjectFactory"/> instance.</returns>
    protected IProjectFactory GetFactory(Guid factoryId)
    {
      // The factory instance is created lazily on the first request, and the result is cached in
      // the info object.
      ProjectFactoryInfo info = projectFactories[factoryId] as ProjectFactoryInfo;
      if (info == null)
        return null;
      if (info.Factory == null)
      {
        // The module-provided service is tried first. The global service lookup is used only when
        // the module loaded but did not supply the factory.
        IModule module = ServiceManager.Modules.LoadModule(info.ModuleId);
        if (info.Factory == null && module != null)
          info.Factory = module.GetService(factoryId) as IProjectFactory;
        if (info.Factory == null && module != null)
          info.Factory = (ServiceManager.GetService(factoryId) as IProjectFactory);
      }
      return info.Factory;
    }

    /// <summary>
    /// Generates project path.
    /// </summary>
    /// <param name="factoryId">The project factory id.</param>
    protected virtual String GenerateProjectPath(Guid factoryId)
    {
      return String.Empty;
    }

    /// <summary>
    /// Fires the <see cref="AbstractProjectService.ProjectAdded"/> event.
    /// </summary>
    /// <param name="project">Project.</param>
    protected virtual void OnProjectAdded(IProject project)
    {
      if (projectAdded != null)
        projectAdded(project);
    }

    /// <summary>
    /// Fires the <see cref="AbstractProjectService.ProjectSaved"/> event.
    /// </summary>
    /// <param name="project">Project.</param>
    protected virtual void OnProjectSaved(IProject project)
    {
      if (projectSaved != null)
        projectSaved(project);
    }

    /// <summary>
    /// Fires the <see cref="AbstractProjectService.ProjectClosing"/> event.
    /// </summary>
    /// <param name="project">Project.</param>
    protected virtual Boolean OnProjectClosing(IProject project)
    {
      Boolean handled = false;
      // Handlers run in the order they subscribed. The first one that sets handled stops the
      // remaining handlers from being called.
      if (projectClosing != null)
      {
        foreach (ProjectClosingEventHandler t in projectClosing.ToArray())
        {
          t(project, ref handled);
          if (handled)
            break;
        }
      }
      return handled;
    }

    /// <summary>
    /// Fires the <see cref="AbstractProjectService.ProjectRemoved"/> event.
    /// </summary>
    /// <param name="project">Project.</param>
    protected virtual void OnProjectRemoved(IProject project)
    {
      if (projectRemoved != null)
        projectRemoved(project);
    }

    /// <summary>
    /// Fires the <see cref="AbstractProjectService.CurrentProjectChanged"/> event.
    /// </summary>
    /// <param name="project">Project.</param>
    protected virtual void OnCurrentProjectChanged(IProject project)
    {
      if (curProjectChanged != null)
        curProjectChanged(project);
    }

    /// <summary>
    /// Initializes the service.
    /// </summary>
    protected virtual void Initialize()
    {
      window = ServiceManager.Windows.FindToolWindow(ToolWindows.ProjectManager);
    }

    /// <summary>
    /// Reads each subkey of "&lt;RegistryRoot&gt;Projects" whose name is a GUID. Failures on a
    /// single entry are traced and skipped so that one bad entry does not stop the scan.
    /// </summary>
    private void AddFactoriesFromRegistry()
    {
      RegistryKey key = null;
      try
      {
        key = Registry.LocalMachine.OpenSubKey(ServiceManager.Shell.GetRegistryRoot(RegistryHive.LocalMachine) + "Projects", false);
      }
      catch (Exception e)
      {
        Tracer.WriteException(e);
      }
      if (key == null)
        return;
      String[] names = null;
      try
      {
        names = key.GetSubKeyNames();
      }
      catch (Exception e)
      {
        Tracer.WriteException(e);
      }

      try
      {
        if (names != null)
        {
          foreach (String name in names)
          {
            Guid factoryId = Guid.Empty;
            try
            {
              factoryId = new Guid(name);
            }
            catch (Exception e)
            {
              Tracer.WriteException(e);
            }
            // Subkey names that are not GUIDs produce Guid.Empty here and are ignored.
            if (factoryId != Guid.Empty)
            {
              RegistryKey subKey = null;
              try
              {
                subKey = key.OpenSubKey(name, false);
              }
              catch (Exception e)
              {
                Tracer.WriteException(e);
              }
              if (subKey != null)
              {
                try
                {
                  Guid moduleId = Guid.Empty;
                  try
                  {
                    moduleId = new Guid(subKey.GetValue("Module", null) as String);
                  }
                  catch (Exception e)
                  {
                    Tracer.WriteException(e);
                  }

                  // Factories whose module is missing or not registered are skipped. The continue
                  // still closes subKey through the finally block.
                  if (moduleId == Guid.Empty || !ServiceManager.Modules.IsModuleRegistered(moduleId))
                    continue;

                  String factoryName = subKey.GetValue(null, null) as String;
                  String filters = MiscUtils.GetStringResource(subKey, "Filter", null);
                  ProjectFactoryInfo factoryInfo = new ProjectFactoryInfo(factoryName, factoryId, moduleId, filters);
                  // Entries are indexed by extension through AddProjectFactory. An ID that is
                  // already registered keeps its existing entry.
                  if (projectFactories[factoryId] == null)
                    AddProjectFactory(factoryInfo);
                }
                finally
                {
                  subKey.Close();
                }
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

    private void AddProjectFactory(ProjectFactoryInfo info)
    {
      // An empty ModuleId marks a factory registered in code, which needs no module check.
      if (info.ModuleId != Guid.Empty && !ServiceManager.Modules.IsModuleRegistered(info.ModuleId))
        return;

      if (projectFactories[info.FactoryId] != null)
        throw new ArgumentException("Another factory with the same ID is already registered.");

      projectFactories.Add(info.FactoryId, info);
      foreach (String ext in info.Extensions)
      {
        // Each extension maps to a list of factory IDs in registration order, with no duplicates.
        ArrayList list = factoriesByExtension[ext] as ArrayList;
        if (list == null)
        {
          list = new ArrayList();
          factoriesByExtension[ext] = list;
        }

        if (!list.Contains(info.FactoryId))
          list.Add(info.FactoryId);
      }
    }

    //
    // Properties
    //
    /// <summary>
    /// Gets the current project.
    /// </summary>
    /// <value>Current <see cref="IProject"/> instance.</value>
    public virtual IProject CurrentProject
    {
      get { return null; }
    }

    /// <summary>
    /// Gets the project collection.
    /// </summary>
    /// <value>The <see cref="IProjectCollection"/> collection.</value>
    public virtual IProjectCollection Projects
    {
      get { return projects; }
    }

    /// <summary>
    /// Gets the corespunding tool window.
    /// </summary>
    /// <value><see cref="IToolWindow"/> instance.</value>
    public IToolWindow Window
    {
      get { return window; }
    }

    /// <summary>
    /// Gets the project's extensions.
    /// </summary>
    /// <param name="projectFactoryId">Project factory ID</param>
    /// <returns>Array of extensions.</returns>
    public String[] GetProjectExtensions(Guid projectFactoryId)
    {
      ProjectFactoryInfo info = projectFactories[projectFactoryId] as ProjectFactoryInfo;
      if (info == null)
        return null;
      else
        return info.Extensions;
    }

    /// <summary>
    /// Creates a project.
    /// </summary>
    /// <param name="factoryId">Project factory ID</param>
    /// <param name="projectPath">File path</param>
    /// <param name="createNew">Whether the new project should be created.</param>
    /// <returns>Created project.</returns>
    public IProject CreateProject(Guid factoryId, String projectPath, Boolean createNew)
    {
      // With no factory ID given, the factory is chosen by the path's extension. If that fails
      // too, GetFactory returns null and creation is aborted.
      if (factoryId == Guid.Empty)
        factoryId = SelectProjectFactory(projectPath);

      IProjectFactory factory = GetFactory(factoryId);
      if (factory == null)
        throw new OperationAbortedException();

      // A path is generated only when creating a new project. When opening with an empty path, the
      // empty path is passed through to the factory.
      if (String.IsNullOrEmpty(projectPath))
      {
        if (createNew)
          projectPath = GenerateProjectPath(factoryId);
      }
      return factory.CreateProject(projectPath, createNew);
    }

    /// <summary>
    /// Registers a project factory.
    /// </summary>
    /// <param name="factoryId">Project factory ID.</param>
    /// <param name="factory"><see cref="IProjectFactory"/> instance.</param>
    public void RegisterProjectFactory(Guid factoryId, IProjectFactory factory)
    {
      if (factoryId == Guid.Empty)
        throw new ArgumentException("Invalid factory ID.");

      if (factory == null)
        throw new ArgumentException("Factory cannot be null.");

      // A factory already known from the registry or cache keeps its info and only receives its
      // instance. An unknown ID gets a bare entry with no filters and no module.
      ProjectFactoryInfo info = projectFactories[factoryId] as ProjectFactoryInfo;
      if (info == null)
      {
        info = new ProjectFactoryInfo(null, factoryId, Guid.Empty, null);
        AddProjectFactory(info);
      }
      // An instance can be set only once per factory ID.
      if (info.Factory != null)
        throw new Exception("Factory instance is already set and cannot be overwritten.");
      info.Factory = factory;
    }

    /// <summary>
    /// Called when a project item's moniker is changed.
    /// </summary>
    /// <param name="project">Project.</param>
    /// <param name="item">The changed project item.</param>
    /// <param name="prevMoniker">Previous moniker of the project item.</param>
    public virtual void OnProjectItemChanged(IProject project, INode item, String prevMoniker)
    { }

    /// <summary>
    /// Unloads project service.
    /// </summary>
    public virtual void Unload()
    {
    }

    #region EVENTS

    /// <summary>
    /// Occurs when current project is changed.
    /// </summary>
    public event ProjectEventHandler CurrentProjectChanged
    {
      // The add and remove accessors lock on the instance, so concurrent subscriptions do not lose
      // handlers.
      [MethodImpl(MethodImplOptions.Synchronized)]
      add
      {
        curProjectChanged += value;
      }
      [MethodImpl(MethodImplOptions.Synchronized)]
      remove
      {
        curProjectChanged -= value;
      }
    }

    /// <summary>
    /// Occurs when project is added.
    /// </summary>
    public event ProjectEventHandler ProjectAdded
    {
      [MethodImpl(MethodImplOptions.Synchronized)]
      add
      {
        projectAdded += value;
      }
      [MethodImpl(MethodImplOptions.Synchronized)]
      remove
      {
        projectAdded -= value;
      }
    }

    /// <summary>
    /// Occurs when project is removed.
    /// </summary>
    public event ProjectEventHandler ProjectRemoved
    {
      [MethodImpl(MethodImplOptions.Synchronized)]
      add
      {
        projectRemoved += value;
      }
      [MethodImpl(MethodImplOptions.Synchronized)]
      remove
      {
        projectRemoved -= value;
      }
    }

    /// <summary>
    /// Occurs when project is saved.
    /// </summary>
    public event ProjectEventHandler ProjectSaved
    {
      [MethodImpl(MethodImplOptions.Synchronized)]
      add
      {
        projectSaved += value;
      }
      [MethodImpl(MethodImplOptions.Synchronized)]
      remove
      {
        projectSaved -= value;
      }
    }

    /// <summary>
    /// Occurs when project is closing.
    /// </summary>
    public event ProjectClosingEventHandler ProjectClosing
    {
      add
      {
        // The list is created on the first subscription and dropped when the last handler is
        // removed. A null list therefore means there are no subscribers.
        if (projectClosing == null)
          projectClosing = new List<ProjectClosingEventHandler>();
        projectClosing.Add(value);
      }
      remove
      {
        if (projectClosing == null)
          return;
        projectClosing.Remove(value);
        if (projectClosing.Count == 0)
          projectClosing = null;
      }
    }

    #endregion

    #region ICacheable Members
    /// <summary>
    /// Discards the data that was loaded from a cache.
    /// </summary>
    public void DiscardLoadedData()
    {
      // Cached factories that are disposable are disposed before the maps are cleared, so a later
      // GetFactory call reloads them from their modules.
      foreach (ProjectFactoryInfo info in projectFactories.Values)
        if (info.Factory is IDisposable)
          ((IDisposable)info.Factory).Dispose();
      projectFactories.Clear();
      factoriesByExtension.Clear();
    }

    /// <summary>
    /// Loads internal state from the specified input <see cref="Stream"/> object that was created by the <see cref="AbstractProjectService.SaveToCache"/> method previously.
    /// </summary>
    /// <param name="stream">The <see cref="Stream"/> object that contains the instance's internal state.</param>
    public void LoadFromCache(Stream stream)
    {
      // Initialize runs only once, even when the cache is reloaded.
      if (!isInit)
      {
        isInit = true;
        Initialize();
      }

      // factories
      int factoriesCount = StreamHelper.ReadInt(stream);
      for (int i = 0; i < factoriesCount; i++)
      {
        Guid factoryId = StreamHelper.ReadGuid(stream);
        Guid moduleId = StreamHelper.ReadGuid(stream);
        String name = StreamHelper.ReadString(stream);
        // Filters are passed as null here and the arrays are filled directly, because the stored
        // extensions are already normalized.
        ProjectFactoryInfo factoryInfo = new ProjectFactoryInfo(name, factoryId, moduleId, null);
        int cnt = StreamHelper.ReadInt(stream);
        factoryInfo.DialogFilters = new String[cnt];
        factoryInfo.Extensions = new String[cnt];
        for (int j = 0; j < cnt; j++)
        {
          factoryInfo.DialogFilters[j] = StreamHelper.ReadString(stream);
          factoryInfo.Extensions[j] = StreamHelper.ReadString(stream);
        }
        // Going through AddProjectFactory rebuilds the extension index and drops factories whose
        // module is no longer registered.
        AddProjectFactory(factoryInfo);
      }
    }

    /// <summary>
    /// Saves the instance's internal state to the specified output <see cref="Stream"/> object that then can be loaded using the <see cref="AbstractProjectService.LoadFromCache"/> method.
    /// </summary>
    /// <param name="stream">The <see cref="Stream"/> object to which the instance's internal state is saved.</param>
    public void SaveToCache(Stream stream)
    {
      // The registry is read only when the cache is written. This write order must match the read
      // order in LoadFromCache: ID, module ID, name, count, then each filter and extension pair.
      AddFactoriesFromRegistry();

      ICollection values = projectFactories.Values;
      StreamHelper.WriteInt(stream, values.Count);
      foreach (ProjectFactoryInfo info in values)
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
  }
}
