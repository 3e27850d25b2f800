using System;
using System.IO;
using Devart.Shell;
using Devart.Shell.Common;

namespace Devart.SytaTor.Projects
{
  /// <summary>
  /// The factory of the studio's database projects (<see cref="DbProject"/>): a new project at a path, or the one
  /// that a project file holds.
  /// </summary>
  public class DbProjectFactory : IProjectFactory
  {
    public static readonly Guid FactoryGuid = new Guid("6E0B0E43-51A4-4F77-9C0E-2B8D2C5F3A10");

    public string Extension
    {
      get { return "dbp"; }
    }

    public string Filter
    {
      get { return "Database Projects (*.dbp)|*.dbp"; }
    }

    /// <summary>
    /// Null when an existing project is asked for and the file is missing or is no project file. A new project with
    /// no path (001's project wizard asks so) is placed in the documents folder, as NewProject1.dbp in its own folder.
    /// </summary>
    public IProject CreateProject(string projectPath, bool isNew)
    {
      if (isNew && string.IsNullOrEmpty(projectPath))
        projectPath = Devart.Shell.Utils.MiscUtils.GenerateProjectPath("NewProject", "." + Extension,
          Devart.Shell.Common.Utils.RegUtils.GetDocumentDirectoryFromRegistry(), true);
      if (!isNew && !File.Exists(projectPath))
        return null;
      DbProject project = new DbProject(projectPath, isNew);
      if (!isNew)
      {
        try
        {
          project.Load();
        }
        catch (System.Xml.XmlException e)
        {
          Tracer.WriteException(e);
          return null;
        }
      }
      return project;
    }
  }
}
