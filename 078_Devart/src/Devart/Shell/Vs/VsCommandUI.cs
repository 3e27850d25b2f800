using System;
using System.Diagnostics;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;
using Microsoft.Win32;
using DevExpress.XtraBars;
using Microsoft.VisualStudio;
using Microsoft.VisualStudio.Shell.Interop;
using Devart.Shell.Interop.VisualStudio;
using Devart.Shell.Vs;
using Devart.Shell;

namespace Devart.Shell.Vs
{
    /// <summary>
    /// VS command bindings
    /// </summary>
    internal sealed class VsStandardCommands
    {
        /// <summary>
        /// Register some important standard commands
        /// </summary>
        public static void RegisterStandardCommands()
        {
            IVsCommandService vsCommandService = (IVsCommandService)ServiceManager.Commands;
            Guid vsStandardCModeSet = VSConstants.GUID_VSStandardCommandSet97;
            Guid vsStd2KCModeSet = VSConstants.VSStd2K;

            // Debug
            vsCommandService.AddCommand(vsStandardCModeSet, 295, "Run", "Debugger");
            vsCommandService.AddCommand(vsStandardCModeSet, 179, "Stop", "Debugger");
            vsCommandService.AddCommand(vsStandardCModeSet, 180, "Break", "Debugger");
            vsCommandService.AddCommand(vsStandardCModeSet, 248, "StepInto", "Debugger");
            vsCommandService.AddCommand(vsStandardCModeSet, 249, "StepOver", "Debugger");
            vsCommandService.AddCommand(vsStandardCModeSet, 250, "StepOut", "Debugger");
            vsCommandService.AddCommand(vsStandardCModeSet, 243, "ShowCallStack", "Debugger");
            vsCommandService.AddCommand(vsStandardCModeSet, 241, "ShowWatches", "Debugger");
            vsCommandService.AddCommand(vsStandardCModeSet, 257, "ShowBreakpoints", "Debugger");
            vsCommandService.AddCommand(vsStandardCModeSet, 296, "Restart", "Debugger");
            vsCommandService.AddCommand(vsStandardCModeSet, 251, "RunToCursor", "Debugger");
            vsCommandService.AddCommand(vsStandardCModeSet, 375, "InsertBreakpoint", "Debugger");
            vsCommandService.AddCommand(vsStandardCModeSet, 252, "AddWatch", "Debugger");

            // File
            vsCommandService.AddCommand(vsStandardCModeSet, 338, "Rename", "Standard");
            vsCommandService.AddCommand(vsStandardCModeSet, 221, "NewFile", "Standard");
            vsCommandService.AddCommand(vsStandardCModeSet, 222, "Open", "Standard");
            vsCommandService.AddCommand(vsStandardCModeSet, 223, "Close", "Standard");
            vsCommandService.AddCommand(vsStandardCModeSet, 217, "OpenProject", "Standard");
            vsCommandService.AddCommand(vsStandardCModeSet, 219, "CloseProject", "Standard");
            vsCommandService.AddCommand(vsStandardCModeSet, 331, "Save", "Standard");
            vsCommandService.AddCommand(vsStandardCModeSet, 226, "SaveAs", "Standard");
            vsCommandService.AddCommand(vsStandardCModeSet, 224, "SaveAll", "Standard");
            vsCommandService.AddCommand(vsStandardCModeSet, (int)VSConstants.VSStd97CmdID.Print, "Print", "Standard");
            vsCommandService.AddCommand(vsStandardCModeSet, 229, "Exit", "Standard");

            // Edit
            vsCommandService.AddCommand(vsStandardCModeSet, (int)VSConstants.VSStd97CmdID.Cut, "Cut", "Standard");
            vsCommandService.AddCommand(vsStandardCModeSet, (int)VSConstants.VSStd97CmdID.Copy, "Copy", "Standard");
            vsCommandService.AddCommand(vsStandardCModeSet, (int)VSConstants.VSStd97CmdID.Paste, "Paste", "Standard");
            vsCommandService.AddCommand(vsStandardCModeSet, (int)VSConstants.VSStd97CmdID.Delete, "Delete", "Standard");
            vsCommandService.AddCommand(vsStandardCModeSet, (int)VSConstants.VSStd97CmdID.Undo, "Undo", "Standard");
            vsCommandService.AddCommand(vsStandardCModeSet, (int)VSConstants.VSStd97CmdID.Redo, "Redo", "Standard");
            vsCommandService.AddCommand(vsStandardCModeSet, (int)VSConstants.VSStd97CmdID.SelectAll, "SelectAll", "Standard");
            vsCommandService.AddCommand(vsStandardCModeSet, 97, "Find", "TextEditor");
            vsCommandService.AddCommand(vsStandardCModeSet, 230, "Replace", "TextEditor");
            vsCommandService.AddCommand(vsStandardCModeSet, 277, "FindInFiles", "TextEditor");
            vsCommandService.AddCommand(vsStandardCModeSet, 278, "ReplaceInFiles", "TextEditor");
            vsCommandService.AddCommand(vsStandardCModeSet, 231, "GotoLine", "TextEditor");

            // View
            vsCommandService.AddCommand(vsStandardCModeSet, 236, "ShowErrorList", "Standard");
            vsCommandService.AddCommand(vsStandardCModeSet, 239, "ShowDocOutline", "Standard");
            vsCommandService.AddCommand(vsStandardCModeSet, (int)VSConstants.VSStd97CmdID.Properties, "ShowProperties", "Standard");

            //Proj
            vsCommandService.AddCommand(vsStandardCModeSet, 220, "AddNewFile", "Project");
            vsCommandService.AddCommand(vsStandardCModeSet, 244, "AddExFile", "Project");
            vsCommandService.AddCommand(vsStandardCModeSet, 245, "AddFolder", "Project");
            vsCommandService.AddCommand(vsStandardCModeSet, 413, "ProjectUnload", "Project");
            vsCommandService.AddCommand(vsStandardCModeSet, 412, "ProjectReload", "Project");
            vsCommandService.AddCommand(vsStandardCModeSet, 246, "ProjectSetAsStartup", "Project");

            // These two come from the VSStd2K command set, not the Standard97 set used above.
            vsCommandService.AddCommand(vsStd2KCModeSet, 1610, "CopyFullPath", "Standard");
            vsCommandService.AddCommand(vsStd2KCModeSet, 1642, "OpenContaningFolder", "Standard");
        }
        
    }

    /// <summary>
    /// Text editor service that creates Visual Studio editors.
    /// </summary>
    internal sealed class VsTextEditorService : TextEditorService
    {
        /// <summary>
        /// Create vs editor
        /// </summary>
        /// <param name="editorType"></param>
        /// <returns></returns>
        public override object CreateEditor(TextEditorType editorType)
        {
			// Default, Html and Xml get the IDE core editor; all other types go to the base
			// service.
			switch (editorType)
			{
				case TextEditorType.Default:
				case TextEditorType.Html:
				case TextEditorType.Xml:
					return new VsCoreEditorPane(editorType);
				default:
					return base.CreateEditor(editorType);
			}
        }
    }


    /// <summary>
    /// Implementation of <see cref="IUIContext"/> using Visual Studio
    /// UI Context cookies.
    /// </summary>
    [DebuggerDisplay("Name={Name}, ID={Id}")]
    internal sealed class VsUIContext : UIContext
    {
        private IVsMonitorSelection vsMonitorSelection;
        private uint cookie;

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="guid">Guid ID of ui context to create.</param>
        /// <param name="name">Name of ui context.</param>
        /// <param name="owner">Owner.</param>
        /// <param name="serviceProvider">Visual Studio-specific service provider.</param>
        public VsUIContext(Guid guid, string name, IWindowService owner, IVsServiceProvider serviceProvider)
            : base(owner, name, guid)
        {
            // The context cookie is only requested for a non-empty GUID. With Guid.Empty the
            // cookie stays 0, and Activate, Deactivate and IsActive still pass it to the selection
            // monitor.
            this.vsMonitorSelection = ((System.IServiceProvider)serviceProvider).GetService(typeof(SVsShellMonitorSelection)) as IVsMonitorSelection;
            if (guid != Guid.Empty)
                this.vsMonitorSelection.GetCmdUIContextCookie(ref guid, out this.cookie);
        }

        #region UIContext

        /// <summary>
        /// Set this item to be active.
        /// </summary>
        protected override void Activate()
        {
            // Activate this item
            this.vsMonitorSelection.SetCmdUIContext(this.cookie, 1);
        }

        /// <summary>
        /// Set this item to be inactive.
        /// </summary>
        protected override void Deactivate()
        {
            // Deactivate this item
            this.vsMonitorSelection.SetCmdUIContext(this.cookie, 0);
        }

        /// <summary>
        /// Gets active state.
        /// </summary>
        public override bool IsActive
        {
            get
            {
                int pdwActive;
                this.vsMonitorSelection.IsCmdUIContextActive(this.cookie, out pdwActive);
                if (pdwActive == 0)
                    return false;
                else
                    return true;
            }
        }

        /// <summary>
        /// Internal property.
        /// </summary>
        internal uint Cookie
        {
            get
            {
                return this.cookie;
            }
        }
        #endregion
     
    }

    /// <summary>
    /// ContextService class
    /// </summary>
    internal class VsContextService : ContextService
    {
        private IVsServiceProvider serviceProvider;

        /// <summary>
        /// Raised when a user interface context is enabled or disabled.
        /// </summary>
        internal event UIContextActiveChangedHandler UIContextActiveChanged;

        /// <summary>
        /// Constructor takes service provider, which is typically
        /// Visual Studio's site.
        /// </summary>
        /// <param name="serviceProvider">Service provider.</param>
        public VsContextService(IVsServiceProvider serviceProvider)
            : base()
        {
            // Check
            if (serviceProvider == null)
                throw new ArgumentNullException("serviceProvider");
            // Save service provider
            this.serviceProvider = serviceProvider;
        }

        /// <summary>
        /// Enables or disables a specified user interface context.
        /// </summary>
        public override void SetUIContextActive(string name, bool active)
        {
            // Listeners are raised before the base class changes the state, and only for names
            // already present in the context table.
            if (this.UIContextActiveChanged != null && (name != null))
            {
                IUIContext context = this.contexts[name];
                if (context != null)
                {
                    this.UIContextActiveChanged(context, active);
                }
            }

            base.SetUIContextActive(name, active);
        }

        /// <summary>
        /// ContextService class initializations
        /// </summary>
        protected override void Initialize()
        {
            base.Initialize();
            this.m_barManager = (BarManager)ServiceManager.Globals["BarManager"];
        }

        /// <summary>
        /// Factory object that can be overridden by add-ins to provide
        /// their own UI context implementations.
        /// </summary>
        internal override IUIContext CreateContext(IWindowService owner, string name, Guid uniqueID)
        {
            return new VsUIContext(uniqueID, name, owner, this.serviceProvider);
        }

        /// <summary>
        /// Reads the serialized list of ui contexts from persistent storage.
        /// </summary>
        public override void LoadFromCache(System.IO.Stream cache)
        {
			// The built-in IDE contexts are registered before the cache loads, so cached entries
			// can refer to them by name.
			this.RegisterVsContexts();
            base.LoadFromCache(cache);
        }

		private void RegisterVsContexts()
		{
			// NotViewSourceMode
			RegisterUIContext("NotViewSourceMode", new Guid("7174c6a0-b93d-11d1-9ff4-00a0c911004f"));

			// ClassViewSelectionNamespace
			RegisterUIContext("ClassViewSelectionNamespace", new Guid("48903663-a165-4e4b-867d-90622b1e6e9c"));

			// ClassViewMultiSelectionNamespaces
			RegisterUIContext("ClassViewMultiSelectionNamespaces", new Guid("010fa539-d664-45c2-bd28-7c36f2aaa816"));

			// ClassViewSelectionClass
			RegisterUIContext("ClassViewSelectionClass", new Guid("c5f62498-4eee-423b-b12e-ea6fb3217215"));

			// ClassViewMultiSelectionClasses
			RegisterUIContext("ClassViewMultiSelectionClasses", new Guid("767af915-7282-49da-806e-9ac9614e78fc"));

			// ClassViewSelectionMember
			RegisterUIContext("ClassViewSelectionMember", new Guid("af5d60d7-9f6c-4824-98e6-074e258790f8"));

			// ClassViewMultiSelectionMembers
			RegisterUIContext("ClassViewMultiSelectionMembers", new Guid("c46d1701-7623-4bb2-a7e2-fb059d2b33e9"));

			// ClassViewMultiSelectionMixed
			RegisterUIContext("ClassViewMultiSelectionMixed", new Guid("5ee0e92b-13bd-491b-9518-40b2936f5e21"));

			// ClassViewSelectionPhysicalContainer
			RegisterUIContext("ClassViewSelectionPhysicalContainer", new Guid("57817069-31b7-4d3a-8b2c-8195eb7d216f"));

			// ClassViewMultiSelectionPhysicalContainers
			RegisterUIContext("ClassViewMultiSelectionPhysicalContainers", new Guid("d584640a-388c-4e66-bb81-80969620d404"));

			// ClassViewSelectionHierarchy
			RegisterUIContext("ClassViewSelectionHierarchy", new Guid("f19997fd-8c6e-4972-88bc-063181d4e88c"));

			// ClassViewSelectionMemberHierarchy
			RegisterUIContext("ClassViewSelectionMemberHierarchy", new Guid("2d502da9-629c-4293-8b14-1312f4ebd89a"));

			// ClassViewSelectionSupportsClassDesigner
			RegisterUIContext("ClassViewSelectionSupportsClassDesigner", new Guid("c53a8676-1a8f-4673-9147-09a3e7d56cda"));

			// DExploreApplicationObject
			RegisterUIContext("DExploreApplicationObject", new Guid("639f725f-1b2d-4831-a9fd-874847682010"));

			// VSDesignerPackage
			RegisterUIContext("VSDesignerPackage", new Guid("8d8529d3-625d-4496-8354-3dad630ecc1b"));

			// ServerExpIcon
			RegisterUIContext("ServerExpIcon", new Guid("640f725f-1b2d-4831-a9fd-874847682010"));

			// TeamProjectCmdUIContext
			RegisterUIContext("TeamProjectCmdUIContext", new Guid("07ca8e98-ff14-4e5e-9c4d-959c081b5e47"));

			// TeamExplorerSharedCmdSet
			RegisterUIContext("TeamExplorerSharedCmdSet", new Guid("3f5a3e02-af62-4c13-8d8a-a568ecae238b"));

			// RefactorIcon
			RegisterUIContext("RefactorIcon", new Guid("5d7e7f67-a63f-46ee-84f1-990b2cab23f3"));

			// SE_MenuGroup
			RegisterUIContext("SE_MenuGroup", new Guid("74D21310-2AEE-11d1-8BFB-00A0C90F26F7"));

			// SE_CommandID
			RegisterUIContext("SE_CommandID", new Guid("74D21311-2AEE-11d1-8BFB-00A0C90F26F7"));

			// AppidSupportsConnectToServer
			RegisterUIContext("AppidSupportsConnectToServer", new Guid("9bf70368-f5f7-4ddf-8cd2-fb27fbe0bd9c"));

			// SolutionBuilding
			RegisterUIContext("SolutionBuilding", new Guid("adfc4e60-0397-11d1-9f4e-00a0c911004f"));

			// Debugging
			RegisterUIContext("Debugging", new Guid("adfc4e61-0397-11d1-9f4e-00a0c911004f"));

			// FullScreenMode
			RegisterUIContext("FullScreenMode", new Guid("adfc4e62-0397-11d1-9f4e-00a0c911004f"));

			// DesignMode
			RegisterUIContext("DesignMode", new Guid("adfc4e63-0397-11d1-9f4e-00a0c911004f"));

			// NoSolution
			RegisterUIContext("NoSolution", new Guid("adfc4e64-0397-11d1-9f4e-00a0c911004f"));

			// SolutionExists
			RegisterUIContext("SolutionExists", new Guid("f1536ef8-92ec-443c-9ed7-fdadf150da82"));

			// EmptySolution
			RegisterUIContext("EmptySolution", new Guid("adfc4e65-0397-11d1-9f4e-00a0c911004f"));

			// SolutionHasSingleProject
			RegisterUIContext("SolutionHasSingleProject", new Guid("adfc4e66-0397-11d1-9f4e-00a0c911004f"));

			// SolutionHasMultipleProjects
			RegisterUIContext("SolutionHasMultipleProjects", new Guid("93694fa0-0397-11d1-9f4e-00a0c911004f"));

			// CodeWindow
			RegisterUIContext("CodeWindow", new Guid("8fe2df1d-e0da-4ebe-9d5c-415d40e487b5"));

			// NotBuildingAndNotDebugging
			RegisterUIContext("NotBuildingAndNotDebugging", new Guid("48ea4a80-f14e-4107-88fa-8d0016f30b9c"));

			// SolutionExistsAndNotBuildingAndNotDebugging
			RegisterUIContext("SolutionExistsAndNotBuildingAndNotDebugging", new Guid("d0e4deec-1b53-4cda-8559-d454583ad23b"));

		}
    }

    /// <summary>
    /// SettingsService class
    /// </summary>
    internal sealed class VsSettingsService
    {
        private static Dictionary<string, SettingHandler> cacheHandlers;
        private static string vsRegSettingsPath;

        /// <summary>
        /// Settings path.
        /// </summary>
        public static string RegSettingsPath
        {
            set
            {
                VsSettingsService.vsRegSettingsPath = value;
            }
        }

        /// <summary>
        /// ExportSettings method
        /// </summary>
        /// <param name="vsCategoryId"></param>
        /// <param name="writer"></param>
        public static void ExportSettings(string vsCategoryId, System.Xml.XmlTextWriter writer)
        {
            LoadCacheHandlers();
            // The dictionary indexer throws KeyNotFoundException for a category that was not found
            // in the registry.
            SettingHandler settingHandler = cacheHandlers[vsCategoryId];
            IUserSettings userSettings = VsSettingsService.GetUserSettingsById(settingHandler.moduleID);
            userSettings.ExportSettings(settingHandler.categoryID, writer);
        }

        /// <summary>
        /// ImportSettings method
        /// </summary>
        /// <param name="vsCategoryId"></param>
        /// <param name="reader"></param>
        public static void ImportSettings(string vsCategoryId, System.Xml.XmlTextReader reader)
        {
            LoadCacheHandlers();
            SettingHandler settingHandler = cacheHandlers[vsCategoryId];
            IUserSettings userSettings = GetUserSettingsById(settingHandler.moduleID);
            userSettings.ImportSettings(settingHandler.categoryID, reader);
        }

        /// <summary>
        /// ResetSettings method
        /// </summary>
        /// <param name="vsCategoryId"></param>
        public static void ResetSettings(string vsCategoryId)
        {
            LoadCacheHandlers();
            SettingHandler settingHandler = cacheHandlers[vsCategoryId];
            IUserSettings userSettings = GetUserSettingsById(settingHandler.moduleID);
            userSettings.ResetSettings(settingHandler.categoryID);
        }


        /// <summary>
        /// Returns IUserSettings object by ModuleID.
        /// </summary>
        /// <param name="moduleID">Module ID.</param>
        /// <returns>IUserSettings object.</returns>
        private static IUserSettings GetUserSettingsById(Guid moduleID)
        {
            // An empty module ID means the settings belong to the options service rather than to a
            // loadable module.
            if (moduleID == Guid.Empty)
            {
                return ServiceManager.Options as IUserSettings;
            }
            else
                return ServiceManager.Modules.LoadModule(moduleID) as IUserSettings;
        }

        /// <summary>
        /// Initialize registry handlers cache.
        /// </summary>
        private static void LoadCacheHandlers()
        {
            // The registry cache is built once, on first use, and is never reloaded, so registry
            // changes made later are not seen.
            if (cacheHandlers == null)
            {
                cacheHandlers = new Dictionary<string, SettingHandler>();
                using (RegistryKey settingsKey = Registry.LocalMachine.OpenSubKey(vsRegSettingsPath))
                    LoadSettingsResFromRegistry(settingsKey);
            }
        }

        /// <summary>
        /// Recursively enumerates values and subkeys information, 
        /// filling SettingHandlers cache.
        /// </summary>
        /// <param name="baseofregkey"></param>
        private static void LoadSettingsResFromRegistry(RegistryKey baseofregkey)
        {
            SettingHandler settingHandler = SettingHandler.Empty;

            // A missing value reads as null; a ModuleId that is not a valid GUID makes the Guid
            // constructor throw.
            settingHandler.categoryID = (string)baseofregkey.GetValue("CategoryId");

            string sVsCategory = (string)baseofregkey.GetValue("Category");

            string sVal = (string)baseofregkey.GetValue("ModuleId");
            if (sVal != null)
                settingHandler.moduleID = new Guid(sVal);

            if (!SettingHandler.IsEmpty(settingHandler) && !cacheHandlers.ContainsKey(sVsCategory))
            {
                cacheHandlers.Add(sVsCategory, settingHandler);
            }

            // Recursively go on, in big path
            string[] names = baseofregkey.GetSubKeyNames();

            foreach (string name in names)
            {
                using (RegistryKey subKey = baseofregkey.OpenSubKey(name))
                    LoadSettingsResFromRegistry(subKey);
            }
        }
    }

    /// <summary>
    /// Implementation of the IVsWindowFrameNotify3 interface that handles docking and undocking of the toolwindow.
    /// </summary>
    internal sealed class ToolWindowFrameNotify : IVsWindowFrameNotify3
    {
        /// <summary>
        /// This event is raised when the window is being closed.
        /// It can be cancelled in order to prevent closing of the window.
        /// </summary>
        public event EventHandler<System.ComponentModel.CancelEventArgs> Close;

        /// <summary>
        /// Invoked in response to the IVsWindowFrame::CloseFrame method. The frame calls this method before it is shut down,
        /// which provides the frame an opportunity to abort the close. The pdwCookie parameter enables the caller to
        /// perform an asynchronous operation prior to closing the frame.
        /// </summary>
        /// <param name="pdwCookie">[in] Reserved for future use.
        ///[out, optional] VSCOOKIE If the return value of OnClose is S_ASYNCHRONOUS, then pdwCookie is a cookie of the asynchronous request.
        ///Upon completion of this request, it is necessary to call the NotifyOnClose method, passing it this cookie value.
        ///Additionally, no further calls will be made to any owner event sink notifiers until NotifyOnClose is called,
        ///as was the case in Visual Studio version 2002. However, if a close is requested again while processing a previous
        ///close request, the frame/tool window will make a second request to notifiers.</param>
        public int OnClose(ref uint pdwCookie)
        {
            // Subscribers cancel the close by setting Cancel; returning E_FAIL then stops the
            // frame from closing.
            System.ComponentModel.CancelEventArgs e = new System.ComponentModel.CancelEventArgs();

            if (Close != null)
                Close(this, e);

            if (e.Cancel)
                return VSConstants.E_FAIL;

            return VSConstants.S_OK;
        }

        /// <summary>
        /// This method is called when the window is docked or undocked.
        /// </summary>
        /// <param name="fDockable">[in] New state of the IsDockable tool window property.</param>
        /// <param name="x">[in] Left coordinate of the window.</param>
        /// <param name="y">[in] Top coordinate of the window.</param>
        /// <param name="w">[in] Width of the window.</param>
        /// <param name="h">[in] Height of the window.</param>
        /// <returns></returns>
        public int OnDockableChange(int fDockable, int x, int y, int w, int h)
        {
            return VSConstants.S_OK;
        }

        /// <summary>
        /// Invoked in response to changes in the window position or size. This is used to determine whether it needs
        /// to calculates the layout or recalculate its sizes.
        /// </summary>
        /// <param name="x">Left coordinate of the window frame.</param>
        /// <param name="y">Top coordinate of the window frame.</param>
        /// <param name="w">Width of the window frame.</param>
        /// <param name="h">Height of the window frame.</param>
        /// <returns></returns>
        public int OnMove(int x, int y, int w, int h)
        {
            return VSConstants.S_OK;
        }

        /// <summary>
        /// This is invoked in response to a mouse button click or otherwise to indicate that a tool window is being activated.
        /// </summary>
        /// <param name="fShow">TRUE if the client app needs to activate the tool window. FALSE if the client app does not need to activate the tool window.</param>
        /// <returns>S_OK if the method succeeds.</returns>
        public int OnShow(int fShow)
        {
            return VSConstants.S_OK;
        }

        /// <summary>
        /// Invoked in response to changes in the window position or size. This is used to determine whether it needs to recalculate its sizes.
        /// </summary>
        /// <param name="x">Left coordinate of the window frame.</param>
        /// <param name="y">Top coordinate of the window frame.</param>
        /// <param name="w">Width of the window frame.</param>
        /// <param name="h">Height of the window frame.</param>
        /// <returns></returns>
        public int OnSize(int x, int y, int w, int h)
        {
            return VSConstants.S_OK;
        }
    }


    /// <summary>
    /// Tool window hosted in a Visual Studio window frame.
    /// </summary>
    internal partial class VsToolWindow :
        IToolWindow, IWindow, IDisposable, ISelectedObjectsContainer
    {
        private const int FramePropHelpContext = -3010;
        private const int FramePropDockState = -3008;
        private const int FramePropCaption = -3012;
        private const int FramePropFullCaption = -3004;
        private const int FramePropPersistenceSlot = -5000;
        private const uint FrameCloseOptions = 0x10200;

        private string caption;
        private string fullCaption;
        private Image iconObj;
        private bool visible;
        private bool tabbed;
        private bool autoHides;
        private ArrayList selectedObjectsList;
        private Control toolWindowControl;
        private VsDockStyle dockState;
        private IVsServiceProvider serviceProvider;
        private IVsWindowFrame toolFrame;
        private EventHandler eventHandler;
        private bool controlCreationFailed;
        private VsHelpContext helpContext;
        private Guid toolId = Guid.Empty;
        private Guid moduleId = Guid.Empty;
        private bool isFloating = true;

        /// <summary>
        /// VsToolWindow constructor
        /// </summary>
        /// <param name="vsIVsServiceProvider"></param>
        /// <param name="moduleId"></param>
        /// <param name="toolId"></param>
        /// <param name="caption"></param>
        /// <param name="image"></param>
        public VsToolWindow(IVsServiceProvider vsIVsServiceProvider, Guid moduleId, Guid toolId, string caption, Image image)
        {
            if (vsIVsServiceProvider == null)
            {
                throw new System.ArgumentNullException("Can not initialize VsToolWindow via constructor with Null serviceProvider passing!");
            }

            serviceProvider = vsIVsServiceProvider;
            this.moduleId = moduleId;
            iconObj = image;

            Caption = caption;
            FullCaption = caption;

            this.toolId = toolId;
            // The same delegate instance is kept so Dispose can unsubscribe the exact handler that
            // InitializeControl added.
            eventHandler = new EventHandler(toolWindowControl_FloatingSizeChanged);

            InitializeControl();
            FindFrame(false);
        }

        /// <summary>
        /// Gets whether the frame is an MDI child.
        /// </summary>
        internal bool IsMdiChild
        {
            get
            {
                RefreshFrameProperty();
                return dockState == VsDockStyle.MdiChild;
            }
        }

        #region IDisposable Members
        /// <summary>
        /// Implements <see cref="IDisposable"/>
        /// </summary>
        public void Dispose()
        {
            if (toolWindowControl != null)
                ((IToolWindowControl)toolWindowControl).FloatingSizeChanged -= eventHandler;

            if (helpContext != null)
                helpContext.Dispose();

            if (toolFrame != null)
            {
                toolFrame.CloseFrame(FrameCloseOptions);
            }
        }
        #endregion

        #region IVsToolWindow
        /// <summary>
        /// Gets or sets the Visual Studio window frame.
        /// </summary>
        public IVsWindowFrame Frame
        {
            get
            {
                return toolFrame;
            }
            set
            {
                // Help topic, frame properties and selection are re-applied only when a different
                // frame is assigned; setting the same frame again does nothing.
                if (this.toolFrame != value)
                {
                    this.toolFrame = value;

                    if (this.toolFrame != null && helpContext != null)
                    {
                        this.toolFrame.SetProperty(FramePropHelpContext, helpContext.GetTopic());
                    }

                    RefreshFrameProperty();
                    VsSelectionHelper.UpdateSelection(toolFrame, selectedObjectsList);
                }
            }
        }

        private void InitializeControl()
        {
            if (toolWindowControl != null)
            {
                toolWindowControl.Dock = DockStyle.Fill;
                ((IToolWindowControl)toolWindowControl).FloatingSizeChanged += eventHandler;
                ((IToolWindowControl)toolWindowControl).Window = this;
            }
        }

        /// <summary>
        /// Looks for an existing tool window frame whose persistence slot GUID equals toolId, so a
        /// frame restored by the IDE is reused instead of duplicated. Returns E_FAIL only when no
        /// frame is found and bForceCreate is false or creation yields null.
        /// </summary>
        private int FindFrame(bool bForceCreate)
        {
            if (toolFrame == null)
            {
                VsWindowService windowService = (VsWindowService)ServiceManager.Windows;
                Guid guidPropertyValue = Guid.Empty;

                IVsUIShell vsUIShell = ((System.IServiceProvider)serviceProvider).GetService(typeof(SVsUIShell)) as IVsUIShell;

                IEnumWindowFrames pEnum;
                vsUIShell.GetToolWindowEnum(out pEnum);
                pEnum.Reset();

                uint nFetched;
                IVsWindowFrame[] pFrame = new IVsWindowFrame[1];

                pEnum.Next(1, pFrame, out nFetched);
                while (nFetched == 1)
                {
                    // Property -5000 is the frame's persistence slot GUID, which is the value
                    // compared against toolId.
                    pFrame[0].GetGuidProperty(FramePropPersistenceSlot, out guidPropertyValue);
                    if (guidPropertyValue == toolId)
                    {
                        // Assigning through the Frame setter, not the field, also pushes the help
                        // topic and refreshes the dock state and selection for the found frame.
                        Frame = pFrame[0];
                        break;
                    }
                    pEnum.Next(1, pFrame, out nFetched);
                }

                if (Frame == null)
                {
                    if (bForceCreate)
                    {
                        // FTW_fForceCreate makes the shell create the frame when none exists; it
                        // stays hidden until Show or ShowNoActivate is called.
                        vsUIShell.FindToolWindow(
                            (uint)__VSFINDTOOLWIN.FTW_fForceCreate,							// Always force creation, never return failure.  Frame will be invisible until we call Show()
                            ref toolId,						// GUID Tool Window ID
                            out pFrame[0]);										// Return tool window IVsWindowFrame
                        Frame = pFrame[0];
                    }

                    if (Frame == null)
                        return VSConstants.E_FAIL;
                }
            }

            return VSConstants.S_OK;
        }

        /// <summary>
        /// Pulls dock state, captions and visibility from the frame into the cached fields. Getters
        /// call this first so they return what the frame holds, which may differ from what was last
        /// set. With no frame the cached values are left unchanged.
        /// </summary>
        private void RefreshFrameProperty()
        {
            if (toolFrame == null)
                return;

            int hr;
            object v;
            hr = toolFrame.GetProperty(FramePropDockState, out v);
            if (hr == VSConstants.S_OK)
            {
                dockState = (VsDockStyle)v;

                // Maps the frame dock style onto the three flags. An unknown style leaves the
                // flags as they were, while dockState still takes the new value.
                switch (dockState)
                {
                    case VsDockStyle.Dock:
                    case VsDockStyle.MdiChild:
                        isFloating = false;
                        tabbed = false;
                        autoHides = false;
                        break;
                    case VsDockStyle.Float:
                        isFloating = true;
                        autoHides = false;
                        tabbed = false;
                        break;
                    // FloatOnly is the only style that sets tabbed to true; the Tabbed and
                    // IsFloating setters depend on this pairing.
                    case VsDockStyle.FloatOnly:
                        isFloating = true;
                        autoHides = false;
                        tabbed = true;
                        break;
                    case VsDockStyle.AutoHide:
                        autoHides = true;
                        isFloating = false;
                        tabbed = false;
                        break;
                    default:
                        break;
                }
            }

            hr = toolFrame.GetProperty(FramePropCaption, out v);
            if (hr == VSConstants.S_OK)
            {
                caption = (string)v;
            }

            hr = toolFrame.GetProperty(FramePropFullCaption, out v);
            if (hr == VSConstants.S_OK)
            {
                fullCaption = (string)v;
            }

            // Visibility is read from the native window. It is only read once the control exists;
            // before that the window counts as visible.
            if (toolWindowControl != null && toolWindowControl.Created)
            {
                IntPtr ptrWindow = IntPtr.Zero;

                // The handle is read on the control's own thread through Invoke, because the frame
                // can call in from another thread.
                if (toolWindowControl.InvokeRequired)
                {
                    Func<IntPtr> func = new Func<IntPtr>(GetControlHandle);
                    ptrWindow = (IntPtr)toolWindowControl.Invoke(func);
                  
                }
                else
                {
                    ptrWindow = toolWindowControl.Handle;
                }

                visible = Devart.Common.UnsafeNativeMethods.IsWindowVisible(ptrWindow) != 0;
            }
            else
            {
                visible = true;
            }
        }
        #endregion

        #region IWindow

        /// <summary>
        /// The internal VS2010 SDK IVsWindowFrame class doesn't return the Image object for icon
        /// </summary>
        public Image Icon
        {
            get { return iconObj; }
        }

        /// <summary>
        /// Gets the visibility of the window; always visible. Setting it has no effect.
        /// </summary>
        public WindowVisibility Visibility
        {
            get { return WindowVisibility.Visible; }
            set { }
        }

        /// <summary>
        /// Gets or sets the context sensitive help
        /// associated with a window.
        /// </summary>
        public IHelpContext HelpContext
        {
            get
            {
                return helpContext;
            }
            set
            {
                // The old help context is disposed when it is replaced, so this window owns
                // whatever context is assigned to it. The cast throws if the value is not a
                // VsHelpContext.
                if (helpContext != value)
                {
                    if (helpContext != null)
                        helpContext.Dispose();
                    helpContext = (VsHelpContext)value;

                    if (toolFrame != null && helpContext != null)
                    {
                        toolFrame.SetProperty(FramePropHelpContext, helpContext.GetTopic());
                    }
                }
            }
        }

        /// <summary>
        /// Activate the window and make it a focus
        /// </summary>
        public void Activate()
        {
            // The frame is created on demand here so the window can be shown even when the IDE had
            // not restored one.
            if (toolFrame == null)
            {
                FindFrame(true);
            }
            if (toolFrame != null)
            {
                toolFrame.Show();
            }
        }

        /// <summary>
        /// Show the window without activation
        /// </summary>
        public void ShowNoActivate()
        {
            if (toolFrame == null)
            {
                FindFrame(true);
            }
            if (toolFrame != null)
            {
                toolFrame.ShowNoActivate();
            }
        }

        /// <summary>
        /// Close the window programmatically
        /// </summary>
        /// <returns>true if frame has been closed</returns>
        public bool Close()
        {
            // Hides the frame instead of closing it, so it can be shown again later. Returns false
            // when no frame has been found yet.
            if (toolFrame != null)
            {
                toolFrame.Hide();
                return true;
            }
            return false;
        }
        #endregion

        #region IToolWindow

        /// <summary>
        /// string value
        /// </summary>
        public string Caption
        {
            get
            {
                RefreshFrameProperty();
                return caption;
            }
            set
            {
                // The cached caption changes first and is written to the frame only if one exists;
                // a frame assigned later is not given this caption, which RefreshFrameProperty
                // then replaces with the frame's own.
                if (value != caption)
                {
                    caption = value;
                    if (toolFrame != null)
                    {
                        toolFrame.SetProperty(FramePropCaption, caption);
                    }

                    RefreshFrameProperty();
                }
            }
        }

        /// <summary>
        /// string value
        /// </summary>
        public string FullCaption
        {
            get
            {
                RefreshFrameProperty();
                return fullCaption;
            }
            set
            {
                if (value != fullCaption)
                {
                    fullCaption = value;
                    if (toolFrame != null)
                    {
                        toolFrame.SetProperty(FramePropFullCaption, fullCaption);
                    }

                    RefreshFrameProperty();
                }
            }
        }

        /// <summary>
        /// Gets or sets whether this IToolWindow should be visible
        /// </summary>
        public bool Visible
        {
            get
            {
                RefreshFrameProperty();
                return visible;
            }
            set
            {
                // Showing goes through Activate, which may create the frame; hiding goes through
                // Close. The flag is then re-read from the frame.
                if (value != visible)
                {
                    visible = value;

                    if (visible)
                        Activate();
                    else
                        Close();

                    RefreshFrameProperty();
                }
            }
        }
        #endregion


        #region SelectedObjects
        /// <summary>
        /// When implemented by a class, gets or sets the selected
        /// object owning this property page.
        /// </summary>
        public object SelectedObject
        {
            get
            {
                // Returns the first selected object, or null when nothing is selected.
                return (selectedObjectsList == null || selectedObjectsList.Count == 0) ? null : selectedObjectsList[0];
            }
            set
            {
                SetSelection(value, false);
            }
        }

        /// <summary>
        /// Legacy. Gets the collection of selected objects.
        /// </summary>
        public System.Collections.ICollection SelectedObjects
        {
            get
            {
                return this.selectedObjectsList;
            }
            set
            {
                SetSelection(value, true);
            }
        }
        #endregion

        /// <summary>
        /// Gets or sets whether the window auto hides
        /// </summary>
        public bool AutoHides
        {
            get
            {
                RefreshFrameProperty();
                return autoHides;
            }
            // Only a docked window can start auto-hiding and only an auto-hiding window can return
            // to docked. In any other dock state the flag changes locally and the next refresh
            // restores the frame's real state.
            set
            {
                if (value != autoHides)
                {
                    autoHides = value;
                    if (toolFrame != null)
                    {
                        RefreshFrameProperty();
                        if (value)
                        {
                            if (dockState == VsDockStyle.Dock)
                                toolFrame.SetProperty(FramePropDockState, (int)VsDockStyle.AutoHide);
                        }
                        else
                        {
                            if (dockState == VsDockStyle.AutoHide)
                                toolFrame.SetProperty(FramePropDockState, VsDockStyle.Dock);
                        }
                        RefreshFrameProperty();
                    }
                }
            }
        }

        /// <summary>
        /// Gets the window unique ID
        /// </summary>
        /// <value>Unique identifier for a window.</value>
        public Guid Id
        {
            get { return toolId; }
        }

        /// <summary>
        /// Gets or sets whether this IToolWindow is floating
        /// </summary>
        public bool IsFloating
        {
            get
            {
                RefreshFrameProperty();
                return isFloating;
            }
            // Floating picks Float or FloatOnly depending on the tabbed flag, so Tabbed and
            // IsFloating interact. Unfloating only changes the frame when it is floating now;
            // AutoHide is left as it is.
            set
            {
                if (value != isFloating)
                {
                    isFloating = value;
                    if (toolFrame != null)
                    {
                        RefreshFrameProperty();
                        if (value)
                        {
                            if (dockState == VsDockStyle.Dock || dockState == VsDockStyle.MdiChild
                                || dockState == VsDockStyle.Float || dockState == VsDockStyle.FloatOnly)
                            {
                                if (!tabbed)
                                    toolFrame.SetProperty(FramePropDockState, VsDockStyle.Float);
                                else
                                    toolFrame.SetProperty(FramePropDockState, VsDockStyle.FloatOnly);
                            }
                        }
                        else
                        {
                            if (dockState == VsDockStyle.Float || dockState == VsDockStyle.FloatOnly)
                                toolFrame.SetProperty(FramePropDockState, VsDockStyle.Dock);
                        }
                        RefreshFrameProperty();
                    }
                }
            }
        }

        /// <summary>
        /// Gets or sets whether this IToolWindow is linked with other windows
        /// </summary>
        public bool Tabbed
        {
            get
            {
                RefreshFrameProperty();
                return tabbed;
            }
            // Tabbed true moves a docked, MDI or floating window to FloatOnly. False moves it back
            // to Dock. The frame is re-read afterwards so the flags show the outcome.
            set
            {
                if (value != tabbed)
                {
                    tabbed = value;
                    if (toolFrame != null)
                    {
                        RefreshFrameProperty();
                        if (value)
                        {
                            if (dockState == VsDockStyle.Dock || dockState == VsDockStyle.MdiChild || dockState == VsDockStyle.Float)
                                toolFrame.SetProperty(FramePropDockState, VsDockStyle.FloatOnly);
                        }
                        else
                        {
                            if (dockState == VsDockStyle.MdiChild || dockState == VsDockStyle.Float || dockState == VsDockStyle.FloatOnly)
                                toolFrame.SetProperty(FramePropDockState, VsDockStyle.Dock);
                        }
                        RefreshFrameProperty();
                    }
                }
            }
        }

        /// <summary>
        /// Gets hosted control component
        /// </summary>
        public virtual Control HostedControl
        {
            // The control is created lazily on first access and only once. After a failure
            // controlCreationFailed stops every later retry, and the getter returns null from then
            // on.
            get
            {
                if ((toolWindowControl == null) && (!controlCreationFailed))
                {
                    try
                    {
                        // When moduleId is empty no module is loaded, so toolWindowControl stays
                        // null and only InitializeControl runs, which does nothing for a null
                        // control.
                        if (moduleId != Guid.Empty)
                        {
                            IModule module = ServiceManager.Modules.LoadModule(moduleId);
                            if (module != null)
                            {
                                toolWindowControl = module.CreateToolWindowControl(toolId) as Control;
                            }

                            if (toolWindowControl == null)
                            {
                                throw new MessageException(
                                    string.Format(
                                         VsShellSR.WindowService_ToolWindowControlFailed,
                                         Caption
                                         )
                                     );
                            }
                        }

                        InitializeControl();
                    }
                    catch (Exception e)
                    {
                        // A failure is reported and the window is hidden rather than thrown to the
                        // caller.
                        ServiceManager.HandleException(this, e);

                        Visible = false;

                        controlCreationFailed = true;
                    }
                }

                return toolWindowControl;
            }
        }

        /// <summary>
        /// Gets whethers the control for this tool window has been created
        /// </summary>
        public virtual bool IsControlCreated
        {
            get
            {
                return ((toolWindowControl != null) && toolWindowControl.Created);
            }
        }

        /// <summary>
        /// A window frame passed as the selection becomes this window's frame; the Frame setter
        /// then updates the IDE selection itself. Otherwise the existing frame is looked up,
        /// without creating one, before the selection is pushed to it.
        /// </summary>
        private void SetSelection(object value, bool multi)
        {
            WindowService.UpdateSelection(ref selectedObjectsList, value, multi);

            if (value is IVsWindowFrame)
            {
                Frame = (IVsWindowFrame)value;
                return;
            }

            FindFrame(false);
            VsSelectionHelper.UpdateSelection(toolFrame, selectedObjectsList);
        }

        /// <summary>
        /// Saves the floating size through the window service whenever the hosted control reports a
        /// change; an empty size is ignored so it never overwrites a saved size.
        /// </summary>
        private void toolWindowControl_FloatingSizeChanged(object s, EventArgs e)
        {
            IToolWindowControl sender = s as IToolWindowControl;
            
            if (sender != null)
            {
                if (sender.FloatingSize == Size.Empty)
                    return;

                (ServiceManager.Windows as WindowService).SetFloatingSize(this, sender.FloatingSize);
            }
        }

        private IntPtr GetControlHandle()
        {
            return toolWindowControl.Handle;
        }
    }
}
