/*
 * Hosts the add-in's shell inside the IDE, registering the core services into the global
 * ServiceManager. Start then loads settings, the UI cache and startup modules, optionally loads an
 * SSMS-version-specific module assembly, installs a keyboard hook and registers command handlers.
 * Of the IUIShell members, project and dialog operations throw NotSupportedException, and only
 * editor and file opening do work. The help menu methods share command names in the "Shell" group,
 * so those names must match across setup, bar, submenu and handler registration. Certain IDE
 * broadcast messages reset the text editor options to their defaults.
 */
namespace Devart.SytaTor.SqlServer.Addin.Shell
{
	using System;
	using System.ComponentModel;
	using System.Diagnostics;
	using System.IO;
	using System.Reflection;
	using System.Text;
	using System.Windows.Forms;
	using Devart.SytaTor.DbObjectModels.Controllers.Crud;
	using Devart.SytaTor.Integration.Interfaces;
	using Devart.Shell;
	using Devart.Shell.Controls;
	using Devart.Shell.Utils;
	using DevExpress.XtraBars;
	using Microsoft.VisualStudio.Shell.Interop;

	public class AddInShell : ShellBase, IUIShell, IVsBroadcastMessageEvents
	{
		private bool userActive;
		/// <summary>
		/// Created with the shell, installed in Start and disposed last in Dispose.
		/// </summary>
		private global::KeyboardHook.KeyboardMessageHook keyboardHook = new global::KeyboardHook.KeyboardMessageHook();

		public AddInShell(AddInInitParameters initParams)
			: base(initParams)
		{
		}

		protected override string RootConfigurationFile
		{
			get
			{
				// Appends ".config" to this assembly's full path, so "Addin.dll" yields
				// "Addin.dll.config" beside it.
				return string.Format("{0}.config", typeof(AddInShell).Assembly.Location);
			}
		}

		private TraceLevel TraceLevel
		{
			get
			{
				// Read from the "Shell" option group and cast to TraceLevel, where Off is zero and
				// more verbose levels are larger.
				return (TraceLevel)Devart.Shell.ServiceManager.Options.GetValue("Shell", "TraceLevel");
			}
			set
			{
				Devart.Shell.ServiceManager.Options.SetValue("Shell", "TraceLevel", value);
			}
		}

		protected internal override bool IsRegisteredProduct(IProductInfo productInfo)
		{
			bool result = base.IsRegisteredProduct(productInfo);
			string productCode = base.ProductInfo.GetString(ProductInfoString.VSTargetCode);
			// A product counts as registered only if the base check passes and its target code is
			// not exactly "Express"; the comparison is ordinal, so other casings pass.
			return result && productCode != "Express";
		}

		// commands
		public virtual void RegisterCommandHandlers()
		{
			global::ClipboardCommands.ClipboardCommandRegistry.RegisterCommandHandlers(this);
		}

		public virtual void RegisterShortcuts(IShortcutRegistrator registrator)
		{
		}

		protected virtual void InitializeNavigation()
		{
		}

		public override void Start()
		{
			InitializeCoreSettings();
			// Core settings and services are set up before the UI cache and startup modules load,
			// and the log option update reads TraceLevel from the options service.
			InitializeCore();
			this.LoadUICache();
			Devart.Shell.ServiceManager.Modules.LoadStartupModules();
			UpdateDeleteAppLogFileOption();
			if (((AddInInitParameters)this.InitParameters).AddInIde == AddInIde.VisualStudio)
				RegisterIndependentModules();
			keyboardHook.Install();
			InitializeNavigation();
			this.RegisterCommandHandlers();
		}

		public override void SetupUI()
		{
			base.SetupUI();

			// Any trace level other than Off marks the user as active.
			this.userActive = (int)this.TraceLevel > 0;
			global::ClipboardCommands.ClipboardCommandRegistry.RegisterCommands();
		}

		public override IOptionGroup CreateOptionGroup(string id)
		{
			// Ids match case-insensitively under invariant rules, so "shell" also gets
			// AddInShellOptionGroup; unmatched ids go to the base class.
			if (id.Equals("Shell", StringComparison.InvariantCultureIgnoreCase))
				return new AddInShellOptionGroup();

			if (id.Equals("Text", StringComparison.InvariantCultureIgnoreCase))
				return new global::TextEditorOptions.SqlEditorOptionGroup();

			return base.CreateOptionGroup(id);
		}

		public override void Dispose()
		{
			// IDE-closing work runs before the base teardown, and the keyboard hook is released
			// after it.
			OnIdeClosing();
			base.Dispose();
			keyboardHook.Dispose();
		}

		protected override int GetApplicationCode(bool useProductVersion)
		{
			// XORs the base code with the hash of the host IDE value, so the resulting code
			// depends on whether the add-in runs in Visual Studio or Management Studio.
			return base.GetApplicationCode(useProductVersion) ^ ((AddInInitParameters)this.InitParameters).AddInIde.GetHashCode();
		}

		protected override void RegisterCoreServices()
		{
			// The error report service and its handler are registered before the base services, so
			// error reporting exists while base registration runs.
			global::Addin.ErrorReporting.ErrorReportService errorReportService = new global::Addin.ErrorReporting.ErrorReportService();
			Devart.Shell.ServiceManager.AddService(typeof(IErrorReportService).GUID, errorReportService);
			errorReportService.AddErrorHandler(new global::ErrorReporting.ErrorReportHandler(this));

			base.RegisterCoreServices();

			BarManager barManager = new BarManager();
			// The bar manager gets a bare Control as its form and is published as the global
			// "BarManager" with the shared image list.
			barManager.Form = new System.Windows.Forms.Control();

			barManager.Images = Devart.Shell.ServiceManager.Images.ImageList;
			Devart.Shell.ServiceManager.Globals["BarManager"] = barManager;

			Devart.Shell.ServiceManager.AddService(typeof(IUIShell).GUID, this);

			Devart.Shell.ServiceManager.AddService(typeof(ICommandService).GUID, new global::CommandServices.CommandService());

			Devart.Shell.ServiceManager.AddService(typeof(ICommandBarService).GUID, new global::CommandBarManagement.CommandBarService());

			Devart.Shell.ServiceManager.AddService(typeof(IWindowService).GUID, new global::AddInWindowing.ShellWindowService());

			Devart.Shell.ServiceManager.AddService(typeof(IOutputService).GUID, new global::OutputService.OutputWindowService());

			Devart.Shell.ServiceManager.AddService(typeof(IMessageService).GUID, new MessageService());

			Devart.Shell.ServiceManager.AddService(typeof(IHelpService).GUID, new global::HelpService.HelpProvider());

			Devart.Shell.ServiceManager.AddService(typeof(IStatusBarService).GUID, new global::StatusBarService.StatusBarWrapper());

			Devart.Shell.ServiceManager.AddService(typeof(IErrorListService).GUID, new global::ErrorListServices.ErrorListService());

			// The file change service receives the ServiceManager's synchronous invoke delegate.
			Devart.Shell.ServiceManager.AddService(typeof(IFileChangeService).GUID, new FileChangeService(Devart.Shell.ServiceManager.SyncInvoke));

			Devart.Shell.ServiceManager.AddService(typeof(IDocumentService).GUID, new global::DocumentManagement.DocumentCollection());
		}

		protected override void RegisterObjectsWithGuid()
		{
			base.RegisterObjectsWithGuid();
			// Registered with a creator delegate rather than an instance; see
			// CreateVisualStyleService.
			base.RegisterObjectWithGuid(typeof(IVisualStyleService).GUID, new ObjectCreator(CreateVisualStyleService));
		}

		// Shell interface 

		public bool CloseProject(IProject project, SaveOptions saveOptions)
		{
			throw new NotSupportedException();
		}

		public GUIMode GUIMode
		{
			get { return GUIMode.VerticalTabs; }
		}

		public bool IsProjectOpening
		{
			get { throw new NotSupportedException(); }
		}

		public IDocumentWindow OpenEditor(string moniker, string view, Guid factoryId, Encoding encoding, IHierarchy hierarchy, INode node, bool activate = true)
		{
			// Creates the document through the document service, then reuses the window it already
			// has or asks the window service for a new one.
			IDocument doc = Devart.Shell.ServiceManager.Documents.CreateDocument(moniker, view, factoryId, true, encoding, hierarchy, node);

			IDocumentWindow docWindow = doc.Window;
			if (docWindow == null)
				docWindow = Devart.Shell.ServiceManager.Windows.CreateDocumentWindow(doc);

			return docWindow;
		}

		public bool OpenFile(string filePath, Encoding encoding)
		{
			// Lets the operating system shell open the path with the program associated with its
			// extension; the Process is disposed when the block ends.
			using (Process proc = new Process())
			{
				proc.StartInfo.FileName = filePath;
				proc.StartInfo.UseShellExecute = true;

				try
				{
					proc.Start();
				}
				catch (System.ComponentModel.Win32Exception ex)
				{
					// if user does not have a program associated with file type
					if (ex.NativeErrorCode == -2147221003)
					{
						// The warning names the extension, so "report.xyz" shows ".xyz".
						Devart.Shell.ServiceManager.Messages.ShowWarning(null, string.Format(ErrorsRes.NoProgramAssociated, Path.GetExtension(filePath)));
					} else
					{
						Devart.Shell.ServiceManager.Messages.ShowWarning(null, ex.Message);
					}
				}
			}

			// Returns true even when starting failed; only Win32Exception is caught, so other
			// start errors propagate.
			return true;
		}

		public void OpenFilesViaOpenDialog(string initialDirectory, out Encoding encoding, string defaultFileFilter)
		{
			throw new NotSupportedException();
		}

		public bool OpenProject(IProject project)
		{
			throw new NotSupportedException();
		}

		public bool OpenProject(string projectFilePath)
		{
			throw new NotSupportedException();
		}

		public bool SaveProject(IProject project, SaveOptions saveOptions)
		{
			throw new NotSupportedException();
		}

		public string[] SelectDocumentFilesViaOpenDialog(string initialDirectory, out Encoding encoding, string defaultFileFilter)
		{
			throw new NotSupportedException();
		}

		public bool ShowNewItemDialog(string[] groups, IProject project, INode folder)
		{
			throw new NotSupportedException();
		}

		private void UpdateDeleteAppLogFileOption()
		{
			// Log file deletion is turned on exactly when tracing is Off.
			Devart.Shell.ServiceManager.Options.SetValue("Shell", "DeleteAppLogFile", this.TraceLevel == TraceLevel.Off);
		}

		private IVisualStyleService CreateVisualStyleService()
		{
			AddInInitParameters initParams = (AddInInitParameters)this.InitParameters;
			// The DTE automation object is cast to the OLE service provider interface; the cast
			// throws InvalidCastException if the object does not support it.
			Microsoft.VisualStudio.OLE.Interop.IServiceProvider ideServiceProvider = (Microsoft.VisualStudio.OLE.Interop.IServiceProvider)initParams.DTE;

			return new global::VisualStyles.VisualStyleService(ideServiceProvider, base.InitParameters);
		}

		private void RegisterIndependentModules()
		{
			MSSMSVersion v = ((AddInInitParameters)this.InitParameters).MSSMSVersion;
			string path = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
			string filterpattern = string.Empty;
			Assembly iocModuleAssembly = null;
			// Chooses a file name pattern from the detected SSMS version; None and any unlisted
			// value use the 2008 pattern.
			switch (v)
			{
				// Highest priority should be for higher SSMS version
				case MSSMSVersion.MSSMS2014:
					filterpattern = "Devart.SytaTor.Sms2014*.dll";
					break;
				case MSSMSVersion.MSSMS2012:
					filterpattern = "Devart.SytaTor.Sms2012*.dll";
					break;
				case MSSMSVersion.MSSMS2008R2:
					filterpattern = "Devart.SytaTor.Sms2008R2*.dll";
					break;
				case MSSMSVersion.MSSMS2008:
					filterpattern = "Devart.SytaTor.Sms2008*.dll";
					break;
				case MSSMSVersion.MSSMS2005:
					filterpattern = "Devart.SytaTor.Sms2005*.dll";
					break;
				case MSSMSVersion.MSSMS2005SP2:
					filterpattern = "Devart.SytaTor.Sms2005SP2*.dll";
					break;
				default:
					filterpattern = "Devart.SytaTor.Sms2008*.dll";
					break;
			}

			// Searches only this assembly's folder; no match throws ArgumentException naming the
			// folder, otherwise the first returned file is loaded.
			string[] dlls = Directory.GetFiles(path, filterpattern);
			if (dlls.Length == 0)
				throw new ArgumentException(string.Format("Assembly: {0} could not be found", path));

			iocModuleAssembly = Assembly.LoadFrom(dlls[0]);
			IIocModuleRegistration iocModuleRegistration = GetByVersion(iocModuleAssembly);

			if (iocModuleRegistration == null)
				throw new ArgumentException("Could not find IIocModuleRegistration class");

			// The registration object adds its types to the container returned for
			// ModuleIds.ModuleIdAux5.
			iocModuleRegistration.Register((IIocContainerBuilder)Devart.Shell.ServiceManager.GetContainer(global::Modules.ModuleIds.ModuleIdAux5));
		}

		private static IIocModuleRegistration GetByVersion(Assembly moduleAssembly)
		{
			// Looks up one fixed type name in whichever assembly was loaded and returns null if
			// absent; Activator needs a public parameterless constructor, and the cast throws if
			// the type does not implement IIocModuleRegistration.
			Type type = moduleAssembly.GetType("Devart.SytaTor.Sms2008R2.IocModuleRegistration");
			if (type == null)
				return null;

			object registrationModule = Activator.CreateInstance(type);

			return (IIocModuleRegistration)registrationModule;
		}

		private void SetDefaultTextOptions()
		{
			try
			{
				// Opens the "Text" group, resets it to defaults and commits it; any exception goes
				// to the ServiceManager handler instead of escaping into OnBroadcastMessage.
				IOptionGroup textOptionGroup = Devart.Shell.ServiceManager.Options.StartEditGroup("Text");
				textOptionGroup.SetDefaults();
				Devart.Shell.ServiceManager.Options.FinishEditGroup("Text", true);
			}
			catch (Exception ex)
			{
				Devart.Shell.ServiceManager.HandleException(this, ex);
			}
		}

		#region IMenuSetup
		protected void SetupHelpCommands()
		{
			ICommandService cs = Devart.Shell.ServiceManager.Commands;

			// The command names registered here are the ones the bar, submenu and handler methods
			// below look up, all in the "Shell" group.
			cs.RegisterCommandGroup("Shell", global::Modules.ModuleIds.ModuleIdShell);

			// HelpMenu gets no handler in RegisterHelpMenuCommandHandlers; it is the parent item
			// in SetupHelpSubMenu.
			cs.AddCommand("HelpMenu", "Shell", "Help",
				ZalbeLiaAddinSR.HelpMenuCmdText, ZalbeLiaAddinSR.HelpMenuCmdText, -1, CommandBehaviour.None);
			cs.AddCommand("Feedback", "Shell", "Help",
				ZalbeLiaAddinSR.LeaveFeedbackCmdText, ZalbeLiaAddinSR.LeaveFeedbackTooltip, -1, CommandBehaviour.None);
			cs.AddCommand("GetMoreTools", "Shell", "Help",
				ZalbeLiaAddinSR.GetMoreToolsCmdText, ZalbeLiaAddinSR.GetMoreToolsTooltip, -1, CommandBehaviour.None);
			cs.AddCommand("Help", "Shell", "Help",
				ZalbeLiaAddinSR.HelpCmdText, ZalbeLiaAddinSR.HelpCmdToolTip, -1, CommandBehaviour.None);
			cs.AddCommand("CheckUpdates", "Shell", "Help",
				ShellSR.CheckUpdatesCmdText, ShellSR.CheckUpdatesCmdText, -1, CommandBehaviour.None);
			cs.AddCommand("About", "Shell", "Help",
				ShellSR.AboutCmdText, ShellSR.AboutCmdTooltip, -1, CommandBehaviour.None);
		}

		protected void SetupHelpCommandBar(string parentBarName, int barPosition)
		{
			ICommandBarService cbs = Devart.Shell.ServiceManager.CommandBars;

			// Creates "CRHelpMenu" under parentBarName at barPosition; the item positions 10 and
			// 20, then 130 to 150, set the order, and HelpMenu is not placed on this bar.
			cbs.AddCommandBar(CommandBarType.Menu, "CRHelpMenu", ShellSR.MenuHelp_DisplayName, parentBarName, barPosition, true, null, null, Guid.Empty);

			// Common commands
			cbs.AddBarControl(CommandBarControlType.Command, "Feedback", "Shell", "CRHelpMenu", 10, null);
			cbs.AddBarControl(CommandBarControlType.Command, "GetMoreTools", "Shell", "CRHelpMenu", 20, null);

			// Standard commands
			cbs.AddBarControl(CommandBarControlType.Command, "Help", "Shell", "CRHelpMenu", 130, null);
			cbs.AddBarControl(CommandBarControlType.Command, "CheckUpdates", "Shell", "CRHelpMenu", 140, null);
			cbs.AddBarControl(CommandBarControlType.Command, "About", "Shell", "CRHelpMenu", 150, null);
		}

		protected void SetupHelpSubMenu(IObjectExplorerMenuHandler menuHadler, IDbExplorerMenuItem parentMenuItem)
		{
			ICommand command;

			// "Help" menu
			command = Devart.Shell.ServiceManager.Commands.FindCommand("HelpMenu", "Shell");
			// Finds the commands by the names SetupHelpCommands registers; Feedback and
			// GetMoreTools sit above the separator, Help, CheckUpdates and About below it.
			IDbExplorerMenuItem helpMenuItem = menuHadler.AddSubMenuItem(parentMenuItem, command);

			command = Devart.Shell.ServiceManager.Commands.FindCommand("Feedback", "Shell");
			menuHadler.AddSubMenuItem(helpMenuItem, command);

			command = Devart.Shell.ServiceManager.Commands.FindCommand("GetMoreTools", "Shell");
			menuHadler.AddSubMenuItem(helpMenuItem, command);

			menuHadler.AddSeparator(helpMenuItem);

			command = Devart.Shell.ServiceManager.Commands.FindCommand("Help", "Shell");
			menuHadler.AddSubMenuItem(helpMenuItem, command);

			command = Devart.Shell.ServiceManager.Commands.FindCommand("CheckUpdates", "Shell");
			menuHadler.AddSubMenuItem(helpMenuItem, command);

			command = Devart.Shell.ServiceManager.Commands.FindCommand("About", "Shell");
			menuHadler.AddSubMenuItem(helpMenuItem, command);
		}

		protected void RegisterHelpMenuCommandHandlers()
		{
			// Only CheckUpdates gets an update callback; the others pass null.
			base.RegisterCommandHandlers("Feedback", "Shell", OnFeedback, null);
			base.RegisterCommandHandlers("GetMoreTools", "Shell", OnGetMoreTools, null);
			base.RegisterCommandHandlers("Help", "Shell", OnHelp, null);
			base.RegisterCommandHandlers("CheckUpdates", "Shell", CheckUpdates_ExecuteCommand, CheckUpdates_Update);
			base.RegisterCommandHandlers("About", "Shell", AboutCommand, null);
		}

		private void OnFeedback(ICommand command, ref CommandStatus status, object instance)
		{
			// Each link handler opens, in a new window, the URL ProductInfo returns for its key.
			MiscUtils.OpenLinkNewWindow(base.ProductInfo.GetString(ProductInfoString.FeedbackUrl));
		}

		private void OnGetMoreTools(ICommand command, ref CommandStatus status, object instance)
		{
			MiscUtils.OpenLinkNewWindow(base.ProductInfo.GetString(ProductInfoString.NetExtensionsUrl));
		}

		private void OnHelp(ICommand command, ref CommandStatus status, object instance)
		{
			MiscUtils.OpenLinkNewWindow(base.ProductInfo.GetString(ProductInfoString.BaseHelpUrl));
		}

		protected void CheckUpdates_Update(ICommand command, ref CommandStatus status, object instance)
		{
			command.Visible = true;
			// Always visible, but disabled while a previously started update check is still
			// running.
			command.Enabled = !UpdateHelper.CheckUpdatesStarted;
		}

		private void CheckUpdates_ExecuteCommand(ICommand command, ref CommandStatus status, object instance)
		{
			UpdateHelper.CheckUpdates(base.ProductInfo, false);
		}

		private void AboutCommand(ICommand command, ref CommandStatus status, object instance)
		{
			AboutFormInitParameters inputParams = AboutFormInitParameters.FromProductInfo(base.ProductInfo);
			AboutForm.Show(ref inputParams);
		}
		#endregion

		#region IVsBroadcastMessageEvents Members
		public int OnBroadcastMessage(uint msg, IntPtr wParam, IntPtr lParam)
		{
			// Either of these two message codes resets the text options to defaults; every message
			// returns 0.
			if ((msg == 0x31a) || (msg == 0x15))
				SetDefaultTextOptions();
			return 0;
		}
		#endregion IVsBroadcastMessageEvents
	}
}
