using System;
using System.Collections.Generic;
using Devart.Shell;

namespace Devart.SytaTor.Projects
{
  /// <summary>
  /// A build configuration of a database project for a server kind: where the build writes (output path and target
  /// name, one script or a batch), and how the script is made (objects recreated or kept, regions, full paths,
  /// references checked, errors ignored). Its settings are also read and written by name.
  /// </summary>
  public class ProjectConfiguration<TServerInformation> : IProjectConfiguration
    where TServerInformation : IServerInformation, new()
  {
    private readonly Dictionary<string, object> properties = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);

    public ProjectConfiguration(string name, IProject project)
    {
      Name = name;
      Project = project;
      OutputType = OutputType.SingleFile;
      ServerInformation = new TServerInformation();
    }

    public string Name { get; private set; }

    public IProject Project { get; private set; }

    public TServerInformation ServerInformation { get; private set; }

    public OutputType OutputType { get; set; }

    public string OutputPath { get; set; }

    public string TargetName { get; set; }

    public bool RecreateObjects { get; set; }

    public bool KeepOriginalObjects { get; set; }

    public bool Regions { get; set; }

    public bool FullPaths { get; set; }

    public bool CheckReferences { get; set; }

    public bool IgnoreErrors { get; set; }

    private static int lastOperationId;

    /// <summary>The build order is kept as the "BuildOrder" setting; without it the scripts build in the project's order.</summary>
    public void ResetBuildOrder()
    {
      properties.Remove("BuildOrder");
    }

    /// <summary>A database project's configuration has every update operation; it runs while no other runs.</summary>
    public virtual bool SupportsOperation(ProjectUpdateOperation operation, ref bool enabled)
    {
      IProjectUpdateManager manager = ServiceManager.GetService<IProjectUpdateManager>();
      enabled = Project != null && manager != null && !manager.IsBusy;
      return Enum.IsDefined(typeof(ProjectUpdateOperation), operation);
    }

    public virtual void PerformOperation(ProjectUpdateOperation operation, object parameter, int operationFlags, out int operationId)
    {
      operationId = System.Threading.Interlocked.Increment(ref lastOperationId);
      ServiceManager.GetService<IProjectUpdateManager>().StartUpdateProject(Project, this, operation, operationFlags);
    }

    public virtual bool IsPropertySupported(string propertyName)
    {
      return GetType().GetProperty(propertyName) != null || properties.ContainsKey(propertyName);
    }

    public virtual object GetProperty(string propertyName)
    {
      var property = GetType().GetProperty(propertyName);
      if (property != null)
        return property.GetValue(this, null);
      object value;
      return properties.TryGetValue(propertyName, out value) ? value : null;
    }

    public virtual void SetProperty(string propertyName, object value)
    {
      var property = GetType().GetProperty(propertyName);
      if (property != null && property.CanWrite)
        property.SetValue(this, value, null);
      else
        properties[propertyName] = value;
    }
  }
}
