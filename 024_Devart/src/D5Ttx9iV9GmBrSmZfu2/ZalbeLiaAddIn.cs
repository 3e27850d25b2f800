/*
 * Plugs a set of SQL editing and object explorer features into a host IDE shell, deciding per
 * product type and IDE which feature keys exist and then registering services, commands, command
 * bars, shortcuts and handlers only for the keys that are available. InitializeFeatures fills the
 * feature container, and every later ServiceManager.Features.IsAvailable check reads from it, so
 * adding or removing a key there switches the matching commands, menus, shortcuts and handlers on
 * or off together. Attach builds object explorer menus for database and table nodes and keeps the
 * category provider and the category submenu in fields. OnStarted subscribes to category changes
 * so that submenu is rebuilt, and Dispose unsubscribes. The table-node CRUD handler resolves the
 * selected explorer node, opens a connection, loads a repository scoped to that table, finds its
 * model and opens the generated script in a new SQL document.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Devart.SytaTor;
using Devart.SytaTor.DbObjectModels.Controllers.Crud;
using Devart.SytaTor.Integration;
using Devart.SytaTor.Integration.Interfaces;
using Devart.SytaTor.Repository;
using Devart.SytaTor.ZalbeLia;
using Devart.SytaTor.ZalbeLia.Core;
using Devart.SytaTor.SqlServer;
using Devart.SytaTor.SqlServer.Addin.Shell;
using Devart.SytaTor.Trial;
using Devart.Shell;
using Devart.Shell.Common;
using Devart.Shell.Debugger;
using QueryResultGrid2;
using ICommand = Devart.Shell.ICommand;

namespace D5Ttx9iV9GmBrSmZfu2
{
	/// <summary>
	/// The Guid and Module attributes carry the same identifier string. The LicenseProvider
	/// attribute is what LicenseManager.Validate in the static constructor reads to choose
	/// ProductLicenseProvider for this type.
	/// </summary>
	[Guid("011FC400-086D-48E2-A9C1-C015EA7FD660")]
	[Module("011FC400-086D-48E2-A9C1-C015EA7FD660", true)]
	[LicenseProvider(typeof(ProductLicenseProvider))]
	internal class ZalbeLiaAddIn : AddInShell
	{
		/// <summary>
		/// Static, so it is shared by every instance and can outlive one. It is set in Attach only
		/// when the table-category feature is available and stays null otherwise, in which case
		/// SubscribeCategoryEvents does nothing.
		/// </summary>
		private static ICategoryProvider categoryProvider = null;
		/// <summary>
		/// Backing field for the lazily resolved LicenseInfo property; it stays null while the
		/// shell's product info does not implement ILicenseInfo.
		/// </summary>
		private static ILicenseInfo licenseInfo = null;
		/// <summary>
		/// Set in Attach only when an IObjectExplorerMenuHandler service is registered;
		/// FillCategoryMenu and every menu-building step depend on it.
		/// </summary>
		private IObjectExplorerMenuHandler menuHandler;
		/// <summary>
		/// Parent item of the category submenu under the table node; RefreshCategoryMenu clears and
		/// refills its children whenever the provider reports a change.
		/// </summary>
		private IDbExplorerMenuItem categoryMenuItem;

		/// <summary>
		/// Runs once before the type is first used. LicenseManager.Validate throws a
		/// LicenseException when no valid license is granted, which surfaces as a
		/// TypeInitializationException and makes the class unusable for the rest of the process.
		/// </summary>
		static ZalbeLiaAddIn()
		{
			LicenseManager.Validate(typeof(ZalbeLiaAddIn));
		}

		/// <summary>
		/// Marks every instance as a trial whatever the init parameters contain; IsTrial belongs to
		/// the base shell.
		/// </summary>
		public ZalbeLiaAddIn(AddInInitParameters initParameters) : base(initParameters)
		{
			IsTrial = true;
		}

		/// <summary>
		/// Unsubscribes before the base teardown so the static category provider, which lives
		/// longer than this instance, no longer holds delegates that point back at it.
		/// </summary>
		public override void Dispose()
		{
			SubscribeCategoryEvents(false);
			base.Dispose();
		}

		/// <summary>
		/// Used to gate the gallery command and its handler, which exist only under the
		/// VisualStudio IDE type.
		/// </summary>
		private bool IsVisualStudio
		{
			get { return InitParams.IdeType == IdeType.VisualStudio; }
		}

		/// <summary>
		/// Resolves lazily with an as-cast, so a product info that does not implement ILicenseInfo
		/// yields null. Because null is never cached, the lookup repeats on every access. Callers
		/// use ?. so a null value skips license validation, hides the expired notice and counts as
		/// licensed in UpdateCategoryItem.
		/// </summary>
		private static ILicenseInfo LicenseInfo
		{
			get
			{
				if (licenseInfo == null)
					licenseInfo = ServiceManager.Shell.ProductInfo as ILicenseInfo;
				return licenseInfo;
			}
		}

		/// <summary>
		/// Runs the base attach first and then builds explorer menus only when the menu handler
		/// service exists. The database node gets a find-invalid-objects item. The table node gets
		/// a category submenu, optionally the same find item, and a CRUD generation item. Each
		/// branch has its own feature key, so any of them can be missing.
		/// </summary>
		public override void Attach()
		{
			base.Attach();

			if (ServiceManager.IsServiceRegistered<IObjectExplorerMenuHandler>())
			{
				// Looks up the command that InitializeCommands adds under the same two keys; it
				// serves as the top-level explorer item for every node type below.
				ICommand zalbeLiaCommand = ServiceManager.Commands.FindCommand(StringTable.i3yQAh4PHy(13728), StringTable.i3yQAh4PHy(14988));

				menuHandler = ServiceManager.GetService<IObjectExplorerMenuHandler>();
				// Records whether any branch added an item, so the menu handler is started only
				// when there is something to show.
				bool hasMenuItems = false;

				if (ServiceManager.Features.IsAvailable(StringTable.i3yQAh4PHy(15014)))
				{
					IDbExplorerMenuItem databaseMenuItem = menuHandler.AddMenuItem(zalbeLiaCommand, NodeType.Database);
					// The same command key and group are added in InitializeCommands under the
					// same feature check, so the lookup finds it when this branch runs.
					menuHandler.AddSubMenuItem(databaseMenuItem, ServiceManager.Commands.FindCommand(StringTable.i3yQAh4PHy(15014), StringTable.i3yQAh4PHy(13688)));
					hasMenuItems = true;
				}

				if (ServiceManager.Features.IsAvailable(StringTable.i3yQAh4PHy(15054)))
				{
					IDbExplorerMenuItem tableMenuItem = menuHandler.AddMenuItem(zalbeLiaCommand, NodeType.Table);
					// Fills the static provider that FillCategoryMenu, OnCategoryMenuItemClick and
					// the event subscription all read. It is only set here, so with the feature
					// off those paths stay unused.
					categoryProvider = ServiceManager.GetService<ICategoryService>().GetCategoryProvider(Constants.SqlProviderId);
					// Creates a plain parent item with no command, image, click or update handler;
					// its children carry the behaviour.
					categoryMenuItem = menuHandler.AddSubMenuItem(tableMenuItem, StringTable.i3yQAh4PHy(15076), null, null, null);
					// The notice item is never enabled and is visible only when
					// UpdateExpiredNoticeItem finds an expired evaluation.
					menuHandler.AddSubMenuItem(categoryMenuItem, StringTable.i3yQAh4PHy(15100), null, null, UpdateExpiredNoticeItem);
					// Passes UpdateCategoryItem so the category entries hide and disable
					// themselves once the evaluation has expired.
					FillCategoryMenu(categoryMenuItem, UpdateCategoryItem);
					// Rechecks the find-invalid-objects feature so the table node offers the same
					// command as the database node when both features are on.
					if (ServiceManager.Features.IsAvailable(StringTable.i3yQAh4PHy(15014)))
						menuHandler.AddSubMenuItem(tableMenuItem, ServiceManager.Commands.FindCommand(StringTable.i3yQAh4PHy(15014), StringTable.i3yQAh4PHy(13688)));
					hasMenuItems = true;
				}

				if (ServiceManager.Features.IsAvailable(StringTable.i3yQAh4PHy(15130)))
				{
					// The table node's explorer sub-item uses a different command name from the CRUD
					// command registered under the text editor context menu. Its handler is
					// ExecuteExplorerGenerateCrud.
					menuHandler.AddSubMenuItem(menuHandler.AddMenuItem(zalbeLiaCommand, NodeType.Table), ServiceManager.Commands.FindCommand(StringTable.i3yQAh4PHy(15142), StringTable.i3yQAh4PHy(13688)));
					hasMenuItems = true;
				}

				// Start is skipped when no feature added an item, for example under the limited
				// feature set, which contains none of the three keys checked above.
				if (hasMenuItems)
					menuHandler.Start();
			}
		}

		/// <summary>
		/// Subscribes to category changes before the base start and registers command handlers
		/// afterwards. If categoryProvider has not been set by Attach yet, the subscription step
		/// does nothing.
		/// </summary>
		protected override void OnStarted()
		{
			SubscribeCategoryEvents(true);
			base.OnStarted();
			SetupCommandHandlers();
		}

		/// <summary>
		/// Registers the debugger and call stack services for every IDE version except
		/// SqlManagementStudio_18. The connection category service is registered only when its
		/// feature is available, while the document restore provider is registered in every case.
		/// </summary>
		protected override void RegisterCoreServices()
		{
			base.RegisterCoreServices();

			if (InitParams.IDETypeVersion != IdeTypeVersion.SqlManagementStudio_18)
			{
				ServiceManager.RegisterService<IDebuggerService, SqlDebuggerService>();
				ServiceManager.RegisterService<ICallStackManager, CallStackManager>();
			}
			if (ServiceManager.Features.IsAvailable(StringTable.i3yQAh4PHy(15202)))
			{
				ServiceManager.RegisterService<IConnectionCategoryService, ConnectionCategoryService>();
			}
			ServiceManager.RegisterService<IDocumentRestoreProvider, DocumentRestoreProvider>();
		}

		/// <summary>
		/// Each Register call takes a command key, its group key, a third string and the context in
		/// which the binding applies. Most bindings are for the text editor; two are for dialogs.
		/// The execute-current-statement command gets an IDE-dependent third argument.
		/// </summary>
		public override void RegisterShortcuts(IShortcutRegistrator registrator)
		{
			base.RegisterShortcuts(registrator);

			registrator.Register(StringTable.i3yQAh4PHy(15244), StringTable.i3yQAh4PHy(8816), StringTable.i3yQAh4PHy(15276), ShortcutUserContext.Text);
			registrator.Register(StringTable.i3yQAh4PHy(15308), StringTable.i3yQAh4PHy(15344), StringTable.i3yQAh4PHy(15388), ShortcutUserContext.Text);
			registrator.Register(StringTable.i3yQAh4PHy(15420), StringTable.i3yQAh4PHy(15454), StringTable.i3yQAh4PHy(15474), ShortcutUserContext.Text);
			registrator.Register(StringTable.i3yQAh4PHy(15506), StringTable.i3yQAh4PHy(14988), StringTable.i3yQAh4PHy(15538), ShortcutUserContext.Text);
			registrator.Register(StringTable.i3yQAh4PHy(15548), StringTable.i3yQAh4PHy(14988), StringTable.i3yQAh4PHy(15576), ShortcutUserContext.Text);
			registrator.Register(StringTable.i3yQAh4PHy(15598), StringTable.i3yQAh4PHy(14988), StringTable.i3yQAh4PHy(15630), ShortcutUserContext.Text);
			registrator.Register(StringTable.i3yQAh4PHy(15638), StringTable.i3yQAh4PHy(14988), StringTable.i3yQAh4PHy(15674), ShortcutUserContext.Text);
			registrator.Register(StringTable.i3yQAh4PHy(15694), StringTable.i3yQAh4PHy(13688), StringTable.i3yQAh4PHy(15728), ShortcutUserContext.Text);

			// This binding exists only on IDE versions that IsDev10OrHigher accepts; the matching
			// bar controls in InitializeCommands are gated the same way.
			if (InitParams.IDETypeVersion.IsDev10OrHigher())
			{
				registrator.Register(StringTable.i3yQAh4PHy(15760), StringTable.i3yQAh4PHy(15804), StringTable.i3yQAh4PHy(15838), ShortcutUserContext.Text);
			}

			// Only the major version is used. For example, VisualStudio with major 11 takes the
			// first branch, SqlManagementStudio with major 10 takes the second and gets two
			// bindings, and SqlManagementStudio with major 11 or VisualStudio with major 12 fall
			// through to the last branch.
			int ver = InitParams.IdeVersion.Major;
			if (InitParams.IdeType == IdeType.VisualStudio && ver == 11)
			{
				registrator.Register(StringTable.i3yQAh4PHy(15852), StringTable.i3yQAh4PHy(13688), StringTable.i3yQAh4PHy(15902), ShortcutUserContext.Text);
			}
			else if (InitParams.IdeType == IdeType.SqlManagementStudio && ver < 11)
			{
				registrator.Register(StringTable.i3yQAh4PHy(15852), StringTable.i3yQAh4PHy(13688), StringTable.i3yQAh4PHy(15934), ShortcutUserContext.Text);
				registrator.Register(StringTable.i3yQAh4PHy(15852), StringTable.i3yQAh4PHy(13688), StringTable.i3yQAh4PHy(15962), ShortcutUserContext.Text);
			}
			else
			{
				registrator.Register(StringTable.i3yQAh4PHy(15852), StringTable.i3yQAh4PHy(13688), StringTable.i3yQAh4PHy(15934), ShortcutUserContext.Text);
			}

			// The binding for this command is registered only under the VisualStudio IDE type,
			// although InitializeCommands places its bar button for every IDE.
			if (InitParams.IdeType == IdeType.VisualStudio)
			{
				registrator.Register(StringTable.i3yQAh4PHy(15984), StringTable.i3yQAh4PHy(14988), StringTable.i3yQAh4PHy(16020), ShortcutUserContext.Text);
			}
			registrator.Register(StringTable.i3yQAh4PHy(16048), StringTable.i3yQAh4PHy(13688), StringTable.i3yQAh4PHy(16100), ShortcutUserContext.Text);
			// These two bindings use the Dialog context rather than Text, and each is registered
			// only when its feature key is available.
			if (ServiceManager.Features.IsAvailable(StringTable.i3yQAh4PHy(15014)))
			{
				registrator.Register(StringTable.i3yQAh4PHy(15014), StringTable.i3yQAh4PHy(13688), StringTable.i3yQAh4PHy(16128), ShortcutUserContext.Dialog);
			}
			if (ServiceManager.Features.IsAvailable(StringTable.i3yQAh4PHy(16152)))
			{
				registrator.Register(StringTable.i3yQAh4PHy(16194), StringTable.i3yQAh4PHy(13688), StringTable.i3yQAh4PHy(16206), ShortcutUserContext.Dialog);
			}
			// Both bindings share one feature key with the two toolbar buttons added in
			// InitializeCommands, so all four appear or disappear together.
			if (ServiceManager.Features.IsAvailable(StringTable.i3yQAh4PHy(16232)))
			{
				registrator.Register(StringTable.i3yQAh4PHy(16274), StringTable.i3yQAh4PHy(15454), StringTable.i3yQAh4PHy(16304), ShortcutUserContext.Text);
				registrator.Register(StringTable.i3yQAh4PHy(16324), StringTable.i3yQAh4PHy(15454), StringTable.i3yQAh4PHy(16354), ShortcutUserContext.Text);
			}
		}

		/// <summary>
		/// Runs the base initialization and the help and trace command setup first. It then adds
		/// commands with AddCommand (command key, group, a third key, text, tooltip, image index,
		/// behaviour flags) and places them with AddCommandBar and AddBarControl. Every
		/// feature-gated command here has a handler registered under the same check in
		/// SetupCommandHandlers.
		/// </summary>
		public override void InitializeCommands()
		{
			base.InitializeCommands();
			base.SetupHelpCommands();
			base.SetupTraceCommands();

			ICommandBarService commandBars = ServiceManager.CommandBars;
			ICommandService commands = ServiceManager.Commands;

			// Ties the visibility of the toolbar created further down under the same key to the UI
			// context named by the second key.
			ServiceManager.GetService<IUIContextsService>().SetCommandBarAutoVisibility(StringTable.i3yQAh4PHy(8840), StringTable.i3yQAh4PHy(16374));

			// These commands start hidden and/or disabled according to their flags; their visible
			// and enabled state afterwards comes from whatever update handlers are registered for
			// them.
			commands.AddCommand(StringTable.i3yQAh4PHy(16384), StringTable.i3yQAh4PHy(6372), StringTable.i3yQAh4PHy(16400), ShellSR.RenameCmdText, ShellSR.RenameCmdTooltip, -1, CommandBehaviour.AllowKeyBinding | CommandBehaviour.HiddenByDefault | CommandBehaviour.DisabledByDefault);
			commands.AddCommand(StringTable.i3yQAh4PHy(16412), StringTable.i3yQAh4PHy(6372), StringTable.i3yQAh4PHy(16400), ShellSR.EditDeleteCmdText, ShellSR.EditDeleteCmdTooltip, 8, CommandBehaviour.AllowKeyBinding | CommandBehaviour.DisabledByDefault);
			commands.AddCommand(StringTable.i3yQAh4PHy(16428), StringTable.i3yQAh4PHy(6372), StringTable.i3yQAh4PHy(16446), ShellSR.RefreshCmdText, ShellSR.RefreshCmdTooltip, 43, CommandBehaviour.None);
			commands.AddCommand(StringTable.i3yQAh4PHy(16458), StringTable.i3yQAh4PHy(6372), StringTable.i3yQAh4PHy(16446), ShellSR.PropertiesCmdText, ShellSR.PropertiesCmdTooltip, 19, CommandBehaviour.AllowKeyBinding);
			commands.AddCommand(StringTable.i3yQAh4PHy(16490), StringTable.i3yQAh4PHy(6372), StringTable.i3yQAh4PHy(16400), ShellSR.NewFolderCmdText, ShellSR.NewFolderCmdTooltip, 33, CommandBehaviour.DisabledByDefault);

			// Both command groups are registered with the GUID of ShellBase, not with the GUID of
			// this add-in.
			commands.RegisterCommandGroup(StringTable.i3yQAh4PHy(8816), typeof(ShellBase).GUID);
			commands.AddCommand(StringTable.i3yQAh4PHy(15244), StringTable.i3yQAh4PHy(8816), StringTable.i3yQAh4PHy(16400), TextEditorSR.FormatDocumentCmdText, TextEditorSR.FormatDocumentCmdText, 214, CommandBehaviour.HiddenByDefault | CommandBehaviour.DisabledByDefault);
			commands.RegisterCommandGroup(StringTable.i3yQAh4PHy(13688), typeof(ShellBase).GUID);

			// The script-as command is added, placed in the context menu and given handlers under
			// the same feature key, so all three steps stay consistent.
			if (ServiceManager.Features.IsAvailable(StringTable.i3yQAh4PHy(16512)))
			{
				commands.AddCommand(StringTable.i3yQAh4PHy(15638), StringTable.i3yQAh4PHy(13688), StringTable.i3yQAh4PHy(16400), ZalbeLiaSR.GenerateScriptAsCmdText, ZalbeLiaSR.GenerateScriptAsCmdToolTip, -1, CommandBehaviour.HiddenByDefault | CommandBehaviour.DisabledByDefault);
			}
			// Two separate commands share one display text and tooltip. The first is placed in the
			// editor context menu and handled by ExecuteScriptAsCrud, and the second is the one
			// Attach looks up for the table node.
			if (ServiceManager.Features.IsAvailable(StringTable.i3yQAh4PHy(15130)))
			{
				commands.AddCommand(StringTable.i3yQAh4PHy(16556), StringTable.i3yQAh4PHy(13688), StringTable.i3yQAh4PHy(16400), ZalbeLiaSR.GenerateScriptAsCrudCmdText, ZalbeLiaSR.GenerateScriptAsCrudCmdToolTip, -1, CommandBehaviour.None);
				commands.AddCommand(StringTable.i3yQAh4PHy(15142), StringTable.i3yQAh4PHy(13688), StringTable.i3yQAh4PHy(16400), ZalbeLiaSR.GenerateScriptAsCrudCmdText, ZalbeLiaSR.GenerateScriptAsCrudCmdToolTip, -1, CommandBehaviour.None);
			}

			commandBars.AddCommandBar(CommandBarType.PopupMenu, StringTable.i3yQAh4PHy(16600), ZalbeLiaAddinSR.MainZalbeLiaMenu_DisplayName, StringTable.i3yQAh4PHy(16646), -1, true, null, null, Guid.Empty);
			commandBars.AddCommandBar(CommandBarType.ContextMenu, StringTable.i3yQAh4PHy(16664), ZalbeLiaAddinSR.MainZalbeLiaMenu_DisplayName, StringTable.i3yQAh4PHy(16714), -1, true, null, null, Guid.Empty);
			commandBars.AddCommandBar(CommandBarType.PopupMenu, StringTable.i3yQAh4PHy(16738), ShellSR.ToolsBar_DisplayName, StringTable.i3yQAh4PHy(16646), 570, true, null, null, Guid.Empty);
			commandBars.AddCommandBar(CommandBarType.ContextMenu, StringTable.i3yQAh4PHy(16764), ZalbeLiaAddinSR.MainZalbeLiaQueryResultMenu_DisplayName, StringTable.i3yQAh4PHy(16714), -1, true, null, null, Guid.Empty);

			// The four feature setups below run only when the IDE version is none of the four
			// listed VisualStudio versions, and each is further gated by its own feature key.
			if (InitParams.IDETypeVersion != IdeTypeVersion.VisualStudio_2005 && InitParams.IDETypeVersion != IdeTypeVersion.VisualStudio_2008 && InitParams.IDETypeVersion != IdeTypeVersion.VisualStudio_2010 && InitParams.IDETypeVersion != IdeTypeVersion.VisualStudio_2012)
			{
				if (ServiceManager.Features.IsAvailable(StringTable.i3yQAh4PHy(16834)))
				{
					ExplorerFeatureSetup.Dhj9dRRLdJ();
				}
				if (ServiceManager.Features.IsAvailable(StringTable.i3yQAh4PHy(16152)))
				{
					ToolWindowSetup.MYQlWwKwRb();
				}
				if (ServiceManager.Features.IsAvailable(StringTable.i3yQAh4PHy(16868)))
				{
					SqlFormatterSetup.lCKq7Eu1oP();
				}
				if (ServiceManager.Features.IsAvailable(StringTable.i3yQAh4PHy(16932)))
				{
					QueryResultGridPlugin.RegisterCommands();
				}
			}
			// Adds the code completion toggle unconditionally; UpdateToggleCodeCompletion later
			// swaps its text and latched state to match the option.
			commands.AddCommand(StringTable.i3yQAh4PHy(16048), StringTable.i3yQAh4PHy(13688), StringTable.i3yQAh4PHy(16986), ZalbeLiaAddinSR.EnableCodeCompletion, ZalbeLiaAddinSR.EnableCodeCompletion, 816, CommandBehaviour.AllowKeyBinding);
			commandBars.AddBarControl(CommandBarControlType.Button, StringTable.i3yQAh4PHy(16048), StringTable.i3yQAh4PHy(13688), StringTable.i3yQAh4PHy(16600), 5, null);
			commands.AddCommand(StringTable.i3yQAh4PHy(17000), StringTable.i3yQAh4PHy(13688), StringTable.i3yQAh4PHy(16986), ShellSR.ViewOptionsCmdText, ShellSR.ViewOptionsCmdTooltip, 18, CommandBehaviour.None);
			commandBars.AddBarControl(CommandBarControlType.Button, StringTable.i3yQAh4PHy(17000), StringTable.i3yQAh4PHy(13688), StringTable.i3yQAh4PHy(16600), 500, null);
			if (ServiceManager.Features.IsAvailable(StringTable.i3yQAh4PHy(17018)))
			{
				commands.AddCommand(StringTable.i3yQAh4PHy(17056), StringTable.i3yQAh4PHy(13688), StringTable.i3yQAh4PHy(16986), ShellSR.ManageSettingCmdText, ShellSR.ManageSettingCmdTooltip, -1, CommandBehaviour.None);
				commandBars.AddBarControl(CommandBarControlType.Button, StringTable.i3yQAh4PHy(17056), StringTable.i3yQAh4PHy(13688), StringTable.i3yQAh4PHy(16600), 501, null);
			}

			// This is the command whose shortcut RegisterShortcuts chooses by IDE type and
			// version; it starts hidden and disabled and is placed in both the main popup and the
			// editor context menu.
			commands.AddCommand(StringTable.i3yQAh4PHy(15852), StringTable.i3yQAh4PHy(13688), StringTable.i3yQAh4PHy(16986), ZalbeLiaAddinSR.ExecuteCurrentStatementCmdText, ZalbeLiaAddinSR.ExecuteCurrentStatementTooltip, 1108, CommandBehaviour.HiddenByDefault | CommandBehaviour.DisabledByDefault);
			commandBars.AddBarControl(CommandBarControlType.Button, StringTable.i3yQAh4PHy(15852), StringTable.i3yQAh4PHy(13688), StringTable.i3yQAh4PHy(16600), 250, null);
			commandBars.AddBarControl(CommandBarControlType.Button, StringTable.i3yQAh4PHy(15852), StringTable.i3yQAh4PHy(13688), StringTable.i3yQAh4PHy(16664), 110, null);
			// Execute-to-cursor follows the same pattern as the command above: it is added hidden
			// and disabled and then placed in the same two bars.
			commands.AddCommand(StringTable.i3yQAh4PHy(15694), StringTable.i3yQAh4PHy(13688), StringTable.i3yQAh4PHy(16986), CommonServicesSR.ExecuteToCursorCmdText, CommonServicesSR.ExecuteToCursorCmdToolTip, -1, CommandBehaviour.HiddenByDefault | CommandBehaviour.DisabledByDefault);
			commandBars.AddBarControl(CommandBarControlType.Button, StringTable.i3yQAh4PHy(15694), StringTable.i3yQAh4PHy(13688), StringTable.i3yQAh4PHy(16600), 251, null);
			commandBars.AddBarControl(CommandBarControlType.Button, StringTable.i3yQAh4PHy(15694), StringTable.i3yQAh4PHy(13688), StringTable.i3yQAh4PHy(16664), 120, null);

			// The outline command and its sync counterpart further down share this feature key,
			// and SetupCommandHandlers binds both to the same show and update handlers.
			if (ServiceManager.Features.IsAvailable(StringTable.i3yQAh4PHy(17088)))
			{
				commands.AddCommand(StringTable.i3yQAh4PHy(17122), StringTable.i3yQAh4PHy(13688), StringTable.i3yQAh4PHy(16446), ShellSR.ViewDocOutlineCmdText, ShellSR.ViewDocOutlineCmdTooltip, 27, CommandBehaviour.None);
				commandBars.AddBarControl(CommandBarControlType.Button, StringTable.i3yQAh4PHy(17122), StringTable.i3yQAh4PHy(13688), StringTable.i3yQAh4PHy(16600), 310, null);
			}

			// Connect and disconnect start disabled and become toolbar buttons below. The third
			// command has DynamicText and is later added to the same toolbar as a combo box.
			commands.AddCommand(StringTable.i3yQAh4PHy(17154), StringTable.i3yQAh4PHy(14988), StringTable.i3yQAh4PHy(16400), ZalbeLiaSR.ConnectCmdText, ZalbeLiaSR.ConnectCmdToolTip, 836, CommandBehaviour.DisabledByDefault);
			commands.AddCommand(StringTable.i3yQAh4PHy(17172), StringTable.i3yQAh4PHy(14988), StringTable.i3yQAh4PHy(16400), ZalbeLiaSR.DisconnectCmdText, ZalbeLiaSR.DisconnectCmdToolTip, 811, CommandBehaviour.DisabledByDefault);
			commands.AddCommand(StringTable.i3yQAh4PHy(17196), StringTable.i3yQAh4PHy(14988), StringTable.i3yQAh4PHy(16400), ZalbeLiaSR.SeparateDatabaseChangedCmdText, ZalbeLiaSR.SeparateDatabaseChangedCmdToolTip, -1, CommandBehaviour.DynamicText | CommandBehaviour.DisabledByDefault);
			// This is the command Attach looks up to form the top-level object explorer item for
			// every node type.
			commands.AddCommand(StringTable.i3yQAh4PHy(13728), StringTable.i3yQAh4PHy(14988), StringTable.i3yQAh4PHy(16986), CommonServicesSR.ZalbeLia_DisplayName, string.Empty, 10614, CommandBehaviour.None);
			if (ServiceManager.Features.IsAvailable(StringTable.i3yQAh4PHy(17088)))
			{
				commands.AddCommand(StringTable.i3yQAh4PHy(17238), StringTable.i3yQAh4PHy(6372), StringTable.i3yQAh4PHy(16400), ShellSR.SyncDocOutlineCmdText, ShellSR.SyncDocOutlineCmdTooltip, -1, CommandBehaviour.HiddenByDefault | CommandBehaviour.DisabledByDefault);
			}
			if (ServiceManager.Features.IsAvailable(StringTable.i3yQAh4PHy(17270)))
			{
				commands.AddCommand(StringTable.i3yQAh4PHy(17310), StringTable.i3yQAh4PHy(15454), StringTable.i3yQAh4PHy(16986), Devart.SytaTor.SR.SqlFormatterCmdText, Devart.SytaTor.SR.SqlFormatterCmdToolTip, -1, CommandBehaviour.None);
			}
			commandBars.AddCommandBar(CommandBarType.PopupMenu, StringTable.i3yQAh4PHy(16600), CommonServicesSR.ZalbeLia_DisplayName, StringTable.i3yQAh4PHy(17338), 700, true, null, null, Guid.Empty);
			commandBars.AddCommandBar(CommandBarType.ContextMenu, StringTable.i3yQAh4PHy(16664), TextEditorSR.EditAdvancedBar_DisplayName, StringTable.i3yQAh4PHy(16714), 3010, true, null, null, Guid.Empty);
			// Creates the SQL toolbar under the key whose auto-visibility was set earlier; the
			// connect, disconnect and combo controls are added to it below.
			commandBars.AddCommandBar(CommandBarType.Toolbar, StringTable.i3yQAh4PHy(8840), ZalbeLiaSR.ToolbarSql_DisplayName, null, 0, false, null, null, Guid.Empty);

			// Both commands in this block are placed in the main popup and the editor context
			// menu, and both depend on one feature key.
			if (ServiceManager.Features.IsAvailable(StringTable.i3yQAh4PHy(17362)))
			{
				commandBars.AddBarControl(CommandBarControlType.Button, StringTable.i3yQAh4PHy(15506), StringTable.i3yQAh4PHy(14988), StringTable.i3yQAh4PHy(16600), 240, null);
				commandBars.AddBarControl(CommandBarControlType.Button, StringTable.i3yQAh4PHy(15506), StringTable.i3yQAh4PHy(14988), StringTable.i3yQAh4PHy(16664), 230, null);
				commandBars.AddBarControl(CommandBarControlType.Button, StringTable.i3yQAh4PHy(15548), StringTable.i3yQAh4PHy(14988), StringTable.i3yQAh4PHy(16600), 245, null);
				commandBars.AddBarControl(CommandBarControlType.Button, StringTable.i3yQAh4PHy(15548), StringTable.i3yQAh4PHy(14988), StringTable.i3yQAh4PHy(16664), 235, null);
			}
			commandBars.AddBarControl(CommandBarControlType.Button, StringTable.i3yQAh4PHy(16428), StringTable.i3yQAh4PHy(14988), StringTable.i3yQAh4PHy(16600), 110, null);
			commandBars.AddBarControl(CommandBarControlType.Button, StringTable.i3yQAh4PHy(15984), StringTable.i3yQAh4PHy(14988), StringTable.i3yQAh4PHy(16600), 120, null);

			if (ServiceManager.Features.IsAvailable(StringTable.i3yQAh4PHy(17270)))
			{
				commandBars.AddBarControl(CommandBarControlType.Button, StringTable.i3yQAh4PHy(17310), StringTable.i3yQAh4PHy(15454), StringTable.i3yQAh4PHy(16738), 230, null);
			}

			commandBars.AddBarControl(CommandBarControlType.Button, StringTable.i3yQAh4PHy(15244), StringTable.i3yQAh4PHy(8816), StringTable.i3yQAh4PHy(16600), 210, null);
			if (ServiceManager.Features.IsAvailable(StringTable.i3yQAh4PHy(17394)))
			{
				commandBars.AddBarControl(CommandBarControlType.Button, StringTable.i3yQAh4PHy(15420), StringTable.i3yQAh4PHy(15454), StringTable.i3yQAh4PHy(16600), 220, null);
			}
			if (ServiceManager.Features.IsAvailable(StringTable.i3yQAh4PHy(17418)))
			{
				commandBars.AddBarControl(CommandBarControlType.Button, StringTable.i3yQAh4PHy(15308), StringTable.i3yQAh4PHy(15344), StringTable.i3yQAh4PHy(16600), 232, null);
			}
			if (ServiceManager.Features.IsAvailable(StringTable.i3yQAh4PHy(17452)))
			{
				commandBars.AddBarControl(CommandBarControlType.Button, StringTable.i3yQAh4PHy(17480), StringTable.i3yQAh4PHy(17452), StringTable.i3yQAh4PHy(16600), 600, null);
			}
			commandBars.AddBarControl(CommandBarControlType.Button, StringTable.i3yQAh4PHy(15598), StringTable.i3yQAh4PHy(14988), StringTable.i3yQAh4PHy(16600), 235, null);
			commandBars.AddBarControl(CommandBarControlType.Button, StringTable.i3yQAh4PHy(15244), StringTable.i3yQAh4PHy(8816), StringTable.i3yQAh4PHy(16664), 400, null);
			if (ServiceManager.Features.IsAvailable(StringTable.i3yQAh4PHy(17394)))
			{
				commandBars.AddBarControl(CommandBarControlType.Button, StringTable.i3yQAh4PHy(15420), StringTable.i3yQAh4PHy(15454), StringTable.i3yQAh4PHy(16664), 405, null);
			}
			if (ServiceManager.Features.IsAvailable(StringTable.i3yQAh4PHy(17418)))
			{
				commandBars.AddBarControl(CommandBarControlType.Button, StringTable.i3yQAh4PHy(15308), StringTable.i3yQAh4PHy(15344), StringTable.i3yQAh4PHy(16664), 300, null);
			}
			if (ServiceManager.Features.IsAvailable(StringTable.i3yQAh4PHy(17512)))
			{
				// Creates a popup in the editor context menu that reuses its own key as the
				// command and group it is bound to, and then adds a button for that same key
				// inside it.
				commandBars.AddCommandBar(CommandBarType.PopupMenu, StringTable.i3yQAh4PHy(17512), LanguageServiceSR.ActiveFormatProfileCmdText, StringTable.i3yQAh4PHy(16664), 410, true, StringTable.i3yQAh4PHy(17512), StringTable.i3yQAh4PHy(15454), Guid.Empty);
				commandBars.AddBarControl(CommandBarControlType.Button, StringTable.i3yQAh4PHy(17512), StringTable.i3yQAh4PHy(15454), StringTable.i3yQAh4PHy(17512), 1, CommandBarItemFlags.None);
			}
			if (ServiceManager.Features.IsAvailable(StringTable.i3yQAh4PHy(17088)))
			{
				commandBars.AddBarControl(CommandBarControlType.Button, StringTable.i3yQAh4PHy(17238), StringTable.i3yQAh4PHy(6372), StringTable.i3yQAh4PHy(16664), 600, null);
			}
			commandBars.AddBarControl(CommandBarControlType.Button, StringTable.i3yQAh4PHy(17154), StringTable.i3yQAh4PHy(14988), StringTable.i3yQAh4PHy(8840), 10, null);
			commandBars.AddBarControl(CommandBarControlType.Button, StringTable.i3yQAh4PHy(17172), StringTable.i3yQAh4PHy(14988), StringTable.i3yQAh4PHy(8840), 20, null);
			// Adds the DynamicText command created above as a popup combo box on the SQL toolbar;
			// the two numeric arguments differ from those of the plain buttons.
			commandBars.AddBarComboBox(CommandBarControlType.Popup, StringTable.i3yQAh4PHy(17196), StringTable.i3yQAh4PHy(14988), StringTable.i3yQAh4PHy(8840), 100, 200, true);
			if (ServiceManager.Features.IsAvailable(StringTable.i3yQAh4PHy(17554)))
			{
				commandBars.AddBarControl(CommandBarControlType.Button, StringTable.i3yQAh4PHy(17554), StringTable.i3yQAh4PHy(15454), StringTable.i3yQAh4PHy(16664), 320, null);
				commandBars.AddBarControl(CommandBarControlType.Button, StringTable.i3yQAh4PHy(15598), StringTable.i3yQAh4PHy(14988), StringTable.i3yQAh4PHy(16664), 310, null);
			}
			if (ServiceManager.Features.IsAvailable(StringTable.i3yQAh4PHy(16512)))
			{
				commandBars.AddBarControl(CommandBarControlType.Button, StringTable.i3yQAh4PHy(15638), StringTable.i3yQAh4PHy(13688), StringTable.i3yQAh4PHy(16664), 500, null);
			}
			if (ServiceManager.Features.IsAvailable(StringTable.i3yQAh4PHy(15130)))
			{
				commandBars.AddBarControl(CommandBarControlType.Button, StringTable.i3yQAh4PHy(16556), StringTable.i3yQAh4PHy(13688), StringTable.i3yQAh4PHy(16664), 510, null);
			}
			if (ServiceManager.Features.IsAvailable(StringTable.i3yQAh4PHy(17596)))
			{
				commandBars.AddBarControl(CommandBarControlType.Button, StringTable.i3yQAh4PHy(17596), StringTable.i3yQAh4PHy(17652), StringTable.i3yQAh4PHy(16664), 122, null);
			}

			// The gallery command exists only under the VisualStudio IDE type;
			// SetupCommandHandlers registers VisitGallery under the same check.
			if (IsVisualStudio)
			{
				commands.AddCommand(StringTable.i3yQAh4PHy(17686), StringTable.i3yQAh4PHy(13688), StringTable.i3yQAh4PHy(16986), ShellSR.VisitVsGalleryCmdText, string.Empty, -1, CommandBehaviour.None);
				commandBars.AddBarControl(CommandBarControlType.Button, StringTable.i3yQAh4PHy(17686), StringTable.i3yQAh4PHy(13688), StringTable.i3yQAh4PHy(16600), 715, null);
			}

			// Adds a context bar with the close-all-unmodified command. The command is added
			// unconditionally, but UpdateCloseAllUnmodified hides it when its feature key is
			// unavailable; the limited feature set lacks that key, so under that set the command
			// stays invisible.
			commandBars.AddCommandBar(CommandBarType.ContextMenu, StringTable.i3yQAh4PHy(17718), null, StringTable.i3yQAh4PHy(17764), 20, true, null, null, Guid.Empty);
			commands.AddCommand(StringTable.i3yQAh4PHy(17792), StringTable.i3yQAh4PHy(13688), StringTable.i3yQAh4PHy(16446), ShellSR.CloseAllUnmodifiedText, ShellSR.CloseAllUnmodifiedTooltip, -1, CommandBehaviour.None);
			commandBars.AddBarControl(CommandBarControlType.Button, StringTable.i3yQAh4PHy(17792), StringTable.i3yQAh4PHy(13688), StringTable.i3yQAh4PHy(17718), 20, null);
			// The tab color command has DynamicText and an empty third key, and it gets its own
			// popup inside the context bar created above.
			if (ServiceManager.Features.IsAvailable(StringTable.i3yQAh4PHy(15054)))
			{
				commands.AddCommand(StringTable.i3yQAh4PHy(13658), StringTable.i3yQAh4PHy(13688), string.Empty, ZalbeLiaAddinSR.TabsColorCaption, string.Empty, -1, CommandBehaviour.DynamicText);
				commandBars.AddCommandBar(CommandBarType.PopupMenu, StringTable.i3yQAh4PHy(17832), ZalbeLiaAddinSR.TabsColorCaption, StringTable.i3yQAh4PHy(17718), 110, true, null, null, Guid.Empty);
				commandBars.AddBarControl(CommandBarControlType.Button, StringTable.i3yQAh4PHy(17792), StringTable.i3yQAh4PHy(13688), StringTable.i3yQAh4PHy(17832), 110, null);
			}
			// Requires both the feature key and an IDE version accepted by IsDev10OrHigher, the
			// same version check RegisterShortcuts uses for the related binding.
			if (ServiceManager.Features.IsAvailable(StringTable.i3yQAh4PHy(17866)) && InitParams.IDETypeVersion.IsDev10OrHigher())
			{
				commandBars.AddBarControl(CommandBarControlType.Button, StringTable.i3yQAh4PHy(17900), StringTable.i3yQAh4PHy(15804), StringTable.i3yQAh4PHy(16738), 310, null);
				commandBars.AddBarControl(CommandBarControlType.Button, StringTable.i3yQAh4PHy(15760), StringTable.i3yQAh4PHy(15804), StringTable.i3yQAh4PHy(16600), 411, null);
				commandBars.AddBarControl(CommandBarControlType.Button, StringTable.i3yQAh4PHy(15760), StringTable.i3yQAh4PHy(15804), StringTable.i3yQAh4PHy(17718), 210, null);
				commandBars.AddCommandBar(CommandBarType.PopupMenu, StringTable.i3yQAh4PHy(17932), ShellSR.RecentlyClosedDocumentsCmdText, StringTable.i3yQAh4PHy(17718), 211, true, StringTable.i3yQAh4PHy(17968), StringTable.i3yQAh4PHy(15804), Guid.Empty);
				commandBars.AddBarControl(CommandBarControlType.Button, StringTable.i3yQAh4PHy(17792), StringTable.i3yQAh4PHy(13688), StringTable.i3yQAh4PHy(17932), 310, null);
				commandBars.AddCommandBar(CommandBarType.PopupMenu, StringTable.i3yQAh4PHy(17992), ShellSR.RecentlyClosedDocumentsCmdText, StringTable.i3yQAh4PHy(16600), 412, true, StringTable.i3yQAh4PHy(17968), StringTable.i3yQAh4PHy(15804), Guid.Empty);
				commandBars.AddBarControl(CommandBarControlType.Button, StringTable.i3yQAh4PHy(17792), StringTable.i3yQAh4PHy(13688), StringTable.i3yQAh4PHy(17992), 1000, null);
			}

			if (ServiceManager.Features.IsAvailable(StringTable.i3yQAh4PHy(18042)))
			{
				commandBars.AddBarControl(CommandBarControlType.Button, StringTable.i3yQAh4PHy(18042), StringTable.i3yQAh4PHy(18042), StringTable.i3yQAh4PHy(16600), 305, null);
			}

			if (ServiceManager.Features.IsAvailable(StringTable.i3yQAh4PHy(18078)))
			{
				commandBars.AddBarControl(CommandBarControlType.Button, StringTable.i3yQAh4PHy(18112), StringTable.i3yQAh4PHy(18144), StringTable.i3yQAh4PHy(16600), 306, null);
				commandBars.AddBarControl(CommandBarControlType.Button, StringTable.i3yQAh4PHy(18112), StringTable.i3yQAh4PHy(18144), StringTable.i3yQAh4PHy(16764), 120, null);
			}
			if (ServiceManager.Features.IsAvailable(StringTable.i3yQAh4PHy(16232)))
			{
				commandBars.AddBarControl(CommandBarControlType.Button, StringTable.i3yQAh4PHy(16274), StringTable.i3yQAh4PHy(15454), StringTable.i3yQAh4PHy(8840), 1000, null);
				commandBars.AddBarControl(CommandBarControlType.Button, StringTable.i3yQAh4PHy(16324), StringTable.i3yQAh4PHy(15454), StringTable.i3yQAh4PHy(8840), 1000, null);
			}
			if (ServiceManager.Features.IsAvailable(StringTable.i3yQAh4PHy(15014)))
			{
				commands.AddCommand(StringTable.i3yQAh4PHy(15014), StringTable.i3yQAh4PHy(13688), StringTable.i3yQAh4PHy(16986), FindInvalidObjectsSR.FindInvalidObjectsCommandText, FindInvalidObjectsSR.FindInvalidObjectsCommandToolTip, 4300, CommandBehaviour.None);
				commandBars.AddBarControl(CommandBarControlType.Button, StringTable.i3yQAh4PHy(15014), StringTable.i3yQAh4PHy(13688), StringTable.i3yQAh4PHy(16600), 700, null);
			}

			// Places the trace and help submenus in the main popup, after the commands added
			// above.
			SetupTraceCommandBar(ZalbeLiaAddinSR.TraceBar_DisplayName, StringTable.i3yQAh4PHy(16600), 800);
			SetupHelpCommandBar(StringTable.i3yQAh4PHy(16600), 900);

			// The output command exists only for SqlManagementStudio with IdePlatformVersion major
			// 2018. Its third key is the pane name that ActivateOutputPane selects, and
			// SetupCommandHandlers uses the same condition.
			if (ServiceManager.Shell.IdeType == IdeType.SqlManagementStudio && ServiceManager.Shell.InitParameters.IdePlatformVersion.Major == 2018)
			{
				commands.AddCommand(StringTable.i3yQAh4PHy(18168), StringTable.i3yQAh4PHy(13688), StringTable.i3yQAh4PHy(18192), ShellSR.ViewOutputCmdText, ShellSR.ViewOutputCmdTooltip, 24, CommandBehaviour.None);
			}

			// Trial UI setup is paired with TrialUI.RegisterCommandHandlers at the end of
			// SetupCommandHandlers.
			TrialUI.SetupUI(110, true);
		}

		/// <summary>
		/// Binds execute and, where given, update handlers to commands. Each condition here matches
		/// the one under which InitializeCommands adds the command, so no handler is registered for
		/// a command that was never added. Called from OnStarted after the base start.
		/// </summary>
		private void SetupCommandHandlers()
		{
			base.RegisterHelpMenuCommandHandlers();
			base.RegisterCommandHandlers(StringTable.i3yQAh4PHy(17000), StringTable.i3yQAh4PHy(13688), new CommandHandler(ShowOptions), null);
			base.RegisterCommandHandlers(StringTable.i3yQAh4PHy(16048), StringTable.i3yQAh4PHy(13688), new CommandHandler(ToggleCodeCompletion), new CommandHandler(UpdateToggleCodeCompletion));
			if (ServiceManager.Features.IsAvailable(StringTable.i3yQAh4PHy(17018)))
			{
				base.RegisterCommandHandlers(StringTable.i3yQAh4PHy(17056), StringTable.i3yQAh4PHy(13688), new CommandHandler(ManageSettings), null);
			}

			if (ServiceManager.Features.IsAvailable(StringTable.i3yQAh4PHy(17088)))
			{
				base.RegisterCommandHandlers(StringTable.i3yQAh4PHy(17122), StringTable.i3yQAh4PHy(13688), new CommandHandler(ShowDocumentOutline), new CommandHandler(UpdateDocumentOutline));
				// The sync command in the other group shares the outline show and update handlers
				// with the outline command above.
				base.RegisterCommandHandlers(StringTable.i3yQAh4PHy(17238), StringTable.i3yQAh4PHy(6372), new CommandHandler(ShowDocumentOutline), new CommandHandler(UpdateDocumentOutline));
			}
			if (IsVisualStudio)
			{
				base.RegisterCommandHandlers(StringTable.i3yQAh4PHy(17686), StringTable.i3yQAh4PHy(13688), new CommandHandler(VisitGallery), null);
			}

			base.RegisterCommandHandlers(StringTable.i3yQAh4PHy(17792), StringTable.i3yQAh4PHy(13688), new CommandHandler(CloseAllUnmodified), new CommandHandler(UpdateCloseAllUnmodified));

			if (ServiceManager.Features.IsAvailable(StringTable.i3yQAh4PHy(16512)))
			{
				base.RegisterCommandHandlers(StringTable.i3yQAh4PHy(15638), StringTable.i3yQAh4PHy(13688), new CommandHandler(ExecuteGenerateScriptAs), new CommandHandler(UpdateGenerateScriptAs));
			}
			if (ServiceManager.Features.IsAvailable(StringTable.i3yQAh4PHy(15130)))
			{
				base.RegisterCommandHandlers(StringTable.i3yQAh4PHy(16556), StringTable.i3yQAh4PHy(13688), new CommandHandler(ExecuteScriptAsCrud), new CommandHandler(UpdateScriptAsCrud));
				base.RegisterCommandHandlers(StringTable.i3yQAh4PHy(15142), StringTable.i3yQAh4PHy(13688), new CommandHandler(ExecuteExplorerGenerateCrud), new CommandHandler(UpdateExplorerGenerateCrud));
			}
			// Gated by the same feature key as the table category submenu that Attach builds.
			if (ServiceManager.Features.IsAvailable(StringTable.i3yQAh4PHy(15054)))
			{
				ConnectionCategoryService.l2CT8r42v9(this);
			}
			if (ServiceManager.Features.IsAvailable(StringTable.i3yQAh4PHy(15014)))
			{
				base.RegisterCommandHandlers(StringTable.i3yQAh4PHy(15014), StringTable.i3yQAh4PHy(13688), new CommandHandler(ExecuteFindInvalidObjects), null);
			}

			if (ServiceManager.Shell.IdeType == IdeType.SqlManagementStudio && ServiceManager.Shell.InitParameters.IdePlatformVersion.Major == 2018)
			{
				base.RegisterCommandHandlers(StringTable.i3yQAh4PHy(18168), StringTable.i3yQAh4PHy(13688), new CommandHandler(ActivateOutputPane), null);
			}

			TrialUI.RegisterCommandHandlers(this);
		}

		/// <summary>
		/// Chooses the feature set by comparing the product type string with one StringTable entry:
		/// an exact match gets the limited set, anything else gets the full set.
		/// SqlManagementStudio then gets one extra key, and SqlManagementStudio_18 a second. Under
		/// the limited set the keys for the explorer menus, CRUD and find-invalid-objects are
		/// absent, so Attach adds nothing.
		/// </summary>
		protected override void InitializeFeatures(IFeaturesContainer container)
		{
			base.InitializeFeatures(container);
			if (ProductInfo.GetString(ProductInfoString.Type) == StringTable.i3yQAh4PHy(6334))
			{
				AddLimitedFeatures(container);
			}
			else
			{
				AddFullFeatures(container);
			}
			if (this.IdeType == IdeType.SqlManagementStudio)
			{
				container.AddFeature(StringTable.i3yQAh4PHy(18206));
				if (InitParams.IDETypeVersion == IdeTypeVersion.SqlManagementStudio_18)
				{
					container.AddFeature(StringTable.i3yQAh4PHy(18266));
				}
			}
		}

		/// <summary>
		/// Adds the full feature set. The explorer category, find-invalid-objects and CRUD keys are
		/// added only for SqlManagementStudio, so under VisualStudio Attach builds no explorer
		/// menus even with the full set.
		/// </summary>
		private void AddFullFeatures(IFeaturesContainer container)
		{
			container.AddFeature(StringTable.i3yQAh4PHy(18286));
			container.AddFeature(StringTable.i3yQAh4PHy(17394));
			container.AddFeature(StringTable.i3yQAh4PHy(18308));
			container.AddFeature(StringTable.i3yQAh4PHy(17270));
			container.AddFeature(StringTable.i3yQAh4PHy(18350));
			container.AddFeature(StringTable.i3yQAh4PHy(18382));
			container.AddFeature(StringTable.i3yQAh4PHy(18422));
			container.AddFeature(StringTable.i3yQAh4PHy(18458));
			container.AddFeature(StringTable.i3yQAh4PHy(18504));
			container.AddFeature(StringTable.i3yQAh4PHy(18546));
			container.AddFeature(StringTable.i3yQAh4PHy(18574));
			container.AddFeature(StringTable.i3yQAh4PHy(18628));
			container.AddFeature(StringTable.i3yQAh4PHy(17512));
			container.AddFeature(StringTable.i3yQAh4PHy(18652));
			container.AddFeature(StringTable.i3yQAh4PHy(18704));
			container.AddFeature(StringTable.i3yQAh4PHy(17452));
			container.AddFeature(StringTable.i3yQAh4PHy(18748));
			container.AddFeature(StringTable.i3yQAh4PHy(18796));
			container.AddFeature(StringTable.i3yQAh4PHy(18838));
			container.AddFeature(StringTable.i3yQAh4PHy(18896));
			container.AddFeature(StringTable.i3yQAh4PHy(17554));
			container.AddFeature(StringTable.i3yQAh4PHy(16512));
			container.AddFeature(StringTable.i3yQAh4PHy(17418));
			container.AddFeature(StringTable.i3yQAh4PHy(18948));
			container.AddFeature(StringTable.i3yQAh4PHy(18992));
			container.AddFeature(StringTable.i3yQAh4PHy(19042));
			container.AddFeature(StringTable.i3yQAh4PHy(19078));
			container.AddFeature(StringTable.i3yQAh4PHy(17362));
			container.AddFeature(StringTable.i3yQAh4PHy(15598));
			container.AddFeature(StringTable.i3yQAh4PHy(19098));
			container.AddFeature(StringTable.i3yQAh4PHy(19140));
			container.AddFeature(StringTable.i3yQAh4PHy(19172));
			container.AddFeature(StringTable.i3yQAh4PHy(19200));
			container.AddFeature(StringTable.i3yQAh4PHy(17088));
			container.AddFeature(StringTable.i3yQAh4PHy(17792));
			container.AddFeature(StringTable.i3yQAh4PHy(16232));
			container.AddFeature(StringTable.i3yQAh4PHy(17866));
			container.AddFeature(StringTable.i3yQAh4PHy(17018));
			container.AddFeature(StringTable.i3yQAh4PHy(15202));
			container.AddFeature(StringTable.i3yQAh4PHy(19228));
			container.AddFeature(StringTable.i3yQAh4PHy(19272));
			if (this.IdeType == IdeType.SqlManagementStudio)
			{
				container.AddFeature(StringTable.i3yQAh4PHy(15054));
				container.AddFeature(StringTable.i3yQAh4PHy(15014));
				container.AddFeature(StringTable.i3yQAh4PHy(15130));
				container.AddFeature(StringTable.i3yQAh4PHy(19310));
				container.AddFeature(StringTable.i3yQAh4PHy(12396));
			}
			container.AddFeature(StringTable.i3yQAh4PHy(16152));
			container.AddFeature(StringTable.i3yQAh4PHy(19354));
			container.AddFeature(StringTable.i3yQAh4PHy(16834));
			container.AddFeature(StringTable.i3yQAh4PHy(16868));
			container.AddFeature(StringTable.i3yQAh4PHy(16932));
			container.AddFeature(StringTable.i3yQAh4PHy(18042));
			container.AddFeature(StringTable.i3yQAh4PHy(19408));
			container.AddFeature(StringTable.i3yQAh4PHy(19436));
			container.AddFeature(StringTable.i3yQAh4PHy(19484));
			container.AddFeature(StringTable.i3yQAh4PHy(19534));
			container.AddFeature(StringTable.i3yQAh4PHy(18078));
			container.AddFeature(StringTable.i3yQAh4PHy(19570));
			// A second SqlManagementStudio-only group, with one more key added only for
			// SqlManagementStudio_18.
			if (this.IdeType == IdeType.SqlManagementStudio)
			{
				container.AddFeature(StringTable.i3yQAh4PHy(19606));
				container.AddFeature(StringTable.i3yQAh4PHy(19644));
				container.AddFeature(StringTable.i3yQAh4PHy(19674));
				container.AddFeature(StringTable.i3yQAh4PHy(19712));
				container.AddFeature(StringTable.i3yQAh4PHy(19788));
				container.AddFeature(StringTable.i3yQAh4PHy(19856));
				container.AddFeature(StringTable.i3yQAh4PHy(19936));
				container.AddFeature(StringTable.i3yQAh4PHy(19988));
				container.AddFeature(StringTable.i3yQAh4PHy(20072));
				container.AddFeature(StringTable.i3yQAh4PHy(17596));
				if (InitParams.IDETypeVersion == IdeTypeVersion.SqlManagementStudio_18)
				{
					container.AddFeature(StringTable.i3yQAh4PHy(20102));
				}
			}
		}

		/// <summary>
		/// Adds the smaller set used when the product type matches; every key here also appears in
		/// the full set except the first one.
		/// </summary>
		private void AddLimitedFeatures(IFeaturesContainer container)
		{
			container.AddFeature(StringTable.i3yQAh4PHy(20130));
			container.AddFeature(StringTable.i3yQAh4PHy(19228));
			container.AddFeature(StringTable.i3yQAh4PHy(19272));
			container.AddFeature(StringTable.i3yQAh4PHy(18422));
			container.AddFeature(StringTable.i3yQAh4PHy(18308));
			container.AddFeature(StringTable.i3yQAh4PHy(18458));
			container.AddFeature(StringTable.i3yQAh4PHy(18042));
			container.AddFeature(StringTable.i3yQAh4PHy(19436));
			container.AddFeature(StringTable.i3yQAh4PHy(18382));
			container.AddFeature(StringTable.i3yQAh4PHy(17394));
		}

		/// <summary>
		/// Attaches or detaches one handler for add, change and remove events alike. Removal works
		/// because a new delegate for the same method and target compares equal. Each call with
		/// true adds another subscription, so it must stay paired with one call with false, as
		/// OnStarted and Dispose do.
		/// </summary>
		private void SubscribeCategoryEvents(bool enable)
		{
			if (categoryProvider != null)
			{
				if (enable)
				{
					categoryProvider.CategoryAdded += new EventHandler<EventArgs<ICategory>>(OnCategoriesChanged);
					categoryProvider.CategoryChanged += new EventHandler<EventArgs<ICategory>>(OnCategoriesChanged);
					categoryProvider.CategoryRemoved += new EventHandler<EventArgs<ICategory>>(OnCategoriesChanged);
				}
				else
				{
					categoryProvider.CategoryAdded -= new EventHandler<EventArgs<ICategory>>(OnCategoriesChanged);
					categoryProvider.CategoryChanged -= new EventHandler<EventArgs<ICategory>>(OnCategoriesChanged);
					categoryProvider.CategoryRemoved -= new EventHandler<EventArgs<ICategory>>(OnCategoriesChanged);
				}
			}
		}

		/// <summary>
		/// The notice item is never enabled. It is visible only when license info exists and
		/// reports an expired evaluation, so a null LicenseInfo hides it.
		/// </summary>
		private void UpdateExpiredNoticeItem(out bool enabled, out bool visible)
		{
			enabled = false;
			visible = LicenseInfo?.EvaluationExpired ?? false;
		}

		/// <summary>
		/// Null license info counts as licensed. For example, when info is null or
		/// EvaluationExpired is false, the item is visible and enabled; when EvaluationExpired is
		/// true, it is hidden and disabled.
		/// </summary>
		private void UpdateCategoryItem(out bool enabled, out bool visible)
		{
			ILicenseInfo info = LicenseInfo;
			bool licensed = info == null || !info.EvaluationExpired;
			visible = licensed;
			enabled = licensed;
		}

		/// <summary>
		/// Rebuilds the submenu when categories change and passes no update handler to the rebuilt
		/// items.
		/// </summary>
		private void RefreshCategoryMenu()
		{
			FillCategoryMenu(categoryMenuItem, null);
		}

		/// <summary>
		/// Removes every existing child of parentItem first, so repeated calls rebuild rather than
		/// append. It then adds one item per category in provider order with a 16x16 image, plus
		/// one trailing item with a fixed name and no image; two categories yield three children.
		/// Every child routes clicks to OnCategoryMenuItemClick.
		/// </summary>
		private void FillCategoryMenu(IDbExplorerMenuItem parentItem, UpdateMenuEventHandler updateHandler)
		{
			menuHandler.RemoveSubMenuItems(parentItem);
			foreach (ICategory category in categoryProvider.GetCategories())
				menuHandler.AddSubMenuItem(parentItem, category.Name, CategoryUtils.GetImage(category, 16, 16), OnCategoryMenuItemClick, updateHandler);
			menuHandler.AddSubMenuItem(parentItem, StringTable.i3yQAh4PHy(11954), null, OnCategoryMenuItemClick, updateHandler);
		}

		/// <summary>
		/// Every add, change or remove rebuilds the whole submenu instead of editing single items.
		/// </summary>
		private void OnCategoriesChanged(object sender, EventArgs<ICategory> e)
		{
			RefreshCategoryMenu();
		}

		/// <summary>
		/// Matches the clicked item to a category by name, ignoring case with the invariant
		/// culture; for example an item named "Production" matches a category named "production",
		/// and the first match wins. When nothing matches, only the trailing fixed-name item
		/// proceeds, with a null category. Clicks on any other unmatched item do nothing.
		/// </summary>
		private void OnCategoryMenuItemClick(object sender, EventArgs e)
		{
			IDbExplorerMenuItem menuItem = (IDbExplorerMenuItem)sender;
			ICategory category = categoryProvider.GetCategories().FirstOrDefault(c => c.Name.Equals(menuItem.Name, StringComparison.InvariantCultureIgnoreCase));
			if (category != null || menuItem.Name.Equals(StringTable.i3yQAh4PHy(11954), StringComparison.InvariantCultureIgnoreCase))
			{
				IObjectExplorerHelper explorer = (IObjectExplorerHelper)ServiceManager.Container.Resolve<IExplorerService>();
				IDbExplorerNode node = explorer.GetSelectedNode();
				// Uses the node's server name and falls back to the current explorer connection's
				// name when it is null; the database name falls back to a fixed StringTable entry.
				string serverName = ((IDbExplorerNodeConnectionProperties)node).ServerName ?? ((IExplorerService)explorer).CurrentConnection.Name;
				string databaseName = node.DatabaseName ?? StringTable.i3yQAh4PHy(10160);
				ConnectionCategoryService.T9ZTLpni3A(category, serverName, databaseName);
			}
		}

		/// <summary>
		/// Validates the license, then, when an explorer node is selected, creates a connection
		/// from its connection string and narrows the search to that node's database. With no node,
		/// or a node without a database name, databases stays null. The analytics call runs even
		/// when the command lookup finds nothing.
		/// </summary>
		private void ExecuteFindInvalidObjects(ICommand command, ref CommandStatus status, object instance)
		{
			LicenseInfo?.ValidateLicense(true);

			IObjectExplorerHelper explorer = (IObjectExplorerHelper)ServiceManager.Container.Resolve<IExplorerService>();
			string[] databases = null;
			IDbExplorerNode node = explorer.GetSelectedNode();
			if (node != null)
			{
				// The returned connection is not kept; only the side effect of the call is relied
				// on here.
				ServiceManager.GetService<IDataConnectionService>().CreateConnection(Constants.SqlProviderId, ((IDbExplorerNodeConnectionProperties)node).ConnectionString, string.Empty, true, false);
				databases = node.DatabaseName == null ? null : new[] { node.DatabaseName };
			}

			ICommand findCommand = ServiceManager.Commands.FindCommand(StringTable.i3yQAh4PHy(15014), StringTable.i3yQAh4PHy(15014));
			if (findCommand != null)
				((ICommandTarget)ServiceManager.Commands).InvokeCommand(findCommand, databases);

			ServiceManager.Analytics.TrackFeature(StringTable.i3yQAh4PHy(15014));
		}

		/// <summary>
		/// Leaves the explorer CRUD item enabled in every state; status is not changed.
		/// </summary>
		private void UpdateExplorerGenerateCrud(ICommand command, ref CommandStatus status, object instance)
		{
			command.Enabled = true;
		}

		/// <summary>
		/// GenerateCrudScript is async void, so it returns to this method at its first await that
		/// does not complete synchronously. The analytics call therefore usually runs before the
		/// script is built, and any failure is reported inside GenerateCrudScript rather than here.
		/// </summary>
		private void ExecuteExplorerGenerateCrud(ICommand command, ref CommandStatus status, object instance)
		{
			GenerateCrudScript(null, EventArgs.Empty);
			ServiceManager.Analytics.TrackFeature(StringTable.i3yQAh4PHy(20160));
		}

		/// <summary>
		/// Being async void, exceptions cannot reach the caller, so the outer try/catch shows every
		/// failure's message. This includes a null selected node, which makes the first member
		/// access throw.
		/// </summary>
		private async void GenerateCrudScript(object sender, EventArgs e)
		{
			try
			{
				IObjectExplorerHelper explorer = (IObjectExplorerHelper)ServiceManager.Container.Resolve<IExplorerService>();
				IDbExplorerNode node = explorer.GetSelectedNode();
				// Lists the table's names from outermost to innermost; FindObject walks them in
				// this order, and the database entry also supplies the name for the source
				// connection.
				List<NamePart> fullName = new List<NamePart>
				{
					new NamePart { Name = node.DatabaseName, Type = (BitSet)DbObjectType.Database },
					new NamePart { Name = node.SchemaName, Type = (BitSet)DbObjectType.Schema },
					new NamePart { Name = node.ObjectName, Type = (BitSet)DbObjectType.Table }
				};

				IDataConnection dataConnection = ServiceManager.GetService<IDataConnectionService>().CreateConnection(Constants.SqlProviderId, ((IDbExplorerNodeConnectionProperties)node).ConnectionString, string.Empty, true, false);

				IIocContainer container = ServiceManager.GetContainer(dataConnection.Provider);
				IDataConnectionSupport connectionSupport = dataConnection.ConnectionSupport;
				// Takes the database name from the Database part and falls back to the
				// connection's own database when the node had none; for example a node with
				// DatabaseName null uses connectionSupport.Database.
				IDbObjectSourceConnection connection = container.Resolve<IDbObjectSourceConnection>(StringTable.i3yQAh4PHy(20362), new object[] { connectionSupport, fullName.FirstOrDefault(i => (DbObjectType)i.Type == DbObjectType.Database)?.Name ?? connectionSupport.Database });

				IObjectRepository repository = await LoadRepositoryAsync(fullName, connection, container);
				IDbObjectModel dbObject = FindObject(repository, fullName, container);
				// A table missing from the loaded repository ends the command with an error
				// message, and no document is opened.
				if (dbObject == null)
				{
					ServiceManager.Messages.ShowError(null, ZalbeLiaSR.CannotFindTableToGenerateCrud);
					return;
				}

				CrudDirector crudDirector = new CrudDirector(container);
				// Builds the script for this single object without a cancellation token, so it
				// runs to completion once started.
				StringBuilder code = await crudDirector.BuildAsync(new IDbObjectModel[] { dbObject }, CancellationToken.None);

				// Opens the generated text in a new SQL document bound to the node's connection
				// string, the provider and the node's database name.
				await container.Resolve<IOpenDocumentProvider>().OpenSqlDocumentAsync(code.ToString(), ((IDbExplorerNodeConnectionProperties)node).ConnectionString, dataConnection.Provider, node.DatabaseName);
			}
			catch (Exception ex)
			{
				ServiceManager.Messages.ShowError(null, ex.Message);
			}
		}

		/// <summary>
		/// Resolves a mapper over the connection and gives it a reader provider resolved with the
		/// name parts. It then creates a repository, assigns the mapper before FillAsync is
		/// awaited, and returns the filled repository.
		/// </summary>
		private async Task<IObjectRepository> LoadRepositoryAsync(IEnumerable<NamePart> fullName, IDbObjectSourceConnection connection, IIocContainer container)
		{
			IServerObjectMapper mapper = container.Resolve<IServerObjectMapper>(new object[] { connection });
			mapper.ReaderProvider = container.Resolve<IServerReaderProvider>(StringTable.i3yQAh4PHy(14988), new object[] { fullName });

			IObjectRepository repository = container.Resolve<IObjectRepository>(new object[] { new RepositoryOptions(connection) });
			repository.Mapper = mapper;
			await repository.FillAsync(null);

			return repository;
		}

		/// <summary>
		/// Walks the name parts, narrowing at each step: the first part is looked up among the
		/// repository's root objects of its type, later parts among the previous result's members.
		/// Function types search with the Functions and Aggregate mask. Names match when
		/// converter.Compare returns 0. For database, schema and table this yields root database,
		/// then schema member, then table member. An empty name list returns null.
		/// </summary>
		private IDbObjectModel FindObject(IObjectRepository repository, IEnumerable<NamePart> fullName, IIocContainer container)
		{
			ISchemaObjectNameConverter converter = container.Resolve<ISchemaObjectNameConverter>();
			IDbObjectModel result = null;

			foreach (NamePart part in fullName)
			{
				IList<IDbObjectModel> collection;
				if (result == null)
				{
					collection = repository.GetRootObjects((DbObjectType)part.Type);
				}
				else if (DbObjectType.Functions.Contains((DbObjectType)part.Type))
				{
					collection = result.Members.GetMembersByMask(DbObjectType.Functions | DbObjectType.Aggregate);
				}
				else
				{
					collection = result.Members.GetMembersOfType((DbObjectType)part.Type);
				}
				result = collection.FirstOrDefault(m => converter.Compare(m.Name, part.Name) == 0);
			}
			return result;
		}

		/// <summary>
		/// Hands execution to the IZalbeLiaService command target and passes its returned status
		/// back to the shell before tracking analytics.
		/// </summary>
		private void ExecuteGenerateScriptAs(ICommand command, ref CommandStatus status, object instance)
		{
			status = ((ICommandTarget)ServiceManager.GetService<IZalbeLiaService>()).InvokeCommand(command, instance);
			ServiceManager.Analytics.TrackFeature(StringTable.i3yQAh4PHy(15638));
		}

		/// <summary>
		/// Takes the service's status and enabled state, then ANDs Enabled with the code completion
		/// option, so the command is disabled whenever that option is off, whatever the service
		/// decided.
		/// </summary>
		private void UpdateGenerateScriptAs(ICommand command, ref CommandStatus status, object instance)
		{
			status = ((ICommandTarget)ServiceManager.GetService<IZalbeLiaService>()).UpdateCommand(command, instance);
			command.Enabled &= ZalbeLiaOptionGroup.EnableZalbeLia;
		}

		/// <summary>
		/// Delegates to the same service target as the script-as command but leaves status as
		/// passed in.
		/// </summary>
		private void ExecuteScriptAsCrud(ICommand command, ref CommandStatus status, object instance)
		{
			((ICommandTarget)ServiceManager.GetService<IZalbeLiaService>()).InvokeCommand(command, instance);
			ServiceManager.Analytics.TrackFeature(StringTable.i3yQAh4PHy(20236));
		}

		/// <summary>
		/// Enabled follows the code completion option alone, without asking the service.
		/// </summary>
		private void UpdateScriptAsCrud(ICommand command, ref CommandStatus status, object instance)
		{
			command.Enabled = ZalbeLiaOptionGroup.EnableZalbeLia;
		}

		private static void ShowOptions(ICommand command, ref CommandStatus status, object instance)
		{
			LicenseInfo?.ValidateLicense(true);
			ServiceManager.GetService<IOptionService>().EditOptions(null, true);
		}

		/// <summary>
		/// Flips the option between StartEditGroup and FinishEditGroup on the same group key, so
		/// the change is made inside that edit bracket.
		/// </summary>
		private static void ToggleCodeCompletion(ICommand command, ref CommandStatus status, object instance)
		{
			ServiceManager.Options.StartEditGroup(StringTable.i3yQAh4PHy(15344));
			ZalbeLiaOptionGroup.EnableZalbeLia = !ZalbeLiaOptionGroup.EnableZalbeLia;
			ServiceManager.Options.FinishEditGroup(StringTable.i3yQAh4PHy(15344), true);
		}

		/// <summary>
		/// Reflects the current option: Latched mirrors it, and the text offers the opposite
		/// action, so the menu reads "disable" while completion is on.
		/// </summary>
		private static void UpdateToggleCodeCompletion(ICommand command, ref CommandStatus status, object instance)
		{
			ServiceManager.GetService<IZalbeLiaService>();
			command.Latched = ZalbeLiaOptionGroup.EnableZalbeLia;
			command.Text = ZalbeLiaOptionGroup.EnableZalbeLia ? ZalbeLiaAddinSR.DisableCodeCompletion : ZalbeLiaAddinSR.EnableCodeCompletion;
			status = CommandStatus.Supported;
		}

		private static void ManageSettings(ICommand command, ref CommandStatus status, object instance)
		{
			LicenseInfo?.ValidateLicense(true);
			Devart.Shell.Shell.ExecuteSettingsWizard();
		}

		/// <summary>
		/// The ?. skips Activate when no outline tool window is found.
		/// </summary>
		private static void ShowDocumentOutline(ICommand command, ref CommandStatus status, object instance)
		{
			LicenseInfo?.ValidateLicense(true);
			((Devart.Shell.IWindow)ServiceManager.Windows.FindToolWindow(Devart.SytaTor.ToolWindows.Outline))?.Activate();
		}

		/// <summary>
		/// Same pattern as UpdateGenerateScriptAs: the service decides the status, and the code
		/// completion option can only turn Enabled off.
		/// </summary>
		private static void UpdateDocumentOutline(ICommand command, ref CommandStatus status, object instance)
		{
			status = ((ICommandTarget)ServiceManager.GetService<IZalbeLiaService>()).UpdateCommand(command, instance);
			command.Enabled &= ZalbeLiaOptionGroup.EnableZalbeLia;
		}

		/// <summary>
		/// Passes the product URL string straight to Process.Start.
		/// </summary>
		private void VisitGallery(ICommand command, ref CommandStatus status, object instance)
		{
			Process.Start(ServiceManager.Shell.ProductInfo.GetString(ProductInfoString.Url));
		}

		/// <summary>
		/// Collects saved documents first and closes them in a second loop, so the Documents
		/// collection is not changed while it is being enumerated. Each one closes with
		/// vsSaveChangesNo; Saved being true means there are no pending edits to lose.
		/// </summary>
		private void CloseAllUnmodified(ICommand command, ref CommandStatus status, object instance)
		{
			var dte = (((ShellBase)ServiceManager.GetService<IShell>()).InitParameters as AddInInitParameters).DTE;
			List<EnvDTE.Document> saved = new List<EnvDTE.Document>();

			foreach (EnvDTE.Document doc in dte.Documents)
				if (doc.Saved)
					saved.Add(doc);

			foreach (EnvDTE.Document doc in saved)
				doc.Close(EnvDTE.vsSaveChanges.vsSaveChangesNo);
			ServiceManager.Analytics.TrackFeature(StringTable.i3yQAh4PHy(20290));
		}

		/// <summary>
		/// Visibility follows the feature key; Enabled is not touched, and status is reported as
		/// Supported.
		/// </summary>
		private void UpdateCloseAllUnmodified(ICommand command, ref CommandStatus status, object instance)
		{
			command.Visible = ServiceManager.Features.IsAvailable(StringTable.i3yQAh4PHy(17792));
			status = CommandStatus.Supported;
		}

		/// <summary>
		/// Selects the pane whose name is the third key the output command was added with, then
		/// brings the output window forward.
		/// </summary>
		private static void ActivateOutputPane(ICommand command, ref CommandStatus status, object instance)
		{
			IOutputService outputService = ServiceManager.GetService<IOutputService>();
			outputService.ActivePane = StringTable.i3yQAh4PHy(18192);
			outputService.Window.Activate();
		}
	}
}
