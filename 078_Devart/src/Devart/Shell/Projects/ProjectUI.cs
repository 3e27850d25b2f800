/*
 * Registers the project commands, UI contexts, command bars and bar placements with the shell
 * services, then wires handlers for two of the commands. SetupUI defines each command by name and
 * the group "Project", then places commands into bars by that same name and group, so a command's
 * name string must match in both calls. RegisterCommandHandlers binds ShowProjectManager and
 * ShowObjectView to handlers that activate tool windows. The recent-projects list and the File
 * menu Open and Close items are placed only when the shell runs as the standalone IDE.
 */
using System;
using System.Globalization;

namespace Devart.Shell.Projects
{
	/// <summary>
	/// Internal UI class
	/// </summary>
	internal sealed class ProjectUI
	{
		#region UI setup

		/// <summary>
		/// All registrations go through these three service references; where a command has several
		/// disable conditions, the CommandBehaviour flags are combined with bitwise OR.
		/// </summary>
		internal static void SetupUI()
		{
			ICommandService commandService = ServiceManager.Commands;
			ICommandBarService commandBarService = ServiceManager.CommandBars;
			IUIContextsService uiContextsService = ServiceManager.UIContexts;

			// OpenProject and CloseProject are defined for every shell type, but they are placed
			// into a bar only in the standalone branch at the end.
			commandService.AddCommand("OpenProject", "Project", "File", 
				ProjectsSR.FileProjectOpenCmdText, ProjectsSR.FileProjectOpenCmdTooltip, (int)IconID.Open, CommandBehaviour.Default);
			commandService.AddCommand("CloseProject", "Project", "File",
				ProjectsSR.FileCloseProjectCmdText, ProjectsSR.FileCloseProjectCmdTooltip, (int)IconID.Nothing, CommandBehaviour.DisableIfNoSolution);
			commandService.AddCommand("ShowProjectManager", "Project", "View",
				ProjectsSR.ViewProjectManagerCmdText, ProjectsSR.ViewProjectManagerCmdToolTip, (int)IconID.ProjectExplorer, CommandBehaviour.Default);
			commandService.AddCommand("ShowObjectView", "Project", "View",
				ProjectsSR.ViewObjectViewCmdText, ProjectsSR.ViewObjectViewCmdToolTip, (int)IconID.ObjectView, CommandBehaviour.Default);
			commandService.AddCommand("ProjectCfgCombo", "Project", "Project",
				ProjectsSR.ProjectConfigurationCmdText, ProjectsSR.ProjectConfigurationCmdToolTip, (int)IconID.Nothing, CommandBehaviour.DisableIfNoSolution);
			// string.Format with string.Empty fills any {0} slot in the build caption and tooltip
			// resources, so the command starts with that slot blank; Deploy below does the same.
			commandService.AddCommand("BuildProject", "Project", "Project",
				string.Format(CultureInfo.CurrentCulture, ProjectsSR.ProjectBuildCmdText, string.Empty), string.Format(CultureInfo.CurrentCulture, ProjectsSR.ProjectBuildCmdTooltip, string.Empty), (int)IconID.Compile, CommandBehaviour.DisableIfSolutionIsNotStartable);
			commandService.AddCommand("CancelBuild", "Project", "Project",
				ProjectsSR.ProjectCancelBuildCmdText, ProjectsSR.ProjectCancelBuildCmdTooltip, (int)IconID.StopBuild, CommandBehaviour.DisableIfNoSolution | CommandBehaviour.DisableIfNotBuilding);
			commandService.AddCommand("Deploy", "Project", "Project",
				string.Format(CultureInfo.CurrentCulture, ProjectsSR.ProjectDeployCmdText, string.Empty), string.Format(CultureInfo.CurrentCulture, ProjectsSR.ProjectDeployCmdTooltip, string.Empty), (int)IconID.Deploy, CommandBehaviour.DisableIfSolutionIsNotStartable);
			commandService.AddCommand("CancelDeploy", "Project", "Project",
				ProjectsSR.ProjectCancelDeployCmdText, ProjectsSR.ProjectCancelDeployCmdTooltip, (int)IconID.StopDeploy, CommandBehaviour.DisableIfNoSolution | CommandBehaviour.DisableIfNotDeploying);
			commandService.AddCommand("BuildOrder", "Project", "Project",
				ProjectsSR.ProjectBuildOrderCmdText, ProjectsSR.ProjectBuildOrderCmdTooltip, (int)IconID.Nothing, CommandBehaviour.Default);
			commandService.AddCommand("ConfigurationManager", "Project", "Project",
				ProjectsSR.ProjectCfgManagerCmdText, ProjectsSR.ProjectCfgManagerCmdTooltip, (int)IconID.Nothing, CommandBehaviour.Default);
			commandService.AddCommand("ProjectItemOpen", "Project", "Project",
				StringsRes.OpenCmdText, StringsRes.OpenCmdTooltip, (int)IconID.Nothing, CommandBehaviour.Default);
			commandService.AddCommand("AddNewFile", "Project", "Project",
				ProjectsSR.ProjectAddNewFileCmdText, ProjectsSR.ProjectAddNewFileCmdTooltip, (int)IconID.AddNewFile, CommandBehaviour.DisableIfSolutionIsNotStartable);
			commandService.AddCommand("AddExFile", "Project", "Project",
				ProjectsSR.ProjectAddExFileCmdText, ProjectsSR.ProjectAddExFileCmdTooltip, (int)IconID.OpenFile, CommandBehaviour.DisableIfNoSolution);
			commandService.AddCommand("AddFolder", "Project", "Project",
				ProjectsSR.AddFolderCmdText, ProjectsSR.AddFolderCmdTooltip, (int)IconID.NewFolder, CommandBehaviour.DisableIfNoSolution);
			commandService.AddCommand("Exclude", "Project", "Project",
				ProjectsSR.ProjectExcludeCmdText, ProjectsSR.ProjectExcludeCmdTooltip, (int)IconID.Nothing, CommandBehaviour.DisableIfNoSolution);
			commandService.AddCommand("ProjectProperties", "Project", "Project",
				string.Empty, string.Empty, (int)IconID.Settings, CommandBehaviour.DisableIfNoItemSelected | CommandBehaviour.DisableIfMultipleSelected);
			commandService.AddCommand("SortAlphabetically", "Project", "Project",
				ProjectsSR.SortAlphabeticallyCmdText, ProjectsSR.SortAlphabeticallyCmdToolTip, (int)IconID.Nothing, CommandBehaviour.Default);
			commandService.AddCommand("SortByObjectType", "Project", "Project",
				ProjectsSR.SortByObjectTypeCmdText, ProjectsSR.SortByObjectTypeCmdToolTip, (int)IconID.Nothing, CommandBehaviour.Default);
			commandService.AddCommand("GroupByObjectType", "Project", "Project",
				ProjectsSR.GroupByObjectTypeCmdText, ProjectsSR.GroupByObjectTypeCmdToolTip, (int)IconID.Nothing, CommandBehaviour.Default);
			commandService.AddCommand("ViewFileInProjectExplorer", "Project", "Project",
				ProjectsSR.ViewInSolutionExplorerCmdText, ProjectsSR.ViewInSolutionExplorerCmdText, (int)IconID.Nothing, CommandBehaviour.Default);
			commandService.AddCommand("MenuMoveToProject", "Project", string.Empty,
				ProjectsSR.MoveToProject, string.Empty, (int)IconID.Nothing, CommandBehaviour.DisableIfNoItemSelected);
			// Creates six numbered slot commands, MoveToProjectItem0 through MoveToProjectItem5,
			// each with empty text and placed into MenuMoveToProject with the loop index i;
			// changing the count changes the commands and their placements together.
			for (int i = 0; i < 6; i++)
			{
				commandService.AddCommand("MoveToProjectItem" + i, "Project", string.Empty,
					string.Empty, string.Empty, (int)IconID.Nothing, CommandBehaviour.DisableIfNoItemSelected);
				commandBarService.AddBarControl(CommandBarControlType.Button, "MoveToProjectItem" + i, "Project",
					"MenuMoveToProject", i, null);
			}

			// Registers the ProjectExists and NoProject contexts by name and id, then ties
			// ToolbarProject and MenuProject visibility to ProjectExists by bar name before those
			// bars are created below.
			uiContextsService.RegisterUIContext("ProjectExists", UIContexts.ProjectExistsID);
			uiContextsService.RegisterUIContext("NoProject", UIContexts.NoProjectID);
			uiContextsService.SetCommandBarAutoVisibility("ToolbarProject", "ProjectExists");
			uiContextsService.SetCommandBarAutoVisibility("MenuProject", "ProjectExists");

			// Creates the project toolbar, the Project menu under CRMainMenu and the Move to
			// Project submenu under CRFileMenu; the submenu also gets its own command name and
			// group through the extra arguments.
			commandBarService.AddCommandBar(CommandBarType.Toolbar, "ToolbarProject", ProjectsSR.Project, null, 20, false);
			commandBarService.AddCommandBar(CommandBarType.Menu, "MenuProject", ProjectsSR.ProjectBarDisplayName, "CRMainMenu", 550, false);
			commandBarService.AddCommandBar(CommandBarType.Menu, "MenuMoveToProject", ProjectsSR.MoveToProject, "CRFileMenu", 2810, false,
				"MenuMoveToProject", "Project", System.Guid.Empty);

			// The configuration combo, BuildProject and Deploy go onto ToolbarProject;
			// BuildProject and Deploy are also placed on MenuProject below, so one command can sit
			// in several bars.
			commandBarService.AddBarComboBox(CommandBarControlType.ComboBox, "ProjectCfgCombo", "Project", "ToolbarProject", 520, 100, true);
			commandBarService.AddBarControl(CommandBarControlType.Button, "BuildProject", "Project", "ToolbarProject", 610);
			commandBarService.AddBarControl(CommandBarControlType.Button, "Deploy", "Project", "ToolbarProject", 620);

			commandBarService.AddBarControl(CommandBarControlType.Button, "ShowProjectManager", "Project", "CRViewMenu", 1020);
			commandBarService.AddBarControl(CommandBarControlType.Button, "ShowObjectView", "Project", "CRViewMenu", 1520);

			// The trailing numbers rise from BuildProject to ProjectProperties, in the same order
			// as these calls.
			commandBarService.AddBarControl(CommandBarControlType.Button, "BuildProject", "Project", "MenuProject", 510);
			commandBarService.AddBarControl(CommandBarControlType.Button, "Deploy", "Project", "MenuProject", 520);
			commandBarService.AddBarControl(CommandBarControlType.Button, "BuildOrder", "Project", "MenuProject", 550);
			commandBarService.AddBarControl(CommandBarControlType.Button, "ConfigurationManager", "Project", "MenuProject", 560);
			commandBarService.AddBarControl(CommandBarControlType.Button, "AddNewFile", "Project", "MenuProject", 1520);
			commandBarService.AddBarControl(CommandBarControlType.Button, "AddExFile", "Project", "MenuProject", 1530);
			commandBarService.AddBarControl(CommandBarControlType.Button, "AddFolder", "Project", "MenuProject", 1540);
			commandBarService.AddBarControl(CommandBarControlType.Button, "Exclude", "Project", "MenuProject", 2010);
			commandBarService.AddBarControl(CommandBarControlType.Button, "CancelBuild", "Project", "MenuProject", 3010);
			commandBarService.AddBarControl(CommandBarControlType.Button, "CancelDeploy", "Project", "MenuProject", 3020);
			commandBarService.AddBarControl(CommandBarControlType.Button, "ProjectProperties", "Project", "MenuProject", 4010);

			// Only the standalone shell gets the recent-projects slots and the File menu Open
			// Project and Close Project items; under other IdeType values these commands are
			// defined above but not placed.
			if(ServiceManager.Shell.IdeType == IdeType.StandaloneShell)
			{
				// Thirty slot commands, RecentProject0 through RecentProject29, each placed twice
				// with index i: in MenuFileRecentProjects and in PopupRecentFiles.
				for (int i = 0; i < 30; i++)
				{
					commandService.AddCommand("RecentProject" + i, "Project", "", "", "",
						(int)IconID.Nothing, CommandBehaviour.DisableIfNoItemSelected);
					commandBarService.AddBarControl(CommandBarControlType.Button, "RecentProject" + i,
						"Project", "MenuFileRecentProjects", i);
					commandBarService.AddBarControl(CommandBarControlType.Button, "RecentProject" + i,
						"Project", "PopupRecentFiles", i);
				}

				commandService.AddCommand("RecentProjectsMenu", "Project", "", "", "",
					(int)IconID.Nothing, CommandBehaviour.Default);

				// MenuFileRecentProjects is created after its thirty slot controls were added to
				// it, and is bound to the RecentProjectsMenu command in the Project group.
				commandBarService.AddCommandBar(CommandBarType.Menu, "MenuFileRecentProjects", ProjectsSR.FileRecentProjectsBarDisplayName, "CRFileMenu", 2520, true,
					"RecentProjectsMenu", "Project", System.Guid.Empty);

				commandBarService.AddBarControl(CommandBarControlType.Button, "OpenProject", "Project", "CRFileMenu", 1010);
				commandBarService.AddBarControl(CommandBarControlType.Button, "CloseProject", "Project", "CRFileMenu", 1020);
			}
		}


		/// <summary>
		/// Binds only ShowProjectManager and ShowObjectView on the given target, matched by the
		/// same name and group used in SetupUI; the other commands registered there get no handler
		/// from this class.
		/// </summary>
		internal static void RegisterCommandHandlers(ICommandTarget commandTarget)
		{
			commandTarget.RegisterCommandHandlers("ShowProjectManager", "Project",
				new CommandHandler(ViewProjectExplorer_Invoke), null);
			commandTarget.RegisterCommandHandlers("ShowObjectView", "Project",
				new CommandHandler(ViewObjectView_Invoke), null);
		}

		/// <summary>
		/// Finds the tool window registered as ToolWindows.ProjectManager and activates it.
		/// </summary>
		private static void ViewProjectExplorer_Invoke(ICommand command, ref CommandStatus status, object instance)
		{
			ServiceManager.Windows.FindToolWindow(ToolWindows.ProjectManager).Activate();
		}

		/// <summary>
		/// Finds the tool window registered as ToolWindows.ObjectView and activates it.
		/// </summary>
		private static void ViewObjectView_Invoke(ICommand command, ref CommandStatus status, object instance)
		{
			ServiceManager.Windows.FindToolWindow(ToolWindows.ObjectView).Activate();
		}

		#endregion
	}
}
