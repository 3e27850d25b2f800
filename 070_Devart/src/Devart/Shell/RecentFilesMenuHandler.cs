/*
 * Drives the recent-files menu. It finds the numbered RecentFileN commands and keeps each
 * command's slot number. It then registers update and invoke handlers that show, label and open
 * the file at that slot of RecentFilesService. Nothing is registered when the shell runs as
 * StudioNull.
 */
using System;
using System.Collections;
using System.Globalization;

using Devart.Shell.Common;
using Devart.Shell.Common.Utils;

namespace Devart.Shell
{
	internal class RecentFilesMenuHandler
	{
		#region Fields

		Hashtable commandToRecentFile;
		RecentFilesService recentFilesService;

		#endregion Fields

		#region Constructors

		public RecentFilesMenuHandler(RecentFilesService recentFilesService, CommandTargetHelper commandTargetHelper)
		{
			this.recentFilesService = recentFilesService;
			if (ServiceManager.Shell.IdeType != IdeType.StudioNull)
			{
				ICommandService commandService = ServiceManager.Commands;

				this.commandToRecentFile = new Hashtable();
				// Probes RecentFile0, RecentFile1 and so on, stopping at the first name not found,
				// so slots must be numbered without gaps.
				for (int i = 0; true; i++)
				{
					ICommand command = commandService.FindCommand("RecentFile" + i, "Standard");
					if (command == null)
						break;
					commandTargetHelper.RegisterCommandHandlers(command.Name, command.Group, new CommandHandler(RecentFile_Invoke), new CommandHandler(RecentFile_Update));
					this.commandToRecentFile.Add(command, i);
				}

				commandTargetHelper.RegisterCommandHandlers("RecentFilesMenu", "Standard", null, new CommandHandler(RecentFilesMenu_Update));
			}
		}

		#endregion Constructors

		#region Methods

		private void RecentFilesMenu_Update(ICommand command, ref CommandStatus status, object instance)
		{
			// The whole submenu is disabled while the list is empty.
			command.Enabled = recentFilesService.Count > 0;
		}

		private void RecentFile_Update(ICommand command, ref CommandStatus status, object instance)
		{
			int i = (int)commandToRecentFile[command];
			// Slots at or past the smaller of list length and display count are hidden: with 12
			// files and DisplayCount 10, slots 0 to 9 show and 10 and 11 hide; with 3 files, slots
			// 3 and up hide.
			if (i >= Math.Min(recentFilesService.Count, recentFilesService.DisplayCount))
			{
				command.Enabled = true;
				command.Visible = false;
				return;
			}
			string path = recentFilesService[i];
			command.Enabled = true;
			command.Visible = true;
			command.ToolTip = path;
			// Slot 0 shows as "&1 " followed by the shortened path, giving a 1-based mnemonic,
			// while the tool tip holds the full path.
			command.Text = String.Format(CultureInfo.CurrentCulture, "&{0} {1}", i + 1, FileUtils.GetShortPath(FileUtils.DuplicateMnemonicChar(path)));
		}

		private void RecentFile_Invoke(ICommand command, ref CommandStatus status, object instance)
		{
			int i = (int)commandToRecentFile[command];
			string path = recentFilesService[i];
			// OpenRecentFile reports and removes a file that no longer exists.
			recentFilesService.OpenRecentFile(path, null);
		}

		#endregion Methods
	}
}
