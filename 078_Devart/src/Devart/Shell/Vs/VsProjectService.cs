/*
 * Connects the shell's project service to the Visual Studio solution, build manager and selection
 * monitor. Initialize subscribes this object to their event interfaces and keeps one cookie per
 * subscription, and Unload uses those cookies to unsubscribe. Solution events keep the inherited
 * projects list in step with opened and closed projects, and selection events raise
 * current-project changes. Build callbacks become UpdateStarting and UpdateDone events, with the
 * operation and configuration mapped back to shell types. StartUpdateProject stores the update
 * settings that UpdateProjectCfg_Begin later passes to handlers, and members that use the services
 * fetched in Initialize need Initialize to have run first.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using Microsoft.VisualStudio;
using Microsoft.VisualStudio.Shell.Interop;
using Microsoft.VisualStudio.Shell;
using Devart.Shell;

namespace Devart.Shell.Vs
{
    internal sealed class VsProjectService : AbstractProjectService, IProjectUpdateManager,
        IVsSolutionEvents, IVsUpdateSolutionEvents2, IVsUpdateSolutionEvents, IVsSelectionEvents
    {
        /// <summary>
        /// Command id posted in the standard 97 command set by ShowConfigurationDialog and
        /// ShowCfgManager_Invoke.
        /// </summary>
        private const uint ConfigurationManagerCommandId = 771;

        /// <summary>
        /// monitor, solution and buildManager are each subscribed in Initialize with their cookie
        /// (selSinkCookie, solutionEventsCookie, updateEventsCookie); Unload unsubscribes through
        /// the pair and clears the reference.
        /// </summary>
        private IVsMonitorSelection monitor;
        private uint selSinkCookie;
        private IVsSolution solution;
        private uint solutionEventsCookie;
        private uint updateEventsCookie;
        private IVsServiceProvider serviceProvider;
        private IVsSolutionBuildManager2 buildManager;
        /// <summary>
        /// Kept as a list instead of a multicast delegate so OnUpdateStarting can call handlers one
        /// by one and stop at the first that cancels; null while nobody is subscribed.
        /// </summary>
        private List<EventHandler<ProjectUpdateStartingEventArgs>> updateStartingDelegates;
        private EventHandler<ProjectUpdateDoneEventArgs> updateDoneDelegates;
        /// <summary>
        /// Settings from the last StartUpdateProject call; UpdateProjectCfg_Begin hands them to
        /// UpdateStarting handlers, and they stay until the next call.
        /// </summary>
        private int updateSettings;

        public VsProjectService()
        {
        }

        /// <summary>
        /// The solution explorer window is created and registered with the window service before
        /// base.Initialize runs; then the three event sinks are advised, keeping each cookie for
        /// Unload, and the Configuration Manager command is bound to ShowCfgManager_Invoke.
        /// </summary>
        protected override void Initialize()
        {
            serviceProvider = (IVsServiceProvider)ServiceManager.Globals[Constants.ServiceProvider];

            window = new VsSolutionExplorerWindow(serviceProvider, ToolWindows.ProjectManager, null, null);
            ((VsWindowService)ServiceManager.Windows).AddWindow(window);

            base.Initialize();
            
            buildManager = serviceProvider.GetService(typeof(SVsSolutionBuildManager)) as IVsSolutionBuildManager2;
            buildManager.AdviseUpdateSolutionEvents(this, out updateEventsCookie);

            solution = serviceProvider.GetService(typeof(SVsSolution).GUID) as IVsSolution;
            solution.AdviseSolutionEvents(this, out solutionEventsCookie);

            monitor = serviceProvider.GetService(typeof(SVsShellMonitorSelection).GUID) as IVsMonitorSelection;
            monitor.AdviseSelectionEvents(this, out selSinkCookie);

            ((ICommandTarget)ServiceManager.Shell).RegisterCommandHandlers("ConfigurationManager", "Project", new CommandHandler(ShowCfgManager_Invoke), null);
        }

        /// <summary>
        /// Each subscription is removed only while its service reference is set, and the reference
        /// is then cleared, so a second Unload skips the unadvise calls; the projects list is
        /// emptied and set to null.
        /// </summary>
        public override void Unload()
        {
            if (monitor != null)
            {
                monitor.UnadviseSelectionEvents(selSinkCookie);
                monitor = null;
            }

            if (solution != null)
            {
                solution.UnadviseSolutionEvents(solutionEventsCookie);
                solutionEventsCookie = 0;
                solution = null;
            }

            if (buildManager != null)
            {
                buildManager.UnadviseUpdateSolutionEvents(updateEventsCookie);
                updateEventsCookie = 0;
                buildManager = null;
            }

            if (projects != null)
            {
                projects.Clear();
                projects = null;
            }
        }

        /// <summary>
        /// Counts selected hierarchy items. With a multi-item selection, each entry whose hierarchy
        /// returns a non-null name property counts, so three entries of which one has no name give
        /// 2. If nothing counted that way, a single selection counts as 1 when a hierarchy was
        /// selected and the item id is none of the reserved ids -1, -2 and -3. No service provider,
        /// no selection monitor or a failing GetCurrentSelection gives 0.
        /// </summary>
        internal int GetSelectedNodesCount()
        {
            if (serviceProvider == null)
                return 0;

            IVsMonitorSelection monSel = serviceProvider.GetService(typeof(SVsShellMonitorSelection)) as IVsMonitorSelection;

            if (monSel == null)
                return 0;

            int hr;
            IntPtr hierarchyPtr = IntPtr.Zero;
            IntPtr selectionContainerPtr = IntPtr.Zero;
            // uint.MaxValue is the same value as the reserved id -1 tested at the end, so an
            // untouched id never counts as a selected item.
            uint itemId = uint.MaxValue;
            IVsMultiItemSelect multiItemSelect = null;
            uint i;
            uint numberOfSelectedItems = 0;

            hr = monSel.GetCurrentSelection(out hierarchyPtr, out itemId, out multiItemSelect, out selectionContainerPtr);

            if (hr != VSConstants.S_OK)
                //return 0 if we cant get selection
                return 0;

            // GetCurrentSelection hands back AddRef'd pointers; only the value of hierarchyPtr is used below.
            if (hierarchyPtr != IntPtr.Zero)
                Marshal.Release(hierarchyPtr);
            if (selectionContainerPtr != IntPtr.Zero)
                Marshal.Release(selectionContainerPtr);

            int selectionCount = 0;

            if (multiItemSelect != null)
            {
                int fSingleHierarchy;


                hr = multiItemSelect.GetSelectionInfo(out numberOfSelectedItems, out fSingleHierarchy);
                // The array is sized from the count reported by GetSelectionInfo and filled from
                // index 0.
                if (numberOfSelectedItems > 0)
                {
                    //array for selected items
                    VSITEMSELECTION[] items = new VSITEMSELECTION[numberOfSelectedItems];

                    //get selected items
                    hr = multiItemSelect.GetSelectedItems(0, numberOfSelectedItems, items);
                    for (i = 0; i < numberOfSelectedItems; i++)
                    {
                        if (items[i].pHier != null)
                        {
                            object o;
                            hr = items[i].pHier.GetProperty(items[i].itemid, (int)__VSHPROPID.VSHPROPID_Name, out o);
                            if (hr >= VSConstants.S_OK && o != null)
                                selectionCount++;
                        }
                    }
                }
            }

            if (selectionCount == 0 &&
                hierarchyPtr != IntPtr.Zero &&
                itemId != unchecked((uint)-1) &&
                itemId != unchecked((uint)-2) &&
                itemId != unchecked((uint)-3))
            {
                //should be count of one item
                selectionCount = 1;
            }
            return selectionCount;
        }

        /// <summary>
        /// Calls the handlers in subscription order with the same args and returns true as soon as
        /// one sets Cancel, so later handlers are not called; with no subscribers or no cancel it
        /// returns false.
        /// </summary>
        private bool OnUpdateStarting(ProjectUpdateStartingEventArgs e)
        {
            if (updateStartingDelegates == null)
                return false;
            foreach (EventHandler<ProjectUpdateStartingEventArgs> handler in updateStartingDelegates)
            {
                handler(this, e);
                if (e.Cancel)
                    return true;
            }
            return false;
        }

        private void OnUpdateDone(ProjectUpdateDoneEventArgs e)
        {
            if (updateDoneDelegates != null)
                updateDoneDelegates(this, e);
        }

        /// <summary>
        /// Reads the current selection from the monitor and maps its hierarchy to a project through
        /// VsProjUtil.Hier2Proj, giving null when no hierarchy is selected. The selection container
        /// pointer is released unused, and the hierarchy pointer is released after
        /// Marshal.GetObjectForIUnknown has wrapped it, because the wrapper holds its own
        /// reference. Relies on monitor, which Initialize sets and Unload clears.
        /// </summary>
        public override IProject CurrentProject
        {
            get
            {
                // Get current hier
                IntPtr ppHier = IntPtr.Zero;
                uint pitemid;
                IVsMultiItemSelect pmis;
                IntPtr ppSC;
                monitor.GetCurrentSelection(out ppHier, out pitemid, out pmis, out ppSC);
                pmis = null;
                if (ppSC != IntPtr.Zero)
                    Marshal.Release(ppSC);
                if (ppHier == IntPtr.Zero)
                    return null;

                // Convert to proj and release
                IVsHierarchy pHier = (IVsHierarchy)Marshal.GetObjectForIUnknown(ppHier);
                IProject retVal = VsProjUtil.Hier2Proj(pHier);
                Marshal.Release(ppHier);
                pHier = null;

                return retVal;
            }
        }

        /// <summary>
        /// A null project gives false and SaveOptions.Ignore gives true without saving. When the
        /// project has no hierarchy it is saved through project.Save for Force, or for Simple when
        /// the project is not new; otherwise false, so a new project with Simple or any project
        /// with Prompt gives false. With a hierarchy the option becomes save flags for the
        /// solution, and OnProjectSaved is raised and true returned only on S_OK.
        /// </summary>
        public bool SaveProject(IProject project, SaveOptions saveOptions)
        {
            if (project == null)
                return false;

            if (saveOptions == SaveOptions.Ignore)
                return true;

            IVsHierarchy pHier = VsProjUtil.Proj2Hier(project, serviceProvider);
            if (pHier == null)
            {
                if (saveOptions == SaveOptions.Force ||
                    (!project.IsNew && saveOptions == SaveOptions.Simple))
                {
                    project.Save(project.ProjectPath);
                    return true;
                }
                return false;
            }

            // Prompt and Force each set their own flag bit; Simple and any other value leave the
            // flags at 0.
            uint saveFlags = 0;
            switch (saveOptions)
            {
                case SaveOptions.Prompt:
                    saveFlags |= 0x1; break;
                case SaveOptions.Simple:
                    break;
                case SaveOptions.Force:
                    saveFlags |= 0x20; break;
            }
            int hr = solution.SaveSolutionElement(saveFlags, pHier, 0);

            if (hr == VSConstants.S_OK)
                OnProjectSaved(project);

            return (hr == VSConstants.S_OK);
        }

        /// <summary>
        /// Any non-zero value written by the build manager maps to true.
        /// </summary>
        public bool CanCancelProjectUpdate
        {
            get
            {
                // Get cancel status
                int canCancel = 0;
                buildManager.CanCancelUpdateSolutionConfiguration(out canCancel);

                // Map it to the result
                return (canCancel != 0);
            }
        }
        /// <summary>
        /// Always reports None; no running operation is tracked here.
        /// </summary>
        public ProjectUpdateOperation ExecutingOperation
        {
            get
            {
                return ProjectUpdateOperation.None;
            }
        }
        /// <summary>
        /// Any non-zero busy value written by the build manager maps to true.
        /// </summary>
        public bool IsBusy
        {
            get
            {
                // Get busy checker
                int isBusy = 0;
                buildManager.QueryBuildManagerBusy(out isBusy);

                // Map it to the result
                return (isBusy != 0);
            }
        }

        /// <summary>
        /// updateSettings is stored before anything else so that UpdateProjectCfg_Begin can pass it
        /// to UpdateStarting handlers. Rebuild maps to the force-update flag, and None or an
        /// unlisted operation throws. A null project starts a solution-wide update; otherwise only
        /// the named configuration of that project's hierarchy is updated. A failing HRESULT from
        /// either start call is thrown as an exception.
        /// </summary>
        public void StartUpdateProject(IProject project, string configurationName, ProjectUpdateOperation operation, int updateSettings)
        {
            // Get VS operation code
            this.updateSettings = updateSettings;
            uint updateOperation = 0;
            switch (operation)
            {
                default:
                    throw new ArgumentException("Invalid update operation.", "operation");
                case ProjectUpdateOperation.Build:
                    updateOperation = (uint)VSSOLNBUILDUPDATEFLAGS.SBF_OPERATION_BUILD;
                    break;
                case ProjectUpdateOperation.Clean:
                    updateOperation = (uint)VSSOLNBUILDUPDATEFLAGS.SBF_OPERATION_CLEAN;
                    break;
                case ProjectUpdateOperation.Deploy:
                    updateOperation = (uint)VSSOLNBUILDUPDATEFLAGS.SBF_OPERATION_DEPLOY;
                    break;
                case ProjectUpdateOperation.Rebuild:
                    updateOperation = (uint)VSSOLNBUILDUPDATEFLAGS.SBF_OPERATION_FORCE_UPDATE;
                    break;
            }

            // Start depending on project scoping
            int hr;
            if (project == null)
            {
                // Start solution update
                hr = buildManager.StartSimpleUpdateSolutionConfiguration(updateOperation, 0, 0);
            }
            else
            {
                // Get hierarchy
                IVsHierarchy hier = VsProjUtil.Proj2Hier(project, serviceProvider);
                if (hier == null)
                    throw new ArgumentException("Specified project is not linked with any IVsHierarchy", "project");

                // Get config provider through brute force
                IVsCfgProvider2 cfP2 = null;
                object o = null;
                hier.GetProperty(VSConstants.VSITEMID_ROOT, (int)__VSHPROPID.VSHPROPID_ConfigurationProvider, out o);
                cfP2 = o as IVsCfgProvider2;
                if (cfP2 == null && hier is IVsGetCfgProvider)
                {
                    IVsCfgProvider pP = null;
                    ((IVsGetCfgProvider)hier).GetCfgProvider(out pP);
                    cfP2 = pP as IVsCfgProvider2;
                }

                // Throw if not supported
                if (cfP2 == null)
                    throw new InvalidOperationException("An update operation cannot be performed on specified project, because it does not support any.");

                // Get config through name
                IVsCfg cfg = null;
                // A null or empty name falls back to the name of the project's active
                // configuration.
                if (String.IsNullOrEmpty(configurationName))
                    configurationName = project.Configurations.ActiveConfiguration.Name;
                // If the provider finds no configuration of this name, InvalidOperationException
                // follows. The update then passes one hierarchy and one configuration, with
                // updateSettings in all three flag arrays and bit 1 also set in the first; for
                // updateSettings 4 the arrays hold 5, 4 and 4.
                cfP2.GetCfgOfName(configurationName, null, out cfg);

                // Throw if config not found
                if (cfg == null)
                    throw new InvalidOperationException("No configuration to update.");

                // Start project update
                hr = buildManager.StartUpdateSpecificProjectConfigurations(
                    1, 
                    new IVsHierarchy[] { hier }, 
                    new IVsCfg[] { cfg },
                    new uint[] { (uint)(1 | updateSettings) },
                    new uint[] { (uint)updateSettings },
                    new uint[] { (uint)updateSettings },
                    updateOperation,
                    0
                    );
            }

            // Throw COM error
            Marshal.ThrowExceptionForHR(hr);
        }
        /// <summary>
        /// Throws when the build manager returns a failing HRESULT.
        /// </summary>
        public void CancelUpdateProject()
        {
            int hr = buildManager.CancelUpdateSolutionConfiguration();
            Marshal.ThrowExceptionForHR(hr);
        }
        /// <summary>
        /// Posts the Configuration Manager command to the shell with no argument, as
        /// ShowCfgManager_Invoke does.
        /// </summary>
        public void ShowConfigurationDialog()
        {
            // Get shell
            IVsUIShell shell = serviceProvider.GetService(typeof(SVsUIShell)) as IVsUIShell;

            // Show config dialog
            Guid g1 = VSConstants.GUID_VSStandardCommandSet97;
            object obj = null;
            shell.PostExecCommand(ref g1, ConfigurationManagerCommandId, 0, ref obj);
        }

        /// <summary>
        /// The first subscriber creates the list, and adding one handler twice makes it run twice.
        /// Remove drops one occurrence and resets the list to null once it is empty, which
        /// OnUpdateStarting treats as no subscribers.
        /// </summary>
        public event EventHandler<ProjectUpdateStartingEventArgs> UpdateStarting
        {
            add
            {
                if (updateStartingDelegates == null)
                    updateStartingDelegates = new List<EventHandler<ProjectUpdateStartingEventArgs>>();
                updateStartingDelegates.Add(value);
            }
            remove
            {
                if (updateStartingDelegates == null)
                    return;
                updateStartingDelegates.Remove(value);
                if (updateStartingDelegates.Count == 0)
                    updateStartingDelegates = null;
            }
        }
        /// <summary>
        /// A plain multicast delegate; both accessors are synchronized on the instance, so
        /// concurrent subscribe and unsubscribe calls do not overwrite each other's result.
        /// </summary>
        public event EventHandler<ProjectUpdateDoneEventArgs> UpdateDone
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            add { updateDoneDelegates = (EventHandler<ProjectUpdateDoneEventArgs>)Delegate.Combine(updateDoneDelegates, value); }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            remove { updateDoneDelegates = (EventHandler<ProjectUpdateDoneEventArgs>)Delegate.Remove(updateDoneDelegates, value); }
        }

        #region IVsSolutionEvents Members

        int IVsSolutionEvents.OnAfterCloseSolution(object pUnkReserved)
        {
            return VSConstants.S_OK;
        }
        int IVsSolutionEvents.OnAfterLoadProject(IVsHierarchy pStubHierarchy, IVsHierarchy pRealHierarchy)
        {
            return VSConstants.S_OK;
        }
        /// <summary>
        /// Adds the project for the opened hierarchy only if one maps to it and it is not yet
        /// listed, and raises OnProjectAdded only then, so a repeated open event adds no duplicate.
        /// </summary>
        int IVsSolutionEvents.OnAfterOpenProject(IVsHierarchy pHierarchy, int fAdded)
        {
            IProject p = VsProjUtil.Hier2Proj(pHierarchy);
            if (p != null && !projects.Contains(p))
            {
                projects.Add(p);
                OnProjectAdded(p);
            }
            return VSConstants.S_OK;
        }
        int IVsSolutionEvents.OnAfterOpenSolution(object pUnkReserved, int fNewSolution)
        {
            return VSConstants.S_OK;
        }
        /// <summary>
        /// Removes the project if listed; OnProjectRemoved is raised in every case, with null when
        /// no project maps to the hierarchy.
        /// </summary>
        int IVsSolutionEvents.OnBeforeCloseProject(IVsHierarchy pHierarchy, int fRemoved)
        {
            IProject p = VsProjUtil.Hier2Proj(pHierarchy);
            if (p != null && projects.Contains(p))
            {
                projects.Remove(p);
            }
            OnProjectRemoved(p);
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
        /// The operation comes from the upper 16 bits of dwAction (mask 0xFFFF0000), matched
        /// against the SBF_OPERATION_* values, with anything else giving None; a build action with
        /// low-order bits set still maps to Build. The project configuration is found by the
        /// display name of pCfgProj. If a handler cancels, pfCancel becomes 1; otherwise the
        /// project is saved with SaveOptions.Simple. Hierarchies with no matching project pass
        /// through untouched.
        /// </summary>
        public int UpdateProjectCfg_Begin(IVsHierarchy pHierProj, IVsCfg pCfgProj, IVsCfg pCfgSln, uint dwAction, ref int pfCancel)
        {
            // Get proj provider
            IProject proj = VsProjUtil.Hier2Proj(pHierProj);

            // Handle starting of proj update
            if (proj != null)
            {
                // Get update operation by converting update action qualifiers to event code
                ProjectUpdateOperation projUpOp;
                switch (((int)dwAction) & unchecked((int)0xFFFF0000))
                {
                    case (int)VSSOLNBUILDUPDATEFLAGS.SBF_OPERATION_BUILD:
                        projUpOp = ProjectUpdateOperation.Build; break;
                    case (int)VSSOLNBUILDUPDATEFLAGS.SBF_OPERATION_FORCE_UPDATE:
                        projUpOp = ProjectUpdateOperation.Rebuild; break;
                    case (int)VSSOLNBUILDUPDATEFLAGS.SBF_OPERATION_DEPLOY:
                        projUpOp = ProjectUpdateOperation.Deploy; break;
                    case (int)VSSOLNBUILDUPDATEFLAGS.SBF_OPERATION_CLEAN:
                        projUpOp = ProjectUpdateOperation.Clean; break;
                    default:
                        projUpOp = ProjectUpdateOperation.None; break;
                }

                // Find a proj config by name
                string cfgName;
                pCfgProj.get_DisplayName(out cfgName);
                IProjectConfiguration projCfg = proj.Configurations.FindConfiguration(cfgName);

                // Trigger the update starting event and cancel if cancelled (event handled)
                if (OnUpdateStarting(new ProjectUpdateStartingEventArgs(proj, projCfg, projUpOp, updateSettings)))
                    pfCancel = 1;
                // Flush any unsaved modifications passed with the blind update
                else
                    SaveProject(proj, SaveOptions.Simple);
            }

            // Done
            return VSConstants.S_OK;
        }
        /// <summary>
        /// Uses the same operation and configuration mapping as UpdateProjectCfg_Begin. fSuccess
        /// wins over fCancel: success 1 with cancel 1 gives Success, success 0 with cancel 1 gives
        /// Cancelled, and both 0 give Failed.
        /// </summary>
        public int UpdateProjectCfg_Done(IVsHierarchy pHierProj, IVsCfg pCfgProj, IVsCfg pCfgSln, uint dwAction, int fSuccess, int fCancel)
        {           
            // Get proj provider
            IProject proj = VsProjUtil.Hier2Proj(pHierProj);

            // Handle completion of proj update
            if (proj != null)
            {
                // Get update operation by converting update action qualifiers to event code
                ProjectUpdateOperation projUpOp;
                switch (((int)dwAction) & unchecked((int)0xFFFF0000))
                {
                    case (int)VSSOLNBUILDUPDATEFLAGS.SBF_OPERATION_BUILD:
                        projUpOp = ProjectUpdateOperation.Build; break;
                    case (int)VSSOLNBUILDUPDATEFLAGS.SBF_OPERATION_FORCE_UPDATE:
                        projUpOp = ProjectUpdateOperation.Rebuild; break;
                    case (int)VSSOLNBUILDUPDATEFLAGS.SBF_OPERATION_DEPLOY:
                        projUpOp = ProjectUpdateOperation.Deploy; break;
                    case (int)VSSOLNBUILDUPDATEFLAGS.SBF_OPERATION_CLEAN:
                        projUpOp = ProjectUpdateOperation.Clean; break;
                    default:
                        projUpOp = ProjectUpdateOperation.None; break;
                }

                // Find a proj config by name
                string cfgName;
                pCfgProj.get_DisplayName(out cfgName);
                IProjectConfiguration projCfg = proj.Configurations.FindConfiguration(cfgName);

                // Map result codes to event result
                ProjectUpdateResult updateRes = ProjectUpdateResult.Failed;
                if (fSuccess != 0)
                    updateRes = ProjectUpdateResult.Success;
                else if (fCancel != 0)
                    updateRes = ProjectUpdateResult.Cancelled;

                // Trigger the event
                OnUpdateDone(new ProjectUpdateDoneEventArgs(proj, projCfg, projUpOp, updateRes));
            }

            // Done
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
        /// Reports the solution-level outcome with a null project and configuration and operation
        /// 0. Here the cancel flag wins: fSucceeded 1 with fCancelCommand 1 gives Cancelled. Only
        /// positive values count, so both 0 give Failed.
        /// </summary>
        public int UpdateSolution_Done(int fSucceeded, int fModified, int fCancelCommand)
        {
            // Map result codes to event result
            ProjectUpdateResult updateRes = ProjectUpdateResult.Failed;
            if (fSucceeded > 0)
                updateRes = ProjectUpdateResult.Success;
            if (fCancelCommand > 0)
                updateRes = ProjectUpdateResult.Cancelled;

            // Trigger the event, but do not cancel the blind update
            IProject nullProject = null;
            OnUpdateDone(new ProjectUpdateDoneEventArgs(nullProject, null, 0, updateRes));

            // Done
            return VSConstants.S_OK;
        }
        /// <summary>
        /// Raises the solution-level UpdateStarting with a null project and zero operation and
        /// settings; a handler that cancels sets pfCancelUpdate to 1 for the whole update.
        /// </summary>
        public int UpdateSolution_StartUpdate(ref int pfCancelUpdate)
        {
            // Trigger the event, but do not cancel the blind update
            IProject nullProject = null;
            if (OnUpdateStarting(new ProjectUpdateStartingEventArgs(nullProject, null, 0, 0)))
                pfCancelUpdate = 1;

            // Done
            return VSConstants.S_OK;
        }

        #endregion

        #region IVsSelectionEvents Members

        public int OnCmdUIContextChanged(uint dwCmdUICookie, int fActive)
        {
            return VSConstants.S_OK;
        }

        #endregion

        #region IVsSelectionEvents Members

        public int OnElementValueChanged(uint elementid, object varValueOld, object varValueNew)
        {
            return VSConstants.S_OK;
        }

        /// <summary>
        /// The old project comes from pHierOld, but the new one is read through CurrentProject from
        /// the monitor rather than from pHierNew. OnCurrentProjectChanged is raised only when that
        /// project is non-null and is a different reference from the old one.
        /// </summary>
        public int OnSelectionChanged(
            IVsHierarchy pHierOld,
            uint itemidOld,
            IVsMultiItemSelect pMISOld,
            ISelectionContainer pSCOld,
            IVsHierarchy pHierNew,
            uint itemidNew,
            IVsMultiItemSelect pMISNew,
            ISelectionContainer pSCNew)
        {
            IProject oldProj = VsProjUtil.Hier2Proj(pHierOld);
            IProject proj = CurrentProject;
            if (proj != oldProj && proj != null)
                OnCurrentProjectChanged(proj);
            return VSConstants.S_OK;
        }

        #endregion

        /// <summary>
        /// Registered in Initialize for the Configuration Manager command; it posts the same
        /// command as ShowConfigurationDialog and ignores the command, status and instance
        /// arguments.
        /// </summary>
        void ShowCfgManager_Invoke(ICommand command, ref CommandStatus status, object instance)
        {
            Object missing2 = null;
            Guid initializeGuid = VsMenus.guidStandardCommandSet97;
            IVsUIShell uiShell = (IVsUIShell)serviceProvider.GetService(typeof(SVsUIShell).GUID);
            uiShell.PostExecCommand(ref initializeGuid, ConfigurationManagerCommandId, 0, ref missing2);
        }
    }
}
