/*
 * Serves as a base for Visual Studio project factories. VS first passes its service provider to
 * SetSite, then asks CanCreateProject, then calls CreateProject. CreateVsProjectEx copies the
 * source file for a clone or uses it as is for an open, hands the path to the subclass's
 * CreateVsProject and sites the resulting project. CreateProject then returns a COM pointer for
 * the interface VS asked for. Close and Dispose only drop the stored service provider.
 */
using System;
using System.Runtime.InteropServices;
namespace Devart.SytaTor.Vs
{
  using Microsoft.VisualStudio.Shell.Interop;
  using Devart.SytaTor.Utils;
  using Microsoft.VisualStudio;
  using Microsoft.VisualStudio.OLE.Interop;

  public abstract class VsProjectFactory : IDisposable, IVsProjectFactory, Devart.SytaTor.IProjectFactory
  {
    public VsProjectFactory()
    {
    }

    public virtual Guid ProjectType
    {
      // Read from the Guid attribute of the concrete subclass.
      get { return this.GetType().GUID; }
    }

    public virtual bool CanCreateProject(string filename, VsCreateProjFlags flags)
    {
      // When the site is a database package, ShowLoadError returning true makes the factory
      // refuse.
      if (_sp is IVsDatabasePackage && (_sp as IVsDatabasePackage).ShowLoadError(true))
      {
        return false;
      }

      if ((flags & (VsCreateProjFlags.CloneFile | VsCreateProjFlags.OpenFile)) != 0)
      {
        return true;
      }
      return false;
    }

    public virtual VsProject CreateVsProjectEx(string filename, string location, string name, VsCreateProjFlags flags, out bool canceled)
    {
      canceled = false;
      string fn;
      bool load;
      try
      {
        // CloneFile is checked first, so if both flags are set the file is copied.
        if ((flags & VsCreateProjFlags.CloneFile) != 0)
        {
          load = false;
          // The two parts are joined as given, so location must end with a path separator. For
          // example, "C:\P\" and "a.x" give "C:\P\a.x".
          fn = location + name;
          System.IO.File.Copy(filename, fn);
        }
        else if ((flags & VsCreateProjFlags.OpenFile) != 0)
        {
          load = true;
          fn = filename;
        }
        else
        {
          return null;
        }
      }
      catch (Exception ex)
      {
        // A failed copy, for example when the target already exists, is traced and gives null.
        Tracer.WriteException(ex);
        return null;
      }
      VsProject info = CreateVsProject(fn, load);
      if (info == null)
      {
        // If the subclass creates no project, the cloned copy is deleted; an opened file is left
        // as it is.
        if (!load)
        {
          System.IO.File.Delete(fn);
        }
        return null;
      }
      info.SetSite(_sp);
      return info;
    }

    #region IVsProjectFactory Members

    int IVsProjectFactory.CanCreateProject(string pszFilename, uint grfCreateFlags, out int pfCanCreate)
    {
      if (CanCreateProject(pszFilename, (VsCreateProjFlags)grfCreateFlags))
      {
        pfCanCreate = VSConstants.TRUE;
      }
      else
      {
        pfCanCreate = VSConstants.FALSE;
      }
      return VSConstants.S_OK;
    }

    int IVsProjectFactory.Close()
    {
      Dispose();
      return VSConstants.S_OK;
    }

    int IVsProjectFactory.CreateProject(string pszFilename, string pszLocation, string pszName, uint grfCreateFlags, ref Guid iidProject, out IntPtr ppvProject, out int pfCanceled)
    {
      ppvProject = IntPtr.Zero;
      pfCanceled = VSConstants.FALSE;
      bool canceled = false;
      VsProject project = null;
      try
      {
        project = CreateVsProjectEx(pszFilename, pszLocation, pszName, (VsCreateProjFlags)grfCreateFlags, out canceled);
      }
      catch (Exception ex)
      {
        Tracer.WriteException(ex);
        ServiceManager.Messages.ShowError(null, ex);
      }
      if (project == null)
      {
        // canceled is reported as a successful call with pfCanceled set; any other null result
        // returns an error code.
        if (canceled)
        {
          pfCanceled = VSConstants.TRUE;
          return VSConstants.S_OK;
        }
        return -2147221492;
      }
      // GetIUnknownForObject adds a reference. After QueryInterface adds one for the requested
      // interface, the IUnknown reference is released, so only the queried pointer is handed out.
      // If the interface is not supported, queried is zero and E_FAIL is returned.
      ppvProject = Marshal.GetIUnknownForObject(project);
      IntPtr queried;
      Marshal.QueryInterface(ppvProject, ref iidProject, out queried);
      Marshal.Release(ppvProject);
      ppvProject = queried;
      if (ppvProject == IntPtr.Zero)
      {
        return VSConstants.E_FAIL;
      }
      return VSConstants.S_OK;
    }

    int IVsProjectFactory.SetSite(IServiceProvider psp)
    {
      // A null provider leaves the previous site in place.
      if (psp != null)
      {
        _sp = psp;
      }
      return VSConstants.S_OK;
    }
    #endregion

    #region IProjectFactory Members

    public virtual string Extension
    {
      get { return string.Empty; }
    }

    public virtual string Filter
    {
      get { return string.Empty; }
    }

    public virtual Guid Provider
    {
      get { return Guid.Empty; }
    }

    public abstract VsProject CreateVsProject(string filename, bool load);

    public virtual Devart.SytaTor.IProject CreateProject(string projectPath, bool isNew)
    {
      return Devart.SytaTor.ServiceManager.Projects.CreateProject(System.Guid.Empty, projectPath, isNew);
    }
    #endregion

    private IServiceProvider _sp;

    #region IDisposable Members

    public void Dispose()
    {
      _sp = null;
    }
    #endregion
  }
}
