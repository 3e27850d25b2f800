using System;
using System.ComponentModel.Design;
using System.Reflection;
using EnvDTE;

/// <summary>
/// The package's form designer service (054's SytaTorVsModule creates it over the host's DTE; no file held it): the
/// designer host is that of the active document's first visible window that is a designer, and a reference goes to
/// the project of the designed item.
/// </summary>
internal sealed class FormDesignerService : FormDesignerServiceBase
{
  private DTE dte;

  public FormDesignerService(DTE dte)
  {
    this.dte = dte;
  }

  public override void Unload()
  {
    RegisteredDesigners.Clear();
    dte = null;
  }

  public override IDesignerHost GetDesignerHost()
  {
    Document document = dte != null ? dte.ActiveDocument : null;
    if (document != null)
      foreach (Window window in document.Windows)
        if (window.Visible && window.Object is IDesignerHost)
          return (IDesignerHost)window.Object;
    return null;
  }

  /// <summary>Adds the assembly by its simple name to the references of the designed item's project (a project
  /// whose automation object has a References list); false when there is no such project.</summary>
  public override bool AddReference(Assembly assembly)
  {
    IDesignerHost host = GetDesignerHost();
    ProjectItem item = host != null ? host.GetService(typeof(ProjectItem)) as ProjectItem : null;
    if (item == null || item.ContainingProject.Object == null)
      return false;
    try
    {
      ((dynamic)item.ContainingProject.Object).References.Add(assembly.GetName().Name);
      return true;
    }
    catch (Microsoft.CSharp.RuntimeBinder.RuntimeBinderException)
    {
      return false;
    }
  }
}
