/*
 * Hooks an add-in into a host IDE shell by overriding AddInShellBase. It registers extra services,
 * binds keyboard shortcuts, declares commands and places them on menus, a popup and a SQL toolbar,
 * then attaches callbacks to some of those commands. Commands are identified by a name plus a
 * group string, so the shortcut, command, bar-control and handler calls only line up when they use
 * the same pair. The host's IDE type and version, read from InitParams, choose the shortcut set
 * and decide whether the gallery command exists at all.
 */
using System;
using System.Text;
using System.Diagnostics;
using System.Windows.Forms;
using Devart.Shell;
using Devart.Shell.Debugger;
using System.Xml.XPath;
using System.Runtime.CompilerServices;

using Devart.SytaTor.Integration;
using Devart.SytaTor.Integration.Interfaces;
using Devart.Data;
using Devart.SytaTor.SqlServer;

using Devart.SytaTor.DataExport;

using Devart.SytaTor.ZalbeLia;

namespace Devart.SytaTor.ZalbeLia.Integration
{
	/// <summary>
	/// The constructor passes its arguments unchanged to the base class. All behaviour comes from
	/// overriding base hooks.
	/// </summary>
	public class ZalbeLiaShell : AddInShellBase
	{
		public ZalbeLiaShell(AddInInitParameters initParams, IIntegratedServiceProvider serviceProvider)
			: base(initParams, serviceProvider)
		{
		}

		/// <summary>
		/// True only when the host is Visual Studio Express. The cast throws if InitParams is not a
		/// ShellInitParameters. It gates the gallery command in both SetupUI and
		/// RegisterCommandHandlers, so the two checks must stay in step.
		/// </summary>
		private bool NeedVsGalery
		{
			get { return ((ShellInitParameters)InitParams).IdeType == IdeType.VisualStudioExpress; }
		}

		/// <summary>
		/// Fixed to true for this add-in; the base class decides what the switch turns on.
		/// </summary>
		protected override bool NeedNavigation
		{
			get
			{
				return true;
			}
		}

		/// <summary>
		/// Fixed to true, so the base class takes whichever document-service path this flag
		/// selects.
		/// </summary>
		protected override bool UseSpecificDocumentService
		{
			get
			{
				return true;
			}
		}

		protected override void RegisterCoreServices()
		{
			base.RegisterCoreServices();
			// Each service is keyed by the GUID of its interface type, and these are added after
			// the base registrations have run.
			ServiceManager.AddService(typeof(IDebuggerService).GUID, new AddinDebuggerService());
			ServiceManager.AddService(typeof(ICallStackManager).GUID, new AddinCallStackManager());

			// The text editor service is not created here. It is fetched from the host provider
			// given to the constructor and re-exposed through ServiceManager.
			ServiceManager.AddService(typeof(ITextEditorService).GUID, serviceProvider.GetService<ITextEditorService>());
		}

		public override void RegisterShortcuts(IShortcutRegistrator registrator)
		{
			base.RegisterShortcuts(registrator);

			// Each call binds a command name and group to a key chord, where a comma means a
			// two-step sequence. The name and group must match a command declared elsewhere for
			// the chord to reach it.
			registrator.Register("FormatDocument", "TextEditor", "Ctrl+K, Ctrl+D", ShortcutUserContext.Default);
			registrator.Register("InsertSemicolons", "ZalbeLiaSqlServer", "Ctrl+B, Ctrl+C", ShortcutUserContext.Default);
			registrator.Register("FormatSelection", "Language", "CTRL+K, CTRL+F", ShortcutUserContext.Default);
			registrator.Register("GotoDefinition", "ZalbeLia", "F12", ShortcutUserContext.Default);
			registrator.Register("RefactorRename", "ZalbeLia", "F2", ShortcutUserContext.Default);
			registrator.Register("ExecuteToCursor", "Common", "Ctrl+Shift+F10", ShortcutUserContext.Default);

			// Example: Express with major version 11 gets Ctrl+K, Ctrl+E. VS Shell with major
			// version 10 gets both Ctrl+Shift+E and Alt+Enter. Express 12 or Shell 11 falls
			// through to the else branch and gets Ctrl+Shift+E only.
			int vsver = InitParams.IdeVersion.Major;
			if (((ShellInitParameters)InitParams).IdeType == IdeType.VisualStudioExpress && vsver == 11)
				registrator.Register("ExecuteCurrentStatement", "Common", "Ctrl+K, Ctrl+E", ShortcutUserContext.Default);
			else if (((ShellInitParameters)InitParams).IdeType == IdeType.VisualStudioShell && vsver < 11)
			{
				// Two registrations for the same command give it two alternative chords.
				registrator.Register("ExecuteCurrentStatement", "Common", "Ctrl+Shift+E", ShortcutUserContext.Default);
				registrator.Register("ExecuteCurrentStatement", "Common", "Alt+Enter", ShortcutUserContext.Default);
			}
			else
				registrator.Register("ExecuteCurrentStatement", "Common", "Ctrl+Shift+E", ShortcutUserContext.Default);
		}

		/// <summary>
		/// Base UI setup runs first, then the base help and trace commands are added, then this
		/// add-in's own commands and bars. The trace and help bars are attached last, to the main
		/// add-in bar at positions 510 and 720.
		/// </summary>
		public override void SetupUI()
		{
			base.SetupUI();
			base.SetupHelpCommands();
			base.SetupTraceCommands();

			ICommandBarService commandBarService = ServiceManager.CommandBars;
			ICommandService commandService = ServiceManager.Commands;

			IUIContextsService uiContextsService = ServiceManager.GetService<IUIContextsService>();
			// The "Sql" context must be registered before the next call can tie the SQL toolbar's
			// automatic visibility to it.
			uiContextsService.RegisterUIContext("Sql", UIContexts.SqlID);

			uiContextsService.SetCommandBarAutoVisibility("SQL", "Sql");

			commandService.AddCommand("Rename", "Standard", "Edit", ShellSR.RenameCmdText, ShellSR.RenameCmdTooltip, -1, CommandBehaviour.AllowParams | CommandBehaviour.DefaultForContext |
				CommandBehaviour.SupportParams);
			commandService.AddCommand("Delete", "Standard", "Edit", ShellSR.EditDeleteCmdText, ShellSR.EditDeleteCmdTooltip, 9, CommandBehaviour.SupportParams | CommandBehaviour.AllowParams);
			commandService.AddCommand("Refresh", "Standard", "View", ShellSR.RefreshCmdText, ShellSR.RefreshCmdTooltip, 53, CommandBehaviour.DefaultForContext);
			commandService.AddCommand("ShowProperties", "Standard", "View", ShellSR.PropertiesCmdText, ShellSR.PropertiesCmdTooltip, 26, CommandBehaviour.ToolWindowsPart | CommandBehaviour.DefaultForContext);

			commandService.AddCommand("NewFolder", "Standard", "Edit", ShellSR.NewFolderCmdText, ShellSR.NewFolderCmdTooltip, 41, CommandBehaviour.DefaultForContext);

			// The group is registered under the ShellBase type GUID before any command is added to
			// it. Common is registered the same way further down.
			commandService.RegisterCommandGroup("TextEditor", typeof(ShellBase).GUID);
			commandService.AddCommand("ImmediateReparse", "TextEditor", "Tools", String.Empty, String.Empty, -1, CommandBehaviour.Default);
			commandService.AddCommand("StartProgressOperation", "TextEditor", "Tools", String.Empty, String.Empty, -1, CommandBehaviour.Default);
			commandService.AddCommand("FormatDocument", "TextEditor", "Edit", TextEditorSR.FormatDocumentCmdText, TextEditorSR.FormatDocumentCmdText, 214, CommandBehaviour.ChangingDoc | CommandBehaviour.SelectionPart);


			commandService.RegisterCommandGroup("Common", typeof(ShellBase).GUID);
			commandBarService.AddCommandBar(CommandBarType.Menu, "BarNameZalbeLiaBar", ZalbeLiaAddinSR.MainZalbeLiaMenu_DisplayName, "Menubar");
			commandBarService.AddCommandBar(CommandBarType.Popup, "CmdNameZalbeLiaPopup", ZalbeLiaAddinSR.MainZalbeLiaMenu_DisplayName, "CREditMenu");
			commandBarService.AddCommandBar(CommandBarType.Menu, "CRToolsMenu", ShellSR.ToolsBar_DisplayName, "Menubar", 570);
			commandService.AddCommand("Options", "Common", "Tools", ShellSR.ViewOptionsCmdText, ShellSR.ViewOptionsCmdTooltip, 20, CommandBehaviour.Default);
			commandBarService.AddBarControl(CommandBarControlType.Button, "Options", "Common", "BarNameZalbeLiaBar", 320);
			commandService.AddCommand("SettingsWizard", "Common", "Tools", ShellSR.ManageSettingCmdText, ShellSR.ManageSettingCmdTooltip, -1, CommandBehaviour.Default);
			commandBarService.AddBarControl(CommandBarControlType.Button, "SettingsWizard", "Common", "BarNameZalbeLiaBar", 330);

			// Placed below at position 140 on both the add-in menu bar and the editor popup, next
			// to ExecuteToCursor at 141 in the popup.
			commandService.AddCommand("ExecuteCurrentStatement", "Common", "Tools", ZalbeLiaAddinSR.ExecuteCurrentStatementCmdText, ZalbeLiaAddinSR.ExecuteCurrentStatementTooltip, 1336, CommandBehaviour.ChangingDoc |
				 CommandBehaviour.SelectionPart);

			commandBarService.AddBarControl(CommandBarControlType.Button, "ExecuteCurrentStatement", "Common", "BarNameZalbeLiaBar", 140);
			commandBarService.AddBarControl(CommandBarControlType.Button, "ExecuteCurrentStatement", "Common", "CmdNameZalbeLiaPopup", 140);

			commandService.AddCommand("ExecuteToCursor", "Common", "Tools", CommonServicesSR.ExecuteToCursorCmdText, CommonServicesSR.ExecuteToCursorCmdToolTip, -1, CommandBehaviour.ChangingDoc | CommandBehaviour.SelectionPart);
			commandBarService.AddBarControl(CommandBarControlType.Button, "ExecuteToCursor", "Common", "CmdNameZalbeLiaPopup", 141);

			commandService.AddCommand("ShowDocOutline", "Common", "View", ShellSR.ViewDocOutlineCmdText, ShellSR.ViewDocOutlineCmdTooltip, 32, CommandBehaviour.Default);
			commandBarService.AddBarControl(CommandBarControlType.Button, "ShowDocOutline", "Common", "BarNameZalbeLiaBar", 210);
			commandService.AddCommand("Connect", "ZalbeLia", "Edit", ZalbeLiaSR.ConnectCmdText, ZalbeLiaSR.ConnectCmdToolTip, 1203, CommandBehaviour.DefaultForContext);
			commandService.AddCommand("Disconnect", "ZalbeLia", "Edit", ZalbeLiaSR.DisconnectCmdText, ZalbeLiaSR.DisconnectCmdToolTip, 1204, CommandBehaviour.DefaultForContext);
			// The only combo-box command here. It is placed on the SQL toolbar through
			// AddBarComboBox rather than AddBarControl.
			commandService.AddCommand("DatabaseSelector", "ZalbeLia", "Edit", ZalbeLiaSR.SeparateDatabaseChangedCmdText, ZalbeLiaSR.SeparateDatabaseChangedCmdToolTip, -1, CommandBehaviour.DefaultForContext | CommandBehaviour.autoSetDirty | CommandBehaviour.ComboBoxPart);
			commandService.AddCommand("SyncDocOutline", "Standard", "Edit", ShellSR.SyncDocOutlineCmdText, ShellSR.SyncDocOutlineCmdTooltip, -1, CommandBehaviour.Default);

			commandService.AddCommand("SQLFormatter",
				"Language", "Tools", SR.SqlFormatterCmdText, SR.SqlFormatterCmdToolTip, -1, CommandBehaviour.Default);

			// The numbers at the end of these bar and control calls set placement order within the
			// parent bar.
			commandBarService.AddCommandBar(CommandBarType.Menu, "BarNameZalbeLiaBar", CommonServicesSR.ZalbeLia_DisplayName, "CRMainMenu", 600);
			commandBarService.AddCommandBar(CommandBarType.Popup, "CmdNameZalbeLiaPopup", TextEditorSR.EditAdvancedBar_DisplayName, "CREditMenu", 3010);
			commandBarService.AddCommandBar(CommandBarType.Toolbar, "SQL", ZalbeLiaSR.ToolbarSql_DisplayName, null, 0, false);

			// These controls refer to commands by name and group. A control only shows the
			// intended command when the pair matches the one it was declared with.
			commandBarService.AddBarControl(CommandBarControlType.Button, "GotoDefinition", "ZalbeLia", "BarNameZalbeLiaBar", 140);
			commandBarService.AddBarControl(CommandBarControlType.Button, "GotoDefinition", "ZalbeLia", "CmdNameZalbeLiaPopup", 130);
			commandBarService.AddBarControl(CommandBarControlType.Button, "Refresh", "ZalbeLia", "BarNameZalbeLiaBar", 10);
			commandBarService.AddBarControl(CommandBarControlType.Button, "ClearSuggestions", "ZalbeLia", "BarNameZalbeLiaBar", 20);

			commandBarService.AddBarControl(CommandBarControlType.Button, "SQLFormatter",
				"Language", "CRToolsMenu", 130);

			commandBarService.AddBarControl(CommandBarControlType.Button, "FormatDocument", "TextEditor", "BarNameZalbeLiaBar", 110);

			commandBarService.AddBarControl(CommandBarControlType.Button, "FormatSelection", "Language", "BarNameZalbeLiaBar", 120);
			commandBarService.AddBarControl(CommandBarControlType.Button, "InsertSemicolons", "ZalbeLiaSqlServer", "BarNameZalbeLiaBar", 130);
			commandBarService.AddBarControl(CommandBarControlType.Button, "SnippetManager", "CodeSnippets", "BarNameZalbeLiaBar", 301);

			commandBarService.AddBarControl(CommandBarControlType.Button, "RefactorRename", "ZalbeLia", "BarNameZalbeLiaBar", 129);

			commandBarService.AddBarControl(CommandBarControlType.Button, "FormatDocument", "TextEditor", "CmdNameZalbeLiaPopup", 110);
			commandBarService.AddBarControl(CommandBarControlType.Button, "FormatSelection", "Language", "CmdNameZalbeLiaPopup", 120);
			commandBarService.AddBarControl(CommandBarControlType.Button, "InsertSemicolons", "ZalbeLiaSqlServer", "CmdNameZalbeLiaPopup", 130);

			commandBarService.AddBarControl(CommandBarControlType.Button, "SyncDocOutline", "Standard", "CmdNameZalbeLiaPopup", 210);
			commandBarService.AddBarControl(CommandBarControlType.Button, "Connect", "ZalbeLia", "SQL", 10);

			commandBarService.AddBarControl(CommandBarControlType.Button, "Disconnect", "ZalbeLia", "SQL", 20);
			commandBarService.AddBarComboBox(CommandBarControlType.ComboBox, "DatabaseSelector", "ZalbeLia", "SQL", 100, 200, true);

			commandBarService.AddBarControl(CommandBarControlType.Button, "ConvertExecToScript", "Language", "CmdNameZalbeLiaPopup", 310);

			commandBarService.AddBarControl(CommandBarControlType.Button, "RefactorRename", "ZalbeLia", "CmdNameZalbeLiaPopup", 320);

			// Declared and placed only for Express hosts. The matching handler is registered under
			// the same condition.
			if (NeedVsGalery)
			{
				commandService.AddCommand("VisitVsGallery", "Common", "Tools",
										  ShellSR.VisitVsGalleryCmdText, String.Empty, -1, CommandBehaviour.Default);

				commandBarService.AddBarControl(CommandBarControlType.Button, "VisitVsGallery", "Common", "BarNameZalbeLiaBar", 415);
			}

			base.SetupTraceCommandBar(ZalbeLiaAddinSR.TraceBar_DisplayName, "BarNameZalbeLiaBar", 510);
			base.SetupHelpCommandBar("BarNameZalbeLiaBar", 720);
		}

		public override void RegisterCommandHandlers()
		{
			// Help menu handlers are wired first. Options and SettingsWizard get only an invoke
			// callback. Both outline commands share one invoke and one update callback, so either
			// one activates the outline window.
			base.RegisterHelpMenuCommandHandlers();

			base.RegisterCommandHandlers("Options", "Common", ToolsOptions_Invoke);
			base.RegisterCommandHandlers("SettingsWizard", "Common", SettingsWizard_Invoke);

			RegisterCommandHandlers("ShowDocOutline", "Common", ShowDocOutline_Invoke, ShowDocOutline_Update);
			RegisterCommandHandlers("SyncDocOutline", "Standard", ShowDocOutline_Invoke, ShowDocOutline_Update);

			if (NeedVsGalery)
			{
				RegisterCommandHandlers("VisitVsGallery", "Common", VisitVsGallery_Invoke);
			}
		}

		protected override void RegisterObjectsWithGuid()
		{
		  	base.RegisterObjectsWithGuid();

            // Binds the Outline tool-window id to a factory. ShowDocOutline_Invoke later looks the
            // window up by this same id.
            RegisterObjectWithGuid(ShellToolWindows.Outline, new ObjectCreator(CreateOutlineWindowControl));
		}

        private object CreateOutlineWindowControl()
        {
            // Creates a fresh control each time the factory is called.
            return new DocumentOutline.OutlineWindowControl();
        }

		#region Commands
		/// <summary>
		/// When the product info implements ILaysenseInfo, validation runs with the expired-dialog
		/// flag before the options dialog opens. Otherwise it goes straight to the dialog.
		/// </summary>
		private static void ToolsOptions_Invoke(ICommand command, ref CommandStatus status, object instance)
		{
			ILaysenseInfo li = ServiceManager.Shell.ProductInfo as ILaysenseInfo;
			if (li != null)
				li.ValidateLaysense(ExpirationCheckFlags.ShowExpieredDialog);
			// show options dialog
			IOptionService optionService = ServiceManager.GetService<IOptionService>();
			optionService.EditOptions(null, true);
		}

		/// <summary>
		/// Runs the same optional license validation as the options command, then starts the
		/// settings wizard.
		/// </summary>
		private static void SettingsWizard_Invoke(ICommand command, ref CommandStatus status, object instance)
		{
			ILaysenseInfo li = ServiceManager.Shell.ProductInfo as ILaysenseInfo;
			if (li != null)
				li.ValidateLaysense(ExpirationCheckFlags.ShowExpieredDialog);
			Devart.Shell.Shell.ExecuteSettingsWizard();
		}

		/// <summary>
		/// Runs the same optional license validation before activating the outline window.
		/// </summary>
		private static void ShowDocOutline_Invoke(ICommand command, ref CommandStatus status, object instance)
		{
			ILaysenseInfo li = ServiceManager.Shell.ProductInfo as ILaysenseInfo;
			if (li != null)
				li.ValidateLaysense(ExpirationCheckFlags.ShowExpieredDialog);
			// If no window is registered under the Outline id, the command does nothing.
			IToolWindow toolWindow = ServiceManager.Windows.FindToolWindow(ShellToolWindows.Outline);
			if (toolWindow != null)
				toolWindow.Activate();
		}

		private static void ShowDocOutline_Update(ICommand command, ref CommandStatus status, object instance)
		{
			// Leaves the command enabled with status None whatever document is active.
			command.Enabled = true;
			status = CommandStatus.None;
		}

		private void VisitVsGallery_Invoke(ICommand command, ref CommandStatus status, object instance)
		{
			// Opens the gallery address stored in the product info. Process.Start with a single
			// string hands it to the operating system's default handler.
			System.Diagnostics.Process.Start(Devart.Shell.ServiceManager.Shell.ProductInfo.GetString(ProductInfoString.VisitVsGalleryUrl));
		}
		#endregion
	}
}
