/*
 * Connects the Visual Studio solution, build manager and selection monitor to the shell's
 * project-service events and operations. Initialize gets the three shell interfaces and subscribes
 * this object to their events. It keeps each cookie so Unload can unsubscribe, so Initialize must
 * run before any member that uses solution, solutionBuildManager or uiSelection. Solution events
 * keep the inherited projects list in step with opened and closed projects, and selection events
 * raise the current-project notification. Build callbacks become UpdateStarting and UpdateDone
 * events, with the operation decoded from the action's high bits. StartUpdateProject starts builds
 * and stores its options in markOperation, which later per-project begin callbacks pass on to
 * UpdateStarting handlers.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using Microsoft.VisualStudio;
using Microsoft.VisualStudio.Shell;
using Microsoft.VisualStudio.Shell.Interop;
using Devart.Shell;

namespace Devart.Shell.Vs
{
	internal sealed class ProjectService : AbstractProjectService, IProjectUpdateManager,
		IVsSolutionEvents, IVsUpdateSolutionEvents2, IVsUpdateSolutionEvents, IVsSelectionEvents
	{
		#region Fields

		/// <summary>
		/// High word of a build action. UpdateProjectCfg_Begin and UpdateProjectCfg_Done mask
		/// dwAction with it and compare the result with exactly one of the four operation flags
		/// below.
		/// </summary>
		private const uint UpdateOperationMask = 0xFFFF0000;
		private const uint BuildOperationFlag = 0x10000;
		private const uint RebuildOperationFlag = 0x20000;
		private const uint CompileOperationFlag = 0x100000;
		private const uint CleanOperationFlag = 0x400000;

		/// <summary>
		/// Save flags that SaveProject chooses from its SaveOptions argument.
		/// </summary>
		private const uint SaveElementPromptFlag = 0x1;
		private const uint SaveElementForceFlag = 0x20;

		/// <summary>
		/// Command posted by both OnConfigurationManagerCommand and ShowConfigurationDialog.
		/// </summary>
		private const uint ConfigurationManagerCmdId = 771;

		/// <summary>
		/// Each of the three shell interfaces below is paired with the cookie its Advise call
		/// returned, and Unload needs that cookie to unsubscribe.
		/// </summary>
		private IVsMonitorSelection uiSelection;
		private uint selectionCookie;
		private IVsSolution solution;
		private uint solutionCookie;
		private uint requestCookie;
		private IVsServiceProvider shellService;
		private IVsSolutionBuildManager2 solutionBuildManager;
		/// <summary>
		/// Handlers for UpdateStarting, kept as a list so OnUpdateStarting can stop at the first
		/// one that cancels; it is null whenever no handler is attached.
		/// </summary>
		private List<EventHandler<ProjectUpdateStartingEventArgs>> updateStarting;
		/// <summary>
		/// Options from the last StartUpdateProject call, passed into every later per-project
		/// UpdateStarting event; it is 0 until a start call is made.
		/// </summary>
		private int markOperation;

		#endregion

		#region Constructors and Destructors

		public ProjectService()
		{
		}

		#endregion

		#region Methods

		protected override void Initialize()
		{
			// The service provider must already be in ServiceManager.Globals. The inherited window
			// field is created for Solution Explorer and registered before base.Initialize runs.
			shellService = (IVsServiceProvider)ServiceManager.Globals[GlobalKeys.VsServiceProvider];
			window = new VsToolWindow(shellService, ToolWindowGuids.SolutionExplorer, null, null);
			((WindowService)ServiceManager.Windows).RegisterWindow(window);

			base.Initialize();

			// Each service obtained here is used straight away to subscribe this object. The
			// returned cookie is kept for the matching Unadvise call in Unload.
			solutionBuildManager = ((IServiceProvider)shellService)
				.GetService(typeof(SVsSolutionBuildManager)) as IVsSolutionBuildManager2;
			solutionBuildManager.AdviseUpdateSolutionEvents(this, out requestCookie);

			solution = shellService.GetService(typeof(SVsSolution).GUID) as IVsSolution;
			solution.AdviseSolutionEvents(this, out solutionCookie);

			uiSelection = shellService.GetService(typeof(SVsShellMonitorSelection).GUID) as IVsMonitorSelection;
			uiSelection.AdviseSelectionEvents(this, out selectionCookie);

			((ICommandTarget)ServiceManager.Shell).RegisterCommandHandlers("ConfigurationManager", "Project",
				new CommandHandler(OnConfigurationManagerCommand), null);
		}

		/// <summary>
		/// Undoes only the subscriptions whose interface is still held and nulls it, so a second
		/// call changes nothing more. The inherited projects list is emptied and dropped.
		/// </summary>
		public override void Unload()
		{
			if (uiSelection != null)
			{
				uiSelection.UnadviseSelectionEvents(selectionCookie);
				uiSelection = null;
			}
			if (solution != null)
			{
				solution.UnadviseSolutionEvents(solutionCookie);
				solutionCookie = 0;
				solution = null;
			}
			if (solutionBuildManager != null)
			{
				solutionBuildManager.UnadviseUpdateSolutionEvents(requestCookie);
				requestCookie = 0;
				solutionBuildManager = null;
			}
			if (projects != null)
			{
				projects.Clear();
				projects = null;
			}
		}

		/// <summary>
		/// Counts the selected Solution Explorer nodes that report a name. It returns 0 when there
		/// is no shell service, no selection monitor or the selection query fails.
		/// </summary>
		internal int GetProjectsCountInSolutionExplorer()
		{
			if (shellService == null) return 0;

			IVsMonitorSelection uiSelection = ((IServiceProvider)shellService).GetService(typeof(SVsShellMonitorSelection)) as IVsMonitorSelection;
			if (uiSelection == null) return 0;

			// query selection in Solution Explorer
			IntPtr hierPtr = IntPtr.Zero;
			IntPtr selContainerPtr = IntPtr.Zero;
			uint itemId = uint.MaxValue;
			IVsMultiItemSelect multiItems = null;
			if (uiSelection.GetCurrentSelection(out hierPtr, out itemId, out multiItems, out selContainerPtr)
				!= VSConstants.S_OK)
				return 0;	// failed to get selection information
			// GetCurrentSelection hands back COM pointers that carry a reference, so both are
			// released at once. After this, hierPtr is only compared with zero, as a sign that a
			// hierarchy was selected.
			if (hierPtr != IntPtr.Zero)
				Marshal.Release(hierPtr);
			if (selContainerPtr != IntPtr.Zero)
				Marshal.Release(selContainerPtr);

			int projectCount = 0;

			// Analyze multiple selected nodes
			if (multiItems != null)
			{
				// get number of selected items and ask for information about first one just in case it's a single selection
				uint selectionCount;
				int singleHier;
				multiItems.GetSelectionInfo(out selectionCount, out singleHier);

				// retrieve selection info for each node
				if (selectionCount != 0)
				{
					VSITEMSELECTION[] arrItemSel = new VSITEMSELECTION[selectionCount];
					multiItems.GetSelectedItems(0, selectionCount, arrItemSel);

					for (uint i = 0; i < selectionCount; i++)
					{
						object value;
						// A node counts when it has a hierarchy that returns a name with a success
						// HRESULT (>= 0). For example, three selected nodes of which two answer
						// with names give 2.
						if (arrItemSel[i].pHier != null
							&& arrItemSel[i].pHier.GetProperty(arrItemSel[i].itemid, (int)__VSHPROPID.VSHPROPID_Name, out value) >= 0
							&& value != null)
						{
							projectCount++;
						}
					}
				}
			}
			// Fallback when no multi-select node was counted. One item counts when a hierarchy
			// came back and the item id is neither the starting uint.MaxValue, the multi-selection
			// marker nor the root, so a selected root alone gives 0.
			if (projectCount == 0 && hierPtr != IntPtr.Zero
				&& itemId != uint.MaxValue
				&& itemId != VSConstants.VSITEMID_SELECTION
				&& itemId != VSConstants.VSITEMID_ROOT)
			{
				projectCount = 1;
			}

			return projectCount;
		}

		/// <summary>
		/// Calls handlers on a snapshot of the list, so a handler may unsubscribe while this runs.
		/// It stops at the first handler that sets Cancel, so later handlers are not called. It
		/// returns true when the update was cancelled.
		/// </summary>
		private bool OnUpdateStarting(ProjectUpdateStartingEventArgs e)
		{
			if (updateStarting != null)
			{
				foreach (EventHandler<ProjectUpdateStartingEventArgs> handler in updateStarting.ToArray())
				{
					handler(this, e);
					if (e.Cancel)
						return true;
				}
			}
			return false;
		}

		private void OnUpdateDone(ProjectUpdateDoneEventArgs e)
		{
			if (UpdateDone != null)
				UpdateDone(this, e);
		}

		/// <summary>
		/// Ignores command, status and param and only posts the command to the shell. Posting
		/// queues the command instead of running it before this returns.
		/// </summary>
		private void OnConfigurationManagerCommand(ICommand command, ref CommandStatus status, object param)
		{
			object pvaIn = null;
			Guid cmdGroup = VsMenus.guidStandardCommandSet97;
			((IVsUIShell)shellService.GetService(typeof(SVsUIShell).GUID))
				.PostExecCommand(ref cmdGroup, ConfigurationManagerCmdId, 0, ref pvaIn);
		}

		#endregion

		#region IProjectService Members
		/// <summary>
		/// Queries the current selection on each read and maps its hierarchy to a project. The
		/// result is null when nothing with a hierarchy is selected.
		/// </summary>
		public override IProject CurrentProject
		{
			get
			{
				IntPtr hierPtr = IntPtr.Zero;
				IntPtr selContainerPtr = IntPtr.Zero;
				uint itemId;
				IVsMultiItemSelect multiItems = null;
				uiSelection.GetCurrentSelection(out hierPtr, out itemId, out multiItems, out selContainerPtr);
				multiItems = null;
				if (selContainerPtr != IntPtr.Zero)
					Marshal.Release(selContainerPtr);	// releasing extra reference

				if (hierPtr == IntPtr.Zero)
					return null;

				// wrap into VsHiearchy
				IProject res = VsProjUtil.Hier2Proj((IVsHierarchy)Marshal.GetObjectForIUnknown(hierPtr));
				Marshal.Release(hierPtr);

				return res;
			}
		}

		/// <summary>
		/// Returns false for a null project and true for NoSave without saving anything. Otherwise
		/// the project is saved through the solution, and OnProjectSaved is raised only when that
		/// returns S_OK.
		/// </summary>
		public bool SaveProject(IProject p, SaveOptions options)
		{
			if (p == null)
				return false;
			if (options == SaveOptions.NoSave)
				return true;

			IVsHierarchy hier = VsProjUtil.Proj2Hier(p, shellService);
			if (hier == null)
			{
				// A project without a hierarchy is saved directly to its ProjectPath for
				// SaveIfDirty, or for OnlyExistingSaveIfDirty when it is not new. Any other option
				// returns false.
				if (options == SaveOptions.SaveIfDirty
					|| (!p.IsNew && options == SaveOptions.OnlyExistingSaveIfDirty))
				{
					p.Save(p.ProjectPath);
					return true;
				}
				else
					return false;
			}

			// save options
			uint saveFlags = 0;
			// An option that matches none of these branches leaves saveFlags at 0.
			if (options == SaveOptions.PromptSave)
				saveFlags |= SaveElementPromptFlag;
			else if (options == SaveOptions.OnlyExistingSaveIfDirty)
				saveFlags |= (uint)__VSSLNSAVEOPTIONS.SLNSAVEOPT_SaveIfDirty;
			else if (options == SaveOptions.SaveIfDirty)
				saveFlags |= SaveElementForceFlag;

			int res = solution.SaveSolutionElement(saveFlags, hier, 0);

			if (res == VSConstants.S_OK)
				OnProjectSaved(p);

			return res == VSConstants.S_OK;
		}

		public bool CanCancelProjectUpdate
		{
			get
			{
				// The returned HRESULT is ignored; only a nonzero out value gives true. IsBusy
				// reads its out value the same way.
				int res = 0;
				solutionBuildManager.CanCancelUpdateSolutionConfiguration(out res);
				return res != 0;
			}
		}

		public ProjectUpdateOperation ExecutingOperation
		{
			get
			{
				// Always Unknown; no running operation is tracked here.
				return ProjectUpdateOperation.Unknown;
			}
		}

		public bool IsBusy
		{
			get
			{
				int isBusy;
				solutionBuildManager.QueryBuildManagerBusy(out isBusy);
				return isBusy != 0;
			}
		}

		/// <summary>
		/// Starts a build, rebuild, compile or clean for one project, or for the whole solution
		/// when project is null. A failing HRESULT from the shell is rethrown as an exception.
		/// </summary>
		public void StartUpdateProject(IProject project, string configurationName, ProjectUpdateOperation operation, int options)
		{
			markOperation = options;
			uint dteOperation = 0;
			switch (operation)
			{
				case ProjectUpdateOperation.Build:
					dteOperation = BuildOperationFlag;
					break;
				case ProjectUpdateOperation.Rebuild:
					dteOperation = RebuildOperationFlag;
					break;
				case ProjectUpdateOperation.Compile:
					dteOperation = CompileOperationFlag;
					break;
				case ProjectUpdateOperation.Clean:
					dteOperation = CleanOperationFlag;
					break;
				default:
					// Unknown and any other value are rejected before anything is started.
					throw new ArgumentException("Invalid update operation.", "operation");
			}

			int res;
			if (project == null)
			{
				res = solutionBuildManager.StartSimpleUpdateSolutionConfiguration(dteOperation, 0, 0);
			}
			else
			{
				// convert Project to IVsHierarchy
				IVsHierarchy hier = VsProjUtil.Proj2Hier(project, shellService);
				if (hier == null)
					throw new ArgumentException("Specified project is not linked with any IVsHierarchy", "project");

				// get configuration provider - check whether project supports updating
				IVsCfgProvider2 cfgProvider = null;
				object value = null;
				// The configuration provider comes from the hierarchy's root property first. If
				// that gives none, the hierarchy's own IVsGetCfgProvider is asked.
				hier.GetProperty(VSConstants.VSITEMID_ROOT, (int)__VSHPROPID.VSHPROPID_ConfigurationProvider, out value);
				cfgProvider = value as IVsCfgProvider2;
				if (cfgProvider == null && hier is IVsGetCfgProvider)
				{
					IVsCfgProvider p = null;
					(hier as IVsGetCfgProvider).GetCfgProvider(out p);
					cfgProvider = p as IVsCfgProvider2;
				}
				if (cfgProvider == null)
					throw new InvalidOperationException("An update operation cannot be performed "
						+ "on specified project, because it does not support any.");

				// get configuration
				IVsCfg targetConfig = null;
				// A null or empty name means the project's active configuration.
				if (String.IsNullOrEmpty(configurationName))
					configurationName = project.Configurations.ActiveConfiguration.Name;
				cfgProvider.GetCfgOfName(configurationName, null, out targetConfig);

				if (targetConfig == null)
					throw new InvalidOperationException("No configuration to update.");

				// One project and one configuration, each in a single-element array. The same
				// options value is placed in each per-project flag array, with 1 also set in the
				// first.
				res = solutionBuildManager.StartUpdateSpecificProjectConfigurations(1, new IVsHierarchy[] { hier },
					new IVsCfg[] { targetConfig }, new uint[] { (uint)(1 | options) },
					new uint[] { (uint)options }, new uint[] { (uint)options }, dteOperation, 0);
			}
			Marshal.ThrowExceptionForHR(res);
		}

		public void CancelUpdateProject()
		{
			Marshal.ThrowExceptionForHR(solutionBuildManager.CancelUpdateSolutionConfiguration());
		}

		public void ShowConfigurationDialog()
		{
			IVsUIShell uiShell = ((IServiceProvider)shellService).GetService(typeof(SVsUIShell)) as IVsUIShell;
			Guid cmdGroup = VSConstants.GUID_VSStandardCommandSet97;
			object pvaIn = null;
			uiShell.PostExecCommand(ref cmdGroup, ConfigurationManagerCmdId, 0, ref pvaIn);
		}

		/// <summary>
		/// The list is created on the first add and set back to null when the last handler is
		/// removed, which is the null state OnUpdateStarting checks for.
		/// </summary>
		public event EventHandler<ProjectUpdateStartingEventArgs> UpdateStarting
		{
			add
			{
				if (updateStarting == null)
					updateStarting = new List<EventHandler<ProjectUpdateStartingEventArgs>>();
				updateStarting.Add(value);
			}
			remove
			{
				updateStarting.Remove(value);
				if (updateStarting.Count == 0)
					updateStarting = null;
			}
		}
		public event EventHandler<ProjectUpdateDoneEventArgs> UpdateDone;
		#endregion

		#region IVsSolutionEvents Members
		int IVsSolutionEvents.OnAfterCloseSolution(object pUnkReserved)
		{
			return VSConstants.S_OK;
		}

		int IVsSolutionEvents.OnAfterLoadProject(IVsHierarchy pStubHierarchy, IVsHierarchy pRealHierarchy)
		{
			return VSConstants.S_OK;
		}

		int IVsSolutionEvents.OnAfterOpenProject(IVsHierarchy pHierarchy, int fAdded)
		{
			// A project is added to the tracked list and announced only once. If its hierarchy
			// maps to no project, or the project is already tracked, nothing happens.
			IProject proj = VsProjUtil.Hier2Proj(pHierarchy);
			if (proj != null && !projects.Contains(proj))
			{
				projects.Add(proj);
				OnProjectAdded(proj);
			}
			return VSConstants.S_OK;
		}

		int IVsSolutionEvents.OnAfterOpenSolution(object pUnkReserved, int fNewSolution)
		{
			return VSConstants.S_OK;
		}

		int IVsSolutionEvents.OnBeforeCloseProject(IVsHierarchy pHierarchy, int fRemoved)
		{
			IProject proj = VsProjUtil.Hier2Proj(pHierarchy);
			if (proj != null && projects.Contains(proj))
			{
				projects.Remove(proj);
			}
			// OnProjectRemoved is raised whether or not the project was tracked, and with null
			// when the hierarchy maps to no project.
			OnProjectRemoved(proj);
			return VSConstants.S_OK;
		}

		int IVsSolutionEvents.OnBeforeCloseSolution(object pUnkReserved)
		{
			return VSConstants.S_OK;
		}

		int IVsSolutionEvents.OnBeforeUnloadProject(IVsHierarchy pRealHierarchy, IVsHierarchy pStubHierarchy)
		{
			return VSConstants.S_OK;
		}

		int IVsSolutionEvents.OnQueryCloseProject(IVsHierarchy pHierarchy, int fRemoving, ref int pfCancel)
		{
			return VSConstants.S_OK;
		}

		int IVsSolutionEvents.OnQueryCloseSolution(object pUnkReserved, ref int pfCancel)
		{
			return VSConstants.S_OK;
		}

		int IVsSolutionEvents.OnQueryUnloadProject(IVsHierarchy pRealHierarchy, ref int pfCancel)
		{
			return VSConstants.S_OK;
		}
		#endregion

		#region IVsUpdateSolutionEvents2 Members

		public int OnActiveProjectCfgChange(IVsHierarchy pIVsHierarchy)
		{
			return VSConstants.S_OK;
		}

		/// <summary>
		/// Raises UpdateStarting for each project configuration about to be built. If a handler
		/// cancels, the build is stopped through pfCancel; otherwise the project is saved first
		/// when dirty.
		/// </summary>
		public int UpdateProjectCfg_Begin(IVsHierarchy pHierProj, IVsCfg pCfgProj, IVsCfg pCfgSln, uint dwAction, ref int pfCancel)
		{
			IProject proj = VsProjUtil.Hier2Proj(pHierProj);
			if (proj != null)
			{
				// determine the type of operation
				ProjectUpdateOperation op;
				// For example, dwAction 0x10003 masks to 0x10000 and becomes Build. A high word
				// with two flags, such as 0x30000, matches none of them and becomes Unknown.
				uint flags = (UpdateOperationMask & dwAction);
				if (flags == BuildOperationFlag)
					op = ProjectUpdateOperation.Build;
				else if (flags == CompileOperationFlag)
					op = ProjectUpdateOperation.Compile;
				else if (flags == CleanOperationFlag)
					op = ProjectUpdateOperation.Clean;
				else if (flags == RebuildOperationFlag)
					op = ProjectUpdateOperation.Rebuild;
				else
					op = ProjectUpdateOperation.Unknown;

				// get config
				string configName;
				pCfgProj.get_DisplayName(out configName);
				// The configuration is looked up by display name and may be whatever
				// FindConfiguration returns for a name it does not know.
				IProjectConfiguration conf = proj.Configurations.FindConfiguration(configName);

				if (OnUpdateStarting(new ProjectUpdateStartingEventArgs(proj, conf, op, markOperation)))
					pfCancel = 1;	// cancelled
				else
					SaveProject(proj, SaveOptions.SaveIfDirty);
			}
			return VSConstants.S_OK;
		}

		public int UpdateProjectCfg_Done(IVsHierarchy pHierProj, IVsCfg pCfgProj, IVsCfg pCfgSln,
			uint dwAction, int fSuccess, int fCancel)
		{
			IProject proj = VsProjUtil.Hier2Proj(pHierProj);
			if (proj != null)
			{
				// determine the type of operation
				ProjectUpdateOperation op;
				uint flags = (UpdateOperationMask & dwAction);
				if (flags == BuildOperationFlag)
					op = ProjectUpdateOperation.Build;
				else if (flags == CompileOperationFlag)
					op = ProjectUpdateOperation.Compile;
				else if (flags == CleanOperationFlag)
					op = ProjectUpdateOperation.Clean;
				else if (flags == RebuildOperationFlag)
					op = ProjectUpdateOperation.Rebuild;
				else
					op = ProjectUpdateOperation.Unknown;

				// get config
				string configName;
				pCfgProj.get_DisplayName(out configName);
				IProjectConfiguration conf = proj.Configurations.FindConfiguration(configName);

				// Success takes priority over cancel. For example, fSuccess 0 with fCancel 1 gives
				// Cancelled, and both 0 gives Failed.
				ProjectUpdateResult res = ProjectUpdateResult.Unknown;
				if (fSuccess != 0)
					res = ProjectUpdateResult.Success;
				else if (fCancel != 0)
					res = ProjectUpdateResult.Cancelled;
				else
					res = ProjectUpdateResult.Failed;
				// raise event
				OnUpdateDone(new ProjectUpdateDoneEventArgs(proj, conf, op, res));

			}
			return VSConstants.S_OK;
		}

		public int UpdateSolution_Begin(ref int pfCancelUpdate)
		{
			return VSConstants.S_OK;
		}

		public int UpdateSolution_Cancel()
		{
			return VSConstants.S_OK;
		}

		/// <summary>
		/// Raises a solution-wide UpdateDone with no project or configuration. Cancel overrides
		/// success, so fSucceeded 1 with fCancelCommand 1 gives Cancelled, and both 0 gives Failed.
		/// </summary>
		public int UpdateSolution_Done(int fSucceeded, int fModified, int fCancelCommand)
		{
			ProjectUpdateResult res = ProjectUpdateResult.Failed;
			if (fSucceeded > 0)
				res = ProjectUpdateResult.Success;
			if (fCancelCommand > 0)
				res = ProjectUpdateResult.Cancelled;

			// raise event
			OnUpdateDone(new ProjectUpdateDoneEventArgs(null, null, ProjectUpdateOperation.Unknown, res));

			return VSConstants.S_OK;
		}

		public int UpdateSolution_StartUpdate(ref int pfCancelUpdate)
		{
			// Solution-wide start notification, with no project, configuration or options. Any
			// cancelling handler stops the whole update.
			if (OnUpdateStarting(new ProjectUpdateStartingEventArgs(null, null,
				ProjectUpdateOperation.Unknown, 0)))
				pfCancelUpdate = 1;	// cancel

			return VSConstants.S_OK;
		}
		#endregion

		#region IVsSelectionEvents Members
		int IVsSelectionEvents.OnCmdUIContextChanged(uint dwCmdUICookie, int fActive)
		{
			return VSConstants.S_OK;
		}

		int IVsSelectionEvents.OnElementValueChanged(uint elementid, object varValueOld, object varValueNew)
		{
			return VSConstants.S_OK;
		}

		int IVsSelectionEvents.OnSelectionChanged(IVsHierarchy pHierOld, uint itemidOld, IVsMultiItemSelect pMISOld, ISelectionContainer pSCOld,
			IVsHierarchy pHierNew, uint itemidNew, IVsMultiItemSelect pMISNew, ISelectionContainer pSCNew)
		{
			// The old project comes from the old hierarchy, while the new one is read again
			// through CurrentProject. They are compared with !=, which is reference comparison for
			// interfaces, and the event is raised only for a non-null new project.
			IProject oldProj = VsProjUtil.Hier2Proj(pHierOld);
			IProject p = CurrentProject;
			if (p != oldProj && p != null)
				OnCurrentProjectChanged(p);
			return VSConstants.S_OK;
		}
		#endregion
	}
}
