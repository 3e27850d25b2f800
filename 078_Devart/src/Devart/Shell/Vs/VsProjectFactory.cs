/*
 * Lets the Visual Studio shell create projects through IVsProjectFactory while a subclass's
 * CreateVsProject does the actual construction. A CreateProject call goes through
 * CreateVsProjectEx, which either copies a template file into the target folder or opens the given
 * file in place, builds the project and sites it with the service provider stored by SetSite. The
 * project is then returned as the interface the shell asked for. Dispose, also reached through
 * Close, drops that provider, so projects created after it are sited with null.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;
using VSConstants = Microsoft.VisualStudio.VSConstants;
using VSShell = Microsoft.VisualStudio.Shell.Interop;
using OLE = Microsoft.VisualStudio.OLE.Interop;
using Devart.Shell.Vs;
using Microsoft.VisualStudio.Shell.Interop;

namespace Devart.Shell.Vs
{
  public abstract class VsProjectFactory : IDisposable, IVsProjectFactory, IProjectFactory
  {
    private OLE.IServiceProvider oleServiceProvider;

    public abstract VsProject CreateVsProject(string filename, bool load);

    public VsProjectFactory()
    {
    }

    /// <summary>
    /// The GUID of the runtime type, so each subclass reports its own.
    /// </summary>
    public virtual Guid ProjectType
    {
      get { return GetType().GUID; }
    }

    /// <summary>
    /// Refuses every request while the provider, if it is an IVsDatabasePackage, reports a load
    /// error; otherwise accepts any request carrying the clone or open flag.
    /// </summary>
    public virtual bool CanCreateProject(string filename, VsCreateProjFlags flags)
    {
      if (oleServiceProvider is IVsDatabasePackage && ((IVsDatabasePackage)oleServiceProvider).ShowLoadError(true))
        return false;

      if ((flags & (VsCreateProjFlags.CloneFile | VsCreateProjFlags.OpenFile)) != 0)
        return true;
      return false;
    }

    /// <summary>
    /// Clone copies filename to location plus name, creating the folder when missing; File.Copy
    /// throws if that file exists, which is traced and turned into null. If construction then
    /// throws or returns null, the copied file is deleted, while an opened file is never touched.
    /// </summary>
    public virtual VsProject CreateVsProjectEx(string filename, string location, string name, VsCreateProjFlags flags, out bool canceled)
    {
      canceled = false;
      string fullProjectPath;
      bool loadedProject;
      try
      {
        if ((flags & VsCreateProjFlags.CloneFile) != 0)
        {
          loadedProject = false;
          fullProjectPath = System.IO.Path.Combine(location, name);
          if (!System.IO.Directory.Exists(location))
            System.IO.Directory.CreateDirectory(location);
          File.Copy(filename, fullProjectPath);
        }
        else if ((flags & VsCreateProjFlags.OpenFile) != 0)
        {
          loadedProject = true;
          fullProjectPath = filename;
        }
        else
          return null;
      }
      catch (Exception ex)
      {
        ServiceManager.TraceException(this, ex);
        return null;
      }

      VsProject project;
      try
      {
        project = CreateVsProject(fullProjectPath, loadedProject);
      }
      catch
      {
        if (!loadedProject)
          File.Delete(fullProjectPath);
        throw;
      }

      if (project == null)
      {
        if(!loadedProject)
          File.Delete(fullProjectPath);  
        return null;
      }

      project.SetSite(oleServiceProvider);

      return project;
    }

    #region IVsProjectFactory Members (Advanced Project Managment)

    /// <summary>
    /// Only maps the bool to 1 or 0; the call itself always returns S_OK.
    /// </summary>
    int IVsProjectFactory.CanCreateProject(string pszFilename, uint grfCreateFlags, out int pfCanCreate)
    {
      if (CanCreateProject(pszFilename, (VsCreateProjFlags)grfCreateFlags))
        pfCanCreate = 1;
      else
        pfCanCreate = 0;
      return VSConstants.S_OK;
    }

    int IVsProjectFactory.Close()
    {
      Dispose();
      return VSConstants.S_OK;
    }

    /// <summary>
    /// A null project means canceled (S_OK with pfCanceled = 1) or failure
    /// (OLE_E_PROMPTSAVECANCELLED); exceptions are handled here and end as failure.
    /// </summary>
    int IVsProjectFactory.CreateProject(string pszFilename, string pszLocation, string pszName, uint grfCreateFlags,
        ref Guid iidProject, out IntPtr ppvProject, out int pfCanceled)
    {
      ppvProject = IntPtr.Zero;
      pfCanceled = 0;
      
      bool canceled = false;
          
      VsProject project = null;
      IntPtr requestedInterface;

      try
      {
        project = CreateVsProjectEx(pszFilename, pszLocation,
          pszName, (VsCreateProjFlags)grfCreateFlags, out canceled);
      }
      catch(Exception ex)
      {
        ServiceManager.HandleException(this, ex);
      }

      if (project == null)
      {
        if (canceled)
        {
          pfCanceled = 1;
          return VSConstants.S_OK;
        }
        return VSConstants.OLE_E_PROMPTSAVECANCELLED;
      }

      // obtain the requested interface for the caller
      ppvProject = Marshal.GetIUnknownForObject(project);
      // The IUnknown reference is released after QueryInterface, so the caller owns only the
      // reference to the requested interface; an unsupported iid leaves it zero and yields E_FAIL.
      Marshal.QueryInterface(ppvProject, ref iidProject, out requestedInterface);
      Marshal.Release(ppvProject);
      ppvProject = requestedInterface;
    
      if (ppvProject == IntPtr.Zero)
        return VSConstants.E_FAIL;
      
      return VSConstants.S_OK;
    }

    int IVsProjectFactory.SetSite(
        OLE.IServiceProvider psp)
    {
      // A null provider is ignored, so the one stored earlier stays.
      if (psp != null)
        oleServiceProvider = psp;
      return VSConstants.S_OK;
    }

    #endregion

    #region IProjectFactory members

    public virtual string Extension
    {
      get { return string.Empty; }
    }

    public virtual string Filter
    {
      get { return string.Empty; }
    }

    /// <summary>
    /// Delegates to the project service with an empty type GUID rather than ProjectType.
    /// </summary>
    public virtual IProject CreateProject(string projectPath, bool isNew)
    {
      return ServiceManager.Projects.CreateProject(Guid.Empty, projectPath, isNew);
    }

    #endregion

    #region IDiposable Members

    public void Dispose()
    {
      oleServiceProvider = null;
    }

    #endregion
  }
}
