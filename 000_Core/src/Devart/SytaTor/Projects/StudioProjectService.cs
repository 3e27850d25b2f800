using System;
using System.Collections.Generic;
using System.IO;
using Devart.Shell;

namespace Devart.SytaTor.Projects
{
  /// <summary>
  /// The standalone studio's project service and workspace (the shell casts its project service to
  /// IProjectWorkspace to open, add, save and close projects): the open projects, the current one being the
  /// first, and the project factories by extension.
  /// </summary>
  public class StudioProjectService : IProjectService, IProjectWorkspace, IService
  {
    private sealed class ProjectList : List<IProject>, IProjectCollection
    {
      public IProject this[string moniker]
      {
        get { return Find(p => string.Equals(p.ProjectPath, moniker, StringComparison.OrdinalIgnoreCase)); }
      }
    }

    private readonly ProjectList projects = new ProjectList();
    private readonly Dictionary<Guid, IProjectFactory> factories = new Dictionary<Guid, IProjectFactory>();

    public StudioProjectService()
    {
      factories.Add(DbProjectFactory.FactoryGuid, new DbProjectFactory());
    }

    public IProject CurrentProject
    {
      get { return projects.Count > 0 ? projects[0] : null; }
    }

    public IProjectCollection Projects
    {
      get { return projects; }
    }

    public IToolWindow Window
    {
      get { return null; }
    }

    /// <summary>Null when no factory makes projects of the path's kind, or the factory gives none.</summary>
    public IProject CreateProject(Guid factoryId, string projectPath, bool createNew)
    {
      if (factoryId == Guid.Empty)
        factoryId = SelectProjectFactory(projectPath);
      IProjectFactory factory;
      if (!factories.TryGetValue(factoryId, out factory))
        return null;
      return factory.CreateProject(projectPath, createNew);
    }

    public Guid SelectProjectFactory(string projectPath)
    {
      string extension = string.IsNullOrEmpty(projectPath) ? string.Empty : Path.GetExtension(projectPath).TrimStart('.');
      foreach (KeyValuePair<Guid, IProjectFactory> pair in factories)
        if (string.Equals(pair.Value.Extension, extension, StringComparison.OrdinalIgnoreCase))
          return pair.Key;
      return Guid.Empty;
    }

    /// <summary>
    /// The factory's extension; for no factory (the shell's Open dialog asks so, and takes each answer as an entry of
    /// its filter) each factory's filter.
    /// </summary>
    public string[] GetProjectExtensions(Guid projectFactoryId)
    {
      if (projectFactoryId == Guid.Empty)
        return new List<IProjectFactory>(factories.Values).ConvertAll(f => f.Filter).ToArray();
      IProjectFactory factory;
      return factories.TryGetValue(projectFactoryId, out factory) ? new[] { factory.Extension } : null;
    }

    public string GetOpenDialogFilter()
    {
      List<string> filters = new List<string>();
      foreach (IProjectFactory factory in factories.Values)
        filters.Add(factory.Filter);
      return string.Join("|", filters.ToArray());
    }

    public void OnProjectItemChanged(IProject project, INode item, string prevMoniker)
    {
    }

    public event ProjectEventHandler CurrentProjectChanged;
    public event ProjectEventHandler ProjectAdded;
    public event ProjectEventHandler ProjectRemoved;
    public event ProjectEventHandler ProjectSaved;
    public event ProjectClosingEventHandler ProjectClosing;

    #region IProjectWorkspace

    public bool OpenProject(string fileName)
    {
      return SelectProjectFactory(fileName) != Guid.Empty && ServiceManager.UIShell.OpenProject(fileName);
    }

    public bool IsProjectOpened(IProject project)
    {
      return projects.Contains(project);
    }

    public bool AddProject(IProject project)
    {
      if (project == null || projects.Contains(project))
        return false;
      projects.Add(project);
      if (ProjectAdded != null)
        ProjectAdded(project);
      if (projects.Count == 1 && CurrentProjectChanged != null)
        CurrentProjectChanged(project);
      return true;
    }

    /// <summary>Removes the project (all projects for null) unless a ProjectClosing handler keeps it.</summary>
    public bool RemoveProject(IProject project)
    {
      foreach (IProject item in project == null ? projects.ToArray() : new[] { project })
      {
        bool handled = false;
        if (ProjectClosing != null)
          ProjectClosing(item, ref handled);
        if (handled)
          return false;
        projects.Remove(item);
        if (ProjectRemoved != null)
          ProjectRemoved(item);
      }
      if (CurrentProjectChanged != null)
        CurrentProjectChanged(CurrentProject);
      return true;
    }

    public bool PreSaveProject(IProject project, ref SaveOptions saveOptions, ref string fileName)
    {
      if (string.IsNullOrEmpty(fileName))
        fileName = project.ProjectPath;
      return !string.IsNullOrEmpty(fileName);
    }

    public bool SaveProject(IProject project, ref SaveOptions saveOptions, ref string fileName)
    {
      project.Save(string.IsNullOrEmpty(fileName) ? project.ProjectPath : fileName);
      if (ProjectSaved != null)
        ProjectSaved(project);
      return true;
    }

    public void OnWorkspaceSaved()
    {
    }

    #endregion

    public void Unload()
    {
      projects.Clear();
    }
  }
}
