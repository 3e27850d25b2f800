/*
 * Binds the numbered "RecentFile" menu commands to entries of the recent-files list, outside
 * Visual Studio only. Command slots are found by probing "RecentFile0", "RecentFile1" and so on
 * until FindCommand returns null, and each found command is mapped to its slot index. Query-status
 * handlers label or hide each slot from the current list, and execute opens the file at that slot.
 */
using System;
using System.Collections;
using System.Globalization;
using Devart.Shell.Common;
using Devart.Shell.Common.Utils;
using Devart.Shell.Core.Interfaces.Services.Command;

namespace Devart.Shell
{
    internal class RecentFilesCommandHandler
    {
        private Hashtable commandIndexes;
        private RecentFilesService recentFiles;

        public RecentFilesCommandHandler(RecentFilesService recentFiles, CommandTargetHelper commandTarget)
        {
            this.recentFiles = recentFiles;
            // In Visual Studio no handlers are registered and commandIndexes stays null.
            if (ServiceManager.Shell.IdeType != IdeType.VisualStudio)
            {
                var commands = ServiceManager.Commands;
                commandIndexes = new Hashtable();
                var index = 0;
                while (true)
                {
                    var command = commands.FindCommand("RecentFile" + index, "Standard");
                    if (command == null)
                        break;

                    commandTarget.RegisterCommandHandlers(command.Name, command.Group, OnRecentFileExecute,
                        OnRecentFileQueryStatus);
                    commandIndexes.Add(command, index);
                    index++;
                }

                commandTarget.RegisterCommandHandlers("RecentFilesMenu", "Standard", null,
                    OnRecentFilesMenuQueryStatus);
            }
        }

        private void OnRecentFilesMenuQueryStatus(ICommand command, ref CommandStatus status, object param)
        {
            command.Enabled = recentFiles.Count > 0;
        }

        private void OnRecentFileQueryStatus(ICommand command, ref CommandStatus status, object param)
        {
            var index = (int)commandIndexes[command];
            // The list can hold more entries than are shown. Example: with MaxItemsCount 10 and
            // Count 25, slots 10 and up are hidden; with Count 3, slots 3 and up are hidden.
            if (index >= Math.Min(recentFiles.Count, recentFiles.MaxItemsCount))
            {
                command.Enabled = true;
                command.Visible = false;
                return;
            }

            var fileName = recentFiles[index];
            command.Enabled = true;
            command.Visible = true;
            command.ToolTip = fileName;
            // The slot number plus one becomes the access key, so slot 0 reads "&1" followed by
            // the shortened path.
            command.Text = string.Format(CultureInfo.CurrentCulture, "&{0} {1}", index + 1,
                FileUtils.GetShortPath(FileUtils.DuplicateMnemonicChar(fileName)));
        }

        private void OnRecentFileExecute(ICommand command, ref CommandStatus status, object param)
        {
            var index = (int)commandIndexes[command];
            var fileName = recentFiles[index];
            recentFiles.OpenRecentFile(fileName, null);
        }
    }
}
