/*
 * Connects the shell's project abstraction to the Visual Studio solution, build manager and
 * selection services. Initialize sets up the service provider and a window object, then subscribes
 * this object to solution, update and selection events. It keeps the cookies that Unload later
 * hands back to unsubscribe. Solution events keep the inherited projects list in step, selection
 * events raise current-project changes, and update events become UpdateStarting and UpdateDone,
 * where a starting handler can cancel the update. The save, start, cancel and busy members call
 * the solution and build manager directly, so Initialize must have run first.
 */
using System;
using System.Runtime.InteropServices;
using System.Collections.Generic;

using Microsoft.VisualStudio;
using Microsoft.VisualStudio.Shell.Interop;

using Devart.Shell;
using Devart.Shell.Vs;

namespace YX
{
  /// <summary>
  /// The same instance is the sink for three Visual Studio event interfaces, so it has to stay
  /// alive and subscribed from Initialize until Unload.
  /// </summary>
  internal sealed class VsProjectService : AbstractProjectService, IProjectUpdateManager
    , IVsSolutionEvents, IVsUpdateSolutionEvents2, IVsSelectionEvents
  {
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    protected override void Initialize()
    {
      // Every later service lookup in this class goes through serviceProvider, so it has to be set
      // before anything else here.
      serviceProvider = (IVsServiceProvider)(Devart.Shell.ServiceManager.Globals[sT.Hml]);
      window = new NLw(serviceProvider, lm.PII, null, null);
      ((eLC)ServiceManager.Windows).Xhh(window);

      base.Initialize();

      // Each Advise call below returns a cookie that is stored in a field, and Unload passes the
      // same cookie back to unsubscribe.
      buildManager = ((System.IServiceProvider)serviceProvider).GetService(typeof(SVsSolutionBuildManager)) as IVsSolutionBuildManager2;
      buildManager.AdviseUpdateSolutionEvents(this, out updateEventsCookie);
      solution = serviceProvider.GetService(typeof(SVsSolution).GUID) as IVsSolution;
      solution.AdviseSolutionEvents(this, out solutionEventsCookie);
	  
      monitorSelection = serviceProvider.GetService(typeof(SVsShellMonitorSelection).GUID) as IVsMonitorSelection;
      monitorSelection.AdviseSelectionEvents(this, out selectionEventsCookie);

      ((ICommandTarget)ServiceManager.Shell).RegisterCommandHandlers("ConfigurationManager", "Project", InvokeDefault, null);
    }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public override void Unload()
    {
      // Unsubscribes in the reverse order of Initialize. Each block is guarded by a null check and
      // clears its reference, so a second Unload call skips the parts already released.
      if (monitorSelection != null)
      {
        monitorSelection.UnadviseSelectionEvents(selectionEventsCookie);
        monitorSelection = null;
      }
      if (solution != null)
      {
        solution.UnadviseSolutionEvents(solutionEventsCookie);
        solutionEventsCookie = 0;
        solution = null;
      }
      if (buildManager != null)
      {
        buildManager.UnadviseUpdateSolutionEvents((uint)updateEventsCookie);
        updateEventsCookie = 0;
        buildManager = null;
      }

      // Empties the project list that the solution event handlers below maintain.
      if (projects != null)
      {
        projects.Clear();
        projects = null;
      }
    }

    #region Etc

    /// <summary>
    /// Counts the selected items whose hierarchy reports a name. If none are counted but the
    /// selection is a single concrete item, it returns 1; it returns 0 when there is no provider,
    /// no selection service or a failed query.
    /// </summary>
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    internal int GetSelectedItemCount()
    {
      if (serviceProvider == null)
        return 0;

      IVsMonitorSelection selection = ((System.IServiceProvider)serviceProvider).GetService(typeof(SVsShellMonitorSelection)) as IVsMonitorSelection;
      if (selection == null)
        return 0;

      System.IntPtr hierarchyPtr = System.IntPtr.Zero;

      System.IntPtr selectionContainerPtr = System.IntPtr.Zero;

      uint itemid = VSConstants.VSITEMID_NIL;
      IVsMultiItemSelect multiItemSelect = null;

      uint itemCount = 0, i;

      // A failing HRESULT is treated as an empty selection. GetCurrentSelection hands back
      // referenced COM pointers, and only the multi-item object is used later, so both raw
      // pointers are released at once.
      if (selection.GetCurrentSelection(out hierarchyPtr, out itemid, out multiItemSelect, out selectionContainerPtr) != VSConstants.S_OK)
        return 0;
      if (selectionContainerPtr != IntPtr.Zero)
        Marshal.Release(selectionContainerPtr);
      if (hierarchyPtr != IntPtr.Zero)
        Marshal.Release(hierarchyPtr);

      int result = 0;
      // An item counts only if it has a hierarchy that answers VSHPROPID_Name with success and a
      // non-null value.
      if (multiItemSelect != null)
      {
        int fSingleHierarchy;
        multiItemSelect.GetSelectionInfo(out itemCount, out fSingleHierarchy);
        if (itemCount != 0)
        {
          VSITEMSELECTION[] selItems = new VSITEMSELECTION[itemCount];
          multiItemSelect.GetSelectedItems(0, itemCount, selItems);
          for (i = 0; i < itemCount; i++)
          {
            object itemName;
            if (selItems[i].pHier != null &&
              selItems[i].pHier.GetProperty(selItems[i].itemid, (int)__VSHPROPID.VSHPROPID_Name, out itemName) >= 0
              && itemName != null)
            {
              result++;
            }
          }
        }
      }
      // The released pointer is only compared with zero here, as a sign that a hierarchy was
      // selected. Example: one file selected with no multi-select object leaves result at 0 with a
      // real itemid, so 1 is returned; a selected project root gives VSITEMID_ROOT and stays 0.
      if (result == 0 && (hierarchyPtr != IntPtr.Zero) && (itemid != VSConstants.VSITEMID_NIL) && (itemid != VSConstants.VSITEMID_ROOT) && (itemid != VSConstants.VSITEMID_SELECTION))
        result = 1;

      return result;
    }

    #endregion

    #region IProjectUpdateManager Members

    /// <summary>
    /// Calls the handlers in subscription order over a snapshot array, so a handler may subscribe
    /// or unsubscribe during the call. It stops at the first handler that sets Cancel and returns
    /// true, and later handlers are not called.
    /// </summary>
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    private bool OnUpdateStarting(ProjectUpdateStartingEventArgs project)
    {
      if (updateStartingHandlers != null)
      {
        foreach (EventHandler<ProjectUpdateStartingEventArgs> d in updateStartingHandlers.ToArray())
        {
          d(this, project);
          if (project.Cancel)
            return true;
        }
      }
      return false;
    }

    /// <summary>
    /// Raised both for each project configuration and once per solution update, in the second case
    /// with a null project, so handlers must accept a null project.
    /// </summary>
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    private void OnUpdateDone(ProjectUpdateDoneEventArgs project)
    {
      if (updateDoneHandler != null)
        updateDoneHandler(this, project);
    }

    #region Properties

    #region CurrentProject Property
    public override IProject CurrentProject
    {
      [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
      get
      {
        IntPtr hierarchyPtr;
        uint itemId;
        IVsMultiItemSelect multiItemSelect;
        IntPtr selectionContainerPtr;

        // Only the hierarchy pointer is used: the multi-select object is dropped and the container
        // pointer released to balance the references GetCurrentSelection returns.
        monitorSelection.GetCurrentSelection(out hierarchyPtr, out itemId, out multiItemSelect, out selectionContainerPtr);
        multiItemSelect = null;

        if (selectionContainerPtr != IntPtr.Zero)
          Marshal.Release(selectionContainerPtr);
        if (hierarchyPtr == IntPtr.Zero)
          return null;

        // GetObjectForIUnknown gives the wrapper its own reference, so releasing the raw pointer
        // afterwards only balances the one from GetCurrentSelection.
        IProject result = VsProjUtil.Hier2Proj((IVsHierarchy)Marshal.GetObjectForIUnknown(hierarchyPtr));
        Marshal.Release(hierarchyPtr);
        return result;
      }
    }
    #endregion
    #endregion

    #region Methods
    #region Save Method

    /// <summary>
    /// Cancel reports success without saving. A project with no hierarchy saves itself to its own
    /// path on FinalSave, or on NoSave if it is not new, and fails otherwise. A linked project goes
    /// through IVsSolution.SaveSolutionElement, and OnProjectSaved runs only on S_OK.
    /// </summary>
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public bool SaveProject(IProject project, SaveOptions options)
    {
      if (project == null)
        return false;
      if (options == SaveOptions.Cancel)
        return true;

      IVsHierarchy hier = VsProjUtil.Proj2Hier(project, serviceProvider);
      if (hier == null)
      {
        if (options == SaveOptions.FinalSave || (!project.IsNew && options == SaveOptions.NoSave))
        {
          project.Save(project.ProjectPath);
          return true;
        }
        return false;
      }

      // Force maps to 1, FinalSave to 32, and NoSave or any other option to 0. Example: FinalSave
      // on a linked project calls SaveSolutionElement(32, hier, 0).
      uint flags = 0;
      if (options == SaveOptions.Force)
        flags |= 1u;
      else if (options == SaveOptions.NoSave)
        flags |= 0u;
      else if (options == SaveOptions.FinalSave)
        flags |= 32u;

      int res = solution.SaveSolutionElement(flags, hier, 0);
      if (res == VSConstants.S_OK)
        OnProjectSaved(project);
      return res == VSConstants.S_OK;
    }
    #endregion

    #region CanCancelProjectUpdate Method

    public bool CanCancelProjectUpdate
    {
      [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
      get
      {
        // The build manager answers through an int out value, and any nonzero value means true.
        int fCanCancel = 0;
        buildManager.CanCancelUpdateSolutionConfiguration(out fCanCancel);
        return fCanCancel != 0;
      }
    }

    #endregion

    #region ExecutingOperation Method
    public ProjectUpdateOperation ExecutingOperation
    {
      [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
      get { return ProjectUpdateOperation.Unknown; }
    }
    #endregion

    #region IsBusy Method

    public bool IsBusy
    {
      [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
      get
      {
        // Same int-to-bool rule as CanCancelProjectUpdate: nonzero means the build manager is
        // busy.
        int pfBuildManagerBusy = 0;
        buildManager.QueryBuildManagerBusy(out pfBuildManagerBusy);
        return pfBuildManagerBusy != 0;
      }
    }

    #endregion

    #region StartUpdateProject Method
    /// <summary>
    /// Maps the operation onto the upper-word action flags that UpdateProjectCfg_Begin and
    /// UpdateProjectCfg_Done decode back, and throws for Unknown or any other value. A null project
    /// updates the whole solution; otherwise only the given project in one configuration is
    /// updated.
    /// </summary>
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public void StartUpdateProject(IProject project, string configurationName, ProjectUpdateOperation operation, int updateCount)
    {
      // Stored so that UpdateProjectCfg_Begin reports this count in every starting event until the
      // next call.
      this.updateCount = updateCount;
      uint operationFlags = 0;
      switch (operation)
      {
        case ProjectUpdateOperation.Build:
          operationFlags |= 0x00010000u;
          break;
        case ProjectUpdateOperation.Clean:
          operationFlags |= 0x00100000u;
          break;
        case ProjectUpdateOperation.Rebuild:
          operationFlags |= 0x00400000u;
          break;
        case ProjectUpdateOperation.Deploy:
          operationFlags |= 0x00020000u;
          break;
        default:
          throw new ArgumentException("Invalid update operation.", "operation");
      }

      int res;

      if (project == null)
        res = buildManager.StartSimpleUpdateSolutionConfiguration(operationFlags, 0, 0);

      else
      {
        IVsHierarchy hier = VsProjUtil.Proj2Hier(project, serviceProvider);
        if (hier == null)
          throw new ArgumentException("Specified project is not linked with any IVsHierarchy", "project");

        IVsCfgProvider2 prov = null;
        object pVar = null;
        // Tries the hierarchy's configuration provider property first, then falls back to
        // IVsGetCfgProvider. Only the IVsCfgProvider2 form is accepted, and without it the method
        // throws.
        hier.GetProperty(VSConstants.VSITEMID_ROOT, (int)__VSHPROPID.VSHPROPID_ConfigurationProvider, out pVar);
        prov = pVar as IVsCfgProvider2;

        if (prov == null && hier is IVsGetCfgProvider)
        {
          IVsCfgProvider varprov = null;
          ((IVsGetCfgProvider)hier).GetCfgProvider(out varprov);
          prov = varprov as IVsCfgProvider2;
        }
        if (prov == null)
          throw new InvalidOperationException("An update operation cannot be performed on specified project, because it does not support any.");

        IVsCfg cfg = null;
        // A null or empty name falls back to the project's active configuration. If the provider
        // has no configuration of that name, cfg stays null and the method throws.
        if (string.IsNullOrEmpty(configurationName))
          configurationName = project.Configurations.ActiveConfiguration.Name;
        prov.GetCfgOfName(configurationName, null, out cfg);
        if (cfg == null)
          throw new InvalidOperationException("No configuration to update.");
        // One project with one configuration. The first per-project flag array gets 1 OR
        // updateCount and the other two get updateCount, so for updateCount 2 they are 3, 2 and 2.
        res = buildManager.StartUpdateSpecificProjectConfigurations(1, new IVsHierarchy[1] { hier }, new IVsCfg[1] { cfg }, new uint[1] { (uint)(1 | updateCount) }, new uint[1] { (uint)(updateCount) }, new uint[1] { (uint)(updateCount) }, operationFlags, 0);
      }

      // A failing HRESULT from either start call becomes an exception; success returns with
      // nothing more to do.
      Marshal.ThrowExceptionForHR(res);
    }
    #endregion

    #region CancelUpdateProject Method
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public void CancelUpdateProject()
    {
      // Errors from the build manager surface as exceptions rather than as a return value.
      int res = buildManager.CancelUpdateSolutionConfiguration();
      Marshal.ThrowExceptionForHR(res);
    }
    #endregion

    #region ShowConfigurationDialog Method

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public void ShowConfigurationDialog()
    {
      // Posts command 771 from the standard 97 command set through the UI shell. Posting queues
      // the command instead of running it inside this call.
      IVsUIShell shell = ((System.IServiceProvider)serviceProvider).GetService(typeof(SVsUIShell)) as IVsUIShell;
      Guid commandSet = VSConstants.GUID_VSStandardCommandSet97;
      object arg = null;
      shell.PostExecCommand(ref commandSet, 771u, 0, ref arg);
    }
    #endregion
    #endregion

    #region Events
    #region UpdateStarting Event
    /// <summary>
    /// Handlers are kept in a list rather than a delegate so OnUpdateStarting can stop between
    /// handlers once one cancels. Remove drops the list when it empties, which lets
    /// OnUpdateStarting skip the work through its null check.
    /// </summary>
    public event EventHandler<ProjectUpdateStartingEventArgs> UpdateStarting
    {
      [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
      add
      {
        if (updateStartingHandlers == null)
          updateStartingHandlers = new List<EventHandler<ProjectUpdateStartingEventArgs>>();
        updateStartingHandlers.Add(value);
      }
      [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
      remove
      {
        updateStartingHandlers.Remove(value);
        if (updateStartingHandlers.Count == 0)
          updateStartingHandlers = null;
      }
    }
    #endregion
    #region UpdateDone Event
    /// <summary>
    /// A plain multicast delegate, since every done handler is called and none can stop the others.
    /// </summary>
    public event EventHandler<ProjectUpdateDoneEventArgs> UpdateDone
    {
      [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
      add
      {
        updateDoneHandler += value;
      }
      [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
      remove
      {
        updateDoneHandler -= value;
      }
    }
    #endregion
    #endregion
    #endregion

    #region IVsSolutionEvents Members

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    int Microsoft.VisualStudio.Shell.Interop.IVsSolutionEvents.OnAfterCloseSolution(object pUnkReserved)
    {
      return VSConstants.S_OK;
    }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    int Microsoft.VisualStudio.Shell.Interop.IVsSolutionEvents.OnAfterLoadProject(Microsoft.VisualStudio.Shell.Interop.IVsHierarchy pStubHierarchy, Microsoft.VisualStudio.Shell.Interop.IVsHierarchy pRealHierarchy)
    {
      return VSConstants.S_OK;
    }

    /// <summary>
    /// Skips hierarchies that map to no IProject and projects already listed, so OnProjectAdded
    /// fires at most once per listed project.
    /// </summary>
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    int Microsoft.VisualStudio.Shell.Interop.IVsSolutionEvents.OnAfterOpenProject(IVsHierarchy pHierarchy, int fAdded)
    {
      IProject proj = VsProjUtil.Hier2Proj(pHierarchy);
      if (proj != null && !projects.Contains(proj))
      {
        projects.Add(proj);
        OnProjectAdded(proj);
      }
      return VSConstants.S_OK;
    }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    int Microsoft.VisualStudio.Shell.Interop.IVsSolutionEvents.OnAfterOpenSolution(object pUnkReserved, int fNewSolution)
    {
      return VSConstants.S_OK;
    }

    /// <summary>
    /// Removes the mapped project if it is listed. OnProjectRemoved is raised even when the project
    /// was not listed, and with null when the hierarchy maps to no project.
    /// </summary>
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    int Microsoft.VisualStudio.Shell.Interop.IVsSolutionEvents.OnBeforeCloseProject(Microsoft.VisualStudio.Shell.Interop.IVsHierarchy pHierarchy, int fRemoved)
    {
      IProject proj = VsProjUtil.Hier2Proj(pHierarchy);
      if (proj != null && projects.Contains(proj))
        projects.Remove(proj);
      OnProjectRemoved(proj);
      return VSConstants.S_OK;
    }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    int Microsoft.VisualStudio.Shell.Interop.IVsSolutionEvents.OnBeforeCloseSolution(object pUnkReserved)
    {
      return VSConstants.S_OK;
    }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    int Microsoft.VisualStudio.Shell.Interop.IVsSolutionEvents.OnBeforeUnloadProject(Microsoft.VisualStudio.Shell.Interop.IVsHierarchy pRealHierarchy, Microsoft.VisualStudio.Shell.Interop.IVsHierarchy pStubHierarchy)
    {
      return VSConstants.S_OK;
    }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    int Microsoft.VisualStudio.Shell.Interop.IVsSolutionEvents.OnQueryCloseProject(Microsoft.VisualStudio.Shell.Interop.IVsHierarchy pHierarchy, int fRemoving, ref int pfCancel)
    {
      return VSConstants.S_OK;
    }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    int Microsoft.VisualStudio.Shell.Interop.IVsSolutionEvents.OnQueryCloseSolution(object pUnkReserved, ref int pfCancel)
    {
      return VSConstants.S_OK;
    }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    int Microsoft.VisualStudio.Shell.Interop.IVsSolutionEvents.OnQueryUnloadProject(Microsoft.VisualStudio.Shell.Interop.IVsHierarchy pRealHierarchy, ref int pfCancel)
    {
      return VSConstants.S_OK;
    }
    #endregion

    #region IVsUpdateSolutionEvents2 Members

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public int OnActiveProjectCfgChange(IVsHierarchy pIVsHierarchy)
    {
      return VSConstants.S_OK;
    }

    /// <summary>
    /// Runs before each project configuration is updated. Example: dwAction 0x00010003 masked to
    /// its upper word gives 0x00010000, which is Build, so lower-word bits never affect the
    /// operation. A cancelling handler sets pfCancel to 1; otherwise the project is saved with
    /// FinalSave before the update goes on.
    /// </summary>
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public int UpdateProjectCfg_Begin(IVsHierarchy pHierProj, IVsCfg pCfgProj, IVsCfg pCfgSln, uint dwAction, ref int pfCancel)
    {
      Devart.Shell.IProject proj = Devart.Shell.Vs.VsProjUtil.Hier2Proj(pHierProj);
      if (proj != null)
      {
        int flags = (int)dwAction & unchecked((int)0xFFFF0000);
        ProjectUpdateOperation operation;
        switch (flags)
        {
          case 0x00400000: operation = ProjectUpdateOperation.Rebuild; break;
          case 0x00100000: operation = ProjectUpdateOperation.Clean; break;
          case 0x00020000: operation = ProjectUpdateOperation.Deploy; break;
          case 0x00010000: operation = ProjectUpdateOperation.Build; break;
          default: operation = ProjectUpdateOperation.Unknown; break;
        }
        string name;
        // The configuration is matched by its display name among the project's own configurations,
        // and the event gets whatever FindConfiguration returns, which may be nothing.
        pCfgProj.get_DisplayName(out name);
        IProjectConfiguration cfg = proj.Configurations.FindConfiguration(name);
        if (OnUpdateStarting(new ProjectUpdateStartingEventArgs(proj,
          cfg, operation, this.updateCount)))
          pfCancel = 1;
        else
          this.SaveProject(proj, SaveOptions.FinalSave);
      }
      return VSConstants.S_OK;
    }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public int UpdateProjectCfg_Done(IVsHierarchy pHierProj, IVsCfg pCfgProj, IVsCfg pCfgSln, uint dwAction, int fSuccess, int fCancel)
    {
      Devart.Shell.IProject proj = Devart.Shell.Vs.VsProjUtil.Hier2Proj(pHierProj);
      if (proj != null)
      {
        // Same upper-word decoding as UpdateProjectCfg_Begin, so both events report the same
        // operation for one update.
        int flags = (int)dwAction & unchecked((int)0xFFFF0000);
        ProjectUpdateOperation operation;
        switch (flags)
        {
          case 0x00400000:
            operation = ProjectUpdateOperation.Rebuild;
            break;
          case 0x00100000:
            operation = ProjectUpdateOperation.Clean;
            break;
          case 0x00020000:
            operation = ProjectUpdateOperation.Deploy;
            break;
          case 0x00010000:
            operation = ProjectUpdateOperation.Build;
            break;
          default:
            operation = ProjectUpdateOperation.Unknown;
            break;
        }
        string name;
        pCfgProj.get_DisplayName(out name);

        IProjectConfiguration cfg = proj.Configurations.FindConfiguration(name);

        // Success wins over cancel here: a nonzero fSuccess gives Success whatever fCancel says.
        ProjectUpdateResult result;
        if (fSuccess != 0)
          result = ProjectUpdateResult.Success;
        else
          if (fCancel != 0)
            result = ProjectUpdateResult.Canceled;
          else
            result = ProjectUpdateResult.Failure;
        OnUpdateDone(new ProjectUpdateDoneEventArgs(proj, cfg, operation, result));
      }

      return VSConstants.S_OK;
    }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public int UpdateSolution_Begin(ref int pfCancelUpdate)
    {
      return VSConstants.S_OK;
    }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public int UpdateSolution_Cancel()
    {
      return VSConstants.S_OK;
    }

    /// <summary>
    /// Cancel is checked last, so it overrides success: fSucceeded 1 with fCancelCommand 1 yields
    /// Canceled. Only positive values count as set, and the event carries no project, configuration
    /// or operation.
    /// </summary>
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public int UpdateSolution_Done(int fSucceeded, int fModified, int fCancelCommand)
    {
      ProjectUpdateResult result = ProjectUpdateResult.Failure;
      if (fSucceeded > 0)
        result = ProjectUpdateResult.Success;
      if (fCancelCommand > 0)
        result = ProjectUpdateResult.Canceled;
      OnUpdateDone(new ProjectUpdateDoneEventArgs(null,
        null, ProjectUpdateOperation.Unknown, result));
      return VSConstants.S_OK;
    }

    /// <summary>
    /// Gives starting handlers a solution-wide chance to cancel, with a null project and
    /// configuration and a count of 0. A cancel sets pfCancelUpdate to 1.
    /// </summary>
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public int UpdateSolution_StartUpdate(ref int pfCancelUpdate)
    {
      if (OnUpdateStarting(
        new ProjectUpdateStartingEventArgs(null,
        null, ProjectUpdateOperation.Unknown, 0)))
        pfCancelUpdate = 1;
      return VSConstants.S_OK;
    }

    #endregion

    #region IVsSelectionEvents Members

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public int OnCmdUIContextChanged(uint dwCmdUICookie, int fActive)
    {
      return VSConstants.S_OK;
    }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public int OnElementValueChanged(uint elementid, object varValueOld, object varValueNew)
    {
      return VSConstants.S_OK;
    }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public int OnSelectionChanged(IVsHierarchy pHierOld, uint itemidOld, IVsMultiItemSelect pMISOld, ISelectionContainer pSCOld, IVsHierarchy pHierNew, uint itemidNew, IVsMultiItemSelect pMISNew, ISelectionContainer pSCNew)
    {
      // The new project comes from CurrentProject rather than pHierNew and is compared with the
      // project of the old hierarchy. The change event fires only when they differ and the current
      // project is not null.
      Devart.Shell.IProject proj = Devart.Shell.Vs.VsProjUtil.Hier2Proj(pHierOld);
      Devart.Shell.IProject currProj = CurrentProject;
      if (currProj != proj && currProj != null)
        OnCurrentProjectChanged(currProj);
      return VSConstants.S_OK;
    }
    #endregion
    
    /// <summary>
    /// Command handler registered in Initialize. It ignores its arguments and posts the same
    /// command as ShowConfigurationDialog.
    /// </summary>
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    private void InvokeDefault(ICommand c, ref CommandStatus status, object arg)
    {
      object _dummy = null;
      Guid commandSet = Microsoft.VisualStudio.Shell.VsMenus.guidStandardCommandSet97;
      ((IVsUIShell)serviceProvider.GetService(typeof(SVsUIShell).GUID)).PostExecCommand(ref commandSet, 771u, 0, ref _dummy);
    }

    /// <summary>
    /// Services and cookies obtained in Initialize. Unload releases and resets them, and the member
    /// methods use them without null checks.
    /// </summary>
    private IVsMonitorSelection monitorSelection = null;
    private uint selectionEventsCookie = 0;
    private IVsSolution solution = null;
    private uint solutionEventsCookie = 0;
    private uint updateEventsCookie = 0;
    private IVsServiceProvider serviceProvider = null;
    private IVsSolutionBuildManager2 buildManager = null;
    /// <summary>
    /// Null whenever no UpdateStarting handler is subscribed.
    /// </summary>
    private List<EventHandler<ProjectUpdateStartingEventArgs>> updateStartingHandlers;
    private int updateCount = 0; // update count
    private EventHandler<ProjectUpdateDoneEventArgs> updateDoneHandler;
  }

  /// <summary>
  /// Represents a selection of a single item of a hierarchy.
  /// </summary>
  sealed class SingleItemSelection : IVsMultiItemSelect
  {
    /// <summary>
    /// Fixed at construction, so every GetSelectedItems call reports this same hierarchy and item
    /// pair.
    /// </summary>
    private IVsHierarchy hierarchy;
    private uint itemId;

    /// <summary>
    /// Creates SingleItemSelection object.
    /// </summary>
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public SingleItemSelection(IVsHierarchy hier, uint itemId)
    {
      hierarchy = hier;
      this.itemId = itemId;
    }
    #region IVsMultiItemSelect Members

    /// <summary>
    /// Reports one selected item in a single hierarchy.
    /// </summary>
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public int GetSelectionInfo(out uint pcItems, out int pfSingleHier)
    {
      pcItems = 1;
      pfSingleHier = 1;
      return VSConstants.S_OK;
    }

    /// <summary>
    /// Returns the VSITEMSELECTION object constructed from the stored hierarchy and item ID.
    /// </summary>
    /// <param name="cItems">The number of requested items.</param>
    /// <param name="rgItemSel">Storage for the VSITEMSELECTION object.</param>
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public int GetSelectedItems(uint flags, uint cItems, VSITEMSELECTION[] rgItemSel)
    {
      // Returns E_FAIL when the caller's array is shorter than cItems; otherwise only element 0 is
      // written and the flags are ignored, because this selection always holds one item.
      if (cItems > (long)rgItemSel.Length)
        return VSConstants.E_FAIL;

      VSITEMSELECTION item = new VSITEMSELECTION();
      item.itemid = itemId;
      item.pHier = hierarchy;
      rgItemSel[0] = item;
      return VSConstants.S_OK;
    }

    #endregion
  }
}
