/*
 * Tracks the projects of the open Visual Studio solution and maps the solution's build, selection
 * and save services onto the program's project interfaces. Initialize registers a tool window and
 * subscribes this object to solution, build-update and selection events, keeping the cookies
 * Unload uses to unsubscribe. Members that use those services therefore need Initialize to have
 * run first. Project open and close events keep the inherited projects list in step.
 * StartUpdateProject starts a build, deploy, clean or rebuild and stores the caller's settings,
 * which the per-project begin callback later passes to UpdateStarting handlers. Those handlers can
 * cancel the update, and per-project and solution completion is reported through UpdateDone.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using Devart.Shell;
using Devart.Shell.Utils;
using Devart.Shell.Vs;
using Devart.SytaTor;

internal sealed class SolutionProjectService : AbstractProjectService, IProjectUpdateManager, Microsoft.VisualStudio.Shell.Interop.IVsSolutionEvents, Microsoft.VisualStudio.Shell.Interop.IVsUpdateSolutionEvents2, Microsoft.VisualStudio.Shell.Interop.IVsSelectionEvents
{
	/// <summary>
	/// Operation bits of a build-manager action; callbacks compare only the upper 16 bits kept by
	/// UpdateFlagOperationMask.
	/// </summary>
	private const int UpdateFlagBuild = 0x00010000;
	private const int UpdateFlagDeploy = 0x00020000;
	private const int UpdateFlagClean = 0x00100000;
	private const int UpdateFlagRebuild = 0x00400000;
	private const int UpdateFlagOperationMask = unchecked((int)0xFFFF0000);

	/// <summary>
	/// Flags passed to SaveSolutionElement; SaveFlagSaveIfDirty is zero, so OR-ing it leaves the
	/// flags unchanged.
	/// </summary>
	private const uint SaveFlagSaveAs = 1;
	private const uint SaveFlagSaveIfDirty = 0;
	private const uint SaveFlagForceSave = 32;

	/// <summary>
	/// Command id posted in the standard 97 command set by ShowConfigurationDialog and
	/// OnProjectCommand.
	/// </summary>
	private const uint ConfigurationManagerCmdId = 771;

	private Microsoft.VisualStudio.Shell.Interop.IVsMonitorSelection m_VsMS;
	private uint m_cookieSelectionEvents;
	private Microsoft.VisualStudio.Shell.Interop.IVsSolution m_iVsSolution;
	private uint m_cookieSolutionEvents;
	private uint m_dwBuildMgrCookie;
	private IVsServiceProvider m_serviceProvider;
	private Microsoft.VisualStudio.Shell.Interop.IVsSolutionBuildManager2 m_SolutionBuildManager;
	/// <summary>
	/// Settings from the last StartUpdateProject call, passed to UpdateStarting handlers by
	/// UpdateProjectCfg_Begin.
	/// </summary>
	private int m_UpdateSettings;

	/// <summary>
	/// The tool window is created and registered before base.Initialize runs. Each subscription
	/// stores a cookie for Unload. The services are fetched with as-casts and used at once, so if
	/// one is missing the call on null throws here.
	/// </summary>
	protected override void Initialize()
	{
		m_serviceProvider = (IVsServiceProvider)ServiceManager.Globals[CommandSet.VS_SERVICE_PROVIDER];
		window = new ControlToolWindow(m_serviceProvider, ShellWindowIds.START_PAGE_PERSISTENCE, null, null);
		((VsWindowManager)ServiceManager.Windows).AddWindow(window);
		base.Initialize();

		m_SolutionBuildManager = m_serviceProvider.GetService(typeof(Microsoft.VisualStudio.Shell.Interop.SVsSolutionBuildManager)) as Microsoft.VisualStudio.Shell.Interop.IVsSolutionBuildManager2;
		m_SolutionBuildManager.AdviseUpdateSolutionEvents(this, out m_dwBuildMgrCookie);

		m_iVsSolution = m_serviceProvider.GetService(typeof(Microsoft.VisualStudio.Shell.Interop.SVsSolution).GUID) as Microsoft.VisualStudio.Shell.Interop.IVsSolution;
		m_iVsSolution.AdviseSolutionEvents(this, out m_cookieSolutionEvents);

		m_VsMS = m_serviceProvider.GetService(typeof(Microsoft.VisualStudio.Shell.Interop.SVsShellMonitorSelection).GUID) as Microsoft.VisualStudio.Shell.Interop.IVsMonitorSelection;
		m_VsMS.AdviseSelectionEvents(this, out m_cookieSelectionEvents);
		((ICommandTarget)ServiceManager.Shell).RegisterCommandHandlers("ConfigurationManager", "Project", new CommandHandler(this.OnProjectCommand), null);	// $NON-NLS
	}

	/// <summary>
	/// Removes all event handlers, subscribed to solution and service.
	/// </summary>
	public override void Unload()
	{
		// Each source is unsubscribed and dropped only if it is still set, so a second call skips
		// it; the project list is cleared and released last.
		if (m_VsMS != null)
		{
			m_VsMS.UnadviseSelectionEvents(m_cookieSelectionEvents);
			m_VsMS = null;
		}
		if (m_iVsSolution != null)
		{
			m_iVsSolution.UnadviseSolutionEvents(m_cookieSolutionEvents);
			m_cookieSolutionEvents = 0;
			m_iVsSolution = null;
		}
		if (m_SolutionBuildManager != null)
		{
			m_SolutionBuildManager.UnadviseUpdateSolutionEvents(m_dwBuildMgrCookie);
			m_dwBuildMgrCookie = 0;
			m_SolutionBuildManager = null;
		}
		if (projects != null)
		{
			projects.Clear();
			projects = null;
		}
	}

	/// <summary>
	/// Returns the number of selected items.
	/// </summary>
	internal int GetSelectedItemCount()
	{
		// Returns 0 when the service provider or selection monitor is missing or
		// GetCurrentSelection fails.
		if (m_serviceProvider == null)
		{
			return 0;
		}
		Microsoft.VisualStudio.Shell.Interop.IVsMonitorSelection monitorSelection = m_serviceProvider.GetService(typeof(Microsoft.VisualStudio.Shell.Interop.SVsShellMonitorSelection)) as Microsoft.VisualStudio.Shell.Interop.IVsMonitorSelection;
		if (monitorSelection == null)
		{
			return 0;
		}

		// Get the current project hierarchy, project item, and selection container                    
		IntPtr hierarchyPtr = IntPtr.Zero;
		IntPtr selectionContainerPtr = IntPtr.Zero;
		uint projectItemId = uint.MaxValue;
		Microsoft.VisualStudio.Shell.Interop.IVsMultiItemSelect multiItemSelect = null;

		if (monitorSelection.GetCurrentSelection(out hierarchyPtr, out projectItemId, out multiItemSelect, out selectionContainerPtr) != 0)
		{
			return 0;
		}
		// Both pointers are released right away to balance the references GetCurrentSelection
		// returns; afterwards hierarchyPtr is only compared with zero.
		if (selectionContainerPtr != IntPtr.Zero)
			Marshal.Release(selectionContainerPtr);
		if (hierarchyPtr != IntPtr.Zero)
			Marshal.Release(hierarchyPtr);
		int count = 0;
		if (multiItemSelect != null)
		{
			// count the selected items that report a name
			uint itemsNum;
			int isSingleHierarchy;
			multiItemSelect.GetSelectionInfo(out itemsNum, out isSingleHierarchy);
			// Counts only items whose hierarchy reports a name. Example: three items, one with a
			// null hierarchy, give 2.
			if (itemsNum > 0)
			{
				Microsoft.VisualStudio.Shell.Interop.VSITEMSELECTION[] itemsSelection = new Microsoft.VisualStudio.Shell.Interop.VSITEMSELECTION[itemsNum];
				multiItemSelect.GetSelectedItems(0, itemsNum, itemsSelection);
				Microsoft.VisualStudio.Shell.Interop.IVsHierarchy hierarchy;
				object propsObj;
				uint index;
				for (index = 0; index < itemsNum; index++)
				{
					hierarchy = itemsSelection[index].pHier;
					if (hierarchy != null && hierarchy.GetProperty(itemsSelection[index].itemid, (int)Microsoft.VisualStudio.Shell.Interop.__VSHPROPID.VSHPROPID_Name, out propsObj) >= 0 && propsObj != null)
					{
						count++;
					}
				}
			}
		}
		// With no counted items, one concrete item counts as 1. The uint.MaxValue start value and
		// the root and multi-selection ids are excluded, so selecting only the project node yields
		// 0.
		if (count == 0)
		{
			// if nothing was counted and a single item of a hierarchy is selected.
			if(hierarchyPtr != IntPtr.Zero && projectItemId != uint.MaxValue && 
				projectItemId != Microsoft.VisualStudio.VSConstants.VSITEMID_ROOT && 
				projectItemId != Microsoft.VisualStudio.VSConstants.VSITEMID_SELECTION)
			{
				count = 1;
			}
		}			

		return count;
	}
	/// <summary>
	/// OnProjectStarting will call all registered ProjectUpdateStarting event handlers (if set). 
	/// Returns true if execution should be cancelled (then the remaining handlers are not invoked).
	/// </summary>
	private bool OnProjectStarting(ProjectUpdateStartingEventArgs e)
	{
		// Handlers run over a copy, because an unsubscribing handler may change or null the list.
		// The first handler that sets Cancel stops the rest and makes this return true.
		if (updateStarting == null)
		{
			return false;
		}
		foreach (EventHandler<ProjectUpdateStartingEventArgs> eventHandler in updateStarting.ToArray())
		{
			eventHandler(this, e);
			if (e.Cancel)
			{
				return true;
			}
		}
		return false;
	}
	/// <summary>
	/// OnProjectDone will call all registered ProjectUpdateDone event handlers (if set).
	/// </summary>
	private void OnProjectDone(ProjectUpdateDoneEventArgs e)
	{
		// All subscribed handlers run; unlike OnProjectStarting, nothing stops the chain early.
		if(updateDone != null)
		{
			updateDone(this, e);
		}
	}

	#region IProjectService Members

	public override IProject CurrentProject
	{
		get
		{
			// Get the current project hierarchy, project item, and selection container                    
			IntPtr hierarchyPtr;
			IntPtr selectionContainerPtr;
			uint projectItemId;
			Microsoft.VisualStudio.Shell.Interop.IVsMultiItemSelect multiItemSelect;
			// The HRESULT is not checked; a zero hierarchy pointer means nothing is selected and
			// yields null. The multi-item selection is dropped and the selection container is
			// released at once.
			m_VsMS.GetCurrentSelection(out hierarchyPtr, out projectItemId, out multiItemSelect, out selectionContainerPtr);
			multiItemSelect = null;
			if (selectionContainerPtr != IntPtr.Zero)
			{
				Marshal.Release(selectionContainerPtr);
			}
			if (hierarchyPtr == IntPtr.Zero)
			{
				return null;
			}
			// The pointer is wrapped as a managed object before it is released, which balances the
			// reference GetCurrentSelection added.
			IProject currentProject = VsProjUtil.Hier2Proj((Microsoft.VisualStudio.Shell.Interop.IVsHierarchy)Marshal.GetObjectForIUnknown(hierarchyPtr));
			Marshal.Release(hierarchyPtr);
			return currentProject;
		}
	}

	public bool SaveProject(IProject project, SaveOptions options)
	{
		if (project == null)
		{
			return false;
		}					

		// CancelSave counts as success without saving anything.
		if (options == SaveOptions.CancelSave)
		{	
			return true;
		}
		
		Microsoft.VisualStudio.Shell.Interop.IVsHierarchy projHier = VsProjUtil.Proj2Hier(project, m_serviceProvider);
		// A project without a hierarchy saves itself, always for ForceSave and for SaveIfDirty
		// only when it is not new; EnforceSaveAs, or SaveIfDirty on a new project, returns false.
		if(projHier == null)
		{
			if (options == SaveOptions.ForceSave || (!project.IsNew && options == SaveOptions.SaveIfDirty))
			{
				project.Save(project.ProjectPath);
				return true;
			}
			return false;
		}
		
		uint dwSaveOptions = 0;
		
		// Example: ForceSave gives flags 32, EnforceSaveAs gives 1, and SaveIfDirty stays 0.
		if (options == SaveOptions.EnforceSaveAs)
			dwSaveOptions |= SaveFlagSaveAs;
		else if(options == SaveOptions.SaveIfDirty)
			dwSaveOptions |= SaveFlagSaveIfDirty;
		else if(options == SaveOptions.ForceSave)
			dwSaveOptions |= SaveFlagForceSave;

		int hr = m_iVsSolution.SaveSolutionElement(dwSaveOptions, projHier, 0);
		// Only exactly 0 counts as saved; any other code returns false without raising
		// OnProjectSaved.
		if(hr == 0)
		{
			OnProjectSaved(project);
		}

		return (hr == 0);
	}

	#endregion

	#region IProjectUpdateManager Members

	/// <summary>
	/// Any nonzero output means true, and the returned HRESULT is ignored; IsBusy reads the build
	/// manager's busy state the same way.
	/// </summary>
	public bool CanCancelProjectUpdate
	{
		get
		{
			int value = 0;
			m_SolutionBuildManager.CanCancelUpdateSolutionConfiguration(out value);
			return (value != 0);
		}
	}

	/// <summary>
	/// Always None; the running operation is not tracked here.
	/// </summary>
	public ProjectUpdateOperation ExecutingOperation
	{
		get
		{
			return ProjectUpdateOperation.None;
		}
	}

	public bool IsBusy
	{
		get
		{
			int value = 0;
			m_SolutionBuildManager.QueryBuildManagerBusy(out value);
			return (value != 0);
		}
	}

	public void StartUpdateProject(IProject project, IProjectConfiguration configuration, ProjectUpdateOperation operation, int updateSettings)
	{
		string configurationName = configuration != null ? configuration.Name : null;
		// Stored before the operation is checked, so even a call that throws below replaces the
		// settings later handlers see.
		m_UpdateSettings = updateSettings;
		uint action = 0;
		// Any operation outside the four mapped ones, None included, throws.
		switch (operation)
		{
			case ProjectUpdateOperation.Build:
				action = (uint)UpdateFlagBuild;
				break;
			case ProjectUpdateOperation.Deploy:
				action = (uint)UpdateFlagDeploy;
				break;
			case ProjectUpdateOperation.Clean:
				action = (uint)UpdateFlagClean;
				break;
			case ProjectUpdateOperation.Rebuild:
				action = (uint)UpdateFlagRebuild;
				break;
			default:
				throw new ArgumentException("Invalid update operation.", "operation");		// $NON-NLS
		}

		int hr;

		// A null project starts an update of the whole solution configuration.
		if (project == null)
		{
			hr = m_SolutionBuildManager.StartSimpleUpdateSolutionConfiguration(action, 0, 0);
		}
		else
		{
			Microsoft.VisualStudio.Shell.Interop.IVsHierarchy hierarchy = VsProjUtil.Proj2Hier(project, m_serviceProvider);
			if (hierarchy == null)
			{
				throw new ArgumentException("Specified project is not linked with any IVsHierarchy", "project");	// $NON-NLS
			}
			object extObject;
			Microsoft.VisualStudio.Shell.Interop.IVsCfgProvider2 cfgProvider = null;
			// The provider comes from the root item's ConfigurationProvider property, with
			// IVsGetCfgProvider on the hierarchy as the fallback; if neither yields one, the
			// method throws.
			hierarchy.GetProperty(Microsoft.VisualStudio.VSConstants.VSITEMID_ROOT, (int)Microsoft.VisualStudio.Shell.Interop.__VSHPROPID.VSHPROPID_ConfigurationProvider, out extObject);
			if(extObject is Microsoft.VisualStudio.Shell.Interop.IVsCfgProvider2)
			{
				cfgProvider = extObject as Microsoft.VisualStudio.Shell.Interop.IVsCfgProvider2;
			}
			else if (cfgProvider == null && hierarchy is Microsoft.VisualStudio.Shell.Interop.IVsGetCfgProvider)
			{
				Microsoft.VisualStudio.Shell.Interop.IVsCfgProvider prov = null; 
				((Microsoft.VisualStudio.Shell.Interop.IVsGetCfgProvider)hierarchy).GetCfgProvider(out prov);
				cfgProvider = prov as Microsoft.VisualStudio.Shell.Interop.IVsCfgProvider2;
			}
			if (cfgProvider == null)
			{
				throw new InvalidOperationException("An update operation cannot be performed on specified project, because it does not support any.");
			}

			Microsoft.VisualStudio.Shell.Interop.IVsCfg cfg = null;
			// A null or empty name falls back to the project's active configuration.
			if (configurationName == null || configurationName.Length == 0)
			{
				configurationName = project.Configurations.ActiveConfiguration.Name;
			}
			cfgProvider.GetCfgOfName(configurationName, null, out cfg);
			if (cfg == null)
			{
				throw new InvalidOperationException("No configuration to update.");
			}
			// One project with one configuration; the first flag array adds bit 1 to
			// updateSettings, and the other two pass updateSettings unchanged.
			hr = m_SolutionBuildManager.StartUpdateSpecificProjectConfigurations(1,
				new Microsoft.VisualStudio.Shell.Interop.IVsHierarchy[] { hierarchy },
				new Microsoft.VisualStudio.Shell.Interop.IVsCfg[] { cfg },
				new uint[] { (1 | (uint)updateSettings) },
				new uint[] { (uint)updateSettings },
				new uint[] { (uint)updateSettings },
				action, 0);
		}
		// A failing HRESULT from either start call becomes an exception; success codes pass
		// through.
		Marshal.ThrowExceptionForHR(hr);
	}

	public void CancelUpdateProject()
	{
		Marshal.ThrowExceptionForHR(m_SolutionBuildManager.CancelUpdateSolutionConfiguration());
	}

	public void ShowConfigurationDialog()
	{
		Microsoft.VisualStudio.Shell.Interop.IVsUIShell uiShell = m_serviceProvider.GetService(typeof(Microsoft.VisualStudio.Shell.Interop.SVsUIShell)) as Microsoft.VisualStudio.Shell.Interop.IVsUIShell;
		Guid vsStd97CmdIDGuid = Microsoft.VisualStudio.VSConstants.GUID_VSStandardCommandSet97;
		object dummy = null;
		// PostExecCommand queues the command, so it runs after this call returns rather than
		// inside it.
		uiShell.PostExecCommand(ref vsStd97CmdIDGuid, ConfigurationManagerCmdId, 0, ref dummy);
	}

	#region UpdateStarting
	/// <summary>
	/// A list lets OnProjectStarting call handlers one at a time and stop at the first cancel; the
	/// field is null whenever there are no subscribers.
	/// </summary>
	List<EventHandler<ProjectUpdateStartingEventArgs>> updateStarting;
	public event EventHandler<ProjectUpdateStartingEventArgs> UpdateStarting
	{
		add
		{
			if (updateStarting == null)
			{
				updateStarting = new List<EventHandler<ProjectUpdateStartingEventArgs>>();
			}
			updateStarting.Add(value);
		}
		remove
		{
			if (updateStarting == null)
			{
				return;
			}
			updateStarting.Remove(value);
			// An emptied list is replaced by null, which OnProjectStarting reads as no
			// subscribers.
			if (updateStarting.Count == 0)
			{
				updateStarting = null;
			}
		}
	}
	#endregion
	#region UpdateDone
	EventHandler<ProjectUpdateDoneEventArgs> updateDone;
	/// <summary>
	/// Lock-free accessors: the new delegate is swapped in with CompareExchange and rebuilt from
	/// the latest value if another thread changed it between read and swap.
	/// </summary>
	public event EventHandler<ProjectUpdateDoneEventArgs> UpdateDone
	{
		add
		{
			EventHandler<ProjectUpdateDoneEventArgs> prev, handler = updateDone;
			do
			{
				prev = handler;
				EventHandler<ProjectUpdateDoneEventArgs> next = (EventHandler<ProjectUpdateDoneEventArgs>)Delegate.Combine(prev, value);
				handler = System.Threading.Interlocked.CompareExchange(ref updateDone, next, prev);
			} while (prev != handler);
		}
		remove
		{
			EventHandler<ProjectUpdateDoneEventArgs> prev, handler = updateDone;
			do
			{
				prev = handler;
				EventHandler<ProjectUpdateDoneEventArgs> next = (EventHandler<ProjectUpdateDoneEventArgs>)Delegate.Remove(prev, value);
				handler = System.Threading.Interlocked.CompareExchange(ref updateDone, next, prev);
			} while (prev != handler);
		}
	}
	#endregion
	#endregion

	#region IVsSolutionEvents Members
	int Microsoft.VisualStudio.Shell.Interop.IVsSolutionEvents.OnAfterCloseSolution(object pUnkReserved)
	{
		return 0;
	}

	int Microsoft.VisualStudio.Shell.Interop.IVsSolutionEvents.OnAfterLoadProject(Microsoft.VisualStudio.Shell.Interop.IVsHierarchy pStubHierarchy, Microsoft.VisualStudio.Shell.Interop.IVsHierarchy pRealHierarchy)
	{
		return 0;
	}

	/// <summary>
	/// Each project is tracked once, and OnProjectAdded fires only for a newly added one;
	/// hierarchies that map to no project are ignored.
	/// </summary>
	int Microsoft.VisualStudio.Shell.Interop.IVsSolutionEvents.OnAfterOpenProject(Microsoft.VisualStudio.Shell.Interop.IVsHierarchy pHierarchy, int fAdded)
	{
		IProject project = VsProjUtil.Hier2Proj(pHierarchy);
		if (project != null && !projects.Contains(project))
		{
			projects.Add(project);
			OnProjectAdded(project);
		}
		return 0;
	}

	int Microsoft.VisualStudio.Shell.Interop.IVsSolutionEvents.OnAfterOpenSolution(object pUnkReserved, int fNewSolution)
	{
		return 0;
	}

	int Microsoft.VisualStudio.Shell.Interop.IVsSolutionEvents.OnBeforeCloseProject(Microsoft.VisualStudio.Shell.Interop.IVsHierarchy pHierarchy, int fRemoved)
	{
		IProject project = VsProjUtil.Hier2Proj(pHierarchy);
		if (project != null && projects.Contains(project))
		{
			projects.Remove(project);
		}
		// Raised even when the hierarchy maps to no project or the project was not tracked.
		OnProjectRemoved(project);
		return 0;
	}

	int Microsoft.VisualStudio.Shell.Interop.IVsSolutionEvents.OnBeforeCloseSolution(object pUnkReserved)
	{
		return 0;
	}

	int Microsoft.VisualStudio.Shell.Interop.IVsSolutionEvents.OnBeforeUnloadProject(Microsoft.VisualStudio.Shell.Interop.IVsHierarchy pRealHierarchy, Microsoft.VisualStudio.Shell.Interop.IVsHierarchy pStubHierarchy)
	{
		return 0;
	}

	int Microsoft.VisualStudio.Shell.Interop.IVsSolutionEvents.OnQueryCloseProject(Microsoft.VisualStudio.Shell.Interop.IVsHierarchy pHierarchy, int fRemoving, ref int pfCancel)
	{
		return 0;
	}

	int Microsoft.VisualStudio.Shell.Interop.IVsSolutionEvents.OnQueryCloseSolution(object pUnkReserved, ref int pfCancel)
	{
		return 0;
	}

	int Microsoft.VisualStudio.Shell.Interop.IVsSolutionEvents.OnQueryUnloadProject(Microsoft.VisualStudio.Shell.Interop.IVsHierarchy pRealHierarchy, ref int pfCancel)
	{
		return 0;
	}
	#endregion IVsSolutionEvents members

	#region IVsUpdateSolutionEvents Members
	public int OnActiveProjectCfgChange(Microsoft.VisualStudio.Shell.Interop.IVsHierarchy pIVsHierarchy)
	{
		return 0;
	}

	public int UpdateProjectCfg_Begin(Microsoft.VisualStudio.Shell.Interop.IVsHierarchy pHierProj, Microsoft.VisualStudio.Shell.Interop.IVsCfg pCfgProj, Microsoft.VisualStudio.Shell.Interop.IVsCfg pCfgSln, uint dwAction, ref int pfCancel)
	{
		IProject project = VsProjUtil.Hier2Proj(pHierProj);
		if (project != null)
		{
			ProjectUpdateOperation operation;
			// Example: action 0x00010005 masked with 0xFFFF0000 gives 0x00010000, so Build; any
			// unmapped combination gives None.
			switch ((int)dwAction & UpdateFlagOperationMask)
			{
				case UpdateFlagBuild:
					operation = ProjectUpdateOperation.Build;
					break;
				case UpdateFlagDeploy:
					operation = ProjectUpdateOperation.Deploy;
					break;
				case UpdateFlagRebuild:
					operation = ProjectUpdateOperation.Rebuild;
					break;
				case UpdateFlagClean:
					operation = ProjectUpdateOperation.Clean;
					break;
				default:
					operation = ProjectUpdateOperation.None;
					break;
			}
			string displayName;
			pCfgProj.get_DisplayName(out displayName);
			IProjectConfiguration cfg = project.Configurations.FindConfiguration(displayName);
			// A cancelling handler sets pfCancel for this project; otherwise the project is
			// force-saved before its update runs.
			if(OnProjectStarting(new ProjectUpdateStartingEventArgs(project, cfg, operation, m_UpdateSettings)))
			{
				pfCancel = 1;
			}
			else
			{
				this.SaveProject(project, SaveOptions.ForceSave);
			}
		}
		return 0;
	}

	public int UpdateProjectCfg_Done(Microsoft.VisualStudio.Shell.Interop.IVsHierarchy pHierProj, Microsoft.VisualStudio.Shell.Interop.IVsCfg pCfgProj, Microsoft.VisualStudio.Shell.Interop.IVsCfg pCfgSln, uint dwAction, int fSuccess, int fCancel)
	{
		IProject project = VsProjUtil.Hier2Proj(pHierProj);
		if (project != null)
		{
			ProjectUpdateOperation operation;
			switch ((int)dwAction & UpdateFlagOperationMask)
			{
				case UpdateFlagBuild:
					operation = ProjectUpdateOperation.Build;
					break;
				case UpdateFlagDeploy:
					operation = ProjectUpdateOperation.Deploy;
					break;
				case UpdateFlagRebuild:
					operation = ProjectUpdateOperation.Rebuild;
					break;
				case UpdateFlagClean:
					operation = ProjectUpdateOperation.Clean;
					break;
				default:
					operation = ProjectUpdateOperation.None;
					break;
			}
			string displayName;
			pCfgProj.get_DisplayName(out displayName);
			IProjectConfiguration cfg = project.Configurations.FindConfiguration(displayName);
			// Success wins over cancel, and with neither flag set the result stays Error.
			ProjectUpdateResult result = ProjectUpdateResult.Error;
			if(fSuccess != 0)
			{
				result = ProjectUpdateResult.Successful;
			}
			else if(fCancel != 0)
			{
				result = ProjectUpdateResult.Cancelled;
			}
			OnProjectDone(new ProjectUpdateDoneEventArgs(project, cfg, operation, result));
		}
		return 0;
	}

	public int UpdateSolution_Begin(ref int pfCancelUpdate)
	{
		return 0;
	}

	public int UpdateSolution_Cancel()
	{
		return 0;
	}

	public int UpdateSolution_Done(int fSucceeded, int fModified, int fCancelCommand)
	{
		// Cancel is checked last and overrides success: fSucceeded 1 with fCancelCommand 1 gives
		// Cancelled. The event carries no project, configuration or operation.
		ProjectUpdateResult result = ProjectUpdateResult.Error;
		if(fSucceeded > 0)
		{
			result = ProjectUpdateResult.Successful;
		}
		if (fCancelCommand > 0)
		{
			result = ProjectUpdateResult.Cancelled;
		}
		OnProjectDone(new ProjectUpdateDoneEventArgs(null, null, ProjectUpdateOperation.None, result));
		return 0;
	}

	public int UpdateSolution_StartUpdate(ref int pfCancelUpdate)
	{
		// The solution-level start passes a null project and configuration with zero settings; any
		// cancel stops the whole update.
		bool cancelProject = OnProjectStarting(new ProjectUpdateStartingEventArgs(null, null, ProjectUpdateOperation.None, 0));
		if (cancelProject)
		{
			pfCancelUpdate = 1;
		}
		return 0;
	}
	#endregion

	#region IVsSelectionEvents Members
	public int OnCmdUIContextChanged(uint dwCmdUICookie, int fActive)
	{
		return 0;
	}

	public int OnElementValueChanged(uint elementid, object varValueOld, object varValueNew)
	{
		return 0;
	}

	public int OnSelectionChanged(Microsoft.VisualStudio.Shell.Interop.IVsHierarchy pHierOld, uint itemidOld, Microsoft.VisualStudio.Shell.Interop.IVsMultiItemSelect pMISOld, Microsoft.VisualStudio.Shell.Interop.ISelectionContainer pSCOld, Microsoft.VisualStudio.Shell.Interop.IVsHierarchy pHierNew, uint itemidNew, Microsoft.VisualStudio.Shell.Interop.IVsMultiItemSelect pMISNew, Microsoft.VisualStudio.Shell.Interop.ISelectionContainer pSCNew)
	{
		// The old hierarchy's project is compared with the current one by reference, and
		// OnCurrentProjectChanged fires only when a project is selected and it differs.
		IProject current = VsProjUtil.Hier2Proj(pHierOld);
		IProject next = CurrentProject;
		if ((object)next != current && next != null)
		{
			OnCurrentProjectChanged(next);
		}
		return 0;
	}
	#endregion

	/// <summary>
	/// The command, status and input are not used; it posts the same configuration command id as
	/// ShowConfigurationDialog.
	/// </summary>
	private void OnProjectCommand(ICommand command, ref CommandStatus status, object input)
	{
		Guid vsStd97CmdIDGuid = Microsoft.VisualStudio.Shell.VsMenus.guidStandardCommandSet97;
		object dummy = null;
		((Microsoft.VisualStudio.Shell.Interop.IVsUIShell)m_serviceProvider.GetService(typeof(Microsoft.VisualStudio.Shell.Interop.SVsUIShell).GUID)).PostExecCommand(ref vsStd97CmdIDGuid, ConfigurationManagerCmdId, 0, ref dummy);
	}
}
